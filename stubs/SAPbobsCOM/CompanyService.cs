// Stand-in for SAP's DI API (SAPbobsCOM), in memory: the company service, which hands out the business
// services. The stand-in holds no items and no prices: GetItemPrice reads them from the company database
// (HANA, through the Sap.Data.Hana stand-in), as the DI API reads its company's tables.
using System;
using Sap.Data.Hana;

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

        // The price of the business partner's price list for the quantity (the caller's "full price for all quantity
        // without discount"), with the discount of the partner's special price for the item (OSPP), if any.
        public ItemPriceReturnParams GetItemPrice(ItemPriceParams itemPriceParams)
        {
            const string Sql = "SELECT T1.\"Price\", T1.\"Currency\", COALESCE(T2.\"Discount\", 0) FROM \"OCRD\" T0 " +
                "JOIN \"ITM1\" T1 ON T1.\"PriceList\" = T0.\"ListNum\" LEFT JOIN \"OSPP\" T2 ON T2.\"CardCode\" = T0.\"CardCode\" " +
                "AND T2.\"ItemCode\" = T1.\"ItemCode\" WHERE T0.\"CardCode\" = ? AND T1.\"ItemCode\" = ?";
            if (_company.DbServerType == BoDataServerTypes.dst_HANADB)
            {
                using (var connection = _company.OpenCompanyDatabase())
                using (var command = new HanaCommand(Sql, connection))
                {
                    command.Parameters.Add(new HanaParameter(null, itemPriceParams.CardCode));
                    command.Parameters.Add(new HanaParameter(null, itemPriceParams.ItemCode));

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return new ItemPriceReturnParams(reader.GetString(1), Convert.ToDouble(reader.GetValue(2)),
                                Convert.ToDouble(reader.GetValue(0)) * itemPriceParams.InventoryQuantity);
                        }
                    }
                }
            }

            throw _company.Fail(Company.NotFound, "Item '" + itemPriceParams.ItemCode + "': no matching record found");
        }

        public PathAdmin GetPathAdmin()
        {
            return new PathAdmin(_company);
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
        internal ItemPriceReturnParams(string currency, double discount, double price)
        {
            Currency = currency;
            Discount = discount;
            Price = price;
        }

        public string Currency { get; }
        public double Discount { get; }
        public double Price { get; }
    }

    // The company's folders: its attachments folder as the company database holds it.
    public class PathAdmin
    {
        private readonly Company _company;

        internal PathAdmin(Company company)
        {
            _company = company;
        }

        public string AttachmentsFolderPath => _company.AttachMentPath;
    }
}
