namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Represents the response from attempting to create a new serivce call.
    /// </summary>
    public class NewServiceCallResponse
    {
        /// <summary>
        /// Gets or sets the business partner card code.
        /// </summary>
        public string CardCode { get; set; }

        /// <summary>
        /// Gets or sets the source database.
        /// </summary>
        public string DataBase { get; set; }

        /// <summary>
        /// Gets or sets the newly created service call code.
        /// </summary>
        public string ServiceCallCode { get; set; }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="NewServiceCallResponse"/> class.
        /// </summary>
        /// <param name="cardCode">The business partner card code.</param>
        /// <param name="dataBase">The source database.</param>
        /// <param name="serviceCallCode">The newly created service call code.</param>
        public NewServiceCallResponse(string cardCode, string dataBase, string serviceCallCode)
        {
            // The three strings are stored unchanged, with no check that the service call code is
            // present. The parameterless constructor leaves all three null.
            CardCode = cardCode;
            DataBase = dataBase;
            ServiceCallCode = serviceCallCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NewServiceCallResponse"/> class.
        /// </summary>
        public NewServiceCallResponse()
        {
        }

        #endregion
    }
}
