/*
 * Selection filter with an optional status; null, the default, leaves the status unset.
 */
namespace Common.Model
{
    public class ChooseFromListProductionOrderParameter
    {
        public ProductionOrderStatus? Status { get; set; }

        public ChooseFromListProductionOrderParameter(ProductionOrderStatus? status = null)
        {
            Status = status;
        }
    }
}
