/*
 * Lists the postable general ledger accounts from each requested database into one flat list. For
 * every database it queries OACT together with the account separator from OADM. When segments
 * exist it rebuilds the segmented account number, and it tags each account with the database it
 * came from.
 */
using System.Collections.Generic;
using System.Linq;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class GlAccountController : IDataGetController<IDatabaseRequest, BaseResponse<GlAccount>>
    {
        private readonly SBO.DataAccess.IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        public GlAccountController(SBO.DataAccess.IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        /// <summary>
        /// Doubles each closing bracket so the database name stays inside its [ ]; a null name
        /// yields null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name?.Replace("]", "]]");
        }

        public BaseResponse<GlAccount> Get(HeaderPacket header, IDatabaseRequest request)
        {
            var l = new List<GlAccount>();
            // Databases are queried one after another in the order given. An empty database list
            // yields an empty response.
            foreach (var database in request.DatabasesToGetDataFrom)
            {
                var b = _sqlHelper.InitializeSqlBuilder();
                b.AppendFormat(@"SELECT");
                b.AppendFormat(@"AcctCode,");
                b.AppendFormat(@"AcctName, ");
                b.AppendFormat(@"GroupMask, ");
                b.AppendFormat(@"Segment_0, ");
                b.AppendFormat(@"Segment_1, ");
                b.AppendFormat(@"Segment_2, ");
                b.AppendFormat(@"Segment_3, ");
                b.AppendFormat(@"Segment_4, ");
                b.AppendFormat(@"Segment_5, ");
                b.AppendFormat(@"Segment_6, ");
                b.AppendFormat(@"Segment_7, ");
                b.AppendFormat(@"Segment_8, ");
                b.AppendFormat(@"Segment_9,");
                // The scalar subquery repeats the separator on every account row, so it is read
                // together with the segments.
                b.AppendFormat(@"(SELECT TS0.ActSep FROM [{0}].dbo.OADM TS0) AS ActSep", EscapeIdentifier(database));
                b.AppendFormat(@"FROM [{0}].dbo.OACT", EscapeIdentifier(database));
                b.AppendFormat(@"WHERE Postable = 'Y'");
                var cmd = new SBO.DataAccess.DataLayerCommand(b.ToString());

                using (var reader = _dataLayerInstance.GetRecords(cmd))
                {
                    foreach (var row in reader.Rows)
                    {
                        var number = row.GetValueAsString("AcctCode");
                        var name = row.GetValueAsString("AcctName");
                        var groupMask = row.GetValueAsInteger("GroupMask");
                        var actSep = row.GetValueAsString("ActSep");
                        var segments = new List<string>();
                        // Reads Segment_0 through Segment_9 and stops at the first blank one. A
                        // blank Segment_1 therefore ends the list even if Segment_2 holds text.
                        for (var i = 0; i < 10; i++)
                        {
                            var segment = row.GetValueAsString($@"Segment_{i}");
                            if (string.IsNullOrWhiteSpace(segment))
                            {
                                break; // No more segments
                            }
                            segments.Add(segment);
                        }
                        var objNumber = number;
                        // Segments "100" and "20" with ActSep "-" give "100-20". With no segments,
                        // the raw AcctCode is used unchanged.
                        if (segments.Any())
                        {
                            objNumber = string.Join(actSep, segments); // This gives us the number as the user sees it, if there are segments
                        }
                        // number keeps the raw AcctCode, while objNumber carries the joined form.
                        var response = new GlAccount(number, name, objNumber, groupMask, database);
                        l.Add(response);
                    }
                }
            }

            return new BaseResponse<GlAccount>(l);
        }
    }
}
