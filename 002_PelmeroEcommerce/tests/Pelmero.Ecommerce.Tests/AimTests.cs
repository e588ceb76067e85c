/*
 * Runs AIM transactions end to end against a local Gateway. GatewayFixture starts it once for the
 * whole class on the port of the AuthorizeNetGateway app setting and stops it when the class is
 * done. The Gateway is built with the same secret that CardTransaction puts in MD5HashValue, which
 * is why IsHashValid holds in every test. Its Approve flag chooses between approving and
 * declining, and declining is the state every test leaves it in.
 */
using System;
using System.Configuration;
using PaymentGateway;
using Xunit;

namespace Pelmero.Ecommerce.Tests {
	// The gateway stand-in, started in-process on the port of the test project's AuthorizeNetGateway setting.
	public class GatewayFixture : IDisposable {
		/// <summary>
		/// Only the port of the configured URL is taken; a missing setting makes new Uri throw and
		/// fails every test in the class.
		/// </summary>
		public Gateway Gateway = new Gateway(new Uri(ConfigurationManager.AppSettings["AuthorizeNetGateway"]).Port, "SECRET");

		public GatewayFixture() {
			Gateway.Start();
		}

		public void Dispose() {
			Gateway.Stop();
		}
	}

	public class AimTests : IClassFixture<GatewayFixture> {
		private Gateway gateway;

		public AimTests(GatewayFixture fixture) {
			gateway = fixture.Gateway;
		}

		// A card transaction with every field that ValidateData requires.
		public static AuthorizeNet CardTransaction() {
			AuthorizeNet authorizeNet = new AuthorizeNet(AuthorizeNet.GatewayTypes.AIM);
			authorizeNet.Login = "demo";
			authorizeNet.TransactionKey = "KEY123";
			authorizeNet.MD5HashValue = "SECRET";
			authorizeNet.Amount = "12.50";
			authorizeNet.CardNumber = "4111111111111111";
			authorizeNet.CardExpDate = "12/28";
			authorizeNet.CardCode = "123";
			authorizeNet.BillFirstName = "Ada";
			authorizeNet.BillLastName = "Lovelace";
			authorizeNet.BillAddress = "1 Main St";
			authorizeNet.BillCity = "Springfield";
			authorizeNet.BillState = "IL";
			authorizeNet.BillZip = "62701";
			authorizeNet.BillCountry = "US";
			authorizeNet.BillPhone = "555-0100";
			authorizeNet.CustomerEmail = "ada@shop.example";
			return authorizeNet;
		}

		[Fact]
		public void ApprovedCardTransactionReadsTheGatewaysAnswer() {
			gateway.Approve = true;
			// The fixture is shared by every test in the class, so Approve goes back to false in
			// finally; left true, the decline tests would see approvals.
			try {
				AuthorizeNet authorizeNet = CardTransaction();
				Assert.True(authorizeNet.SubmitTransaction());
				Assert.Equal(1, authorizeNet.ResponseCode);
				Assert.True(authorizeNet.IsHashValid);
				Assert.True(authorizeNet.IsTransactionApproved);
				Assert.Equal("This transaction has been approved.", authorizeNet.ResponseCodeText);
				Assert.Equal("AVS not applicable for this transaction", authorizeNet.AVSResponseText);
				Assert.Equal("Not Processed", authorizeNet.ResponseCardCodeText);
				Assert.Equal("CAVV not validated.", authorizeNet.ResponseCAVVCodeText);
				Assert.Equal(6, authorizeNet.AuthorizationCode.Length);
				Assert.NotEqual("", authorizeNet.TransactionId);
			} finally {
				gateway.Approve = false;
			}
		}

		[Fact]
		public void DeclinedCardTransactionReturnsFalse() {
			AuthorizeNet authorizeNet = CardTransaction();
			Assert.False(authorizeNet.SubmitTransaction());
			Assert.Equal(2, authorizeNet.ResponseCode);
			Assert.Equal("This transaction has been declined.", authorizeNet.ResponseCodeText);
			Assert.True(authorizeNet.IsHashValid);
			Assert.True(authorizeNet.IsTransactionDeclined);
		}

		[Fact]
		public void EncapsulatedAnswerIsReadFieldByField() {
			AuthorizeNet authorizeNet = CardTransaction();
			// With an encapsulation character set, the reply must still split into the same
			// fields, read here through ResponseCode and ResponseReasonText.
			authorizeNet.EncapsulateCharacter = "\"";
			Assert.False(authorizeNet.SubmitTransaction());
			Assert.Equal(2, authorizeNet.ResponseCode);
			Assert.Equal("This transaction has been declined.", authorizeNet.ResponseReasonText);
			Assert.True(authorizeNet.IsHashValid);
		}

		[Fact]
		public void TransactionsThatCannotBeSentFailWithoutTheCardInTheMessage() {
			AuthorizeNet authorizeNet = CardTransaction();
			authorizeNet.BillCity = "";
			// With validation exceptions off, a blank required field makes SubmitTransaction
			// return false and leaves ResponseCode at 0, since no answer was read.
			authorizeNet.ThrowExceptionOnValidation = false;
			Assert.False(authorizeNet.SubmitTransaction());
			Assert.Equal(0, authorizeNet.ResponseCode);

			authorizeNet = CardTransaction();
			// A null CustomerIP fails inside SubmitTransaction with a NullReferenceException that
			// comes back wrapped in a plain Exception whose message must not carry the card
			// number.
			authorizeNet.CustomerIP = null;
			Exception e = Assert.Throws<Exception>(() => authorizeNet.SubmitTransaction());
			Assert.DoesNotContain("4111111111111111", e.Message);
			Assert.IsType<NullReferenceException>(e.InnerException);
		}
	}
}
