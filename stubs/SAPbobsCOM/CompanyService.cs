// Stand-in for SAP's DI API (SAPbobsCOM), in memory: the company service, which hands out the business
// services. The stand-in holds no items and no prices, so GetItemPrice fails with the reason.
using System;

namespace SAPbobsCOM
{
    public class CompanyService
    {
        private readonly Company _company;

        internal CompanyService(Company company)
        {
            _company = company;
        }

        public object GetBusinessService(ServiceTypes serviceType)
        {
            switch (serviceType)
            {
                case ServiceTypes.ActivitiesService:
                    return new ActivitiesService(_company);
                case ServiceTypes.SeriesService:
                    return new SeriesService(_company);
                default:
                    throw _company.Fail(Company.InvalidValue, "Service " + serviceType + " is not held by the stand-in");
            }
        }

        public object GetDataInterface(CompanyServiceDataInterfaces dataInterface)
        {
            switch (dataInterface)
            {
                case CompanyServiceDataInterfaces.csdiItemPriceParams:
                    return new ItemPriceParams();
                default:
                    throw _company.Fail(Company.InvalidValue, "Data interface " + dataInterface + " is not held by the stand-in");
            }
        }

        public ItemPriceReturnParams GetItemPrice(ItemPriceParams itemPriceParams)
        {
            throw _company.Fail(Company.NotFound, "Item '" + itemPriceParams.ItemCode + "': no matching record found");
        }

        public PathAdmin GetPathAdmin()
        {
            return new PathAdmin();
        }
    }

    public class ItemPriceParams
    {
        public string CardCode { get; set; }
        public string ItemCode { get; set; }
        public DateTime Date { get; set; }
        public double InventoryQuantity { get; set; }
    }

    public class ItemPriceReturnParams
    {
        public string Currency { get; }
        public double Discount { get; }
        public double Price { get; }
    }

    // No attachments folder is set up in the stand-in's company.
    public class PathAdmin
    {
        public string AttachmentsFolderPath => string.Empty;
    }
}
