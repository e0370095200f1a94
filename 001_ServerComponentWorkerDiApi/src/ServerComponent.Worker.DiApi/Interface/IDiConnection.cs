/*
 * Describes a DI API connection that exposes its settings and can be closed or switched to other
 * connection information. It carries out operations on business partners, contacts, activities,
 * service calls, sales opportunities, absence registrations, documents and special prices, and
 * adds user-defined tables and fields. Most operations take one JSON string as input and return
 * nothing, a string or a DiApiCallResult. The table and field methods instead take typed arguments
 * built on TableType, FieldTypes and FieldSubTypes.
 */
using Common.Model;
using ServerComponent.Shared.Interface;
using ServerComponent.Worker.DiApi.Model;

namespace ServerComponent.Worker.DiApi.Interface
{
    public interface IDiConnection
    {
        ISapConnectionInformation DiConnectionSettings { get; }
        void Close();
        void CreateLink(string jsonObject);
        void UserDefinedTablesAdd(string tableName, string tableDescription, TableType tableType);
        void UserDefinedFieldsAdd(string tableUid, string fieldUid, string description, int size, FieldTypes type, FieldSubTypes subType, string defaultValue, bool mandatory, string linkedTable);
        void UpdateContactPerson(string jsonObject);
        void UpdateBusinessPartner(string jsonObject);
        string AddContact(string jsonObject);
        string AddBusinessPartner(string jsonObject);
        void UpdateUdf(string jsonObject);
        DiApiCallResult CreateNewServiceCall(string jsonObject);
        string CreateActivity(string jsonObject);
        void UpdateActivity(string jsonObject);
        DiApiCallResult DeleteActivity(string jsonObject);
        void UpdateServiceCall(string jsonObject);
        DiApiCallResult CreateNewSalesOpportunity(string jsonObject);
        void UpdateSalesOpportunity(string jsonObject);
        string NumberingSeriesForBpTypeAsValidValues(string jsonObject);
        void AddNewAbsenceRegistration(string jsonObject);
        void UpdateAbsenceRegistration(string jsonObject);
        DiApiCallResult UpdateActivityDateAndTime(string jsonObject);
        void SwitchToNewConnection(ISapConnectionInformation connectionInformation);
        DiApiCallResult AddDocument(string jsonObject);
        DiApiCallResult UpdateDocument(string jsonObject);
        DiApiCallResult GetSpecialPrice(string jsonObject);
    }
}
