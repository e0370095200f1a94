/*
 * Finds a contact person in a company database by exact email address and returns its contact code
 * with the owning partner's card code, or null when no contact has that email.
 */
using SBO.DataAccess;
using ServerComponent.Worker.Model;
using Elderix.Utilities;

namespace ServerComponent.Worker.Control
{
    public class InternalContactPersonController
    {
        private readonly IDataLayerInstance _instance;
        private readonly SqlHelper _sqlHelper;

        public InternalContactPersonController(IDataLayerInstance instance)
        {
            _instance = instance;
            _sqlHelper = new SqlHelper(instance);
        }

        internal ContactDetails GetContactCodeAndBpCardCodeFromEmail(string database, string contactEmailAddress)
        {
            var queryBuilder = _sqlHelper.InitializeSqlBuilder();
            queryBuilder.AppendFormat("SELECT ");
            queryBuilder.AppendFormat("T0.CardCode, ");
            queryBuilder.AppendFormat("T0.CntctCode");
            // Escaping ']' keeps the database name inside the bracketed identifier; the email is
            // passed as the @Email parameter.
            queryBuilder.AppendFormat("FROM [{0}].dbo.OCPR T0", database == null ? null : database.Replace("]", "]]"));
            queryBuilder.AppendFormat("WHERE T0.E_MailL = @Email");

            var command = new DataLayerCommand(queryBuilder.ToString());
            command.AddParameter("@Email", contactEmailAddress);

            using (IDataLayerRecord record = _instance.GetRecord(command))
            {
                // No match yields null rather than an empty ContactDetails, so callers must check
                // for it.
                if (!record.HasRow)
                {
                    return null;
                }

                return new ContactDetails(record.GetValueAsInteger("CntctCode"), record.GetValueAsString("CardCode"));
            }
        }
    }
}
