/*
 * Runs one copy of the site for all test classes of the site collection. The constructor copies
 * the service folder into a temp folder, leaving out database files and the run and backups
 * folders so the site starts with a new database. It then finds a free loopback port and starts
 * the site through the repository's start script, whose last output line becomes Address. Dispose
 * stops the site through the same script and deletes the copy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Backend.Tests
{
	/// <summary>
	/// Starts a copy of the site with a fresh database through the README's start command, and stops it after the tests
	/// </summary>
	public class SiteFixture : IDisposable
	{
		/// <summary>
		/// Found once, walking up from the test binaries' folder until a folder holds start.sh.
		/// </summary>
		public static readonly string Repository = FindRepository();
		public readonly string Root = Path.Combine(Path.GetTempPath(), "sourcesharp-" + Guid.NewGuid().ToString("N"));
		public readonly string Address;

		public SiteFixture()
		{
			Copy(Path.Combine(Repository, "src/Dranero.SourceSharp/Service"), Root);
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			// Port 0 lets the system pick a free port; the listener is stopped at once so the site
			// can bind it.
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			string[] lines = Run(port.ToString(), Root).Trim().Split('\n');
			// Callers append paths such as Service.asmx straight to Address, so the printed
			// address is expected to end with a slash.
			Address = lines[lines.Length - 1].Trim();
		}

		/// <summary>
		/// A client of this site signed in as login
		/// </summary>
		public SoapClient SignIn(string login = "admin", byte[] password = null)
		{
			SoapClient client = new SoapClient(Address);
			// A null password becomes an empty byte array.
			client.SignIn(login, password ?? new byte[0]);
			return client;
		}

		public void Dispose()
		{
			Run("stop", Root);
			Directory.Delete(Root, true);
		}

		private static string Run(params string[] arguments)
		{
			ProcessStartInfo start = new ProcessStartInfo("bash", "\"" + Path.Combine(Repository, "start.sh") + "\" " + string.Join(" ", arguments));
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			using (Process process = Process.Start(start))
			{
				// The output is read to its end before waiting, so a full pipe can't hold up the
				// script.
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}

		private static void Copy(string source, string target)
		{
			Directory.CreateDirectory(target);
			foreach (string file in Directory.GetFiles(source))
			{
				if (!file.EndsWith(".db"))
					File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
			}
			foreach (string folder in Directory.GetDirectories(source))
			{
				if (Path.GetFileName(folder) != "run" && Path.GetFileName(folder) != "backups")
					Copy(folder, Path.Combine(target, Path.GetFileName(folder)));
			}
		}

		private static string FindRepository()
		{
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(folder, "start.sh")))
				folder = Path.GetDirectoryName(folder.TrimEnd('/'));
			return folder;
		}
	}

	/// <summary>
	/// Makes xUnit create one SiteFixture for every class in the site collection and run those
	/// classes one after another.
	/// </summary>
	[CollectionDefinition("site")]
	public class SiteCollection : ICollectionFixture<SiteFixture>
	{
	}
}
