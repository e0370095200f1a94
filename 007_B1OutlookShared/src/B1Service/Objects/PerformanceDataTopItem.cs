namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Represents an item (row) in the top items list.
    /// </summary>
    public class PerformanceDataTopItem
    {
        /// <summary>
        /// Gets or sets the item description.
        /// </summary>
        public string ItemDescription { get; set; }

        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        public double Amount { get; set; }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PerformanceDataTopItem" /> class.
        /// </summary>
        /// <param name="itemDescription">The item description.</param>
        /// <param name="amount">The amount.</param>
        public PerformanceDataTopItem(string itemDescription, double amount)
        {
            // Both values are stored as given. Negative amounts and a null description are
            // accepted.
            ItemDescription = itemDescription;
            Amount = amount;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PerformanceDataTopItem" /> class.
        /// </summary>
        public PerformanceDataTopItem()
        {
        }

        #endregion
    }
}
