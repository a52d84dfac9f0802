/*
 * Checks the started site with plain, unsigned requests: its page shows the service version, the
 * WSDL lists GetServiceVersion, database and binary files answer 404, and CheckClient accepts a
 * 2.1 client but not a 2.0 one.
 */
using System;
using Xunit;

namespace Backend.Tests
{
	[Collection("site")]
	public class SiteTests
	{
		private readonly SiteFixture _site;

		public SiteTests(SiteFixture site)
		{
			_site = site;
		}

		[Fact]
		public void StartedSiteServesItsPagesAndSystemInfo()
		{
			string page = SoapClient.Get(_site.Address + "Default.aspx");
			Assert.Contains("2.1.0.0", page);
			Assert.Contains("Free Single-User Version", page);
			Assert.Contains("GetServiceVersion", SoapClient.Get(_site.Address + "Service.asmx?WSDL"));
			// Each of these files must be refused with 404 rather than served.
			foreach (string file in new[] { "App_Data/SourceSharp.db", "bin/Dranero.SourceSharp.Service.dll" })
				Assert.Contains("404", Assert.Throws<System.Net.WebException>(() => SoapClient.Get(_site.Address + file)).Message);
			SoapClient client = new SoapClient(_site.Address);
			Assert.Equal("2.1.0.0", client.Call("GetServiceVersion").InnerText);
			Assert.Equal("true", client.Call("CheckClient", SoapClient.Xml("client", "2.1.3.4")).InnerText);
			Assert.Equal("false", client.Call("CheckClient", SoapClient.Xml("client", "2.0.3.4")).InnerText);
		}
	}
}
