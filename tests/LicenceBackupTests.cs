/*
 * Checks how the licence calls refuse data and how backups are restored over SOAP. The first test
 * sees the activation request keep its input escaped as XML and the licence calls turn data down.
 * The second makes a backup, changes the database and restores it, then edits the version in the
 * backup file to see restore refuse it unless the check is ignored.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;
using static Backend.Tests.SoapClient;

namespace Backend.Tests
{
	[Collection("site")]
	public class LicenceBackupTests
	{
		private readonly SiteFixture _site;

		public LicenceBackupTests(SiteFixture site)
		{
			_site = site;
		}

		[Fact]
		public void ActivationRequestCarriesItsInputAndNoLicenceIsTaken()
		{
			SoapClient client = _site.SignIn();
			string request = client.Sealed("PrepareActivationRequest", Xml("name", "Ann <A>"), Xml("company", "Acme & Co")).InnerText;
			// The name and company appear XML-escaped inside the request text.
			Assert.Contains("<name>Ann &lt;A&gt;</name><company>Acme &amp; Co</company><version>2.1.0.0</version>", request);
			Assert.Equal("false", client.Sealed("CheckActivation", Xml("name", "Ann"), Xml("company", "Acme"), Xml("data", "AAAA")).InnerText);
			SoapFault fault = Assert.Throws<SoapFault>(() => client.Sealed("UpdateLicence", Xml("licence", "AAAA")));
			Assert.Contains("The licence was not accepted", fault.Message);
		}

		[Fact]
		public void RestoreBringsTheDatabaseBackAndChecksTheVersion()
		{
			SoapClient client = _site.SignIn();
			string name = "backup-" + Guid.NewGuid(), depot = "depot-" + Guid.NewGuid();
			client.Sealed("CreateBackup", Xml("name", name), Xml("description", "before"));
			string path = null;
			// The backup's path is found by matching its name in the namespaced BackupInfo list.
			foreach (XmlElement info in client.Sealed("GetBackupInfo").GetElementsByTagName("BackupInfo", Namespace))
			{
				if (info["Name", Namespace].InnerText == name)
					path = info["Path", Namespace].InnerText;
			}
			Action change = () => client.CreateDepot(depot);
			Func<bool, string> restore = ignore => client.Sealed("RestoreBackup", Xml("path", path), Xml("ignoreVersionCheck", ignore)).InnerXml;
			Func<string> depots = () => client.Sealed("GetAllDepots").InnerXml;

			change();
			Assert.Contains(depot, depots());
			restore(false);
			Assert.DoesNotContain(depot, depots());

			// The path from GetBackupInfo is relative to App_Data/backups under the site's root.
			string file = Path.Combine(_site.Root, "App_Data/backups", path);
			// Prefixing "0." to the msprop:Version value makes the version stored in the backup
			// differ from the server's.
			File.WriteAllText(file, File.ReadAllText(file).Replace("msprop:Version=\"", "msprop:Version=\"0."));
			change();
			SoapFault fault = Assert.Throws<SoapFault>(() => restore(false));
			Assert.Contains("another version", fault.Message);
			// The refused restore leaves the current data, so the new depot is still there.
			Assert.Contains(depot, depots());
			restore(true);
			Assert.DoesNotContain(depot, depots());

			// DeleteBackup returns the remaining backups and removes the file from disk.
			Assert.DoesNotContain(name, client.Sealed("DeleteBackup", Xml("path", path)).InnerXml);
			Assert.False(File.Exists(file));
		}
	}
}
