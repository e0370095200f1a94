/*
 * Selection filter holding only the payment document object type, which the constructor sets and
 * which can still be changed afterwards.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class ChooseFromListPaymentParameter
    {
        public PaymentDocumentObjectType ObjectType { get; set; }

        public ChooseFromListPaymentParameter(PaymentDocumentObjectType objectType)
        {
            ObjectType = objectType;
        }
    }
}
