/*
 * Finds service call solutions in the single database named by the request. It reads OSLT and
 * left-joins OSST for the status text and number. It then applies one of two filters: solutions
 * linked to a given service call through SCL1, or a free-text search across subject, symptom,
 * cause, description and item code. SQL text and parameters are collected side by side and joined
 * just before the query runs, and each row becomes a ServiceCallSolution tagged with the database.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class ServiceCallSolutionsController : IDataGetController<IServiceCallSolutionsRequest, BaseResponse<IServiceCallSolution>>
    {
	    private readonly SBO.DataAccess.IDataLayerInstance _dataLayerInstance;
	    private readonly SqlHelper _sqlHelper;

	    public ServiceCallSolutionsController(SBO.DataAccess.IDataLayerInstance dataLayerInstance)
	    {
		    _dataLayerInstance = dataLayerInstance;
		    _sqlHelper = new SqlHelper(dataLayerInstance);
	    }	
		
		public BaseResponse<IServiceCallSolution> Get(HeaderPacket header, IServiceCallSolutionsRequest request)
		{
			var result = new List<IServiceCallSolution>();

			// The command is created with empty text so parameters can be added while the SQL is
			// still being built; its text is set just before execution.
			SBO.DataAccess.DataLayerCommand dataLayerCommand = new SBO.DataAccess.DataLayerCommand("");

			var sqlStringBuilder = _sqlHelper.InitializeSqlBuilder();
			
			sqlStringBuilder.AppendFormat("SELECT ");
			// The 500-row cap applies whenever the search term is non-blank, even when the service
			// call branch below is taken. A blank term leaves the result uncapped.
			if (!string.IsNullOrWhiteSpace(request.SearchTerm))
			{
				sqlStringBuilder.AppendFormat("TOP 500");
			}
			sqlStringBuilder.AppendFormat("T0.SltCode                AS SolutionCode,");
			sqlStringBuilder.AppendFormat("T0.ItemCode               AS ItemCode,");
			sqlStringBuilder.AppendFormat("T1.Descriptio             AS StatusDescription,");
			sqlStringBuilder.AppendFormat("T1.Number                 AS StatusNumber,");
			sqlStringBuilder.AppendFormat("T0.Subject                AS SolutionSubject,");
			sqlStringBuilder.AppendFormat("T0.Symptom                AS SolutionSymptom,");
			sqlStringBuilder.AppendFormat("T0.Cause                  AS Cause,");
			sqlStringBuilder.AppendFormat("T0.Descriptio             AS Description");
			sqlStringBuilder.AppendFormat("FROM [{0}].dbo.OSLT T0", request.DatabaseToWorkWith?.Replace("]", "]]"));
			// The LEFT JOIN keeps solutions that have no matching status row; their status columns
			// come back null.
			sqlStringBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OSST T1 ON T1.Number = T0.StatusNum", request.DatabaseToWorkWith?.Replace("]", "]]"));
			// This always-true condition lets either branch start with AND.
			sqlStringBuilder.AppendFormat("WHERE (1 = 1)");
			// A call id of zero or less falls through to the text search.
			if (request.ServiceCall > 0)
			{
				sqlStringBuilder.AppendFormat("AND T0.SltCode IN");
				sqlStringBuilder.AppendFormat("(SELECT TS0.solutionID AS SolutionId");
				sqlStringBuilder.AppendFormat("FROM [{0}].dbo.SCL1 TS0", request.DatabaseToWorkWith?.Replace("]", "]]"));
				sqlStringBuilder.AppendFormat("WHERE TS0.srvcCallID = @CallId)");
				dataLayerCommand.AddParameter("@CallId", request.ServiceCall);
			}
			else
			{
				sqlStringBuilder.AppendFormat("AND ");
				sqlStringBuilder.AppendFormat("(");
				// Each field is matched as a substring. An empty term gives the pattern '%%',
				// which matches any non-null value.
				sqlStringBuilder.AppendFormat("UPPER(T0.Subject) LIKE '%'+UPPER(@SearchTerm)+'%'");
				sqlStringBuilder.AppendFormat("OR ");
				sqlStringBuilder.AppendFormat("UPPER(T0.Symptom) LIKE '%'+UPPER(@SearchTerm)+'%'");
				sqlStringBuilder.AppendFormat("OR ");
				sqlStringBuilder.AppendFormat("UPPER(T0.Cause) LIKE '%'+UPPER(@SearchTerm)+'%'");
				sqlStringBuilder.AppendFormat("OR ");
				// Unlike the other fields, this one is compared without UPPER, so its case
				// handling follows the column's collation.
				sqlStringBuilder.AppendFormat("T0.Descriptio LIKE '%'+@SearchTerm+'%'");
				sqlStringBuilder.AppendFormat("OR ");
				sqlStringBuilder.AppendFormat("UPPER(T0.ItemCode) LIKE '%'+UPPER(@SearchTerm)+'%'");
				sqlStringBuilder.AppendFormat(") ");
				dataLayerCommand.AddParameter("@SearchTerm", request.SearchTerm);
			}

			dataLayerCommand.CommandText = sqlStringBuilder.ToString();
			using (var resultReader = _dataLayerInstance.GetRecords(dataLayerCommand))
			{
				foreach (SBO.DataAccess.IDataLayerReaderRow row in resultReader.Rows)
				{
					var solutionCode = row.GetValueAsInteger("SolutionCode");
					var itemCode = row.GetValueAsString("ItemCode");
					var statusDescription = row.GetValueAsString("StatusDescription");
					var statusNumber = row.GetValueAsInteger("StatusNumber");
					var solutionSubject = row.GetValueAsString("SolutionSubject");
					var solutionSymptom = row.GetValueAsString("SolutionSymptom");
					var cause = row.GetValueAsString("Cause");
					var description = row.GetValueAsString("Description");

					var serviceCallSolution = new ServiceCallSolution(request.DatabaseToWorkWith, solutionCode, itemCode, statusDescription, statusNumber, solutionSubject, solutionSymptom, cause, description);
					result.Add(serviceCallSolution);
				}
			}

			return new BaseResponse<IServiceCallSolution>(result);
		}
    }
}
