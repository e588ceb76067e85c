/*
 * Checks ValidateData's required-field rules, each test starting from AimTests.CardTransaction and
 * changing one field at a time. FailingField returns the Field of the AuthorizeNetException that
 * ValidateData throws. That lets a test walk through missing fields in the order they are checked,
 * each fix moving the failure on to the next field until ValidateData returns true.
 */
using Xunit;

namespace Pelmero.Ecommerce.Tests {
	public class ValidationTests {
		static string FailingField(AuthorizeNet authorizeNet) {
			return Assert.Throws<AuthorizeNet.AuthorizeNetException>(() => authorizeNet.ValidateData()).Field;
		}

		[Fact]
		public void MissingRequiredFieldThrowsOrReturnsFalse() {
			AuthorizeNet authorizeNet = AimTests.CardTransaction();
			Assert.True(authorizeNet.ValidateData());
			authorizeNet.BillCity = "";
			// SubmitTransaction validates before sending, so the blank field raises the same
			// exception there, and its message names the field.
			AuthorizeNet.AuthorizeNetException e = Assert.Throws<AuthorizeNet.AuthorizeNetException>(() => authorizeNet.SubmitTransaction());
			Assert.Equal("BillCity", e.Field);
			Assert.Contains("Field that generated the exception: BillCity", e.Message);

			authorizeNet.ThrowExceptionOnValidation = false;
			// With ThrowExceptionOnValidation off, the same missing field gives false instead of
			// an exception.
			Assert.False(authorizeNet.ValidateData());
		}

		[Fact]
		public void EcheckNeedsTheBankFields() {
			AuthorizeNet authorizeNet = AimTests.CardTransaction();
			// Clearing the card number tests the eCheck rules alone; the bank fields are then
			// reported in the order routing code, account name, account number.
			authorizeNet.CardNumber = "";
			authorizeNet.Method = AuthorizeNet.TransMethod.ECHECK;
			Assert.Equal("BankABACode", FailingField(authorizeNet));
			authorizeNet.BankABACode = "011000015";
			Assert.Equal("BankAccountName", FailingField(authorizeNet));
			authorizeNet.BankAccountName = "Ada Lovelace";
			Assert.Equal("BankAccountNumber", FailingField(authorizeNet));
			authorizeNet.BankAccountNumber = "123456789";
			Assert.True(authorizeNet.ValidateData());
		}

		[Fact]
		public void WellsFargoNeedsTaxIdOrDriverLicense() {
			AuthorizeNet authorizeNet = AimTests.CardTransaction();
			authorizeNet.UseWellsFargo = true;
			authorizeNet.CustomerIP = "10.0.0.7";
			// With neither a tax id nor a licence present, the failure is reported on
			// DriverLicenseNumber, and a tax id alone then satisfies the rule.
			Assert.Equal("DriverLicenseNumber", FailingField(authorizeNet));

			authorizeNet.CustomerTaxId = "123456789";
			Assert.True(authorizeNet.ValidateData());

			// A date of birth that is given must still parse as a date, even though the tax id
			// already satisfies the rule.
			authorizeNet.DriverLicenseDob = "not a date";
			Assert.Equal("DriverLicenseDob", FailingField(authorizeNet));
		}

		[Fact]
		public void TransactionsOnAPriorOneNeedItsId() {
			AuthorizeNet authorizeNet = AimTests.CardTransaction();
			// A credit needs the TransactionId of the earlier transaction, while CAPTURE_ONLY
			// instead needs its AuthorizationCode.
			authorizeNet.Type = AuthorizeNet.TransType.CREDIT;
			Assert.Equal("TransactionId", FailingField(authorizeNet));
			authorizeNet.TransactionId = "1234";
			Assert.True(authorizeNet.ValidateData());

			authorizeNet.Type = AuthorizeNet.TransType.CAPTURE_ONLY;
			Assert.Equal("AuthorizationCode", FailingField(authorizeNet));
		}
	}
}
