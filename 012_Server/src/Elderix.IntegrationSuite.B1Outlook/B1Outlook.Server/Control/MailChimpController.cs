/*
 * Reports, for each requested company database, whether the BOY_18_CONFIG user table exists and,
 * if it does, the API key stored in it. The user-table registry OUTB is checked first, so the key
 * is only queried where the table is registered.
 */
using System;
using System.Collections.Generic;
using B1Connector.Shared.Control;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using SBO.DataAccess;

namespace B1Outlook.Server.Control
{
   public static class MailChimpController
   {
      public static MailChimpConfigurationResponse GetMailChimpConfiguration(string apiKey, MailChimpConfigurationRequest request)
      {
         var configurations = new List<MailChimpConfiguration>();

         var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
         foreach (var dataBase in request.DataBases)
         {
            var quotedDataBase = (dataBase ?? string.Empty).Replace("]", "]]");
            if (dataLayer.GetValueAsInteger(String.Format("SELECT COUNT(*) FROM [{0}].dbo.OUTB WHERE TableName = 'BOY_18_CONFIG'", quotedDataBase)) == 0)
            {
               // A database without the table still gets an entry, with an empty key and a false
               // flag.
               configurations.Add(new MailChimpConfiguration(dataBase, string.Empty, false));
            }
            else
            {
               var apiKeyString = dataLayer.GetValueAsString(String.Format("SELECT [U_BOY_18_APIKEY] AS ApiKey FROM [{0}].dbo.[@BOY_18_CONFIG]", quotedDataBase));
               // The result keeps the database name as requested, not the bracket-escaped form
               // used in the SQL.
               configurations.Add(new MailChimpConfiguration(dataBase, apiKeyString, true));
            }
         }

         return new MailChimpConfigurationResponse(configurations);
      }
   }
}
