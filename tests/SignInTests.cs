/*
 * Checks sessions against the shared site: a signed-in admin can make sealed calls until
 * Disconnect, a wrong password is refused, and sealed methods refuse plain calls and plain GET
 * requests.
 */
using System;
using System.Text;
using Xunit;

namespace Backend.Tests
{
	[Collection("site")]
	public class SignInTests
	{
		private readonly SiteFixture _site;

		public SignInTests(SiteFixture site)
		{
			_site = site;
		}

		[Fact]
		public void AdminSignsInMakesSealedCallsAndDisconnects()
		{
			SoapClient client = _site.SignIn();
			client.Sealed("Peek");
			client.Sealed("Disconnect");
			// Disconnect ends the session, so the same token is refused afterwards.
			SoapFault fault = Assert.Throws<SoapFault>(() => client.Sealed("Peek"));
			Assert.Contains("Your session has expired. Please re-login.", fault.Message);
		}

		[Fact]
		public void WrongPasswordIsRefused()
		{
			// Admin signs in elsewhere with the default empty password, so these bytes must be
			// refused.
			SoapFault fault = Assert.Throws<SoapFault>(() => _site.SignIn("admin", Encoding.UTF8.GetBytes("wrong")));
			Assert.Contains("Invalid login or password.", fault.Message);
		}

		[Fact]
		public void SealedCallWithoutSessionIsRefused()
		{
			SoapFault fault = Assert.Throws<SoapFault>(() => new SoapClient(_site.Address).Call("Peek"));
			Assert.Contains("Your session has expired. Please re-login.", fault.Message);
			Assert.Throws<System.Net.WebException>(() => SoapClient.Get(_site.Address + "Service.asmx/GetAllUsers"));
		}
	}
}
