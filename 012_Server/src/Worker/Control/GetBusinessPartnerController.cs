/*
 * Loads one business partner from a company database into a transport object: a parameterized
 * query on the partner table reads header fields, the 64 property flags and the numbering series,
 * then user-defined fields, contact persons and bill/ship addresses are fetched by separate
 * queries through the same data layer. Get returns null when the card code has no row, before any
 * follow-up query runs. Database names are placed in bracketed identifiers after escaping, while
 * the card code always travels as the @CardCode parameter. Each contact person costs one extra UDF
 * query.
 */
using System.Collections.Generic;
using System.Linq;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Worker.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
	/// <summary>
	/// Implements the generic get contract for business partner requests; one instance holds one
	/// data layer, shared by its SQL helper and UDF controller.
	/// </summary>
	public class GetBusinessPartnerController : IDataGetController<BusinessPartnerInformationRequest, BusinessPartnerInformationResponse>
	{
		private readonly IDataLayerInstance _dataLayerInstance;
		private readonly SqlHelper _sqlHelper;
	    private readonly GetUdfController _getUdfController;

		/// <summary>
		/// The SQL helper and UDF controller are built on the same data layer instance, so every
		/// query of a request goes through the same data layer.
		/// </summary>
		public GetBusinessPartnerController(IDataLayerInstance dataLayerInstance)
		{
			_dataLayerInstance = dataLayerInstance;
			_sqlHelper = new SqlHelper(dataLayerInstance);
		    _getUdfController = new GetUdfController(_dataLayerInstance);
		}

		/// <summary>
		/// Runs the main query, maps the single row, then adds UDFs, contacts and addresses;
		/// returns null when the card code is not found in that database.
		/// </summary>
		public BusinessPartnerInformationResponse Get(HeaderPacket header, BusinessPartnerInformationRequest request)
		{
			BusinessPartnerTransportObject bpTransportObject = new BusinessPartnerTransportObject();

			var builder = _sqlHelper.InitializeSqlBuilder();
			
			builder.AppendFormat("SELECT ");

			builder.AppendFormat("T0.CardName               AS CardName,");
			builder.AppendFormat("T2.CntctCode              AS DefaultContactId,");
			builder.AppendFormat("T0.CardType               AS BpType,");
			builder.AppendFormat("T0.GroupCode	            AS GroupCode,");
			builder.AppendFormat("T0.Currency               AS Currency,");
			builder.AppendFormat("T0.LicTradNum             AS FederalTaxId,");
			builder.AppendFormat("T0.IntrntSite             AS Website,");
			builder.AppendFormat("T0.E_Mail                 AS Email,");
			builder.AppendFormat("T0.SlpCode                AS SalesPersonCode,");
			builder.AppendFormat("T0.Free_Text              AS Remarks,");
			builder.AppendFormat("T0.Phone1                 AS Phone1,");
			builder.AppendFormat("T0.Phone2                 AS Phone2,");
			builder.AppendFormat("T0.Fax                    AS Fax,");
            builder.AppendFormat("T0.Series                    AS Series,");

		    // Adds QryGroup1 through QryGroup64 unaliased, each with a trailing comma; the
		    // Cellular column that follows has none and closes the select list.
		    for (int i = 1; i <= 64; i++)
		    {
		        builder.AppendFormat("T0.QryGroup{0},", i);
		    }
		    
			builder.AppendFormat("T0.Cellular               AS Mobile               ");
			// The database name cannot be a parameter because it is part of an identifier, so it
			// is escaped and formatted into the brackets.
			builder.AppendFormat("FROM [{0}].dbo.OCRD T0", EscapeIdentifier(request.DatabaseToWorkWith));
			// Inner join: a partner whose group code has no group row yields no record, so Get
			// returns null.
			builder.AppendFormat("JOIN [{0}].dbo.OCRG T1 ON T0.GroupCode = T1.GroupCode", EscapeIdentifier(request.DatabaseToWorkWith));
			// LEFT JOIN keeps partners without a matching contact; the default contact is matched
			// by the name stored on the partner plus the card code, scoped to that partner.
			builder.AppendFormat("LEFT JOIN [{0}].dbo.OCPR T2 ON T0.CntctPrsn = T2.Name AND T0.CardCode = T2.CardCode", EscapeIdentifier(request.DatabaseToWorkWith));
			builder.AppendFormat("WHERE T0.CardCode = @CardCode");

			var command = new DataLayerCommand(builder.ToString());
			command.AddParameter("@CardCode", request.CardCode);

			using (IDataLayerRecord record = _dataLayerInstance.GetRecord(command))
			{
				// Returning here skips the UDF, contact and address queries entirely.
				if (!record.HasRow)
				{
					return null;
				}

				var cardName = record.GetValueAsString("CardName");
				var contactCode = record.GetValueAsInteger("DefaultContactId");
				var bpType = record.GetValueAsString("BpType");
				var groupCode = record.GetValueAsInteger("GroupCode");
				var currency = record.GetValueAsString("Currency");
				var federalTaxId = record.GetValueAsString("FederalTaxId");
				var website = record.GetValueAsString("Website");
				var email = record.GetValueAsString("Email");
				var salesPersonCode = record.GetValueAsInteger("SalesPersonCode");
				var remarks = record.GetValueAsString("Remarks");
				var phone1 = record.GetValueAsString("Phone1");
				var phone2 = record.GetValueAsString("Phone2");
				var fax = record.GetValueAsString("Fax");
			    var mobile = record.GetValueAsString("Mobile");
			    var seriesNumber = record.GetValueAsInteger("Series");

			    var properties = new Dictionary<int, bool>();

			    // Keys 1 to 64 match the column numbers, so properties[5] holds QryGroup5.
			    for (int i = 1; i <= 64; i++)
			    {
			        properties.Add(i, record.GetValueAsBoolean(string.Format("QryGroup{0}", i)));
			    }

                bpTransportObject.CardCode = request.CardCode;
                bpTransportObject.CardName = cardName;
                bpTransportObject.ContactCode = contactCode;

                // Upper-casing accepts lower-case codes; any code other than C, S or L leaves
                // BpType at the transport object's initial value.
                switch (bpType.ToUpperInvariant())
                {
                    case "C":
                        bpTransportObject.BpType = BusinessPartnerType.Customer;
                        break;
                    case "S":
                        bpTransportObject.BpType = BusinessPartnerType.Supplier;
                        break;
                    case "L":
                        bpTransportObject.BpType = BusinessPartnerType.Lead;
                        break;
                }

                bpTransportObject.Group = groupCode;
                bpTransportObject.Currency = currency;
                bpTransportObject.FederalTaxId = federalTaxId;
                bpTransportObject.Website = website;
                bpTransportObject.Email = email;
                bpTransportObject.SalespersonCode = salesPersonCode;
                bpTransportObject.Remarks = remarks;
                bpTransportObject.Phone1 = phone1;
                bpTransportObject.Phone2 = phone2;
                bpTransportObject.Fax = fax;
                bpTransportObject.Mobile = mobile;
                bpTransportObject.Database = request.DatabaseToWorkWith;
			    bpTransportObject.Properties = properties;
			    bpTransportObject.NumberingSeries.SeriesNumber = seriesNumber;
			}

		    // UDFs are looked up by table OCRD and key column CardCode; only the first value of
		    // the returned Udfs dictionary is kept, or the default when it is empty.
		    var udfExs = _getUdfController.Get(header,
		        new UdfsRequestEx(request.DatabaseToWorkWith, "OCRD", request.CardCode, "CardCode", null))
		        .Udfs.Values.FirstOrDefault();

		    bpTransportObject.UdfExs = udfExs;

			// Contacts receive the transport object itself so each contact can refer back to its
			// partner.
			bpTransportObject.Contacts = GetBusinessPartnerContactPersons(bpTransportObject, request.DatabaseToWorkWith, header);
			bpTransportObject.Address = GetBusinessPartnerAddresses(request.CardCode, request.DatabaseToWorkWith);
		    
			return new BusinessPartnerInformationResponse(request.DatabaseToWorkWith, bpTransportObject);
		}

		/// <summary>
		/// Reads bill-to and ship-to rows for the partner and classifies each against the partner's
		/// default bill-to and ship-to address names.
		/// </summary>
		private List<IAddress> GetBusinessPartnerAddresses(string cardCode, string database)
		{
			List<IAddress> result = new List<IAddress>();

			var queryBuilder = _sqlHelper.InitializeSqlBuilder();
			queryBuilder.AppendFormat("SELECT");
			queryBuilder.AppendFormat("T0.AdresType              AS AddressType,");
			queryBuilder.AppendFormat("T0.Address                AS Address,");
			queryBuilder.AppendFormat("T0.Street                 AS Street,");
			queryBuilder.AppendFormat("T0.ZipCode                AS ZipCode,");
			queryBuilder.AppendFormat("T0.City                   AS City,     ");
			queryBuilder.AppendFormat("T0.State                  AS State,");
			queryBuilder.AppendFormat("T0.Country                AS Country,");
			queryBuilder.AppendFormat("T3.BillToDef              AS BillToDef,");
			queryBuilder.AppendFormat("T3.ShipToDef              AS ShipToDef");
			queryBuilder.AppendFormat("FROM [{0}].dbo.CRD1 T0", EscapeIdentifier(database));
			// Joined back to the partner table only to read its default bill-to and ship-to names
			// on every address row.
			queryBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCRD T3 ON T0.CardCode = T3.CardCode", EscapeIdentifier(database));
			queryBuilder.AppendFormat("WHERE T0.CardCode = @CardCode");
			// Parentheses keep the OR inside the card code filter; without them ship-to rows of
			// every partner would match.
			queryBuilder.AppendFormat("AND(");
			queryBuilder.AppendFormat("T0.AdresType = 'B'");
			queryBuilder.AppendFormat("OR ");
			queryBuilder.AppendFormat("T0.AdresType = 'S')");

			var query = new DataLayerCommand(queryBuilder.ToString());
			query.AddParameter("@CardCode", cardCode);

			using (IDataLayerReader reader = _dataLayerInstance.GetRecords(query))
			{
				foreach (IDataLayerReaderRow valueSources in reader.Rows)
				{
					var street = valueSources.GetValueAsString("AddressType");
					var ship = valueSources.GetValueAsString("ShipToDef");
					var bill = valueSources.GetValueAsString("BillToDef");

					var address = valueSources.GetValueAsString("Address");

					// The default covers S rows that are the default ship-to; other S rows become
					// Shipping.
					var addressType = AddressType.ShipTo;
					switch (street.ToUpperInvariant())
					{
						// Example: with BillToDef 'Main', a B row named 'Main' is BillTo and a B
						// row named 'Branch' is Billing.
						case "B":
							if (address == bill)
							{
								addressType = AddressType.BillTo;
							}
							else
							{
								addressType = AddressType.Billing;
							}

							break;
						case "S":
							if (address != ship)
							{
								addressType = AddressType.Shipping;
							}
							break;
					}

					var Street = valueSources.GetValueAsString("Street");
					var ZipCode = valueSources.GetValueAsString("ZipCode");
					var City = valueSources.GetValueAsString("City");
					var State = valueSources.GetValueAsString("State");
					var Country = valueSources.GetValueAsString("Country");

					// The seventh, ninth and tenth arguments are always empty; the query reads
					// nothing for them.
					result.Add(new Address(addressType,
						address,
						Street,
						ZipCode,
						City,
						State,
						string.Empty,
						Country,
						string.Empty,
						""));
				}
			}

			return result;
		}

		/// <summary>
		/// Builds one transport object per contact row of the partner, each with its own UDFs,
		/// marked unchanged and linked to the partner object passed in.
		/// </summary>
		private List<IContactPersonTransportObject> GetBusinessPartnerContactPersons(
			IBusinessPartnerTransportObject bpTransportObject, string database, HeaderPacket header)
		{
			List<IContactPersonTransportObject> result = new List<IContactPersonTransportObject>();
			var queryBuilder = _sqlHelper.InitializeSqlBuilder();
			queryBuilder.AppendFormat("SELECT ");
			queryBuilder.AppendFormat("T0.CntctCode              AS ContactCode,");
			queryBuilder.AppendFormat("T0.Name                   AS ContactName,");
			queryBuilder.AppendFormat("T0.Position               AS position,");
			queryBuilder.AppendFormat("T0.Gender                 AS Gender,");
			queryBuilder.AppendFormat("T0.E_MailL                AS EmailAddress,");
			queryBuilder.AppendFormat("T0.Tel1                   AS Phone1,");
			queryBuilder.AppendFormat("T0.Tel2                   AS Phone2,");
			queryBuilder.AppendFormat("T0.Fax                    AS Fax,");
			queryBuilder.AppendFormat("T0.Cellolar               AS Mobile");
			queryBuilder.AppendFormat("FROM [{0}].dbo.OCPR T0", EscapeIdentifier(database));
			queryBuilder.AppendFormat("WHERE T0.CardCode = @CardCode");

			var query = new DataLayerCommand(queryBuilder.ToString());
			// The card code comes from the transport object, so Get must set CardCode before
			// calling this.
			query.AddParameter("@CardCode", bpTransportObject.CardCode);
			using (IDataLayerReader reader = _dataLayerInstance.GetRecords(query))
			{
				foreach (IDataLayerReaderRow valueSources in reader.Rows)
				{
					ContactPersonTransportObject contactPerson = new ContactPersonTransportObject();

					var contactCode = valueSources.GetValueAsInteger("ContactCode");
					var contactName = valueSources.GetValueAsString("ContactName");
					var position = valueSources.GetValueAsString("position");
					var gender = valueSources.GetValueAsString("Gender");

					// Any gender code other than F or M, in either case, maps to Other.
					var genderModel = Common.Model.Gender.Other;

					switch (gender.ToUpperInvariant())
					{
						case "F":
							genderModel = Common.Model.Gender.Female;
							break;
						case "M":
							genderModel = Common.Model.Gender.Male;
							break;
					}

					var email = valueSources.GetValueAsString("EmailAddress");
					var phone1 = valueSources.GetValueAsString("Phone1");
					var phone2 = valueSources.GetValueAsString("Phone2");
					var fax = valueSources.GetValueAsString("Fax");
					var mobile = valueSources.GetValueAsString("Mobile");

					// One UDF query per contact, keyed by the contact code as text against
					// OCPR.CntctCode; e.g. contact 12 is looked up as '12'.
					var udfExs = _getUdfController.Get(header,
						new UdfsRequestEx(database, "OCPR", contactCode.ToString(), "CntctCode", null))
						.Udfs.Values.FirstOrDefault();

					contactPerson.UdfExs = udfExs;
					contactPerson.Database = database;
					contactPerson.ContactCode = contactCode;
					contactPerson.CardCode = bpTransportObject.CardCode;
					contactPerson.ContactName = contactName;
					contactPerson.Position = position;
					contactPerson.Gender = genderModel;
					contactPerson.EmailAddress = email;
					contactPerson.Phone1 = phone1;
					contactPerson.Phone2 = phone2;
					contactPerson.Fax = fax;
					contactPerson.Mobile = mobile;
					// Freshly loaded, so not marked as changed.
					contactPerson.IsChanged = false;
					contactPerson.BusinessPartner = bpTransportObject;
					result.Add(contactPerson);
				}
			}

			return result;
		}

		/// <summary>
		/// Doubles ']' so the name cannot close the bracketed identifier early, e.g. a]b becomes
		/// a]]b; null stays null and formats as empty.
		/// </summary>
		private static string EscapeIdentifier(string name)
		{
			return name == null ? null : name.Replace("]", "]]");
		}
	}
}
