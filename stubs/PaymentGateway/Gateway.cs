// Stands in for the payment gateway's AIM transaction page, which can't be had here; it declines unless a test approves.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace PaymentGateway
{
	/// <summary>
	/// Answers each POST of url-encoded fields to http://127.0.0.1:PORT/gateway/transact.dll with one line of 40
	/// comma-separated fields, each wrapped in x_encap_char when one is sent, filling only those that AuthorizeNet reads.
	/// Usage: PaymentGateway.exe PORT MD5VALUE
	/// </summary>
	public class Gateway
	{
		private HttpListener _listener = new HttpListener();
		private string _md5Value;
		private int _lastTransactionId;

		/// <summary>
		/// Off by default, so that a valid transaction is declined (unpaid); only a test's own call sets it, to approve.
		/// </summary>
		public bool Approve { get; set; }

		public Gateway(int port, string md5Value)
		{
			_md5Value = md5Value;
			_listener.Prefixes.Add("http://127.0.0.1:" + port + "/gateway/");
		}

		static void Main(string[] args)
		{
			new Gateway(int.Parse(args[0]), args[1]).Start();
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			_listener.Close();
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception)
				{
					return; // stopped
				}
				byte[] body = new byte[0];
				if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/gateway/transact.dll")
					body = Encoding.ASCII.GetBytes(Answer(Fields(new StreamReader(context.Request.InputStream).ReadToEnd())));
				else
					context.Response.StatusCode = 404;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		// The url-encoded fields of a posted form; System.Web's parser isn't used, as under Mono it takes over the
		// configuration of the AppDomain that the tests run the stand-in in.
		private static NameValueCollection Fields(string form)
		{
			NameValueCollection fields = new NameValueCollection();
			foreach (string pair in form.Split('&'))
			{
				int equals = pair.IndexOf('=');
				if (equals > 0)
					fields.Add(WebUtility.UrlDecode(pair.Substring(0, equals)), WebUtility.UrlDecode(pair.Substring(equals + 1)));
			}
			return fields;
		}

		private static bool Sent(NameValueCollection query, string name)
		{
			return !String.IsNullOrEmpty(query[name]);
		}

		private string Answer(NameValueCollection query)
		{
			string type = query["x_type"];
			decimal amount;
			string reason = null; // the reason code and text of an error
			if (!Sent(query, "x_login"))
				reason = "13,The merchant login ID was not sent.";
			else if (!Sent(query, "x_tran_key"))
				reason = "103,The transaction key was not sent.";
			else if (!Decimal.TryParse(query["x_amount"], NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount <= 0)
				reason = "5,A valid amount above 0 is required.";
			else if ((type == "CREDIT" || type == "VOID" || type == "PRIOR_AUTH_CAPTURE") && !Sent(query, "x_trans_id"))
				reason = "33,x_trans_id is required for " + type + ".";
			else if (type == "CAPTURE_ONLY" && !Sent(query, "x_auth_code"))
				reason = "33,x_auth_code is required for CAPTURE_ONLY.";

			string[] fields = new string[40];
			for (int i = 0; i < fields.Length; i++)
				fields[i] = "";
			string transactionId = Sent(query, "x_trans_id") ? query["x_trans_id"] : Interlocked.Increment(ref _lastTransactionId).ToString();
			string hash = "";
			foreach (byte b in MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(_md5Value + query["x_login"] + transactionId + query["x_amount"])))
				hash += b.ToString("X2");
			bool approved = reason == null && Approve;
			fields[0] = reason != null ? "3" : approved ? "1" : "2";
			fields[1] = "1";
			string[] reasonFields = (reason ?? (approved ? "1,This transaction has been approved." : "2,This transaction has been declined.")).Split(',');
			fields[2] = reasonFields[0];
			fields[3] = reasonFields[1];
			fields[4] = approved ? hash.Substring(0, 6) : "";
			fields[5] = Sent(query, "x_address") || Sent(query, "x_zip") ? "P" : "B";
			fields[6] = transactionId;
			fields[37] = hash;
			fields[38] = Sent(query, "x_card_code") ? "P" : "";
			string encap = query["x_encap_char"] ?? "";
			return encap + String.Join(encap + "," + encap, fields) + encap;
		}
	}
}
