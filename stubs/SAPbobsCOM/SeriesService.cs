// Stand-in for SAP's DI API (SAPbobsCOM): the numbering series service. As the DI API does, it reads the series
// from the company database (NNM1, defaults in ONNM), here the HANA stand-in; a document type without a default
// series fails with the reason.
using System;
using System.Collections.Generic;
using Sap.Data.Hana;

namespace SAPbobsCOM
{
    public interface ISeriesService
    {
        object GetDataInterface(SeriesServiceDataInterfaces dataInterface);
    }

    public class SeriesService : ISeriesService
    {
        private readonly Company _company;

        internal SeriesService(Company company)
        {
            _company = company;
        }

        public object GetDataInterface(SeriesServiceDataInterfaces dataInterface)
        {
            switch (dataInterface)
            {
                case SeriesServiceDataInterfaces.ssdiDocumentTypeParams:
                    return new DocumentTypeParams();
                // Only the document type parameters are handed out; any other data interface
                // throws here, where the DI API returns the matching data object.
                default:
                    throw _company.Fail(Company.InvalidValue, "Data interface " + dataInterface + " is not held by the stand-in");
            }
        }

        public SeriesCollection GetDocumentSeries(DocumentTypeParams documentTypeParams)
        {
            var series = new List<SeriesParams>();
            foreach (var row in Read("SELECT \"Series\", \"SeriesName\", \"GroupCode\" FROM \"NNM1\" WHERE \"ObjectCode\" = ? AND \"DocSubType\" = ? ORDER BY \"Series\"", documentTypeParams))
            {
                series.Add(new SeriesParams(Convert.ToInt32(row[0]), Convert.ToString(row[1]), (BoSeriesGroupEnum)Convert.ToInt32(row[2])));
            }

            return new SeriesCollection(series);
        }

        public SeriesParams GetDefaultSeries(DocumentTypeParams documentTypeParams)
        {
            foreach (var row in Read("SELECT \"DfltSeries\" FROM \"ONNM\" WHERE \"ObjectCode\" = ? AND \"DocSubType\" = ?", documentTypeParams))
            {
                return new SeriesParams(Convert.ToInt32(row[0]), null, 0);
            }

            throw _company.Fail(Company.NotFound, "Document " + documentTypeParams.Document + " "
                + documentTypeParams.DocumentSubType + ": no numbering series found");
        }

        // The rows for the document type (its sub type "--" when none is given) from the company database.
        private List<object[]> Read(string sql, DocumentTypeParams documentTypeParams)
        {
            var rows = new List<object[]>();
            using (var connection = _company.OpenCompanyDatabase())
            {
                var command = new HanaCommand(sql, connection);
                command.Parameters.Add(new HanaParameter("ObjectCode", documentTypeParams.Document));
                command.Parameters.Add(new HanaParameter("DocSubType", documentTypeParams.DocumentSubType ?? "--"));
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
            }

            return rows;
        }
    }

    public class DocumentTypeParams
    {
        public string Document { get; set; }
        public string DocumentSubType { get; set; }
    }

    public class SeriesParams
    {
        internal SeriesParams(int series, string name, BoSeriesGroupEnum groupCode)
        {
            Series = series;
            Name = name;
            GroupCode = groupCode;
        }

        public int Series { get; }
        public string Name { get; }
        public BoSeriesGroupEnum GroupCode { get; }
    }

    public class SeriesCollection
    {
        private readonly List<SeriesParams> _series;

        internal SeriesCollection(List<SeriesParams> series)
        {
            _series = series;
        }

        public int Count => _series.Count;

        public SeriesParams Item(int index) => _series[index];
    }
}
