/*
 * Payment kinds with the same codes as ObjectType, so casts between the two enums keep the
 * meaning.
 */
namespace Common.Interfaces.Model
{
    public enum PaymentDocumentObjectType
    {
        IncomingPayment = 24,
        OutgoingPayment = 46
    }
}
