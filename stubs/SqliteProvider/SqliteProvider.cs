// Stand-in for the SQL Server data provider (src/App.Data), which needs a SQL Server that this
// machine cannot have. It implements ProviderLoading.ICacheStore over SQLite (Mono.Data.Sqlite, part
// of Mono); appSettings ConnectionString names the SQLite file, relative to the site's folder.
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;
using ProviderLoading;

namespace Stubs.Data
{
	public class SqliteProvider : ICacheStore
	{
		private string _key = "";
		private ArrayList _items = new ArrayList();

		public SqliteProvider()
		{
		}

		private SqliteProvider(string key)
		{
			_key = key;
		}

		public string ProviderName
		{
			get { return "SQLite DB DataProvider (stand-in)"; }
		}

		public IDbConnection Connection
		{
			get { return new SqliteConnection(ConnectionString); }
		}

		public string ConnectionString
		{
			get
			{
				string file = System.Configuration.ConfigurationManager.AppSettings[ConfigConstants.ConnectionStringName()];
				if (file == null)
					throw new ApplicationException(ConfigConstants.ConnectionStringErrorMessage());
				return "Data Source=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file) + ";BinaryGUID=False;DateTimeFormat=Ticks";
			}
		}

		public IDataParameter CreateParameter()
		{
			return new SqliteParameter();
		}

		public IDataParameter CreateParameter(string name, object value)
		{
			return new SqliteParameter(name[0] == '@' ? name : "@" + name, value is Guid ? value.ToString() : value);
		}

		public ICacheRegion GetRegion(string tableName)
		{
			return new SqliteProvider(tableName);
		}

		public IValueFormatter GetFormatter()
		{
			return new SqliteProvider();
		}

		public string Format(object value)
		{
			// Strings are quoted here without the N prefix that the SQL Server provider adds:
			// 'it''s' here, N'it''s' there.
			if (value is string)
				return "'" + ((string)value).Replace("'", "''") + "'";
			if (value is bool)
				return (bool)value ? "1" : "0";
			if (value is Guid)
				return "'" + value + "'";
			// Dates become tick counts here. The SQL Server provider writes them as quoted text
			// clamped to its range.
			if (value is DateTime)
				return ((DateTime)value).Ticks.ToString(CultureInfo.InvariantCulture);
			if (value is Enum)
				return Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public void Merge(ICacheRegion value)
		{
			_items.Add(value);
		}

		public void Reset()
		{
			_items.Clear();
		}

		public string Key
		{
			get { return _key; }
		}

		public IList Items
		{
			get { return _items; }
		}
	}
}
