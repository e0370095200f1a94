using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Represents the response from attempting to create a new activity.
    /// </summary>
    public class NewActivityResponse : IResponse
    {
        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="NewActivityResponse"/> class.
        /// </summary>
        /// <param name="code">The error code (EMPTY if no errors).</param>
        /// <param name="dataBase">The source database.</param>
        /// <param name="newB1Activity">The newly created activity.</param>
        /// <param name="callBackIdentificationObject">The identification object.</param>
        public NewActivityResponse(string code, string dataBase, B1ActivityForSalesOpportunity newB1Activity, CallBackIdentificationObject callBackIdentificationObject)
        {
            // The activity and callback object are stored by reference. As documented, an empty
            // Code means the creation succeeded, and no other member signals success.
            Code = code;
            DataBase = dataBase;
            NewB1Activity = newB1Activity;
            CallBackIdentificationObject = callBackIdentificationObject;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NewActivityResponse"/> class.
        /// </summary>
        public NewActivityResponse()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the error code (EMPTY if no errors).
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the source database.
        /// </summary>
        public string DataBase { get; set; }

        /// <summary>
        /// Gets or sets the newly created activity.
        /// </summary>
        public B1ActivityForSalesOpportunity NewB1Activity { get; set; }

        /// <summary>
        /// Gets or sets the identification object.
        /// </summary>
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        #endregion
    }
}
