/*
 * Command-line demo of the AuthorizeNet class, where the first argument picks the mode. sim prints
 * the SIM URL, aim submits a transaction and prints what the gateway answered, and relay parses a
 * query string as the gateway's post to a relay page and prints the reader. For sim and aim,
 * SetProperties turns each later Name=Value argument into a property assignment before the call.
 * Validation errors and rejected arguments end as a printed message and exit code 1.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Web;

namespace Pelmero.Ecommerce.Example {
	class Program {
		static int Main(string[] args) {
			try {
				// The args.Length check guards args[0], so an empty command line falls through to
				// the usage text.
				if(args.Length > 0 && args[0] == "sim") {
					AuthorizeNet authorizeNet = new AuthorizeNet(AuthorizeNet.GatewayTypes.SIM);
					SetProperties(authorizeNet, args);
					Console.WriteLine(authorizeNet.BuildSIMUrl());
				} else if(args.Length > 0 && args[0] == "aim") {
					AuthorizeNet authorizeNet = new AuthorizeNet(AuthorizeNet.GatewayTypes.AIM);
					SetProperties(authorizeNet, args);
					Console.WriteLine("SubmitTransaction: " + authorizeNet.SubmitTransaction());
					Console.WriteLine("ResponseCode: " + authorizeNet.ResponseCode);
					Console.WriteLine("ResponseCodeText: " + authorizeNet.ResponseCodeText);
					Console.WriteLine("ResponseReasonText: " + authorizeNet.ResponseReasonText);
					Console.WriteLine("AVSResponseText: " + authorizeNet.AVSResponseText);
					Console.WriteLine("ResponseCardCodeText: " + authorizeNet.ResponseCardCodeText);
					Console.WriteLine("ResponseCAVVCodeText: " + authorizeNet.ResponseCAVVCodeText);
					Console.WriteLine("TransactionId: " + authorizeNet.TransactionId);
					Console.WriteLine("IsHashValid: " + authorizeNet.IsHashValid);
					Console.WriteLine("IsTransactionApproved: " + authorizeNet.IsTransactionApproved);
				} else if(args.Length == 4 && args[0] == "relay") {
					// The request that the gateway posts to the merchant's relay page
					HttpRequest request = new HttpRequest("", "http://localhost/relay.aspx", args[1]);
					// args[1] is the query string without '?', args[2] the hash key and args[3]
					// the login, as the usage text lists them.
					AuthorizeNet.SimResponseReader reader = new AuthorizeNet.SimResponseReader(request);
					reader.HashKey = args[2];
					reader.LoginID = args[3];
					Console.Write(reader.ToString());
				} else {
					Console.WriteLine("Usage: Pelmero.Ecommerce.Example.exe sim|aim Name=Value ...");
					Console.WriteLine("       Pelmero.Ecommerce.Example.exe relay QUERY HASHKEY LOGINID");
					return 1;
				}
			} catch(AuthorizeNet.AuthorizeNetException e) {
				Console.WriteLine(e.Message);
				return 1;
			} catch(ArgumentException e) {
				Console.WriteLine(e.Message);
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Sets each Name=Value argument after the mode on the public property of AuthorizeNet of that name.
		/// </summary>
		static void SetProperties(AuthorizeNet authorizeNet, string[] args) {
			// Starts at 1 because args[0] is the mode.
			for(int i = 1; i < args.Length; i++) {
				int equals = args[i].IndexOf('=');
				// equals > 0 needs a non-empty name, so "=5" and an argument with no '=' are both
				// rejected; GetProperty matches public properties only, case-sensitively.
				PropertyInfo property = equals > 0 ? typeof(AuthorizeNet).GetProperty(args[i].Substring(0, equals)) : null;
				if(property == null || !property.CanWrite)
					throw new ArgumentException("Not a settable property of AuthorizeNet: " + args[i]);
				// The value is everything after the first '=', so Description=a=b sets "a=b". The
				// converter for the property's type parses it with the invariant culture, so an
				// enum property takes a member name, as in Method=ECHECK.
				property.SetValue(authorizeNet, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(args[i].Substring(equals + 1)));
			}
		}
	}
}
