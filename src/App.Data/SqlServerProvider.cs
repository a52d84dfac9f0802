/*
 * Keeps the bounds of SQL Server's datetime type and some per-provider state, and reads the data
 * source connection string from appSettings, failing when its key is missing.
 */
using System;

namespace App.Data
{
	public partial class SqlServerProvider
	{
		// SQL Server's datetime range
		private static readonly DateTime MinDateTime = new DateTime(1753, 1, 1);
		/// <summary>
		/// The upper bound ends at .997 because datetime rounds to about 3 ms steps, and .997 is
		/// the last value before midnight that it stores.
		/// </summary>
		private static readonly DateTime MaxDateTime = new DateTime(9999, 12, 31, 23, 59, 59, 997);

		private string _scriptName;
		private System.Collections.IList _queryParameters = new System.Collections.ArrayList();
	}

	/// <summary>
	/// Reads the provider's settings from the application configuration
	/// </summary>
	internal static class ConfigSettings
	{
		internal static string GetDataSourceConnectionString()
		{
			// AppSettings answers null only for a missing key, so an empty value is still
			// returned.
			string connectionString = System.Configuration.ConfigurationManager.AppSettings[ConfigConstants.ConnectionStringName()];
			if (connectionString == null)
				throw new ApplicationException(ConfigConstants.ConnectionStringErrorMessage());
			return connectionString;
		}
	}
}
