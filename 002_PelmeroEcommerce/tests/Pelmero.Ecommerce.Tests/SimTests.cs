/*
 * Checks the SIM side of AuthorizeNet: the URL BuildSIMUrl makes, and the SimResponseReader that
 * reads a relay post. Query splits a URL's query into decoded name/value pairs, and Hex renders
 * bytes as uppercase hex. Together they let the tests recompute the fingerprint and hashes on
 * their own and compare them with what the class produced. The relay test runs its reader in a
 * separate AppDomain through RelayPage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Xunit;

namespace Pelmero.Ecommerce.Tests {
	public class SimTests {
		// The fields of the url's query as a browser that follows it sends them
		static Dictionary<string, string> Query(string url) {
			Dictionary<string, string> fields = new Dictionary<string, string>();
			// Substring(1) drops the leading '?'. Every pair is taken to contain '=', and a
			// repeated name keeps its last value.
			foreach(string pair in new Uri(url).Query.Substring(1).Split('&')) {
				int equals = pair.IndexOf('=');
				// Splitting on '&' happens before decoding, so an escaped '&' inside a value
				// survives as part of that value.
				fields[pair.Substring(0, equals)] = WebUtility.UrlDecode(pair.Substring(equals + 1));
			}
			return fields;
		}

		static string Hex(byte[] bytes) {
			StringBuilder hex = new StringBuilder();
			foreach(byte b in bytes)
				hex.Append(b.ToString("X2"));
			return hex.ToString();
		}

		[Fact]
		public void SimUrlCarriesTheFingerprintOfItsOwnFields() {
			AuthorizeNet authorizeNet = new AuthorizeNet(AuthorizeNet.GatewayTypes.SIM);
			authorizeNet.Login = "demo";
			authorizeNet.TransactionKey = "KEY123";
			authorizeNet.Amount = "12.50";
			authorizeNet.Sequence = "42";
			authorizeNet.CurrencyCode = "USD";
			authorizeNet.Description = "Shirts & ties";

			Dictionary<string, string> fields = Query(authorizeNet.BuildSIMUrl());
			Assert.Equal("Shirts & ties", fields["x_Description"]);

			long timestamp = long.Parse(fields["x_FP_Timestamp"]);
			// Seconds since the Unix epoch in UTC. The range allows up to five seconds between
			// building the URL and this line.
			long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			Assert.InRange(timestamp, now - 5, now);
			// The fingerprint input is rebuilt from the URL's own fields, so the hash is checked
			// against what the URL actually carries.
			string signed = fields["x_Login"] + "^" + fields["x_FP_Sequence"] + "^" + fields["x_FP_Timestamp"] + "^" + fields["x_Amount"] + "^" + fields["x_Currency_Code"];
			Assert.Equal("demo^42^" + timestamp + "^12.50^USD", signed);
			// HMAC-MD5 keyed with the ASCII bytes of the transaction key; BuildSIMUrl must leave
			// the same value in MD5Hash.
			string expected = Hex(new HMACMD5(Encoding.ASCII.GetBytes("KEY123")).ComputeHash(Encoding.ASCII.GetBytes(signed)));
			Assert.Equal(expected, fields["x_FP_Hash"]);
			Assert.Equal(expected, authorizeNet.MD5Hash);
		}

		[Fact]
		public void SimUrlHandsOnTheFormAndReceiptLooksOnlyWhenSet() {
			string[] names = { "x_Logo_URL", "x_Background_URL", "x_Color_Link", "x_Color_Text", "x_Header_HTML_Receipt", "x_Footer_HTML_Receipt", "x_Color_Background" };
			// A SIM object with nothing set must leave all seven look fields out of the URL rather
			// than sending them empty.
			Dictionary<string, string> unset = Query(new AuthorizeNet(AuthorizeNet.GatewayTypes.SIM).BuildSIMUrl());
			foreach(string name in names)
				Assert.False(unset.ContainsKey(name), name);

			AuthorizeNet authorizeNet = new AuthorizeNet(AuthorizeNet.GatewayTypes.SIM);
			authorizeNet.LogoUrl = "http://shop/logo.png";
			authorizeNet.BackgroundUrl = "http://shop/back.png";
			authorizeNet.ColorLink = Color.FromArgb(0x12, 0x34, 0x56);
			authorizeNet.ColorText = Color.Red;
			authorizeNet.HeaderHtmlReceipt = "<b>Thanks</b>";
			authorizeNet.FooterHtmlReceipt = "<i>Bye</i>";
			Dictionary<string, string> set = Query(authorizeNet.BuildSIMUrl());
			Assert.Equal("http://shop/logo.png", set["x_Logo_URL"]);
			Assert.Equal("http://shop/back.png", set["x_Background_URL"]);
			// Colors travel as '#' and six hex digits of R, G and B: 0x12, 0x34, 0x56 gives
			// #123456, and Color.Red gives #FF0000.
			Assert.Equal("#123456", set["x_Color_Link"]);
			Assert.Equal("#FF0000", set["x_Color_Text"]);
			Assert.Equal("<b>Thanks</b>", set["x_Header_HTML_Receipt"]);
			Assert.Equal("<i>Bye</i>", set["x_Footer_HTML_Receipt"]);
			// ColorBackground is never set here, so its field stays absent even when the other
			// look fields are present.
			Assert.False(set.ContainsKey("x_Color_Background"));
		}

		// Under Mono, System.Web puts its own configuration system in place in the AppDomain that makes an HttpRequest,
		// which hides the test project's App.config from the tests after it; so the relay is read in a domain of its own.
		public class RelayPage : MarshalByRefObject {
			public string Read(string query, string hashKey, string loginId) {
				AuthorizeNet.SimResponseReader reader = new AuthorizeNet.SimResponseReader(new HttpRequest("", "http://localhost/relay.aspx", query));
				reader.HashKey = hashKey;
				reader.LoginID = loginId;
				return reader.IsHashValid + " " + reader.AvsCodeText + " " + reader.InvoiceNumber.Length;
			}
		}

		[Fact]
		public void RelayResponseHashAndAvsText() {
			// The relay hash is the lowercase hex MD5 of hash key, login, transaction id and
			// amount run together, here SECRET, demo, 77 and 12.50. The AVS code is a lowercase y
			// and must still map to the street-and-zip text asserted below.
			string query = "x_response_code=1&x_trans_id=77&x_amount=12.50&x_avs_code=y&x_MD5_Hash=" + Hex(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes("SECRETdemo7712.50"))).ToLower();
			// The new domain reuses this domain's setup so it finds the same assemblies;
			// CreateInstanceAndUnwrap then gives a proxy whose Read calls run inside it.
			AppDomain domain = AppDomain.CreateDomain("relay", null, AppDomain.CurrentDomain.SetupInformation);
			try {
				RelayPage page = (RelayPage)domain.CreateInstanceAndUnwrap(typeof(RelayPage).Assembly.FullName, typeof(RelayPage).FullName);
				// With no invoice number in the query, its length reads 0. Changing the hash key
				// to OTHER changes only the validity.
				Assert.Equal("True Address (street) and 5 digit Zip match. 0", page.Read(query, "SECRET", "demo"));
				Assert.Equal("False Address (street) and 5 digit Zip match. 0", page.Read(query, "OTHER", "demo"));
			} finally {
				// Unloading in finally drops the domain, and the configuration System.Web set up
				// in it, even when an assert fails.
				AppDomain.Unload(domain);
			}
		}
	}
}
