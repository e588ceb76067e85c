/*
 * Wraps the Authorize.Net payment gateway for two integration styles that share one object. For
 * SIM, callers fill the properties and call BuildSIMUrl, which stamps a timestamp, computes an
 * HMAC-MD5 fingerprint and returns a gateway url carrying the order fields. SimResponseReader
 * later reads what the gateway posts back to the site. For AIM, SubmitTransaction runs
 * ValidateData, posts the fields produced by BuildAIMUrl, and hands the comma-delimited reply to
 * ReadStream, which fills the response properties. The instance keeps both request fields and
 * parsed results, and the two are never reset, so its state reflects every call made on it so far.
 */
using System;
using System.IO;
using System.Drawing;
using System.Net;
using System.Text;
using System.Security.Cryptography;
using System.Web;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Configuration;


namespace Pelmero.Ecommerce {
	/// <summary>
	/// Holds one transaction's request fields and, after BuildSIMUrl or SubmitTransaction, the
	/// values that came back. Nothing is cleared between calls: ReadStream overwrites fields such
	/// as TransactionId and AuthorizationCode with reply values, so reusing an instance for a
	/// follow-up transaction carries those values into the next request.
	/// </summary>
	public class AuthorizeNet{
		#region "Enums"
		/// <summary>
		/// Fixed through the constructor. SubmitTransaction throws for SIM, while BuildSIMUrl never
		/// looks at this value, so a SIM url can be built from either kind of instance.
		/// </summary>
		public enum GatewayTypes{
			SIM, // Simple Integration Method (Using HTTP Posting)
			AIM, // Advanced Integration Method (Quick Direct Response)
		}

		/// <summary>
		/// Selects the branch BuildAIMUrl writes, either card fields or bank fields, and the group
		/// of required fields ValidateData checks.
		/// </summary>
		public enum TransMethod {
			CC, // Credit Card
			ECHECK // Electronic Check
		}

		/// <summary>
		/// Each name is written verbatim as the x_type value by both url builders. ValidateData
		/// additionally requires TransactionId for CREDIT, VOID and PRIOR_AUTH_CAPTURE, and
		/// AuthorizationCode for CAPTURE_ONLY.
		/// </summary>
		public enum TransType {
			AUTH_CAPTURE,
			AUTH_ONLY,
			CAPTURE_ONLY,
			CREDIT,
			VOID,
			PRIOR_AUTH_CAPTURE
		}

		/// <summary>
		/// Only BuildSIMUrl reads this, sending the name as x_Receipt_Link_Method; the constructor
		/// defaults to POST.
		/// </summary>
		public enum ReceiptLinkMethods {
			LINK,
			POST,
			GET
		}

		/// <summary>
		/// Only read for ECHECK; BuildAIMUrl writes CHECKING for CHECKING and SAVINGS for any other
		/// value.
		/// </summary>
		public enum BankAccType {
			CHECKING,
			SAVINGS
		}

		public enum OrganizationTypes {
			Business,
			Individual
		}

		/// <summary>
		/// Thrown by ValidateData when ThrowExceptionOnValidation is true. It carries the name of
		/// the first failing field and a suggestion made of a fixed text for the code plus the
		/// caller's extra advice.
		/// </summary>
		public class AuthorizeNetException : Exception {
			/// <summary>
			/// Enum to describe exceptions that can occure when setting the fields programmatically.
			/// This is going to be used with all the fields that are offered by Authorize.Net
			/// </summary>
			public enum ExceptionCode {
				GeneralRequiredFieldMissing,  // Missing a required field (not specific to a certain transaction type or special implementation
				WellsFargoRequiredFieldMissing, // Missing a field that the Wells Fargo implementation requests
				BillRequiredFieldMissing, // Missing a required field from the billing info
				ReTransactionFieldMissing,  // Missing a required field for a recurring transaction
				FormattingError, // Field formatting error
				InvalidField // Value for field is not a valid / allowed value
			}

			/// <summary>
			/// Indexed by the numeric ExceptionCode value, so its entries must stay in the enum's
			/// declaration order; a new code needs a text here and a suggestion in Suggestions, or
			/// the lookups in the constructor go past the end.
			/// </summary>
			private static string[] codeTexts = {
													"A general required field is missing.",
													"A field required by the WellsFargo implementation is missing.",
													"A field from the billing information is missing.",
													"A field required by a transaction based on a previous transaction is missing.",
													"A formatting error occured in one of the fields.",
													"One or more fields has an invalid value."
												};
			/// <summary>
			/// Parallel to codeTexts: one entry per ExceptionCode, in the same order.
			/// </summary>
			private static string[] Suggestions = {  
													  "Make sure that all fields are filled in.",
													  "Make sure that the OrganizationType is set and either one of CustomerTaxID or the DrivingLicense information are set.",
													  "Make sure that the first and last name are set as well as all the address information.",
													  "Make sure that the transaction ID and/or the authorization code from a previous transaction are set.",
													  "Make sure all fields contain only letters and numbers and no special characters.",
													  "Check the fields with predefined values to match a valid value."
												  };

			private ExceptionCode code;
			private string codeText;
			private string field;
			private string suggestion;
			
			/// <summary>
			/// The IsDefined guard keeps a cast integer such as (ExceptionCode)9 from reaching the
			/// array lookups below, where it would raise IndexOutOfRangeException instead of this
			/// message.
			/// </summary>
			public AuthorizeNetException(ExceptionCode code, string field, string additionalSuggestion) {
				if(!Enum.IsDefined(typeof(AuthorizeNetException.ExceptionCode), code))
					throw new ApplicationException("An error occured while creating the AuthorizeNetException object: code doesn't exist");
				this.code = code;
				this.field = field;
				// The separator is always added, so an empty additionalSuggestion leaves the
				// suggestion ending in a trailing dash, for example "Make sure that all fields are
				// filled in. - ".
				this.suggestion = AuthorizeNetException.Suggestions[(int)this.code] + " - " + additionalSuggestion;
				this.codeText = AuthorizeNetException.codeTexts[(int)this.code];
			}

			// Overriden message view
			public override string Message {
				get {
					// Replaces the base message entirely with three lines joined by
					// Environment.NewLine: the code text, the field name and the combined
					// suggestion.
					return "Exception Code: " + this.codeText + Environment.NewLine +
						   "Field that generated the exception: " + this.field + Environment.NewLine +
				           "Suggestion to fix the exception: " + this.suggestion;
				}
			}

			public string CodeText {
				get { return codeText; }
			}

			public string Field {
				get { return this.field; }
			}

			public string Suggestion {
				get { return this.suggestion; }
			}
		} // class AuthorizeNetException

		#endregion
		#region SIM Response class
		/// <summary>
		/// Takes a snapshot of the fields the gateway posts back to a SIM receipt page, all read
		/// from one HttpRequest in the constructor. The values never change afterwards.
		/// Authenticity is checked through IsHashValid, which needs HashKey and LoginID to be
		/// assigned first.
		/// </summary>
		public class SimResponseReader {
			/// <summary>
			/// The UTC moment this reader was built, not a time reported by the gateway.
			/// </summary>
			private	DateTime _transactionTime;

			string x_response_code;
			string x_response_subcode;
			string x_response_reason_code;
			string x_response_reason_text;
			string x_auth_code;
			string x_avs_code;
			string x_trans_id;
			string x_invoice_num;
			string x_description;
			string x_amount;
			string x_method;
			string x_type;
			string x_cust_id;
			string x_first_name;
			string x_last_name;
			string x_company;
			string x_address;
			string x_city;
			string x_state;
			string x_zip;
			string x_country;
			string x_phone;
			string x_fax;
			string x_email;
			string x_ship_to_first_name;
			string x_ship_to_last_name;
			string x_ship_to_company;
			string x_ship_to_address;
			string x_ship_to_city;
			string x_ship_to_state;
			string x_ship_to_zip;
			string x_ship_to_country;
			string x_tax;
			string x_duty;
			string x_freight;
			string x_tax_exempt;
			string x_po_num;
			string x_MD5_Hash;
			string x_cvv2_resp_code;
			string x_cavv_response;

			/// <summary>
			/// Both start empty and both are hashed by CalculateHash. Until they are assigned,
			/// IsHashValid compares the received hash against a digest of only the transaction id
			/// and the amount.
			/// </summary>
			private string _hashKey = "";
			private string _loginID = "";

			/// <summary>
			/// Default contructor.
			/// Assign all values to their corresponding variables
			/// </summary>
			public SimResponseReader(HttpRequest request){
				// Assign current time of transaction
				this._transactionTime = DateTime.UtcNow;

				// The HttpRequest indexer searches the query string, form, cookies and server
				// variables in turn. A missing key yields null, which is stored as an empty
				// string, so every property of this reader returns a non-null string.
				x_response_code                = (request["x_response_code"] != null ? request["x_response_code"] : "");
				x_response_reason_code         = (request["x_response_reason_code"] != null ? request["x_response_reason_code"] : "");
				x_response_subcode             = (request["x_response_subcode"] != null ? request["x_response_subcode"] : "");
				x_response_reason_text         = (request["x_response_reason_text"] != null ? request["x_response_reason_text"] : "");
				x_auth_code                    = (request["x_auth_code"] != null ? request["x_auth_code"] : "");
				x_avs_code                     = (request["x_avs_code"] != null ? request["x_avs_code"] : "");
				x_trans_id                     = (request["x_trans_id"] != null ? request["x_trans_id"] : "");
				x_invoice_num                  = (request["x_invoice_num"] != null ? request["x_invoice_num"] : "");
				x_description                  = (request["x_description"] != null ? request["x_description"] : "");
				x_amount                       = (request["x_amount"] != null ? request["x_amount"] : "");
				x_method                       = (request["x_method"] != null ? request["x_method"] : "");
				x_type                         = (request["x_type"] != null ? request["x_type"] : "");
				x_cust_id                      = (request["x_cust_id"] != null ? request["x_cust_id"] : "");
				x_first_name                   = (request["x_first_name"] != null ? request["x_first_name"] : "");
				x_last_name                    = (request["x_last_name"] != null ? request["x_last_name"] : "");
				x_company                      = (request["x_company"] != null ? request["x_company"] : "");
				x_address                      = (request["x_address"] != null ? request["x_address"] : "");
				x_city                         = (request["x_city"] != null ? request["x_city"] : "");
				x_state                        = (request["x_state"] != null ? request["x_state"] : "");
				x_zip                          = (request["x_zip"] != null ? request["x_zip"] : "");
				x_country                      = (request["x_country"] != null ? request["x_country"] : "");
				x_phone                        = (request["x_phone"] != null ? request["x_phone"] : "");
				x_fax                          = (request["x_fax"] != null ? request["x_fax"] : "");
				x_email                        = (request["x_email"] != null ? request["x_email"] : "");

				x_ship_to_first_name           = (request["x_ship_to_first_name"] != null ? request["x_ship_to_first_name"] : "");
				x_ship_to_last_name            = (request["x_ship_to_last_name"] != null ? request["x_ship_to_last_name"] : "");
				x_ship_to_company              = (request["x_ship_to_company"] != null ? request["x_ship_to_company"] : "");
				x_ship_to_address              = (request["x_ship_to_address"] != null ? request["x_ship_to_address"] : "");
				x_ship_to_city                 = (request["x_ship_to_city"] != null ? request["x_ship_to_city"] : "");
				x_ship_to_state                = (request["x_ship_to_state"] != null ? request["x_ship_to_state"] : "");
				x_ship_to_zip                  = (request["x_ship_to_zip"] != null ? request["x_ship_to_zip"] : "");
				x_ship_to_country			   = (request["x_ship_to_country"] != null ? request["x_ship_to_country"] : "");
				x_tax                          = (request["x_tax"] != null ? request["x_tax"] : "");
				x_duty                         = (request["x_duty"] != null ? request["x_duty"] : "");
				x_freight                      = (request["x_freight"] != null ? request["x_freight"] : "");
				x_tax_exempt                   = (request["x_tax_exempt"] != null ? request["x_tax_exempt"] : "");
				x_po_num                       = (request["x_po_num"] != null ? request["x_po_num"] : "");
				// Stored as received; IsHashValid upper-cases it before comparing, so the
				// gateway's hash matches in either letter case.
				x_MD5_Hash                     = (request["x_MD5_Hash"] != null ? request["x_MD5_Hash"] : "");
				x_cvv2_resp_code							 = (request["x_cvv2_resp_code"] != null ? request["x_cvv2_resp_code"] : "");
				x_cavv_response				         = (request["x_cavv_response"] != null ? request["x_cavv_response"] : "");
			}

			/// <summary>
			/// Function to display the transaction data in a textbox format
			/// </summary>
			public override string ToString() {
				// Builds one "Name: value" line per field for display or logging. The time uses
				// the long date and long time patterns of the current culture.
				StringBuilder sb = new StringBuilder();

				sb.Append("Time: " + _transactionTime.ToLongDateString() + " " + _transactionTime.ToLongTimeString() + Environment.NewLine);
				sb.Append("ResponseCode: " + this.ResponseCode  + Environment.NewLine);
				sb.Append("ResponseSubCode: " + this.ResponseSubcode + Environment.NewLine);
				sb.Append("ResponseReasonCode: " + this.ResponseReasonCode  + Environment.NewLine);
				sb.Append("ResponseReasonText: " + this.ResponseReasonText  + Environment.NewLine);
				sb.Append("AuthorizationCode: " + this.AuthorizationCode  + Environment.NewLine);
				sb.Append("AvsCode: " + this.AvsCode  + Environment.NewLine);
				sb.Append("AvsCodeText: " + this.AvsCodeText  + Environment.NewLine);
				sb.Append("TransactionID: " + this.TransactionID  + Environment.NewLine);
				sb.Append("InvoiceNumber: " + this.InvoiceNumber  + Environment.NewLine);
				sb.Append("Description: " + this.Description  + Environment.NewLine);
				sb.Append("Amount: " + this.Amount  + Environment.NewLine);
				sb.Append("Type: " + this.Type  + Environment.NewLine);
				sb.Append("CustomerID: " + this.CustomerID  + Environment.NewLine);
				sb.Append("PONumber: " + this.PONumber  + Environment.NewLine);
				sb.Append("FirstName: " + this.FirstName  + Environment.NewLine);
				sb.Append("LastName: " + this.LastName  + Environment.NewLine);
				sb.Append("Company: " + this.Company  + Environment.NewLine);
				sb.Append("Address: " + this.Address  + Environment.NewLine);
				sb.Append("City: " + this.City  + Environment.NewLine);
				sb.Append("State: " + this.State  + Environment.NewLine);
				sb.Append("ZipCode: " + this.ZipCode  + Environment.NewLine);
				sb.Append("Country: " + this.Country  + Environment.NewLine);
				sb.Append("Phone: " + this.Phone  + Environment.NewLine);
				sb.Append("Fax: " + this.Fax  + Environment.NewLine);
				sb.Append("Email: " + this.Email  + Environment.NewLine);
				sb.Append("ShipTo_FirstName: " + this.ShipTo_FirstName  + Environment.NewLine);
				sb.Append("ShipTo_LastName: " + this.ShipTo_LastName  + Environment.NewLine);
				sb.Append("ShipTo_Company: " + this.ShipTo_Company  + Environment.NewLine);
				sb.Append("ShipTo_Address: " + this.ShipTo_Address  + Environment.NewLine);
				sb.Append("ShipTo_City: " + this.ShipTo_City  + Environment.NewLine);
				sb.Append("ShipTo_State: " + this.ShipTo_State  + Environment.NewLine);
				sb.Append("ShipTo_Zip: " + this.ShipTo_Zip  + Environment.NewLine);
				sb.Append("ShipTo_Country: " + this.ShipTo_Country  + Environment.NewLine);
				sb.Append("Tax: " + this.Tax  + Environment.NewLine);
				sb.Append("Duty: " + this.Duty  + Environment.NewLine);
				sb.Append("Freight: " + this.Freight  + Environment.NewLine);
				sb.Append("TaxExempt: " + this.TaxExempt  + Environment.NewLine);
				sb.Append("MD5_Hash: " + this.MD5_Hash + Environment.NewLine);
				// CalculateHash runs here and again inside IsHashValid three lines below, so the
				// output reflects HashKey and LoginID as they are at the moment ToString is
				// called.
				sb.Append("Calculated Hash: " + this.CalculateHash() + Environment.NewLine);
				sb.Append("CVV2_ResponseCode: " + this.CVV2_ResponseCode + Environment.NewLine);
				sb.Append("CAVV_ResponseCode: " + this.CAVV_ResponseCode + Environment.NewLine);
				sb.Append("IsHashValid: " + this.IsHashValid.ToString() + Environment.NewLine);

				return sb.ToString();
			}

			/// <summary>
			/// Transaction time
			/// </summary>
			public DateTime TransactionTime {
				get { return this._transactionTime; }
			}

			/// <summary>
			/// Maps the single-letter AVS code case-insensitively, so "y" and "Y" give the same
			/// text. An empty or unlisted code returns an empty string rather than failing.
			/// </summary>
			public string AvsCodeText {
				get {
					if(AvsCode.ToUpper() == "A")
						return "Address (Street) matches, Zip does not.";
					else if(AvsCode.ToUpper() == "B")
						return "Address information not provided for AVS check.";
					else if(AvsCode.ToUpper() == "E")
						return "Avs error.";
					else if(AvsCode.ToUpper() == "G")
						return "Non U.S. Card issuing Bank.";
					else if(AvsCode.ToUpper() == "N")
						return "No Match on Address (Street) or Zip.";
					else if(AvsCode.ToUpper() == "P")
						return "AVS not applicable for this transaction.";
					else if(AvsCode.ToUpper() == "R")
						return "Retry - system not available or time out.";
					else if(AvsCode.ToUpper() == "S")
						return "Service not supported by issuer.";
					else if(AvsCode.ToUpper() == "U")
						return "Address information is unavailable.";
					else if(AvsCode.ToUpper() == "W")
						return "9 digit Zip matches, Address (Street) does not.";
					else if(AvsCode.ToUpper() == "X")
						return "Address (street) and 9 digit Zip match.";
					else if(AvsCode.ToUpper() == "Y")
						return "Address (street) and 5 digit Zip match.";
					else if(AvsCode.ToUpper() == "Z")
						return "5 digit Zip matches, Address (Street) does not.";
					else
						return "";
				}
			} // AvsCodeText

			/// <summary>
			/// The transaction response code
			/// </summary>
			public string ResponseCode {
				get { return this.x_response_code; }
			}

			public string ResponseSubcode {
				get { return this.x_response_subcode; }
			}

			public string ResponseReasonCode {
				get { return this.x_response_reason_code; }
			}

			public string ResponseReasonText {
				get { return this.x_response_reason_text; }
			}

			public string AuthorizationCode {
				get { return this.x_auth_code; }
			}

			public string AvsCode {
				get { return this.x_avs_code; }
			}

			public string TransactionID {
				get { return this.x_trans_id; }
			}

			public string InvoiceNumber {
				get { return this.x_invoice_num; }
			}

			public string Description {
				get { return this.x_description; }
			}

			public string Amount {
				get { return this.x_amount; }
			}

			public string Method {
				get { return this.x_method; }
			}

			public string Type {
				get { return this.x_type; }
			}

			public string CustomerID {
				get { return this.x_cust_id; }
			}

			public string FirstName {
				get { return this.x_first_name; }
			}

			public string LastName {
				get { return this.x_last_name; }
			}

			public string Company {
				get { return this.x_company; }
			}

			public string Address {
				get { return this.x_address; }
			}

			public string City {
				get { return this.x_city; }
			}

			public string State {
				get { return this.x_state; }
			}

			public string ZipCode {
				get { return this.x_zip; }
			}

			public string Country {
				get { return this.x_country; }
			}

			public string Phone {
				get { return this.x_phone; }
			}

			public string Fax {
				get { return this.x_fax; }
			}

			public string Email {
				get { return this.x_email; }
			}

			public string ShipTo_FirstName {
				get { return this.x_ship_to_first_name; }
			}

			public string ShipTo_LastName {
				get { return this.x_ship_to_last_name; }
			}

			public string ShipTo_Address {
				get { return this.x_ship_to_address; }
			}

			public string ShipTo_Company {
				get { return this.x_ship_to_company; }
			}

			public string ShipTo_City {
				get { return this.x_ship_to_city; }
			}

			public string ShipTo_State {
				get { return this.x_ship_to_state; }
			}

			public string ShipTo_Zip {
				get { return this.x_ship_to_zip; }
			}

			/// <summary>
			/// The shipping country
			/// </summary>
			public string ShipTo_Country {
				get { return this.x_ship_to_country; }
			}

			public string Tax {
				get { return this.x_tax; }
			}

			public string Duty {
				get { return this.x_duty; }
			}

			public string Freight {
				get { return this.x_freight; }
			}

			public string TaxExempt {
				get { return this.x_tax_exempt; }
			}

			public string PONumber {
				get { return this.x_po_num; }
			}

			public string MD5_Hash  {
				get { return this.x_MD5_Hash; }
			}

			public string CVV2_ResponseCode  {
				get { return this.x_cvv2_resp_code; }
			}

			public string CAVV_ResponseCode  {
				get { return this.x_cavv_response; }
			}

			/// <summary>
			/// Must be set before IsHashValid or ToString are read; it is the first part of the
			/// text CalculateHash digests.
			/// </summary>
			public string HashKey{
				get { return this._hashKey;	}
				set { this._hashKey = value; }
			}

			/// <summary>
			/// The second part of the hashed text, placed after HashKey.
			/// </summary>
			public string LoginID{
				get { return this._loginID;	}
				set { this._loginID = value; }
			}

			/// <summary>
			/// True only when the recomputed digest equals the upper-cased received x_MD5_Hash. An
			/// empty received hash never matches, because the digest always has 32 characters.
			/// </summary>
			public bool IsHashValid {
				get {
					if(this.CalculateHash() == this.MD5_Hash.ToUpper())
						return true;
					else
						return false;
				} // get
			} // IsHashValid property

			/// <summary>
			/// Joins HashKey, LoginID, TransactionID and Amount with no separator, encodes the text
			/// as ASCII, so any character outside ASCII becomes '?', and writes the 16-byte MD5
			/// digest as two upper-case hex digits per byte, for example byte 10 as "0A", giving 32
			/// characters.
			/// </summary>
			private string CalculateHash() {
				MD5CryptoServiceProvider md5provider = new MD5CryptoServiceProvider();
				string strToHash;
				byte[] theBytes;

				strToHash = this.HashKey + this.LoginID + this.TransactionID + this.Amount;

				ASCIIEncoding encoder = new ASCIIEncoding();
				theBytes = encoder.GetBytes(strToHash);
				theBytes = md5provider.ComputeHash(theBytes);

				string final = "";
				for (int i = 0; i < theBytes.Length; i++)
					final += theBytes[i].ToString("X2");

				return final.ToUpper();
			}
		} // class SIMResponseReader
		#endregion

		#region "Private"
		/// <summary>
		/// Read by SubmitTransaction to refuse SIM instances, and range-checked by ValidateData.
		/// </summary>
		private GatewayTypes	_gatewayType;
		/// <summary>
		/// Only its first character is used: BuildAIMUrl sends it as x_encap_char and ReadStream
		/// splits the reply on it. Null and empty behave differently in BuildAIMUrl.
		/// </summary>
		private string encapsulateCharacter;
				

		// Merchant Account Information
		private string _amount;
		private string _authCode;  /* Used when doing CAPTURE_ONLY transaction */
		private string _avsCode;
		private string _avsCodeText;
		private string _cavvCode;
		private string _cavvCodeText;
		private string _bankABACode;
		private string _bankAccNum;
		private string _bankAccountName;
		private BankAccType _bankAccType;
		private string _bankName;
		private string _billAddress;
		private string _billCity;
		private string _billCompany;
		private string _billCountry;
		private string _billFax;
		private string _billFirstName;
		private string _billLastName;
		private string _billPhone;
		private string _billState;
		private string _billZip;
		private string _cardCode;
		private string _cardNumber;
		private string _currencyCode;
		private string _customerEmail;
		private string _customerID;
		private string _customerIP;
		private string _customerTaxId;
		private string _description;
		private string _duty;
		private bool   _emailCustomer;
		/// <summary>
		/// Receives the message of a network or read failure in SubmitTransaction; nothing in this
		/// class clears it after a later success.
		/// </summary>
		private string _error;
		private string _expDate;
		private string _freight;
		private string _gateway; 
		private string _invoice;
		private string _login;
		/// <summary>
		/// Shared between the two flows. BuildSIMUrl stores its fingerprint here and ReadStream
		/// overwrites it with field 37 of an AIM reply, so MD5Hash and IsHashValid see whichever
		/// was written last.
		/// </summary>
		private string _md5Hash;
		private string _merchantEmail;
		private TransMethod _method;
		private string _poNumber;
		/// <summary>
		/// The full AIM reply text as read from the response stream; ReadStream parses it and
		/// ResponseRawData exposes it unchanged.
		/// </summary>
		private string _rawData;
		private bool   _recurring;
		private string _responseCardCode;
		private string _responseCardCodeText;
		/// <summary>
		/// Zero until a reply is parsed. ReadStream then stores the first field's integer, or 3
		/// when that field is not an integer.
		/// </summary>
		private int    _responseCode;
		private string _responseCodeText;
		private string _responseReasonCode;
		private string _responseReasonText;
		private string _responseSubCode;
		private string _shipAddress;
		private string _shipCity;
		private string _shipCompany;
		private string _shipCountry;
		private string _shipFirstName;
		private string _shipLastName;
		private string _shipState;
		private string _shipZip;
		private string _tax;
		private bool   _taxExempt;
		private bool   _test;
		private string _tranKey;
		/// <summary>
		/// Both an input, sent as x_trans_id for follow-up transactions, and an output, replaced by
		/// field 6 of each parsed reply.
		/// </summary>
		private string _transactionId;
		private TransType _type;
		/// <summary>
		/// ReadStream reads the card-code and CAVV fields only when this is exactly "3.1".
		/// </summary>
		private string _version;

		// SIM Specific
		private string _sequence;
		/// <summary>
		/// Set by each BuildSIMUrl call and read back through Timestamp. Because it is hashed into
		/// the fingerprint, a fingerprint only matches the timestamp from the same call.
		/// </summary>
		private string _timestamp;
		private bool _showForm;
		private string _headerHtml;
		private string _footerHtml;
		private string _headerHtmlReceipt;
		private string _footerHtmlReceipt;
		private ReceiptLinkMethods _receiptMethod;
		private string _receiptLinkText;
		private string _receiptLinkUrl;
		private string _logoUrl;
		private string _backgroundUrl;
		/// <summary>
		/// Color.Empty means the colour is not set; BuildSIMUrl sends a colour parameter only when
		/// its field differs from it.
		/// </summary>
		private Color  _colorBackground;
		private Color  _colorLink;
		private Color  _colorText;

		// When true, ValidateData checks the required fields before a transaction is submitted.
		private bool checkMinimumFields;

		// Wells Fargo requests specific fields
		private bool wellsFargo;
		/// <summary>
		/// This field and the three after it are sent by BuildAIMUrl and checked by ValidateData
		/// only when wellsFargo is true.
		/// </summary>
		private OrganizationTypes _organizationType;
		private string _driversLicenseNumber;
		private string _driverLicenseState;
		/// <summary>
		/// Kept as text. ValidateData only checks that Convert.ToDateTime can parse it, and
		/// BuildAIMUrl sends it unchanged.
		/// </summary>
		private string _driverLicenseDob;

		// 3D SECURE
		private string _cardHolderAuthenticationValue;
		/// <summary>
		/// Like _cardHolderAuthenticationValue, sent by BuildAIMUrl only when non-empty.
		/// </summary>
		private string _authenticationIndicator;

		// AuthorizeNet Secure Hashing
		private string mD5HashValue;

		// Whether or not ValidateData should throw an exception (default)
		private bool throwExceptionOnValidation;
		#endregion

		#region public constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public AuthorizeNet(GatewayTypes gatewayType){			
			// Every string field below starts as an empty string rather than null. The unguarded
			// .Length checks in BuildAIMUrl and ValidateData depend on that, so assigning null
			// through a setter makes those checks throw.
			this._gatewayType  = gatewayType;

			// SIM and AIM
			this._type		   = TransType.AUTH_CAPTURE;
			// Together with the lines around it, a new instance describes a live credit-card
			// AUTH_CAPTURE at version 3.1, the version ReadStream needs before it reads card-code
			// and CAVV results.
			this._method	   = TransMethod.CC;
			this._version	   = "3.1";
			this._gateway	   = "https://secure.authorize.net/gateway/transact.dll";
			// A non-empty AuthorizeNetGateway app setting replaces the built-in gateway address.
			// The Gateway property exposes the result read-only, so the endpoint cannot change
			// after construction.
			if(!String.IsNullOrEmpty(ConfigurationManager.AppSettings["AuthorizeNetGateway"]))
				this._gateway  = ConfigurationManager.AppSettings["AuthorizeNetGateway"];
			this._test		   = false;

			//Shared Response Fields
			this._responseCode      = 0;
			

			// SIM
			this._amount			= "0";
			this._authCode		    = "";
			this._avsCode			= "";
			this._avsCodeText		= "";
			this._backgroundUrl		= "";
			this._bankABACode		= "";
			this._bankAccNum		= "";
			this._bankAccountName	= "";
			this._bankAccType		= BankAccType.CHECKING;
			this._bankName			= "";
			this._billAddress		= "";
			this._billCity			= "";
			this._billCompany		= "";
			this._billCountry		= "";
			this._billFax			= "";
			this._billFirstName		= "";
			this._billLastName		= "";
			this._billPhone			= "";
			this._billState			= "";
			this._billZip			= "";
			this._cardCode			= "";
			this._cardNumber		= "";
			this._colorBackground	= Color.Empty;
			this._colorLink			= Color.Empty;
			this._colorText			= Color.Empty;
			this._currencyCode		= "";
			this._customerEmail		= "";
			this._customerID		= "";
			this._customerIP		= "";
			this._customerTaxId     = "";
			this._description		= "";
			this._duty				= "";
			// Customers are emailed by default; BuildAIMUrl always sends x_email_customer as True
			// or False.
			this._emailCustomer		= true;
			this._error				= "";
			this._expDate			= "";
			this._footerHtml		= "";
			this._footerHtmlReceipt = "";
			this._freight			= "";
			this._headerHtml		= "";
			this._headerHtmlReceipt = "";
			this._invoice			= "";
			this._login				= "";
			this._logoUrl			= "";
			this._md5Hash			= "";
			this._merchantEmail		= "";
			this._poNumber			= "";
			this._rawData			= "";
			this._receiptLinkText	= "";
			this._receiptLinkUrl	= "";
			// With this default, BuildSIMUrl sends x_Receipt_Link_Method=POST unless
			// ReceiptLinkMethod is changed.
			this._receiptMethod		= ReceiptLinkMethods.POST;
			this._recurring			= false;
			this._responseCardCode	= "";
			this._responseCardCodeText = "";
			this._responseCodeText	= "";
			this._responseReasonCode = "";
			this._responseReasonText = "";
			this._responseSubCode	= "";
			this._sequence			= "";
			this._shipAddress		= "";
			this._shipCity			= "";
			this._shipCompany		= "";
			this._shipCountry		= "";
			this._shipFirstName		= "";
			this._shipLastName		= "";
			this._shipState			= "";
			this._shipZip			= "";
			this._showForm			= false;
			this._tax				= "";
			this._taxExempt			= false;
			this._timestamp			= "";
			this._tranKey			= "";
			this._transactionId		= "";
			
			// Validation is on and throws by default, so SubmitTransaction raises
			// AuthorizeNetException for the first missing field unless CheckMinimumFields or
			// ThrowExceptionOnValidation is turned off.
			this.checkMinimumFields = true;
			this.wellsFargo			= false;
			this._driverLicenseDob	= "";
			this._driverLicenseState = "";
			this._driversLicenseNumber = "";
			// An empty encapsulation character means BuildAIMUrl sends no x_encap_char and
			// ReadStream splits the reply on bare commas.
			this.encapsulateCharacter= "";

			// Wells Fargo Variables
			this._organizationType = OrganizationTypes.Individual;
			this.throwExceptionOnValidation = true;

			// 3D SECURE Variables
			this._cardHolderAuthenticationValue = "";
			this._authenticationIndicator = "";
			this._cavvCode = "";
			this._cavvCodeText = "";

			// MD5 Hash value
			this.mD5HashValue = "";
		}
		#endregion

		#region public methods
		/// <summary>
		/// This function will generate a URL that will cause an HTML webpage to appear with the authorize.net SIM API generated form.
		/// Pass this URL to the browser (function "Response.Redirect(url)") to display the form.
		/// </summary>
		public string BuildSIMUrl() {	
			// Reads the current properties, computes a fresh timestamp and fingerprint, stores
			// both on the instance, and returns the gateway url with every field in the query
			// string. ValidateData is not called here. The outer catch swallows any exception, so
			// a failure returns whatever part of the url had been built rather than throwing.
			StringBuilder url = new StringBuilder();

			try {
				url.Append(this._gateway + "?");
				url.Append("x_Version=" + this._version);
				// Receipt link text, receipt link url and the payment-form footer are always sent,
				// even when empty. The header, the receipt header and footer, the logo and the
				// background are sent only when non-empty.
				url.Append("&x_Receipt_Link_Text=" + WebUtility.UrlEncode(this._receiptLinkText));
				url.Append("&x_Receipt_Link_URL=" + WebUtility.UrlEncode(this._receiptLinkUrl));
				if(this.HeaderHtml != "")
					url.Append("&x_Header_HTML_Payment_Form=" + WebUtility.UrlEncode(this.HeaderHtml));
				url.Append("&x_Footer_HTML_Payment_Form=" + WebUtility.UrlEncode(this.FooterHtml));
				if(this.HeaderHtmlReceipt != "")
					url.Append("&x_Header_HTML_Receipt=" + WebUtility.UrlEncode(this.HeaderHtmlReceipt));
				if(this.FooterHtmlReceipt != "")
					url.Append("&x_Footer_HTML_Receipt=" + WebUtility.UrlEncode(this.FooterHtmlReceipt));
				if(this.LogoUrl != "")
					url.Append("&x_Logo_URL=" + WebUtility.UrlEncode(this.LogoUrl));
				if(this.BackgroundUrl != "")
					url.Append("&x_Background_URL=" + WebUtility.UrlEncode(this.BackgroundUrl));
				// Login and Amount are sent exactly as they go into the fingerprint below; the
				// gateway compares the two, so they must not be altered between these lines and
				// the hash.
				url.Append("&x_Login=" + WebUtility.UrlEncode(this._login));
				url.Append("&x_Amount=" + WebUtility.UrlEncode(this._amount));
				url.Append("&x_Cust_ID=" + WebUtility.UrlEncode(this._customerID));
				url.Append("&x_Customer_IP=" + WebUtility.UrlEncode(this._customerIP));
				url.Append("&x_Invoice_Num=" + WebUtility.UrlEncode(this._invoice));
				url.Append("&x_Description=" + WebUtility.UrlEncode(this._description));
				url.Append("&x_FirstName=" + WebUtility.UrlEncode(this._billFirstName));
				url.Append("&x_LastName=" + WebUtility.UrlEncode(this._billLastName));
				url.Append("&x_po_num=" + WebUtility.UrlEncode(this.PONumber));

				// A ReceiptLinkMethods value outside the three names, such as a cast integer, adds
				// no x_Receipt_Link_Method parameter at all.
				switch(this._receiptMethod) {
					case ReceiptLinkMethods.GET:
						url.Append("&x_Receipt_Link_Method=" + "GET");
						break;
					case ReceiptLinkMethods.POST:
						url.Append("&x_Receipt_Link_Method=" + "POST");
						break;
					case ReceiptLinkMethods.LINK:
						url.Append("&x_Receipt_Link_Method=" + "LINK");
						break;
				}

				// Send the background color
				if (ColorBackground != Color.Empty) {
					string strColor = HtmlColor(ColorBackground);
					url.Append("&x_Color_Background=" + WebUtility.UrlEncode(strColor));
				}
				if (ColorLink != Color.Empty)
					url.Append("&x_Color_Link=" + WebUtility.UrlEncode(HtmlColor(ColorLink)));
				if (ColorText != Color.Empty)
					url.Append("&x_Color_Text=" + WebUtility.UrlEncode(HtmlColor(ColorText)));
				// A null currency code is skipped here and turned into an empty string a few lines
				// below, before it is hashed.
				if (this._currencyCode != null && this._currencyCode != "")
					url.Append("&x_Currency_Code=" + WebUtility.UrlEncode(this._currencyCode));

				// Calculate and Send Fingerprint Hash
				url.Append("&x_FP_Sequence=" + WebUtility.UrlEncode(this._sequence));
																
				HMACMD5 h = null;
				ASCIIEncoding x = new ASCIIEncoding();
				// The HMAC-MD5 key is the ASCII bytes of TransactionKey, so the fingerprint can
				// only be verified with that same key.
				h = new HMACMD5(x.GetBytes(this._tranKey));
				if (this._currencyCode == null)
					this._currencyCode = "";

				// We must get the number of seconds since January 1, 1970 UTC
				this._timestamp = GetSecondsSince1970();
				
				url.Append("&x_FP_Timestamp=" + this._timestamp);

				// Fields are joined with ^ in the order login, sequence, timestamp, amount,
				// currency. With login "abc", sequence "17", timestamp "1000", amount "9.99" and
				// no currency, the hashed text is "abc^17^1000^9.99^", trailing caret included.
				string s = this._login + "^" + this._sequence + "^" + this._timestamp + "^" + this._amount + "^" + this._currencyCode;
				byte[] hash = h.ComputeHash(x.GetBytes(s));
						
				// Each of the 16 digest bytes becomes two upper-case hex digits, giving a
				// 32-character fingerprint; it is appended unencoded because hex needs no
				// escaping.
				string final = "";
				for(int i = 0; i < hash.Length; i++)
					final += hash[i].ToString("X2");

				this._md5Hash = final;  // Store the hashed value
				url.Append("&x_FP_Hash=" + this._md5Hash); 

				// Transaction Information:
				switch(this._type) {
					case TransType.AUTH_CAPTURE:
						url.Append("&x_Type=AUTH_CAPTURE");
						break;
					case TransType.AUTH_ONLY:
						url.Append("&x_Type=AUTH_ONLY");
						break;
					case TransType.CAPTURE_ONLY:
						url.Append("&x_Type=CAPTURE_ONLY");
						break;
					case TransType.CREDIT:
						url.Append("&x_Type=CREDIT");
						break;
					case TransType.VOID:
						url.Append("&x_Type=VOID");
						break;
					case TransType.PRIOR_AUTH_CAPTURE:
						url.Append("&x_Type=PRIOR_AUTH_CAPTURE");
						break;
				}
				
				// bool.ToString gives "True" or "False", which is what x_Test_Request receives.
				// The payment form parameter is added only when ShowForm is true.
				try { url.Append("&x_Test_Request=" + (this._test.ToString())); } catch {}
				try { if(this._showForm == true) url.Append("&x_Show_Form=PAYMENT_FORM"); } catch {}
			} catch {}

			return url.ToString();
		} // BuildSIMUrl

		// The colour as the payment form takes it, such as #000080
		private static string HtmlColor(Color color) {
			// The alpha channel is dropped; only red, green and blue are written, each as two hex
			// digits, so Color.Red gives #FF0000.
			return "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
		}


		/// <summary>
		/// Builds the AIM request: the gateway's url and, after its "?", the url-encoded fields that SubmitTransaction posts to it.
		/// </summary>
		private string BuildAIMUrl() {
			// Fields are appended in a fixed order. Names, addresses and shipping fields are
			// always sent, empty or not, while most optional fields are added only when non-empty.
			// Any exception, such as a null field reaching a .Length check, is rethrown wrapped,
			// with the original as InnerException.
			StringBuilder url = new StringBuilder();

			try {
				url.Append(this._gateway + "?");
				url.Append("x_version=" + this._version);

				// Asks for the reply as comma-delimited fields with no relay, which is the format
				// ReadStream parses; the delimiter here and the splits in ReadStream must change
				// together.
				url.Append("&x_delim_data=true");
				url.Append("&x_delim_char=,");									
				// Only the first character of EncapsulateCharacter is sent. A null value sends an
				// empty x_encap_char, while an empty string sends no parameter.
				if(this.encapsulateCharacter != null && this.encapsulateCharacter.Length > 0)
					url.Append("&x_encap_char=" + WebUtility.UrlEncode(this.encapsulateCharacter.Substring(0,1)));
				if(this.encapsulateCharacter == null)
					url.Append("&x_encap_char=");
				url.Append("&x_relay_response=" + "false");
				
				url.Append("&x_login=" + WebUtility.UrlEncode(this._login));
				// The transaction key travels in the posted body, not in the request url, because
				// SubmitTransaction posts everything after the ? as the form content.
				url.Append("&x_tran_key=" + WebUtility.UrlEncode(this._tranKey));
				url.Append("&x_amount=" + WebUtility.UrlEncode(this._amount));
				
				if(this._method == TransMethod.CC) {
					url.Append("&x_method=CC");  // credit card transaction
					url.Append("&x_card_num=" + WebUtility.UrlEncode(this._cardNumber));
					url.Append("&x_exp_date=" + WebUtility.UrlEncode(this._expDate));
					// The card code is sent only when present; ValidateData does not require it.
					if(this._cardCode.Length > 0)
						url.Append("&x_card_code=" + WebUtility.UrlEncode(this._cardCode));
				} else {
					url.Append("&x_method=ECHECK");  // ECheck transaction
					url.Append("&x_bank_aba_code=" + WebUtility.UrlEncode(this._bankABACode)); 
					url.Append("&x_bank_acct_num=" + WebUtility.UrlEncode(this._bankAccNum));

					if(this._bankAccType == BankAccType.CHECKING)
						url.Append("&x_bank_acct_type=CHECKING");
					else
						url.Append("&x_bank_acct_type=SAVINGS");

					url.Append("&x_bank_name=" + WebUtility.UrlEncode(this._bankName));
					url.Append("&x_bank_acct_name=" + WebUtility.UrlEncode(this._bankAccountName));
					// Inside this branch eCheckType always yields WEB, since it only checks for
					// ECHECK.
					url.Append("&x_echeck_type=" + this.eCheckType);
				}

				// Type of transaction to perform
				switch(this._type) {
					case TransType.AUTH_CAPTURE:
						url.Append("&x_type=AUTH_CAPTURE");
						break;
					case TransType.AUTH_ONLY:
						url.Append("&x_type=AUTH_ONLY");
						break;
					case TransType.CAPTURE_ONLY:
						url.Append("&x_type=CAPTURE_ONLY");
						break;
					case TransType.CREDIT:
						url.Append("&x_type=CREDIT");
						break;
					case TransType.VOID:
						url.Append("&x_type=VOID");
						break;
					case TransType.PRIOR_AUTH_CAPTURE:
						url.Append("&x_type=PRIOR_AUTH_CAPTURE");
						break;
				}	
				
				try { url.Append("&x_test_request=" + (this._test.ToString())); } catch {}
				
				url.Append("&x_first_name=" + WebUtility.UrlEncode(this._billFirstName));
				url.Append("&x_last_name=" + WebUtility.UrlEncode(this._billLastName));
				url.Append("&x_company=" + WebUtility.UrlEncode(this._billCompany));
				url.Append("&x_address=" + WebUtility.UrlEncode(this._billAddress));
				url.Append("&x_city=" + WebUtility.UrlEncode(this._billCity));
				// These try blocks drop the state or country parameter when the field is null
				// instead of failing the whole build.
				try { if(this._billState.Length > 0) url.Append("&x_state=" + WebUtility.UrlEncode(this._billState)); } catch {}
				url.Append("&x_zip=" + WebUtility.UrlEncode(this._billZip));
				try { if(this._billCountry.Length > 0) url.Append("&x_country=" + WebUtility.UrlEncode(this._billCountry)); } catch {}
				url.Append("&x_phone=" + WebUtility.UrlEncode(this._billPhone));
				url.Append("&x_fax=" + WebUtility.UrlEncode(this._billFax));

				url.Append("&x_cust_id=" + WebUtility.UrlEncode(this._customerID));
				if(this._customerIP.Length > 0) 
					url.Append("&x_customer_ip=" + WebUtility.UrlEncode(this._customerIP));
				if(this._customerTaxId.Length > 0)
					url.Append("&x_customer_tax_id=" + WebUtility.UrlEncode(this._customerTaxId));

				url.Append("&x_email=" + WebUtility.UrlEncode(this._customerEmail));
				// bool.ToString sends True or False.
				url.Append("&x_email_customer=" + this._emailCustomer.ToString());
				url.Append("&x_merchant_email=" + WebUtility.UrlEncode(this._merchantEmail));

				if(this._invoice.Length > 0)
					url.Append("&x_invoice_num=" + WebUtility.UrlEncode(this._invoice));
				if(this._poNumber.Length > 0)
					url.Append("&x_po_num=" + WebUtility.UrlEncode(this._poNumber));
				if(this._tax.Length > 0)
					url.Append("&x_tax=" + WebUtility.UrlEncode(this._tax));
				if(this._description.Length > 0)
					url.Append("&x_description=" + WebUtility.UrlEncode(this._description));
				// Tax exemption is sent only when true, and then as x_tax_exempt=True.
				if(this._taxExempt == true)
					url.Append("&x_tax_exempt=" + this._taxExempt.ToString());
				if(this._freight.Length > 0)
					url.Append("&x_freight=" + WebUtility.UrlEncode(this._freight));
				if(this._duty.Length > 0)
					url.Append("&x_duty=" + WebUtility.UrlEncode(this._duty));
				if(this._currencyCode.Length > 0)
					url.Append("&x_currency_code=" + WebUtility.UrlEncode(this._currencyCode));
								
				url.Append("&x_ship_to_first_name=" + WebUtility.UrlEncode(this._shipFirstName));
				url.Append("&x_ship_to_last_name=" + WebUtility.UrlEncode(this._shipLastName));
				url.Append("&x_ship_to_company=" + WebUtility.UrlEncode(this._shipCompany));
				url.Append("&x_ship_to_address=" + WebUtility.UrlEncode(this._shipAddress));
				url.Append("&x_ship_to_city=" + WebUtility.UrlEncode(this._shipCity));
				try { if(this._shipState.Length > 0) url.Append("&x_ship_to_state=" + WebUtility.UrlEncode(this._shipState)); } catch {}
				url.Append("&x_ship_to_zip=" + WebUtility.UrlEncode(this._shipZip));
				try { if(this._shipCountry.Length > 0) url.Append("&x_ship_to_country=" + WebUtility.UrlEncode(this._shipCountry)); }catch {}
				
				// Recurring billing is always sent, as YES or NO.
				try { if(this._recurring == true) url.Append("&x_recurring_billing=YES"); else url.Append("&x_recurring_billing=NO"); } catch { url.Append("&x_recurring_billing=NO"); }
				
				// The prior transaction id and authorization code go out whenever non-empty,
				// whatever the transaction type, so values left on a reused instance by an earlier
				// reply are sent too.
				try { if(this._transactionId.Length > 0) url.Append("&x_trans_id=" + WebUtility.UrlEncode(this._transactionId)); } catch {}
				try { if(this._authCode.Length > 0) url.Append("&x_auth_code=" + WebUtility.UrlEncode(this._authCode)); } catch {}

				// The license and organization fields are added only when UseWellsFargo is on.
				// Each license field is sent only if present, but the organization type is then
				// always sent.
				if(this.wellsFargo == true) {
					if(_driversLicenseNumber.Length > 0)
						url.Append("&x_drivers_license_num=" + WebUtility.UrlEncode(this._driversLicenseNumber));
					if(_driverLicenseState.Length > 0)
						url.Append("&x_drivers_license_state=" + WebUtility.UrlEncode(this._driverLicenseState));
					if(_driverLicenseDob.Length > 0)
						url.Append("&x_drivers_license_dob=" + WebUtility.UrlEncode(this._driverLicenseDob));
					
					if(this._organizationType == OrganizationTypes.Business)
						url.Append("&x_customer_organization_type=B");
					else
						url.Append("&x_customer_organization_type=I");
				}

				// 3-D Secure values are sent only when non-empty.
				if(this.AuthenticationIndicator.Length > 0)
					url.Append("&x_authentication_indicator=" + WebUtility.UrlEncode(this._authenticationIndicator));
				if(this.CardHolderAuthenticationValue.Length > 0)
					url.Append("&x_cardholder_authentication_value=" + WebUtility.UrlEncode(this.CardHolderAuthenticationValue));
			} catch(Exception e) {
				// SubmitTransaction does not catch this, so it reaches SubmitTransaction's caller
				// with the original exception inside.
				throw new Exception("The AIM request could not be built.", e);
			}

			return url.ToString();
		}	// BuildAIMUrl

		/// <summary>
		/// Parses _rawData into the response fields by fixed position: 0 response code, 1 sub code,
		/// 2 reason code, 3 reason text, 4 authorization code, 5 AVS code, 6 transaction id and 37
		/// hash; with version 3.1 also 38 card code and 39 CAVV. Each read has its own try, so a
		/// reply too short for a position leaves that field's previous value in place.
		/// </summary>
		private void ReadStream() {
			// The plain comma split is used when no encapsulation character is set.
			string[] response = _rawData.Split(new char[] { ',' });
			// With an encapsulation character each field comes wrapped in it, so split between the wrapped fields
			string data = _rawData.Trim();
			// With an encapsulation character q, the trimmed text loses its first and last
			// character and is split on q,q. For example "1","1","1","OK" with q being " becomes
			// 1","1","1","OK and then the four fields 1, 1, 1 and OK.
			if(this.encapsulateCharacter != null && this.encapsulateCharacter.Length > 0 && data.Length > 1)
				response = data.Substring(1, data.Length - 2).Split(new string[] { this.encapsulateCharacter.Substring(0,1) + "," + this.encapsulateCharacter.Substring(0,1) }, StringSplitOptions.None);
			
			// get the response code
			try {
				// A first field that is not an integer, such as empty text, yields 3, the error
				// code.
				this._responseCode = Convert.ToInt32(response[0]);
			} catch {
				this._responseCode = 3;
			}

			// Codes 1 to 4 have their own text. Any other integer gets the error text but keeps
			// its own number in _responseCode.
			switch(this._responseCode) {
				case 1:  this._responseCodeText = "This transaction has been approved.";  break;
				case 2:  this._responseCodeText = "This transaction has been declined.";  break;
				case 3:  this._responseCodeText = "There has been an error processing this transaction.";  break;
				case 4:  this._responseCodeText = "This transaction is being held for review.";  break;
				default: this._responseCodeText = "There has been an error processing this transaction."; break;
			}
		
			// get other information
			try			{this._responseSubCode = response[1];} catch{}
			try			{this._responseReasonCode = response[2];} catch{}
			try			{this._responseReasonText = response[3];} catch{}
			try			{this._authCode = response[4];} catch{}
			try			{this._avsCode = response[5];} catch{}
			// This mapping is case-sensitive and has no default, so an empty or unlisted code
			// leaves _avsCodeText as it was, initially empty.
			if (this._avsCode != null) {
				switch(this._avsCode) {
					case "A": this._avsCodeText = "Address (Street) matches, ZIP does not";  break;
					case "B": this._avsCodeText = "Address information not provided for AVS check";  break;
					case "E": this._avsCodeText = "AVS error";  break;
					case "G": this._avsCodeText = "Non-U.S. Card Issuing Bank";  break;
					case "N": this._avsCodeText = "No Match on Address (Street) or ZIP";  break;
					case "P": this._avsCodeText = "AVS not applicable for this transaction";  break;
					case "R": this._avsCodeText = "Retry - System unavailable or timed out"; break;
					case "S": this._avsCodeText = "Service not supported by issuer"; break;
					case "U": this._avsCodeText = "Address information is unavailable"; break;
					case "W": this._avsCodeText = "9 digit ZIP matches, Address (Street) does not"; break;
					case "X": this._avsCodeText = "Address (Street) and 9 digit ZIP match"; break;
					case "Y": this._avsCodeText = "Address (Street) and 5 digit ZIP match"; break;
					case "Z": this._avsCodeText = "5 digit ZIP matches, Address (Street) does not"; break;
				}

			}

			// The transaction id from the reply replaces the one that was sent, so TransactionId
			// afterwards names this new transaction.
			try			{this._transactionId = response[6];} catch{}
			// Position 37 holds the gateway's MD5 hash. It overwrites any SIM fingerprint in
			// _md5Hash and is what IsHashValid compares against.
			try			{this._md5Hash = response[37];} catch{}
			
			// if version 3.1, then check the CVV and CAVV codes
			if (this._version == "3.1") {
				// get the CVV response
				try {
					// A card code outside M, N, P, S and U leaves _responseCardCodeText unchanged.
					this._responseCardCode = response[38];
					if (this._responseCardCode != null) {
						switch(this._responseCardCode) {
							case "M": this._responseCardCodeText = "Match";  break;
							case "N": this._responseCardCodeText = "No Match";  break;
							case "P": this._responseCardCodeText = "Not Processed";  break;
							case "S": this._responseCardCodeText = "Should have been present";  break;
							case "U": this._responseCardCodeText = "Issuer unable to process request";  break;
						} // val
					} // if

				} catch{}
				
				// get CAVV value
				try {
					// An empty CAVV field or a reply without position 39 resets _cavvCode to empty
					// with the text "CAVV not validated."; an unlisted code gets the same text but
					// keeps its value. Letter codes match in either case because of ToUpper.
					this._cavvCode = response[39];
					string theCode = this._cavvCode.ToUpper();
					if (this._cavvCode != null && this._cavvCode.Length > 0) {
						switch(theCode) {
							case "0": this._cavvCodeText = "CAVV not validated because erronerous data was submitted.";  break;
							case "1": this._cavvCodeText = "CAVV failed validation.";  break;
							case "2": this._cavvCodeText = "CAVV passed validation";  break;
							case "3": this._cavvCodeText = "CAVV validation could not be performed; issuer attempt incomplete";  break;
							case "4": this._cavvCodeText = "CAVV validation could not be performed; issuer system error."; break;
							case "5": this._cavvCodeText = "Reserved for future use."; break;
							case "6": this._cavvCodeText = "Reserved for future use."; break;
							case "7": this._cavvCodeText = "CAVV attempt - failed validation - issuer available (U.S.-issued card/non-U.S. aquirer"; break;
							case "8": this._cavvCodeText = "CAVV attempt - passed validation - issuer available (U.S.-issued card/non-U.S. aquirer"; break;
							case "9": this._cavvCodeText = "CAVV attempt - failed validation - issuer unavailable (U.S.-issued card/non-U.S. aquirer"; break;
							case "A": this._cavvCodeText = "CAVV attempt - passed validation - issuer available (U.S.-issued card/non-U.S. aquirer"; break;
							case "B": this._cavvCodeText = "CAVV passed validation, information only, no liability shift."; break;
							default:  this._cavvCodeText = "CAVV not validated."; break;
						}
					} else {
						this._cavvCode = "";
						this._cavvCodeText = "CAVV not validated.";
					}
				} catch{
					this._cavvCode = "";
					this._cavvCodeText = "CAVV not validated.";
				}// cavv try
			} // 3.1 if
		} // ReadStream

		/// <summary>
		/// Virtual, so a subclass can supply its own clock; BuildSIMUrl calls it once per url and
		/// uses the returned text as is.
		/// </summary>
		public virtual string GetSecondsSince1970() {
			return Tools.GetSecondsSince1970();
		}

		/// <summary>
		/// This function will submit the transaction to the Authorize.Net gateway, and retrieve back the results which can be read in the below properties. 
		/// This function is to be used with the AIM method transactions.
		/// </summary>
		public bool SubmitTransaction() {
			// Validation runs first and may throw; a SIM instance throws ApplicationException. The
			// AIM fields are posted as a form body to the part of the url before ?, the reply text
			// goes to _rawData, and ReadStream parses it. Only response code 1 returns true.
			// Network and read failures store their message in _error and return false. The hash
			// is not checked here; IsTransactionApproved also requires IsHashValid.
			HttpWebResponse response;
			Stream		streamResponse;
			HttpWebRequest  request;
		
			string url = "";

			//Perform Validation
			if(this.ValidateData() == false)
				return false;

			if(this._gatewayType == GatewayTypes.AIM) {
				// Build URL - used to talk with Authorize.Net
				url = this.BuildAIMUrl();

				// Url-encoded values carry # as %23, so this strips # characters only from
				// unencoded parts such as the gateway address or the version.
				url = url.Replace("#","");
				// Create request - what we send the request to; the fields are posted, not put in the url
				request = (HttpWebRequest)WebRequest.Create(url.Substring(0, url.IndexOf('?')));
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
			} else {
				throw new ApplicationException("The SubmitTransaction method only works with the AIM method!");
			}
			
			// 600000 milliseconds, that is ten minutes, applied to GetRequestStream and
			// GetResponse.
			request.Timeout = 600000;
			
			// Post the fields and retrieve the response - where we get our results
			try {
				// The body is the query part after ?; it is already url-encoded, so ASCII encoding
				// keeps it unchanged byte for byte.
				byte[] fields = Encoding.ASCII.GetBytes(url.Substring(url.IndexOf('?') + 1));
				using(Stream streamRequest = request.GetRequestStream())
					streamRequest.Write(fields, 0, fields.Length);
				// GetResponse throws WebException for HTTP error statuses as well as for
				// connection failures, and both land in the catch below.
				response = (HttpWebResponse)request.GetResponse();
				// Read in the response - what we got back from authorize.net gateway
				streamResponse = response.GetResponseStream();
			} catch (Exception ex) {
				this._error = ex.Message;
				return 	false;
			}

			try {
				if(streamResponse != null) {
					StreamReader sr = new StreamReader(streamResponse); 
					// The whole body is read as one string; ReadStream expects exactly one
					// delimited reply in it.
					this._rawData = sr.ReadToEnd();
					sr.Close();
					sr = null;
				}

				// The response is closed on both the success and the failure path to release the
				// connection.
				response.Close();
			} catch (Exception ex) {				
				this._error = ex.Message;
				response.Close();
				return 	false;
			}
	
			// clean up
			response = null;
			request  = null;
	
			// no data returned means the transaction failed
			if(this._rawData == "")
				return false;
			else {
				ReadStream();
				// Held for review (4), declined (2), error (3) and any other code all return
				// false; callers read ResponseCode or ResponseCodeText to tell them apart.
				switch(this._responseCode) {
					case 1: return true;
					case 2: return false;
					case 3: return false;
					default: return false;
				}
			}
		} // SubmitTransaction

		/// <summary>
		/// This function will run a validation check on the fields that were set into the AuthorizeNet object.
		/// The function checks minimum fields only. 
		/// </summary>
		public bool ValidateData() {
			// Checks run in a fixed order and stop at the first failure, which either returns
			// false or throws AuthorizeNetException naming the field, as
			// ThrowExceptionOnValidation decides. With CheckMinimumFields off, every value passes
			// unexamined.
			if(this.checkMinimumFields == false)
				return true;
			
			// Enum.IsDefined rejects a cast integer that matches no declared name, such as
			// (TransType)9, before the url builders see it.
			if(!Enum.IsDefined(typeof(GatewayTypes), this.GatewayType)) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.InvalidField, "Gateway", "Gateway must be either SIM or AIM.");
			}

			if(!Enum.IsDefined(typeof(TransMethod), this.Method)) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.InvalidField, "TransMethod", "TransMethod must be either CC (Credit Card) or ECHECK (Electronic Check).");
			}

			if(!Enum.IsDefined(typeof(TransType), this.Type)) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.InvalidField, "TransType", 
						"TransType must be one of AUTH_ONLY, AUTH_CAPTURE, CAPTURE_ONLY, CREDIT, VOID, PRIOR_AUTH_CAPTURE.");
			}

			// Login and TransactionKey are both required; only their presence is checked.
			if(this.Login.Length == 0) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.GeneralRequiredFieldMissing, "Login", "Set the Login to your Authorize.Net LoginID.");
			}

			if(this.TransactionKey.Length == 0) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.GeneralRequiredFieldMissing, "TransactionKey", "Set the TransactionKey to your Authorize.Net transaction key.");
			}

			if(this.Amount.Length == 0) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.GeneralRequiredFieldMissing, "Amount", "An amount >0 must be specified for any transaction.");	
			}
			
			double amount;

			try {
				amount = Convert.ToDouble(Amount);
			} catch {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.InvalidField, "Amount", "The amount must be numeric and greater than 0.");
			}

			// The constructor's default amount "0" passes the empty check above and fails here, so
			// an amount that was never set reports that it must be greater than 0.
			if(amount <= 0) {  // amounts <= 0 are not accepted by Authorize.Net
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.InvalidField, "Amount", "The amount must be greater than 0.");
			}

			// Verify Billing Information
			if(this.BillFirstName.Length == 0) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.BillRequiredFieldMissing, "BillFirstName", "The BillFirstName is a required field.");
			}

			// The billing checks report BillRequiredFieldMissing and run in the order first name,
			// last name, address, city, state, zip, country; all seven are required here, although
			// BuildAIMUrl sends state and country only when non-empty.
			if(this.BillLastName.Length == 0) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.BillRequiredFieldMissing, "BillLastName", "The BillLastName is a required field.");
			}

			if(this.BillAddress.Length == 0) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.BillRequiredFieldMissing, "BillAddress", "The BillAddress is a required field.");
			}

			if(this.BillCity.Length == 0) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.BillRequiredFieldMissing, "BillCity", "The BillCity is a required field.");
			}

			if(this.BillState.Length == 0) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.BillRequiredFieldMissing, "BillState", "The BillState is a required field.");
			}

			if(this.BillZip.Length == 0) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.BillRequiredFieldMissing, "BillZip", "The BillZip is a required field.");
			}

			if(this.BillCountry.Length == 0) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.BillRequiredFieldMissing, "BillCountry", "The BillCountry is a required field.");
			}

			// Support ECHECK stuff

			if(this.Method == TransMethod.ECHECK) {
				// Only run bank account checks when we're using the ECHECK method
				if(this.BankABACode.Length == 0) {
					// The bank checks run only for ECHECK and the card checks below only for CC,
					// so a method that passed IsDefined gets exactly one of the two groups.
					if(this.throwExceptionOnValidation == false)
						return false;
					else
						throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.GeneralRequiredFieldMissing, "BankABACode", "The bank routing number or ABA code is required for an ECheck transaction.");	
				}
				if(this.BankAccountName.Length == 0) {
					if(this.throwExceptionOnValidation == false)
						return false;
					else
						throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.GeneralRequiredFieldMissing, "BankAccountName", "The bank account name is required for an ECheck transaction.");				
				}
				if(this.BankAccountNumber.Length == 0) {
					if(this.throwExceptionOnValidation == false)
						return false;
					else
						throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.GeneralRequiredFieldMissing, "BankAccountNumber", "The bank account number is required for an ECheck transaction.");
				}
				// This rejects an account type that is not a declared name, where BuildAIMUrl on
				// its own would send SAVINGS for any value other than CHECKING.
				if(!Enum.IsDefined(typeof(BankAccType), this.BankAccountType)) {
					if(this.throwExceptionOnValidation == false)
						return false;
					else
						throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.InvalidField, "BankAccountType", "The bank account type must be either CHECKING or SAVINGS.");
				}
			}

			// Support CC method

			if(this.Method == TransMethod.CC) {
				if(this.CardNumber.Length == 0) {
					if(this.throwExceptionOnValidation == false)
						return false;
					else
						throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.GeneralRequiredFieldMissing, "CardNumber", "The credit card number is required for a CC transaction.");
				}

				// Only presence is checked; the card number and the expiration date format are
				// passed to the gateway unexamined.
				if(this.CardExpDate.Length == 0) {
					if(this.throwExceptionOnValidation == false)
						return false;
					else
						throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.GeneralRequiredFieldMissing, "CardExpDate", "The credit card expiration date is required for a CC transaction.");
				}
			}

			// For Wells Fargo we need a few extra parameters
			if(this.wellsFargo == true) {
				// Check for IP
				if(this.CustomerIP.Length == 0) {
					// The customer IP, optional otherwise, is required when UseWellsFargo is on.
					if(this.throwExceptionOnValidation == false)
						return false;
					else
						throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.GeneralRequiredFieldMissing, "CustomerIP", "The customer IP is required for a Wells Fargo transaction.");
				}
				if(Regex.IsMatch(this.CustomerIP, @"\b(([0-2]?\d{1,2}\.){3}[0-2]?\d{1,2})\b") == false) {
					if(this.throwExceptionOnValidation == false)
						return false;
					else
						throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.InvalidField, "CustomerIP", "Make sure the IP address is formated correctly (xxx.xxx.xxx.xxx), where xxx is a number between 0 and 255.");
				}

				// And the organization type
				if(!Enum.IsDefined(typeof(OrganizationTypes), this.OrganizationType)) {
					if(this.throwExceptionOnValidation == false)
						return false;
					else
						throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.InvalidField, "OrganizationType", "The OrganizationType is required for a WellsFargo transaction. Make sure it is set to either Business or Individual.");
				}

				// foundError means no customer tax id was given. Then the license number, state
				// and date of birth all become required, while a tax id alone satisfies this
				// group.
				bool foundError = false; // Helper variable
				if(this.CustomerTaxId.Length == 0)
					foundError = true;

				// And either the Taxapeyer ID or the Drivers License Info
				if(foundError == true && this.DriverLicenseNumber.Length == 0) {
					if(this.throwExceptionOnValidation == false)
						return false;
					else
						throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.WellsFargoRequiredFieldMissing, "DriverLicenseNumber", "There is no TaxID or SSN specified and the Driving License Number is missing. One of these is required for a Wells Fargo transaction.");
				}
				if(foundError == true && this.DriverLicenseState.Length == 0) {
					if(this.throwExceptionOnValidation == false)
						return false;
					else
						throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.WellsFargoRequiredFieldMissing, "DriverLicenseState", "There is no TaxID or SSN specified and the Driving License State is missing. One of these is required for a Wells Fargo transaction.");
				}

				// Check the Driver License Data of Birth
				try {
					// Any non-empty date of birth must parse with Convert.ToDateTime under the
					// current culture, even when a tax id makes the license data optional; the
					// parsed value is discarded.
					DateTime driverLicenseDob = this.DriverLicenseDob.Length > 0 ? Convert.ToDateTime(this.DriverLicenseDob) : DateTime.MinValue;
				} catch {
					if(this.throwExceptionOnValidation == false)
						return false;
					else
						throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.InvalidField, "DriverLicenseDob", "Make sure that date of birth is a valid date in one of the following formats: YYYY-MM-DDD, YYYY/MM/DD, MM/DD/YYYY, MM-DD-YYYY.");
				}

				// Now that we know it's a valid date check if it's empty
				if(foundError == true && this.DriverLicenseDob.Length == 0) {
					// Parsing runs first, so a present but malformed date is reported as
					// InvalidField; only then is an empty date reported as missing.
					if(this.throwExceptionOnValidation == false)
						return false;
					else
						throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.WellsFargoRequiredFieldMissing, "DriverLicenseDob", "There is no TaxID or SSN specified and the Driving License date of birth is missing. One of these is required for a Wells Fargo transaction.");
				}
			} // if

			// Phone and email are required for every method, whatever the gateway mode.
			if(this.BillPhone.Length == 0) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.GeneralRequiredFieldMissing, "BillPhone", "The Billing Phone number is a required value.");	
			}

			if(this.CustomerEmail.Length == 0) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.GeneralRequiredFieldMissing, "CustomerEmail", "The customer email address is a required value.");
			}

			// Transactions based on a previous transaction
			if((this.Type == TransType.CREDIT || this.Type == TransType.VOID || this.Type == TransType.PRIOR_AUTH_CAPTURE)) {
				// Follow-up transactions must name the earlier one; only presence is checked.
				if(this.TransactionId.Length == 0) {
					if(this.throwExceptionOnValidation == false)
						return false;
					else
						throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.GeneralRequiredFieldMissing, "TransactionId", "If the Transaction type is CREDIT, VOID or PRIOR_AUTH_CAPTURE you must supply the prior transaction id.");
				}
			}

			// CAPTURE_ONLY needs the authorization code of the earlier approval, which BuildAIMUrl
			// sends as x_auth_code.
			if(this.Type == TransType.CAPTURE_ONLY && this.AuthorizationCode.Length == 0) {
				if(this.throwExceptionOnValidation == false)
					return false;
				else
					throw new AuthorizeNetException(AuthorizeNetException.ExceptionCode.GeneralRequiredFieldMissing, "AuthorizationCode", "If the Transaction type is CAPTURE_ONLY you must supply the prior authorization code.");
			}

			return true;
		} // ValidateData
		#endregion

		#region "Properties"
		/// <summary>
		/// Returns the gateway type
		/// </summary>
		public GatewayTypes GatewayType{
			// Read-only; only the constructor sets it.
			get { return this._gatewayType; }
		}

		/// <summary>
		/// Determine the transaction method. Use let you specify if it is a Credit 
		/// Card transaction or an Electronic Check transaction.
		/// </summary>
		public TransMethod Method {
			get { return this._method; }
			set { this._method = value; }
		}

		/// <summary>
		/// Retrieves or sets the transaction type for this transaction.
		/// Valid values: AUTH_CAPTURE, AUTH_ONLY, CAPTURE_ONLY, CREDIT, PRIOR_AUTH_CAPTURE, VOID
		/// </summary>
		public TransType Type {
			get { return this._type; }
			set { this._type = value; }
		}
		
		/// <summary>
		/// Retrieve or set whether this transaction uses the Wells Fargo interface or not.
		/// Using Wells Fargo requires that a few extra fields are set & checked.
		/// </summary>
		public bool UseWellsFargo {
			get { return wellsFargo; }
			set { wellsFargo = value; }
		}

		/// <summary>
		/// Retrieve or set whether ValidateData will check the validity of the typical fields.
		/// </summary>
		public bool CheckMinimumFields {
			get { return checkMinimumFields; }
			set { checkMinimumFields = value; }
		}

		/// <summary>
		/// This function either returns an exception or a false when the ValidateData function fails. Default is an exception
		/// </summary>
		public bool ThrowExceptionOnValidation {
			get { return this.throwExceptionOnValidation; }
			set { this.throwExceptionOnValidation = value; }
		}

		/// <summary>
		/// <para>Starts or continues the process of sending 3-D Secure authentication data to the processor, due to the VISA Verified program.</para>
		/// <para>Valid values:<br>blank: no 3-D Secure authentication data being submitted (default)<br>MPI- Full: ECI, CAVV and Directory Server Transaction ID submitted; default value for Full Authentication<br>MPI - Half: ECI and CAVV submitted; default value for Half Authentication<br>Encompass - Full: CAVV and Directory Server Transaction ID submitted-full first and third party authentication<br>Encompass: CAVV submitted</para>
		/// </summary>
		public string AuthenticationIndicator {
			get { return this._authenticationIndicator; }
			set { this._authenticationIndicator = value; }
		}
				
		/// <summary>
		/// The Cardholder Authentication Verification Value (CAVV), formerly the Payer Authentication Response (PARes) status, is the 3-D Secure authentication code. The value must always be in its original encoded format.
		/// </summary>
		public string CardHolderAuthenticationValue {
			get { return this._cardHolderAuthenticationValue; }
			set { this._cardHolderAuthenticationValue = value; }
		}
        
		/// <summary>
		/// This field specifies the character you want to use to encapsulate the response fields. For example, if you set this value to the double-quote character ("), each response field will be comma-delimited and encapsulated with the double-quote character, like this: "This transaction has been approved","P12345","","Visa","1234567890","Test transaction for ACME Widgets","38.95"
		/// </summary>
		public string EncapsulateCharacter {
			// Only the first character is used. A null value sends an empty x_encap_char and an
			// empty one sends nothing; in both cases ReadStream splits the reply on bare commas.
			get { return this.encapsulateCharacter; }
			set { this.encapsulateCharacter = value; }
		}

		/// <summary>
		/// The Amount of the transaction.
		/// </summary>
		public string Amount {
			// Kept as text and sent as is. It also feeds the SIM fingerprint and the reply hash
			// exactly as typed, so "9.9" and "9.90" give different hashes.
			get { return this._amount; }
			set { this._amount = value; }
		}
		
		/// <summary>
		/// Provide the Authorization/Approval Code needed for a CAPTURE_ONLY transaction.
		/// </summary>
		public string AuthorizationCode {
			get { return this._authCode; }
			set { this._authCode = value; }
		}
		
		/// <summary>
		/// The Response AVS Code returned by the Authorize.Net payment gateway. This value is the avscode of the 
		/// processing bank.  Use Avs_Response Code Text to get more detailed Address Verification System details.
		/// </summary>
		public string AVSResponseCode {
			get { return this._avsCode; }
		}

		/// <summary>
		/// The written format of the Avs_Response_Code
		/// </summary>
		public string AVSResponseText {
			get { return this._avsCodeText; }
		}
		
		/// <summary>
		/// Optional Field. You should leave empty.
		/// </summary>
		public string CurrencyCode {
			// When set, it also becomes the last part of the SIM fingerprint.
			get { return this._currencyCode; }
			set { this._currencyCode = value; }
		}
		
		/// <summary>
		/// Optional field.  You can use it to denote the customer ID for this transaction or some internal referrence.
		/// </summary>
		public string CustomerID {
			get { return this._customerID; }
			set { this._customerID = value; }
		}

		/// <summary>
		/// Optional Field.
		/// </summary>
		public string CustomerIP {
			get { return this._customerIP; }
			set { this._customerIP = value; }
		}
		
		/// <summary>
		/// Optional Field.
		/// </summary>
		public string CustomerTaxId {
			get { return this._customerTaxId; }
			set { this._customerTaxId = value; }
		}
		
		/// <summary>
		/// Optional Field.
		/// </summary>
		public string Description {
			get { return this._description; }
			set { this._description = value; }
		}
		
		/// <summary>
		/// The Authorize.Net Login ID associated with your Authorize.Net account.
		/// </summary>
		public string Login {
			get { return this._login; }
			set { this._login = value; }
		}
		
		/// <summary>
		/// The md5 hash of the value returned through SIM response.
		/// </summary>
		public string MD5Hash {
			// After BuildSIMUrl it holds the SIM fingerprint, and after an AIM reply the gateway's
			// hash, whichever came last.
			get { return this._md5Hash; }
		}
		
		/// <summary>
		/// The MD5 hashed value of your site
		/// </summary>
		public string MD5HashValue{
			// The value CalculateHash puts in front of login, transaction id and amount; it must
			// be set for IsHashValid and IsTransactionApproved to succeed.
			get { return this.mD5HashValue;	}
			set { this.mD5HashValue = value; }
		}
		
		/// <summary>
		/// Optional field.  You can use it to denote the email address to send the transaction receipt to along with sending it to the original customer.
		/// </summary>
		public string MerchantEmail {
			get { return this._merchantEmail; }
			set { this._merchantEmail = value; }
		}
		
		/// <summary>
		/// Optional field.  The invoice number associated with the transaction.
		/// </summary>
		public string Invoice {
			get { return this._invoice; }
			set { this._invoice = value; }
		}
		
		/// <summary>
		/// Optional field.  The purchase order number associated with the transaction.
		/// </summary>
		public string PONumber {
			get { return this._poNumber; }
			set { this._poNumber = value; }
		}
		
		/// <summary>
		/// Optional field.  Leave as false unless you create a recurring credit card transaction.
		/// </summary>
		public bool RecurringCharge {
			get { return this._recurring; }
			set { this._recurring = value; }
		}
		
		/// <summary>
		/// Optional field.  Determines if the customer will recieve an email receipt of the transaction processed.
		/// </summary>
		public bool SendCustomerEmail {
			get { return this._emailCustomer; }
			set { this._emailCustomer = value; }
		}

		/// <summary>
		/// Optional field.  Determines if you are performing a test transaction or live transaction.
		/// </summary>
		public bool TestMode { 
			get { return this._test; }
			set { this._test = value; }
		}
		
		/// <summary>
		/// The transaction id of your Authorize.Net transaction.
		/// </summary>
		public string TransactionId {
			// Overwritten by each parsed reply, so after SubmitTransaction it holds the id the
			// gateway returned, not the one that was sent.
			get { return this._transactionId; }
			set { this._transactionId = value; }
		}
		
		/// <summary>
		/// The transaction key of the merchant associated with the Login. You can find this value in your Authorize.Net account.
		/// </summary>
		public string TransactionKey {
			get { return this._tranKey; }
			set { this._tranKey = value; }
		}
		
		/// <summary>
		/// Version of the Authorize.Net gateway that you are looking at.  Default is Version="3.1" and should not be changed.
		/// </summary>
		public string Version {
			// Sent as the version parameter by both builders; any value other than "3.1" stops
			// ReadStream from reading card-code and CAVV results.
			get { return this._version; }
			set { this._version = value; }
		}

		/// <summary>
		/// Customer's bank routing number.
		/// </summary>
		public string BankABACode {
			get { return this._bankABACode; }
			set { this._bankABACode = value; }
		}
		
		/// <summary>
		/// Customer's Bank Account Name.
		/// </summary>
		public string BankAccountName {
			get { return this._bankAccountName; }
			set { this._bankAccountName = value; }
		}
		
		/// <summary>
		/// Customer's Bank Account Number.
		/// </summary>
		public string BankAccountNumber {
			get { return this._bankAccNum; }
			set { this._bankAccNum = value; }
		}
		
		/// <summary>
		/// Customer's Bank Account Type (either Savings or Checking).
		/// </summary>
		public BankAccType BankAccountType {
			get { return this._bankAccType; }
			set { this._bankAccType = value; }
		}
		
		/// <summary>
		/// Customer's Bank Name.
		/// </summary>
		public string BankName {
			get { return this._bankName; }
			set { this._bankName = value; }
		}
		
		/// <summary>
		/// The billing address of the customer.
		/// </summary>
		public string BillAddress {
			get { return this._billAddress; }
			set { this._billAddress = value; }
		}

		/// <summary>
		/// Customer's Billing Country of Residence.
		/// </summary>
		public string BillCountry {
			get { return this._billCountry; }
			set { this._billCountry = value; }
		}
		
		/// <summary>
		/// Customer's Billing Fax.
		/// </summary>
		public string BillFax {
			get { return this._billFax; }
			set { this._billFax = value; }
		}
		
		/// <summary>
		/// Customer's first name.
		/// </summary>
		public string BillFirstName {
			get { return this._billFirstName; }
			set { this._billFirstName = value; }
		}
		
		/// <summary>
		/// Customer's Billing City.
		/// </summary>
		public string BillCity {
			get { return this._billCity; }
			set { this._billCity = value; }
		}
		
		/// <summary>
		/// Customer's Billing Company.
		/// </summary>
		public string BillCompany {
			get { return this._billCompany; }
			set { this._billCompany = value; }
		}
		
		/// <summary>
		/// Customer's Billing state.
		/// </summary>
		public string BillState {
			get { return this._billState; }
			set { this._billState = value; }
		}
		
		/// <summary>
		/// Customer's last name.
		/// </summary>
		public string BillLastName {
			get { return this._billLastName; }
			set { this._billLastName = value; }
		}
		
		/// <summary>
		/// Customer's Billing Phone number.
		/// </summary>
		public string BillPhone {
			get { return this._billPhone; }
			set { this._billPhone = value; }
		}
		
		/// <summary>
		/// Customer's Billing Zip/State Code/Postal code.
		/// </summary>
		public string BillZip {
			get { return this._billZip; }
			set { this._billZip = value; }
		}
		
		/// <summary>
		/// Card Code.  This 3 digit code is provided by the customer and is normally found on the back of the customer Credit Card.
		/// </summary>
		public string CardCode {
			get { return this._cardCode; }
			set { this._cardCode = value; }
		}
		
		/// <summary>
		/// Customer's Credit Card expiration date
		/// </summary>
		public string CardExpDate {
			get { return this._expDate; }
			set { this._expDate = value; }
		}
		
		/// <summary>
		/// Customer's Credit Card Number
		/// </summary>
		public string CardNumber {
			get { return this._cardNumber; }
			set { this._cardNumber = value; }
		}
		
		/// <summary>
		/// Customer's Email
		/// </summary>
		public string CustomerEmail {
			get { return this._customerEmail; }
			set { this._customerEmail = value; }
		}
		
		/// <summary>
		/// Anything that you want to specify as can be used to store the duties.  We don't do any calculations on this value. More of a referrence.
		/// </summary>
		public string Duty {
			get { return this._duty; }
			set { this._duty = value; }
		}
		/// <summary>
		/// Freight charges for the customer's requested delivery. Optional.
		/// </summary>
		public string Freight {
			get { return this._freight; }
			set { this._freight = value; }
		}
		
		/// <summary>
		/// The exact gateway used for this transaction.  You cannot set this value. Read Only.
		/// </summary>
		public string Gateway {
			// Fixed at construction, either the built-in address or the AuthorizeNetGateway app
			// setting.
			get { return this._gateway; }
		}
		
		/// <summary>
		/// Shipping address of the customer. Optional.
		/// </summary>
		public string ShipAddress {
			get { return this._shipAddress; }
			set { this._shipAddress = value; }
		}
		
		/// <summary>
		/// The shipping city of the customer.  Optional.
		/// </summary>
		public string ShipCity {
			get { return this._shipCity; }
			set { this._shipCity = value; }
		}
		
		/// <summary>
		/// The shipping company of the customer. Optional.
		/// </summary>
		public string ShipCompany {
			get { return this._shipCompany	; }
			set { this._shipCompany = value; }
		}
		
		/// <summary>
		/// The shipping country of the customer. Optional.
		/// </summary>
		public string ShipCountry {
			get { return this._shipCountry; }
			set { this._shipCountry = value; }
		}
		
		/// <summary>
		/// The shipping first name of the customer. Optional.
		/// </summary>
		public string ShipFirstName	{
			get { return this._shipFirstName; }
			set { this._shipFirstName = value; }
		}
		
		/// <summary>
		/// The shipping last name of the customer. Optional.
		/// </summary>
		public string ShipLastName {
			get { return this._shipLastName; }
			set { this._shipLastName = value; }
		}
		
		/// <summary>
		/// The shipping state of the customer. Optional.
		/// </summary>
		public string ShipState {
			get { return this._shipState; }
			set { this._shipState = value; }
		}
		
		/// <summary>
		/// The shipping zip code of the customer. Optional.
		/// </summary>
		public string ShipZip {
			get { return this._shipZip; }
			set { this._shipZip = value; }
		}
		
		/// <summary>
		/// Anything that you want to specify as can be used to store the tax rate.  We don't do any calculations on this value. More of a referrence.
		/// </summary>
		public string Tax {
			get { return this._tax; }
			set { this._tax = value; }
		}
		
		/// <summary>
		/// Boolean: Determines if the customer is exampt from paying tax on this transaction.
		/// </summary>
		public bool TaxExempt {
			get { return this._taxExempt; }
			set { this._taxExempt = value; }
		}
	
		/// <summary>
		/// Optional field.  You can set this value manually to assist in creating a random value for the x_sequence field.
		/// But, in most cases, you should not set this value manually.  This value is typically used in SIM transactions
		/// but NOT with AIM transactions.
		/// </summary>
		public string Sequence {
			// One of the fingerprint inputs in BuildSIMUrl, placed between login and timestamp.
			get { return this._sequence; }
			set { this._sequence = value; }
		}
		
		/// <summary>
		/// Optional field.  You should not typically set this manually.
		/// </summary>
		public string Timestamp {
			// Empty until BuildSIMUrl runs; afterwards it holds the seconds value that call sent
			// and hashed.
			get { return this._timestamp; }
		}
		
		/// <summary>
		/// Depricated Field. Do not use with AIM
		/// </summary>
		public bool ShowForm {
			get { return this._showForm; }
			set { this._showForm = value; }
		}
		
		/// <summary>
		/// Html content that will be placed at the top part of the form.  Leave blank unless you are an Authorize.Net developer.  
		/// Refer to the Authorize.Net SIM guide or contact authorize.net for information on how you can change values in this field.
		/// </summary>
		public string HeaderHtml {
			get { return this._headerHtml; }
			set { this._headerHtml = value; }
		}
		
		/// <summary>
		/// Html content that will be placed at the bottom part of the form.
		/// Refer to the Authorize.Net SIM guide or contact authorize.net for information on how you can change values in this field.
		/// </summary>
		public string FooterHtml {
			get { return this._footerHtml; }
			set { this._footerHtml = value; }
		}
		
		/// <summary>
		/// Html content that will be placed at the top part of the form.  Leave blank unless you are an Authorize.Net developer.  
		/// Refer to the Authorize.Net SIM guide or contact authorize.net for information on how you can change values in this field.
		/// </summary>
		public string HeaderHtmlReceipt {
			get { return this._headerHtmlReceipt; }
			set { this._headerHtmlReceipt = value; }
		}
		
		/// <summary>
		/// Html content that will be placed at the bottom part of the receipt form.
		/// Refer to the Authorize.Net SIM guide or contact authorize.net for information on how you can change values in this field.
		/// </summary>
		public string FooterHtmlReceipt {
			get { return this._footerHtmlReceipt; }
			set { this._footerHtmlReceipt = value; }
		}
		
		/// <summary>
		/// Enum value.  Determines which method you would like to use to send back your html content for custom receipt pages.
		/// </summary>
		public ReceiptLinkMethods ReceiptLinkMethod{
			get { return this._receiptMethod;  }
			set { this._receiptMethod = value; }
		}

		/// <summary>
		/// Html Text displayed on the landing page
		/// Refer to the Authorize.Net SIM guide or contact authorize.net for information on how you can change values in this field.
		/// </summary>        
		public string ReceiptLinkText {
			get { return this._receiptLinkText; }
			set { this._receiptLinkText = value; }
		}
		
		/// <summary>
		/// Url that the button will redirect to after the transaction has completed.
		/// Refer to the Authorize.Net SIM guide or contact authorize.net for information on how you can change values in this field.
		/// </summary>
		public string ReceiptLinkURL {
			get { return this._receiptLinkUrl; }
			set { this._receiptLinkUrl = value; }
		}
		
		/// <summary>
		/// URL of merchant's logo
		/// Refer to the Authorize.Net SIM guide or contact authorize.net for information on how you can change values in this field.
		/// </summary>
		public string LogoUrl {
			get { return this._logoUrl; }
			set { this._logoUrl = value; }
		}
		
		/// <summary>
		/// URL of the background image of the page. The page background image appears as an image file that covers the full width of the visible portion of the page at the top. 
		/// Refer to the Authorize.Net SIM guide or contact authorize.net for information on how you can change values in this field.
		/// </summary>
		public string BackgroundUrl {
			get { return this._backgroundUrl; }
			set { this._backgroundUrl = value; }
		}
		
		/// <summary>
		/// Color Object of the Background Color
		/// </summary>
		public Color ColorBackground{
			// Leave as Color.Empty to send no background colour; any other value is sent as
			// #RRGGBB.
			get { return this._colorBackground; }
			set { this._colorBackground = value; }
		}
		
		/// <summary>
		/// Color Object of the Link Color
		/// </summary>
		public Color ColorLink {
			get { return this._colorLink; }
			set { this._colorLink = value; }
		}
		
		/// <summary>
		/// Color Object of the Text Color
		/// </summary>
		public Color ColorText {
			get { return this._colorText; }
			set { this._colorText = value; }
		}

		#region Wells Fargo Variables(x_customer_organization_type, x_drivers_license_num, x_drivers_license_state, x_drivers_license_dob)
		/// <summary>
		/// Required for transactions on a Wells Fargo Merchant Account.  Either type or the x_customer_tax_id value, something has to indicate whether
		/// this is a businuess or an individual transaction.
		/// </summary>
		public OrganizationTypes OrganizationType {
			get { return this._organizationType; }
			set { this._organizationType = value; }
		}
		
		/// <summary>
		/// Required if this is an individual transaction with no x_customer_tax_id value. Required for transactions using a Wells Fargo Merchant Account.
		/// </summary>
		public string DriverLicenseNumber {
			get { return this._driversLicenseNumber; }
			set { this._driversLicenseNumber = value; }
		}
		
		/// <summary>
		/// Required if this is an individual transaction with no x_customer_tax_id value. Required for transactions using a Wells Fargo Merchant Account.
		/// </summary>
		public string DriverLicenseState {
			get { return this._driverLicenseState; }
			set { this._driverLicenseState = value; }
		}
		
		/// <summary>
		/// Required if this is an individual transaction with no x_customer_tax_id value. Required for transactions using a Wells Fargo Merchant Account.
		/// </summary>
		public string DriverLicenseDob {
			get { return this._driverLicenseDob; }
			set { this._driverLicenseDob = value; }
		}
		#endregion

		
		#region Response Values (SIM and AIM)
		/// <summary>
		/// CAVV Response Code (https://secure.authorize.net/docs/transaction_response_generic.htm#CAVVResponseCodes). 
		/// </summary>
		public string ResponseCAVVCode {
			get { return this._cavvCode; }
		}
		
		/// <summary>
		/// Written value of ResponseCAVVCode. 
		/// </summary>
		public string ResponseCAVVCodeText {
			get { return this._cavvCodeText; }
		}
		
	
		
		/// <summary>
		/// Response of the Card Code (https://secure.authorize.net/docs/transaction_response_generic.htm#CVVResponseCodes). 
		/// </summary>
		public string ResponseCardCode {
			get { return this._responseCardCode; }
		}
		
		/// <summary>
		/// Written value of ResponseCardCode. 
		/// </summary>
		public string ResponseCardCodeText {
			get { return this._responseCardCodeText; }
		}
		
		/// <summary>
		/// Value determining the overall transaction response code. 
		/// 1 = Transaction Approved.
		/// 2 = Transaction Declined.
		/// 3 = Error.
		/// </summary>
		public int ResponseCode {
			// Also 0 before any reply has been parsed and 4 for a transaction held for review.
			get { return this._responseCode; }
		}
		
		/// <summary>
		/// Written format of ResponseCode field.
		/// </summary>
		public string ResponseCodeText {
			get { return this._responseCodeText; }
		}
		
		/// <summary>
		/// The raw data represents the complete delimited string of the fields Authorize.Net returned to you.
		/// </summary>
		public string ResponseRawData {
			get { return this._rawData; }
		}
		
		/// <summary>
		/// This value along with the ResponseSubCode determines the resulting state of this transaction. This is a numeric value.
		/// </summary>
		public string ResponseReasonCode {
			get { return this._responseReasonCode; }
		}
		
		/// <summary>
		/// The written format of the ResponseReasonCode.
		/// </summary>
		public string ResponseReasonText {
			get { return this._responseReasonText; }
		}

		/// <summary>
		/// The response sub code returned by the gateway.
		/// </summary>
		public string ResponseSubCode {
			get { return this._responseSubCode; }
		}
		
		/// <summary>
		/// Indicates whether the transaction was approved or not.
		/// </summary>
		public bool IsTransactionApproved {
			get {
				// Needs both a gateway approval code of 1 and a matching hash, so an approved
				// reply checked with MD5HashValue unset or different reports as not approved.
				if(this.IsHashValid == true && this.ResponseCode == 1)
					return true;
				else
					return false;
			}
		}
		
		/// <summary>
		/// Indicates whether the transaction was declined or not.
		/// </summary>
		public bool IsTransactionDeclined {
			// Plain negation, so held-for-review, error and hash-mismatch replies all count as
			// declined, as does an instance that never submitted.
			get { return !this.IsTransactionApproved; }
		}
        
		/// <summary>
		/// Indicates whether the transaction is authentic (came from Authorize.Net)
		/// </summary>
		public bool IsHashValid {
			get {
				// Compares the upper-cased MD5Hash with CalculateHash; an empty MD5Hash never
				// matches, since the digest always has 32 characters.
				if(this.CalculateHash() == this.MD5Hash.ToUpper())
					return true;
				else
					return false;
			} // get
		} // IsHashValid property
		#endregion

#endregion
		/// <summary>
		/// Follows the scheme of SimResponseReader.CalculateHash with MD5HashValue, Login,
		/// TransactionId and Amount, joined with no separator, ASCII-encoded and written as 32
		/// upper-case hex digits. TransactionId comes from the reply, so the hash only lines up
		/// with the gateway's once ReadStream has run.
		/// </summary>
		private string CalculateHash() {
			MD5CryptoServiceProvider md5provider = new MD5CryptoServiceProvider();
			string strToHash;
			byte[] theBytes;

			//Compile string to hash
			strToHash = this.MD5HashValue + this.Login + this.TransactionId + this.Amount;

			ASCIIEncoding encoder = new ASCIIEncoding();
			theBytes = encoder.GetBytes(strToHash);
			theBytes = md5provider.ComputeHash(theBytes);

			string final = "";
			for (int i = 0; i < theBytes.Length; i++)
				final += theBytes[i].ToString("X2");

			return final.ToUpper();
		} // CalculateHash

		/// <summary>
		/// WEB for ECHECK and empty otherwise; BuildAIMUrl reads it only inside its ECHECK branch.
		/// </summary>
		private string eCheckType {
			get { 
				
				if(this.Method == TransMethod.ECHECK)
					return "WEB";
				else
					return string.Empty;
			}
		} // eCheckType
	} // Class AuthorizeNet
} // Namespace
