using B1Connector.Interface.Model;

namespace B1Connector.Interface.Interface
{
    /// <summary>
    /// Contract for one company connection through the DiApi. Apart from the metadata and
    /// connection calls, every operation takes its business object as a single JSON string, so the
    /// compiler checks none of its fields; caller and implementation must agree on property names
    /// and on which value identifies an existing record. Methods that create a record return its
    /// key as a string (card code, service call ID, activity code, opportunity name).
    /// UpdateSalesOpportunity also hands back the name, so callers can keep treating it as the key.
    /// UserDefinedTablesAdd and UserDefinedFieldsAdd take typed enums instead of JSON. TableType
    /// and FieldTypes start at 1, so passing their default value of 0 names no member.
    /// SwitchToNewConnection takes a whole ISapConnectionInformation, including FactoryType, so the
    /// new connection may target another server, database or factory.
    /// </summary>
    public interface IDiConnection
    {
        /// <summary>
        /// Disconnect from the company current company database
        /// </summary>
        void Close();

        /// <summary>
        /// Creates a link attached to a BP given by a json object
        /// </summary>
        /// <param name="jsonObject">Link in json object format</param>
        void CreateLink(string jsonObject);

        /// <summary>
        /// Adds a user defined table UserDefinedTable
        /// </summary>
        /// <param name="tableName">Name of the table</param>
        /// <param name="tableDescription">Description of the table</param>
        /// <param name="tableType">SAP table type</param>
        void UserDefinedTablesAdd(string tableName, string tableDescription, TableType tableType);

        /// <summary>
        /// Adds to a UserDefinedTable a user defined fields named UserFieldsMD
        /// </summary>
        /// <param name="tableUid">Name of the user table</param>
        /// <param name="fieldUid">Name of of the field (Always starting with U_)</param>
        /// <param name="description">Description of the field</param>
        /// <param name="size">Size of the field</param>
        /// <param name="type">Type of the field</param>
        /// <param name="subType">Sub Type of the field</param>
        /// <param name="defaultValue">Default value of the field</param>
        /// <param name="mandatory">Boolean value indicating if the field is mandatory</param>
        /// <param name="linkedTable">Table to which the field is linked</param>
        void UserDefinedFieldsAdd(string tableUid, string fieldUid, string description, int size, FieldTypes type, FieldSubTypes subType, string defaultValue, bool mandatory, string linkedTable);

        /// <summary>
        /// Update a contact person from a CardCode given in a json object
        /// </summary>
        /// <param name="jsonObject">Contact person in json object format</param>
        void UpdateContactPerson(string jsonObject);

        /// <summary>
        /// updates a business partner from the json object
        /// </summary>
        /// <param name="jsonObject">Business partner in json object format</param>
        void UpdateBusinessPartner(string jsonObject);

        /// <summary>
        /// adds a new business partner and returns the card code
        /// </summary>
        /// <param name="jsonObject">All information from the bp given in json object</param>
        /// <returns>The Card Code</returns>
        string AddBusinessPartner(string jsonObject);

        /// <summary>
        /// updates udf using json object
        /// </summary>
        /// <param name="jsonObject">User defined fields in json object format</param>
        void UpdateUdf(string jsonObject);

        /// <summary>
        /// creates a new service call
        /// </summary>
        /// <param name="jsonObject">Service call in json object format</param>
        /// <returns>Returns the ID of the service call</returns>
        string CreateNewServiceCall(string jsonObject);

        /// <summary>
        /// Creates a new activity from the json object
        /// </summary>
        /// <param name="jsonObject">Activity in json object format</param>
        /// <returns>Returns the activity code / ID</returns>
        string CreateActivity(string jsonObject);

        /// <summary>
        /// Updates the activity from the json object (needs to contain the activity code / id)
        /// </summary>
        /// <param name="jsonObject">Activity in json object format</param>
        void UpdateActivity(string jsonObject);

        /// <summary>
        /// Updates a service call (The Service call needs to already exist)
        /// </summary>
        /// <param name="jsonObject">Service call in json object</param>
        void UpdateServiceCall(string jsonObject);

        /// <summary>
        /// Adds a new sale opportunity from the json object.
        /// </summary>
        /// <param name="jsonObject">Sales opportunity in json object</param>
        /// <returns>Returns the name of the opportunity</returns>
        string CreateNewSalesOpportunity(string jsonObject);

        /// <summary>
        /// Updates an existing opportunity (needs to already exist).
        /// </summary>
        /// <param name="jsonObject">Sales opportunity in json object</param>
        /// <returns>Returns the name of the opportunity</returns>
        string UpdateSalesOpportunity(string jsonObject);

        /// <summary>
        /// Returns a list of number series for the business partner type asked.
        /// </summary>
        string NumberingSeriesForBpTypeAsValidValues(string jsonObject);

        /// <summary>
        /// Add an absence registration
        /// </summary>
        /// <param name="jsonObject">Json object containing the required values</param>
        void AddNewAbsenceRegistration(string jsonObject);

        /// <summary>
        /// Update an absence registration
        /// </summary>
        /// <param name="jsonObject">Json object containing the required values</param>
        void UpdateAbsenceRegistration(string jsonObject);

        /// <summary>
        /// Switch the current connection to a new connection with new parameters
        /// </summary>
        /// <param name="connectionInformation">New Information to connect to the company</param>
        void SwitchToNewConnection(ISapConnectionInformation connectionInformation);
    }
}
