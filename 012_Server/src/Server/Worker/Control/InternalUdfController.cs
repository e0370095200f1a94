/*
 * Builds a SELECT-list fragment of user-defined field columns for one database and records every
 * field it finds in a dictionary the caller supplies. It fetches the field definitions through
 * GetUdfControllerLegacy. For every field it emits the field's own T0 column plus a companion
 * "_RELATEDVALUE" column. That companion is either an empty string or a correlated subquery into
 * the related table, chosen by the field's related-table type.
 */
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using System;
using System.Collections.Generic;
using System.Text;

namespace ServerComponent.Worker.Control
{
    public class InternalUdfController
    {
        /// <summary>
        /// Created once in the constructor over the same data layer instance, and reused by every
        /// call.
        /// </summary>
        private readonly GetUdfControllerLegacy _getUdfControllerLegacy;

        public InternalUdfController(IDataLayerInstance dataLayerInstance)
        {
            _getUdfControllerLegacy = new GetUdfControllerLegacy(dataLayerInstance);
        }

        /// <summary>
        /// The result has two columns per field, each followed by ", ", so a non-empty result ends
        /// with a trailing comma and space; no fields gives an empty string.
        /// </summary>
        internal string GetUdfSqlForDbAndTable(UdfsRequest request, Dictionary<string, UdfValue> foundUdfs)
        {
            // Doubles closing brackets so the name can sit inside [...]; a null name stays null.
            string database = request.DatabaseToWorkWith?.Replace("]", "]]");
            UdfsResponse response = _getUdfControllerLegacy.Get(new HeaderPacket(), request);

            StringBuilder stringBuilder = new();

            foreach (KeyValuePair<string, Udf> udfKeyValuePair in response.Udfs)
            {
                Udf udf = udfKeyValuePair.Value;
                // Example: alias "Color" yields column "U_Color" and companion alias
                // "U_Color_RELATEDVALUE".
                string udfName = "U_" + udf.Alias;
                // Dictionary.Add throws ArgumentException if the dictionary already holds this
                // key, for example when a dictionary is passed in twice.
                foundUdfs.Add(udfName, new UdfValue(udf.Alias, udf.Description, udf.Type, DateTime.MinValue, 0, 0, string.Empty, string.Empty));

                stringBuilder.AppendFormat("T0.{0}, ", udfName);
                string relatedName = udfName + "_RELATEDVALUE";

                // A field without a related table still gets its companion column as '', so every
                // field adds exactly two columns.
                if (string.IsNullOrEmpty(udf.RelatedTable))
                {
                    stringBuilder.AppendFormat("'' AS {0}, ", relatedName);
                    continue;
                }

                switch (udf.RelatedTableType)
                {
                    // MAX makes each subquery return at most one value per row; the related table
                    // name is prefixed with @ inside the brackets.
                    case Common.Model.UdfRelateTableType.TableInformation:
                    case Common.Model.UdfRelateTableType.TableInformation_Line:
                        stringBuilder.AppendFormat("(SELECT MAX(TS0.Name) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.Code = T0.{2}) AS {3}, ", database, udf.RelatedTable, udfName, relatedName);
                        break;

                    case Common.Model.UdfRelateTableType.Document_Line:
                        stringBuilder.AppendFormat("(SELECT MAX(TS0.LineId) AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.Code = T0.{2}) AS {3}, ", database, udf.RelatedTable, udfName, relatedName);
                        break;

                    // The two document types below match T0's value against DocEntry rather than
                    // Code.
                    case Common.Model.UdfRelateTableType.Document:
                        stringBuilder.AppendFormat("(SELECT MAX(TS0.DocNum) AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.DocEntry = T0.{2}) AS {3}, ", database, udf.RelatedTable, udfName, relatedName);
                        break;

                    case Common.Model.UdfRelateTableType.Document_Document:
                        stringBuilder.AppendFormat("(SELECT MAX(TS0.LineId) AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.DocEntry = T0.{2}) AS {3}, ", database, udf.RelatedTable, udfName, relatedName);
                        break;

                    default:
                        stringBuilder.AppendFormat("'' AS {0}, ", relatedName);
                        break;
                }
            }

            return stringBuilder.ToString();
        }
    }
}
