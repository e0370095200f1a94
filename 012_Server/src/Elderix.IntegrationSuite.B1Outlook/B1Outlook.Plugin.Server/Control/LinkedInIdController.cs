/*
 * Writes a LinkedIn id into a user field of one contact person row in the OCPR table of the
 * requested company database. The connection comes from the request header combined with the
 * database name, and the three key and value inputs are bound as parameters.
 */
using B1Connector.Shared.Control;
using Elderix.Utilities;
using SBO.DataAccess;
using B1Outlook.Shared.Model.Request.Objects;
using Connector.Web.Shared.Model;

namespace B1Outlook.Server.Control
{
   public class LinkedInIdController
   {
      public static void UpdateContactWithLinkedInId(HeaderPacket request, LinkedInIdRequest linkedInRequest)
      {
         var dataLayer = DatabaseFactoryController.GetDataLayer(SubscriptionController.GetConnectionInformationFromRequestAndDatabase(request, linkedInRequest.Database));
         
         var sql = new SqlBuilder();
         // The field name is a fixed literal formatted into the statement, while the database name
         // has its closing brackets doubled.
         sql.AppendFormat("UPDATE [{0}].dbo.OCPR SET U_{1} = @LinkedInId WHERE CntctCode = @CntctCode AND CardCode = @CardCode", (linkedInRequest.Database ?? string.Empty).Replace("]", "]]"), "BOY_F3_LINKEDIN");

         var command = new DataLayerCommand(sql.ToString());
         command.AddParameter("@CntctCode", linkedInRequest.CntctCode);
         command.AddParameter("@CardCode", linkedInRequest.CardCode);
         command.AddParameter("@LinkedInId", linkedInRequest.LinkedInId);

         dataLayer.ExecuteCommand(command);
      }
   }
}
