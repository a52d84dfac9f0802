/*
 * Checks that ProviderFactory.DataProvider loads the provider DLL named by the DataProvider
 * setting, and how the SQL Server provider formats values. Load writes a temporary configuration,
 * creates an application domain that uses it, and runs Probe inside over remoting, then unloads
 * the domain and deletes the file. Because configuration belongs to each domain, every load reads
 * its own setting rather than the test process's.
 */
using System;
using System.IO;
using ProviderLoading;
using Xunit;

namespace Backend.Tests
{
	public class ProviderTests
	{
		/// <summary>
		/// Runs in an application domain of its own, whose configuration names the provider's DLL
		/// </summary>
		public class Probe : MarshalByRefObject
		{
			/// <summary>
			/// Returns, in order: the provider's name, the parameter name for "name", the
			/// formatter's text for "it's", the text for true, the region's key, and the item count
			/// after one Merge and after Reset. "1/0" means one region merged and none left after
			/// Reset.
			/// </summary>
			public string[] Run()
			{
				ICacheStore provider = ProviderFactory.DataProvider;
				ICacheRegion region = provider.GetRegion("Files");
				region.Merge(provider.GetRegion("Folders"));
				int merged = region.Items.Count;
				region.Reset();
				return new string[] { provider.ProviderName, provider.CreateParameter("name", 1).ParameterName,
					provider.GetFormatter().Format("it's"), provider.Format(true), region.Key, merged + "/" + region.Items.Count };
			}
		}

		private static string[] Load(string dll)
		{
			string config = Path.GetTempFileName();
			File.WriteAllText(config, "<configuration><appSettings><add key=\"DataProvider\" value=\"" + dll + "\" /></appSettings></configuration>");
			AppDomainSetup setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config };
			AppDomain domain = AppDomain.CreateDomain(dll, null, setup);
			try
			{
				return ((Probe)domain.CreateInstanceAndUnwrap(typeof(Probe).Assembly.FullName, typeof(Probe).FullName)).Run();
			}
			finally
			{
				AppDomain.Unload(domain);
				File.Delete(config);
			}
		}

		[Fact]
		public void FactoryLoadsTheSqlServerProviderThatTheConfigurationNames()
		{
			Assert.Equal(new[] { "MS SQL Server DB DataProvider", "@name", "N'it''s'", "1", "Files", "1/0" }, Load("Dranero.SourceSharp.DataProvider.SqlServer.dll"));
		}

		[Fact]
		public void FactoryLoadsTheStandInProvider()
		{
			Assert.Equal(new[] { "SQLite DB DataProvider (stand-in)", "@name", "'it''s'", "1", "Files", "1/0" }, Load("SqliteProvider.dll"));
		}

		[Fact]
		public void SqlServerProviderKeepsDatesInSqlServerRange()
		{
			App.Data.SqlServerProvider provider = new App.Data.SqlServerProvider();
			// 1600 lies below the start of SQL Server's datetime range, so the date is raised to 1
			// January 1753.
			Assert.Equal("'17530101 00:00:00.000'", provider.Format(new DateTime(1600, 5, 5)));
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// Under de-DE the decimal separator is a comma, yet 1.5 still comes out as "1.5". The
			// culture is put back afterwards.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			Assert.Equal("'20260304 13:05:06.007' 1.5", provider.Format(new DateTime(2026, 3, 4, 13, 5, 6, 7)) + " " + provider.Format(1.5));
			System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			// DateTime.MaxValue is lowered to 23:59:59.997, the last value of SQL Server's
			// datetime.
			Assert.Equal(new DateTime(9999, 12, 31, 23, 59, 59, 997), provider.CreateParameter("date", DateTime.MaxValue).Value);
			Assert.Equal("'" + new Guid("a0000000-0000-0000-0000-000000000001") + "'", provider.Format(new Guid("a0000000-0000-0000-0000-000000000001")));
			// Enums are written as their number: Tuesday is 2.
			Assert.Equal("2", provider.Format(DayOfWeek.Tuesday));
			// A name that already starts with @ gets no second one.
			Assert.Equal("@done", provider.CreateParameter("@done", 1).ParameterName);
		}
	}
}
