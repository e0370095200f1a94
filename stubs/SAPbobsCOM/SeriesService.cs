// Stand-in for SAP's DI API (SAPbobsCOM), in memory: the numbering series service. The stand-in's company
// holds no numbering series: a document has none, and asking for its default series fails with the reason.
using System.Collections.Generic;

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
                default:
                    throw _company.Fail(Company.InvalidValue, "Data interface " + dataInterface + " is not held by the stand-in");
            }
        }

        public SeriesCollection GetDocumentSeries(DocumentTypeParams documentTypeParams)
        {
            return new SeriesCollection(new List<SeriesParams>());
        }

        public SeriesParams GetDefaultSeries(DocumentTypeParams documentTypeParams)
        {
            throw _company.Fail(Company.NotFound, "Document " + documentTypeParams.Document + " "
                + documentTypeParams.DocumentSubType + ": no numbering series found");
        }
    }

    public class DocumentTypeParams
    {
        public string Document { get; set; }
        public string DocumentSubType { get; set; }
    }

    public class SeriesParams
    {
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
