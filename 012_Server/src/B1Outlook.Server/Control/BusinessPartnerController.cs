/*
 * Reads and writes SAP Business One business partners for B1Outlook. Add and update resolve
 * connection information for the requested database and hand the transport object to the DI API
 * worker singleton. Reads go straight to SQL: GetBusinessPartnerInformation queries the partner's
 * OCRD row with its user-defined fields, then calls the two private helpers for contact persons
 * (OCPR) and default billing and shipping addresses (CRD1), and packs everything into one
 * response. Every query names the target database as a bracketed identifier through
 * EscapeIdentifier and passes the card code as a parameter.
 */
using B1Connector.Shared.Control;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using Elderix.Utilities;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using System;
using System.Collections.Generic;

namespace B1Outlook.Server.Control {
	public class BusinessPartnerController {

		/// <summary>
		/// Adds a new Business Partner to the specified SAP database.
		/// </summary>
		/// <param name="headerPacket"> Header of the packet. </param>
		/// <param name="request"> Request data packet. </param>
		/// <returns> Response data packet. </returns>
		public static NewBusinessPartnerResponse AddNewBusinessPartner(HeaderPacket headerPacket, NewBusinessPartnerRequest request) {
			// Connection details depend on both the caller's header and the chosen database, so
			// one header can target different company databases.
			var connectionInformation = B1Connector.Shared.Control.SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, request.DataBase);
			// The card code in the response is the value returned by this DI API worker call, not
			// one taken from the request.
			var cardCode = DiApiWorkerController.Instance.AddBusinessPartner(connectionInformation, request.BusinessPartnerTransportObject);
			return new NewBusinessPartnerResponse(request.DataBase, cardCode, request.CallBackIdentificationObject);
		}

		/// <summary>
		/// Retrieves Business Partner information from SAP.
		/// </summary>
		/// <param name="apiKey"> API Key. </param>
		/// <param name="request"> Request data for B1Outlook.</param>
		/// <returns> Data for B1Outlook. </returns>
		public static BusinessPartnerInformationResponse GetBusinessPartnerInformation(string apiKey, BusinessPartnerInformationRequest request) {
			// Created before the query so the contact and address lookups further down can fill
			// it; it is returned only when the partner row exists.
			var businessPartnerTransportObject = new BusinessPartnerTransportObject();

			var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);

			// Starts empty and is filled by GetUdfSqlForDbAndTable with the OCRD UDF definitions;
			// the same dictionary later drives reading those columns back from the record.
			var udfDictionary = new Dictionary<string, UdfValue>();
			var udfsql = UdfController.GetUdfSqlForDbAndTable(dataLayer, request.DataBase, "OCRD", udfDictionary, false, "T0");

			// Database names are spliced into the SQL text rather than bound as parameters, so
			// they are escaped for use inside square brackets.
			var database = EscapeIdentifier(request.DataBase);

			var sql = new SqlBuilder();
			sql.AppendFormat("SELECT ");
			sql.AppendFormat("T0.CardName               AS CardName,");
			// The UDF column fragment is inserted into the select list between fixed columns; the
			// loop below reads its columns back as U_<Alias> and U_<Alias>_RELATEDVALUE.
			sql.AppendFormat(udfsql);
			sql.AppendFormat("T0.CntctPrsn              AS DefaultContactName,");
			sql.AppendFormat("T2.CntctCode              AS DefaultContactId,");
			sql.AppendFormat("T0.CardType               AS BpType,");
			sql.AppendFormat("T0.GroupCode	            AS GroupCode,");
			sql.AppendFormat("T0.Currency               AS Currency,");
			sql.AppendFormat("T0.LicTradNum             AS FederalTaxId,");
			sql.AppendFormat("T0.IntrntSite             AS Website,");
			sql.AppendFormat("T0.E_Mail                 AS Email,");
			sql.AppendFormat("T0.SlpCode                AS SalesPersonCode,");
			sql.AppendFormat("T0.Free_Text              AS Remarks,");
			sql.AppendFormat("T0.Phone1                 AS Phone1,");
			sql.AppendFormat("T0.Phone2                 AS Phone2,");
			sql.AppendFormat("T0.Fax                    AS Fax,");
			sql.AppendFormat("T0.Cellular               AS Mobile               ");

			sql.AppendFormat("FROM [{0}].dbo.OCRD T0", database);
			// Inner join: a partner whose GroupCode has no OCRG row yields no record, and the
			// method then returns null.
			sql.AppendFormat("JOIN [{0}].dbo.OCRG T1 ON T0.GroupCode = T1.GroupCode", database);
			// The default contact's id is found by matching OCRD.CntctPrsn to a contact name under
			// the same card; the left join keeps the partner row even when no such contact exists.
			sql.AppendFormat("LEFT JOIN [{0}].dbo.OCPR T2 ON T0.CntctPrsn = T2.Name AND T0.CardCode = T2.CardCode", database);
			sql.AppendFormat("WHERE T0.CardCode = @CardCode");

			var command = new DataLayerCommand(sql.ToString());
			// The card code is a bound parameter, so its value never becomes part of the SQL text.
			command.AddParameter("@CardCode", request.BusinessPartnerRequestInfo.CardCode);
			using (var reader = dataLayer.GetRecord(command)) {
				// No matching partner: null is returned before any contact or address query runs,
				// so callers must handle a null response.
				if (!reader.HasRow) {
					return null;
				}

				var cardName = reader.GetValueAsString("CardName");
				var defaultContactName = reader.GetValueAsString("DefaultContactName");
				var defaultContactId = reader.GetValueAsInteger("DefaultContactId");
				var type = reader.GetValueAsString("BpType");
				var groupCode = reader.GetValueAsInteger("GroupCode");
				var currency = reader.GetValueAsString("Currency");
				var federalTaxId = reader.GetValueAsString("FederalTaxId");
				var website = reader.GetValueAsString("Website");
				var email = reader.GetValueAsString("Email");
				var salesPersonCode = reader.GetValueAsInteger("SalesPersonCode");
				var remarks = reader.GetValueAsString("Remarks");
				var phone1 = reader.GetValueAsString("Phone1");
				var phone2 = reader.GetValueAsString("Phone2");
				var fax = reader.GetValueAsString("Fax");
				var mobile = reader.GetValueAsString("Mobile");

				var udfValues = new List<UdfValue>();
				// Each UDF definition is cloned and the clone receives this record's value, read
				// with the accessor matching its UdfType; Alpha and LinkedSystemObject both read
				// as strings.
				foreach (var udf in udfDictionary) {
					var newvalue = udf.Value.Clone();
					var key = "U_" + udf.Value.Alias;

					switch (udf.Value.Type) {
					case UdfType.Alpha:
					case UdfType.LinkedSystemObject:
						newvalue.ValueAsString = reader.GetValueAsString(key);
						break;
					case UdfType.Integer:
						newvalue.ValueAsInteger = reader.GetValueAsInteger(key);
						break;
					case UdfType.Float:
						newvalue.ValueAsDouble = reader.GetValueAsDouble(key);
						break;
					case UdfType.DateTime:
						newvalue.ValueAsDateTime = reader.GetValueAsDateTime(key);
						break;
					// A UDF type outside the handled set aborts the whole request with an
					// exception rather than skipping that field.
					default:
						throw new ArgumentOutOfRangeException();
					}

					// Every UDF, whatever its type, also gets a display value from its companion
					// column; for alias Region the reads are U_Region and U_Region_RELATEDVALUE.
					newvalue.RelatedTableDisplayValue = reader.GetValueAsString(key + "_RELATEDVALUE");
					udfValues.Add(newvalue);
				}

				businessPartnerTransportObject.CardCode = request.BusinessPartnerRequestInfo.CardCode;
				businessPartnerTransportObject.CardName = cardName;
				businessPartnerTransportObject.ContactCode = defaultContactId;
				businessPartnerTransportObject.DefaultContactName = defaultContactName;
				// CardType codes map C to Customer, L to Lead and S to Vendor; any other code
				// leaves Type at the transport object's default.
				switch (type.ToUpperInvariant()) {
				case "C":
					businessPartnerTransportObject.Type = BusinessPartnerType.Customer;
					break;
				case "L":
					businessPartnerTransportObject.Type = BusinessPartnerType.Lead;
					break;
				case "S":
					businessPartnerTransportObject.Type = BusinessPartnerType.Vendor;
					break;
				}
				businessPartnerTransportObject.Group = groupCode;
				businessPartnerTransportObject.Currency = currency;
				businessPartnerTransportObject.FederalTaxId = federalTaxId;
				businessPartnerTransportObject.Website = website;
				businessPartnerTransportObject.Email = email;
				businessPartnerTransportObject.SalespersonCode = salesPersonCode;
				businessPartnerTransportObject.Remarks = remarks;
				businessPartnerTransportObject.Phone1 = phone1;
				businessPartnerTransportObject.Phone2 = phone2;
				businessPartnerTransportObject.Fax = fax;
				businessPartnerTransportObject.Mobile = mobile;
				businessPartnerTransportObject.UdfValues = udfValues;
				businessPartnerTransportObject.DataBase = request.DataBase;
			}

			// Runs after the reader is disposed; the contact lookup receives the card name from
			// the main query so each contact carries it.
			businessPartnerTransportObject.Contacts = GetBusinessPartnerContactPersons(apiKey, businessPartnerTransportObject.CardCode, businessPartnerTransportObject.CardName, request.DataBase);
			businessPartnerTransportObject.Address = GetBusinessPartnerAddresses(apiKey, request.BusinessPartnerRequestInfo.CardCode, request.DataBase);

			return new BusinessPartnerInformationResponse(request.DataBase, businessPartnerTransportObject, request.CallBackIdentificationObject);
		}

		/// <summary>
		/// Returns the partner's default addresses, those CRD1 rows whose name equals
		/// OCRD.BillToDef or ShipToDef for their type, and pads the list so at least one Billing
		/// and one Shipping entry is always present.
		/// </summary>
		private static List<Address> GetBusinessPartnerAddresses(string apikey, string cardCode, string database) {
			var addresses = new List<Address>();

			var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
			var sql = new SqlBuilder();
			var hasBilling = false;
			var hasShipping = false;
			var escapedDatabase = EscapeIdentifier(database);

			sql.AppendFormat("SELECT");
			sql.AppendFormat("T0.AdresType              AS AddressType,");
			sql.AppendFormat("T0.Address                AS Address,");
			sql.AppendFormat("T0.Street                 AS Street,");
			sql.AppendFormat("T0.ZipCode                AS ZipCode,");
			sql.AppendFormat("T0.City                   AS City,     ");
			sql.AppendFormat("T0.State                  AS State,");
			sql.AppendFormat("T0.Country                AS Country");

			sql.AppendFormat("FROM [{0}].dbo.CRD1 T0", escapedDatabase);
			sql.AppendFormat("LEFT JOIN [{0}].dbo.OCRD T3 ON T0.CardCode = T3.CardCode", escapedDatabase);
			sql.AppendFormat("WHERE T0.CardCode = @CardCode");
			sql.AppendFormat("AND(");
			// AND binds tighter than OR, so each address type is compared only with its own
			// default name, and the outer parentheses keep the OR under the CardCode filter.
			sql.AppendFormat("T0.AdresType = 'B' AND T0.Address = T3.BillToDef");
			sql.AppendFormat("OR ");
			sql.AppendFormat("T0.AdresType = 'S' AND T0.Address = T3.ShipToDef )");

			var command = new DataLayerCommand(sql.ToString());
			command.AddParameter("@CardCode", cardCode);
			using (var reader = dataLayer.GetRecords(command)) {
				foreach (var row in reader.Rows) {
					var addressType = row.GetValueAsString("AddressType");

					// Rows start as Billing and only S switches to Shipping; an AdresType other
					// than B or S stays Billing but does not set hasBilling, so an empty Billing
					// placeholder is still added.
					var type = AddressType.Billing;
					switch (addressType.ToUpperInvariant()) {
					case "S":
						type = AddressType.Shipping;
						hasShipping = true;
						break;
					case "B":
						hasBilling = true;
						break;
					}

					var address = row.GetValueAsString("Address");
					var street = row.GetValueAsString("Street");
					var zipCode = row.GetValueAsString("ZipCode");
					var city = row.GetValueAsString("City");
					var state = row.GetValueAsString("State");
					var county = row.GetValueAsString("Country");

					addresses.Add(new Address(type, address, street, zipCode, city, state, string.Empty, county, string.Empty));
				}
			}

			// With only a default shipping address found, the result is that shipping entry
			// followed by an empty Billing entry.
			if (!hasBilling) {
				addresses.Add(new Address(AddressType.Billing, string.Empty, string.Empty, string.Empty,
											string.Empty, string.Empty, string.Empty, string.Empty, string.Empty));
			}
			if (!hasShipping) {
				addresses.Add(new Address(AddressType.Shipping, string.Empty, string.Empty, string.Empty,
											string.Empty, string.Empty, string.Empty, string.Empty, string.Empty));
			}

			return addresses;
		}

		/// <summary>
		/// Loads every contact person under the card from OCPR with its UDF values, stamping each
		/// with the database, card code and card name passed in.
		/// </summary>
		private static List<ContactPersonTransportObject> GetBusinessPartnerContactPersons(string apikey, string cardCode, string cardName, string database) {
			var contactPersonTransportObjects = new List<ContactPersonTransportObject>();

			var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);

			var udfDictionary = new Dictionary<string, UdfValue>();
			var udfsql = UdfController.GetUdfSqlForDbAndTable(dataLayer, database, "OCPR", udfDictionary, false, "T0");

			var sql = new SqlBuilder();
			sql.AppendFormat("SELECT ");
			sql.AppendFormat("T0.CntctCode              AS ContactCode,");
			sql.AppendFormat(udfsql);
			sql.AppendFormat("T0.Name                   AS ContactName,");
			sql.AppendFormat("T0.Position               AS position,");
			sql.AppendFormat("T0.Gender                 AS Gender,");
			// Read as a fixed column apart from the UDF fragment, so the query needs this field to
			// exist in OCPR.
			sql.AppendFormat("T0.U_BOY_F3_LINKEDIN      AS LinkedInId,");
			sql.AppendFormat("T0.E_MailL                AS EmailAddress,");
			sql.AppendFormat("T0.Tel1                   AS Phone1,");
			sql.AppendFormat("T0.Tel2                   AS Phone2,");
			sql.AppendFormat("T0.Fax                    AS Fax,");
			sql.AppendFormat("T0.Cellolar               AS Mobile");
			sql.AppendFormat("FROM [{0}].dbo.OCPR T0", EscapeIdentifier(database));
			sql.AppendFormat("WHERE T0.CardCode = @CardCode");

			var command = new DataLayerCommand(sql.ToString());
			command.AddParameter("@CardCode", cardCode);
			using (var reader = dataLayer.GetRecords(command)) {
				foreach (var row in reader.Rows) {
					var contactPersonTransportObject = new ContactPersonTransportObject();

					int contactCode = row.GetValueAsInteger("ContactCode");
					string contactName = row.GetValueAsString("ContactName");
					string position = row.GetValueAsString("position");

					string gender = row.GetValueAsString("Gender");
					var contactGender = Gender.NoGender;
					// Gender codes M and F map to Male and Female; any other value, including an
					// empty string, stays NoGender.
					switch (gender.ToUpperInvariant())
					{
						case "M":
							contactGender = Gender.Male;
							break;
						case "F":
							contactGender = Gender.Female;
							break;
					}

					string linkedInId = row.GetValueAsString("LinkedInId");
					string emailAddress = row.GetValueAsString("EmailAddress");
					string phone1 = row.GetValueAsString("Phone1");
					string phone2 = row.GetValueAsString("Phone2");
					string fax = row.GetValueAsString("Fax");
					string mobile = row.GetValueAsString("Mobile");

					var udfValues = new List<UdfValue>();
					// Same UDF read as in GetBusinessPartnerInformation, repeated for each contact
					// row against the OCPR definitions.
					foreach (var udf in udfDictionary) {
						var newvalue = udf.Value.Clone();
						var key = "U_" + udf.Value.Alias;

						switch (udf.Value.Type) {
						case UdfType.Alpha:
						case UdfType.LinkedSystemObject:
							newvalue.ValueAsString = row.GetValueAsString(key);
							break;
						case UdfType.Integer:
							newvalue.ValueAsInteger = row.GetValueAsInteger(key);
							break;
						case UdfType.Float:
							newvalue.ValueAsDouble = row.GetValueAsDouble(key);
							break;
						case UdfType.DateTime:
							newvalue.ValueAsDateTime = row.GetValueAsDateTime(key);
							break;
						default:
							throw new ArgumentOutOfRangeException();
						}

						newvalue.RelatedTableDisplayValue = row.GetValueAsString(key + "_RELATEDVALUE");
						udfValues.Add(newvalue);
					}

					contactPersonTransportObject.DataBase = database;
					contactPersonTransportObject.CardCode = cardCode;
					contactPersonTransportObject.CardName = cardName;

					contactPersonTransportObject.ContactCode = contactCode;
					contactPersonTransportObject.ContactName = contactName;
					contactPersonTransportObject.Position = position;
					contactPersonTransportObject.Gender = contactGender;
					contactPersonTransportObject.LinkedInId = linkedInId;
					contactPersonTransportObject.EmailAddress = emailAddress;
					contactPersonTransportObject.Phone1 = phone1;
					contactPersonTransportObject.Phone2 = phone2;
					contactPersonTransportObject.Fax = fax;
					contactPersonTransportObject.Mobile = mobile;
					contactPersonTransportObject.UdfValues = udfValues;

					contactPersonTransportObjects.Add(contactPersonTransportObject);
				}
			}

			return contactPersonTransportObjects;
		}

		/// <summary>
		/// Passes the transport object to the DI API worker and echoes its CardCode, the database
		/// and the callback object; nothing is read back from SAP.
		/// </summary>
		internal static UpdateBusinessPartnerResponse BpUpdateController(HeaderPacket headerPacket, BpUpdateRequest request) {
			var connectionInformation = B1Connector.Shared.Control.SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, request.DataBase);
			DiApiWorkerController.Instance.UpdateBusinessPartner(connectionInformation, request.BusinessPartnerTransportObject);
			
			return new UpdateBusinessPartnerResponse(request.BusinessPartnerTransportObject.CardCode, request.DataBase, request.CallBackIdentificationObject);
		}

		/// <summary>
		/// Doubles each closing bracket so the name stays one bracketed identifier, so Sales]DB
		/// becomes Sales]]DB; null passes through as null.
		/// </summary>
		private static string EscapeIdentifier(string name) {
			return name == null ? null : name.Replace("]", "]]");
		}
	}
}
