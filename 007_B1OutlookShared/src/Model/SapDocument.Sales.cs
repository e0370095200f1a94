/*
 * Adds a private check to SapDocument that reports whether its ObjectType is one of seven
 * sales-side document kinds.
 */
namespace Common.Model
{
    public partial class SapDocument
    {
        /// <summary>
        /// Any other ObjectType, such as purchase documents, payments or activities, falls to the
        /// default branch and gives false.
        /// </summary>
        private bool IsSalesDocument
        {
            get
            {
                switch (ObjectType)
                {
                    case ObjectType.SalesQuotation:
                    case ObjectType.SalesOrders:
                    case ObjectType.Delivery:
                    case ObjectType.Return:
                    case ObjectType.SalesInvoice:
                    case ObjectType.SalesCreditMemo:
                    case ObjectType.SalesDownPayment:
                        return true;
                    default:
                        return false;
                }
            }
        }
    }
}
