/*
 * Converts production order statuses between their one-letter database codes and the
 * ProductionOrderStatus enum, in both directions.
 */
using System;
using Common.Model;

namespace ServerComponent.Worker.Control
{
    public class ProductionOrderStatusHelper
    {
        /// <summary>
        /// Matching is exact and case-sensitive. "p", null or an unknown letter throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public ProductionOrderStatus StringToEnum(string status)
        {
            switch (status)
            {
                case "P":
                    return ProductionOrderStatus.Plannned;
                case "R":
                    return ProductionOrderStatus.Released;
                case "L":
                    return ProductionOrderStatus.Closed;
                case "C":
                    return ProductionOrderStatus.Cancelled;
            }
            throw new ArgumentOutOfRangeException(nameof(status), status, null);
        }

        /// <summary>
        /// Returns the inverse of StringToEnum. Any enum value outside the four handled here
        /// throws.
        /// </summary>
        public string EnumToString(ProductionOrderStatus status)
        {
            switch (status)
            {
                case ProductionOrderStatus.Plannned:
                    return "P";
                case ProductionOrderStatus.Released:
                    return "R";
                case ProductionOrderStatus.Closed:
                    return "L";
                case ProductionOrderStatus.Cancelled:
                    return "C";
            }
            throw new ArgumentOutOfRangeException(nameof(status), status, null);
        }
    }
}
