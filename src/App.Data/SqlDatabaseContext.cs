/*
 * Serves as a SQL Server data provider that hands out connections and parameters, and turns values
 * into T-SQL literal text. The same class is also a cache region, keyed by a script name and
 * holding a list of merged regions, and a value formatter. GetRegion and GetFormatter each return
 * a new instance rather than this one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using ProviderLoading;

namespace App.Data
{
	public partial class SqlServerProvider : ICacheStore, IValueFormatter, ICacheRegion
	{
		#region Instantiation

		/// <summary>
		/// Leaves the key empty, which is how GetFormatter builds its instances.
		/// </summary>
		public SqlServerProvider()
		{
			this._scriptName = SqlLiterals.Empty();
		}

		private SqlServerProvider(string scriptName)
		{
			this._scriptName = scriptName;
		}
		#endregion

		#region Interface Implementation

		public IDbConnection Connection
		{
			// Each read creates a new, unopened SqlConnection from the configured string, and the
			// caller must dispose it.
			get { return new SqlConnection(this.ConnectionString); }
		}

		public string ConnectionString
		{
			get { return ConfigSettings.GetDataSourceConnectionString(); }
		}

		public IDataParameter CreateParameter()
		{
			// creates an instance of the SqlParameter
			return new SqlParameter();
		}

		public IDataParameter CreateParameter(string parameterName, object value)
		{
			// a date goes in within SQL Server's datetime range, as Format keeps it
			if (value is DateTime)
				value = (DateTime)value < MinDateTime ? MinDateTime : (DateTime)value > MaxDateTime ? MaxDateTime : (DateTime)value;
			// parameter must be named with prepended "@" sign.
			if (parameterName.Length > 0 && parameterName[0] != '@')
				return new SqlParameter(
					string.Concat(SqlLiterals.ParameterPrefix(), parameterName), value);
			else
				return new SqlParameter(parameterName, value);
		}

		public string ProviderName
		{
			get { return SqlLiterals.ProviderDescription(); }
		}

		public ICacheRegion GetRegion(string scriptModule)
		{
			return new SqlServerProvider(scriptModule);
		}

		public IValueFormatter GetFormatter()
		{
			return new SqlServerProvider();
		}

		#endregion

		#region Implementation

		public void Merge(ICacheRegion queryParameter)
		{
			// Adds the region to the list that Items exposes, and Reset empties it.
			this._queryParameters.Add(queryParameter);
		}

		public void Reset()
		{
			this._queryParameters.Clear();
		}

		public string Key
		{
			get
			{
				return this._scriptName;
			}
		}

		public System.Collections.IList Items
		{
			get
			{
				// Returns the live list, so changes made through Items change this instance.
				return this._queryParameters;
			}
		}

		/// <summary>
		/// Picks a literal form by exact runtime type: true gives 1, O'Brien gives N'O''Brien' with
		/// each quote doubled, and a Guid is wrapped in single quotes.
		/// </summary>
		public string Format(object propertyValue)
		{
			// A null value throws here, because GetType needs an instance.
			System.Type type = propertyValue.GetType();
			if (type == typeof(System.DateTime))
			{
				System.DateTime dateTime = (System.DateTime)propertyValue;
				if (dateTime < MinDateTime)
					dateTime = MinDateTime;
				if (dateTime > MaxDateTime)
					dateTime = MaxDateTime;
				// Uses the invariant culture, so the quoted timestamp does not depend on the
				// current culture.
				return string.Concat(SqlLiterals.Quote(), dateTime.ToString(SqlLiterals.DateTimeFormat(), System.Globalization.CultureInfo.InvariantCulture), SqlLiterals.Quote());
			}
			else if (type == typeof(System.Guid))
				return string.Concat(SqlLiterals.Quote(), propertyValue.ToString(), SqlLiterals.Quote());
			else if (type == typeof(bool))
				return ((bool)propertyValue) ? "1" : "0";
			else if (type == typeof(string))
				return string.Concat(SqlLiterals.NationalQuoteOpen(),
					((string)propertyValue).Replace(SqlLiterals.Quote(), SqlLiterals.EscapedQuote()), SqlLiterals.Quote());
			else if (type.IsSubclassOf(typeof(System.Enum)))
			{
				// Writes an enum as its underlying integer, chosen by type code, instead of its
				// member name.
				System.IConvertible convertible = propertyValue as System.IConvertible;
				if (convertible.GetTypeCode() == System.TypeCode.Byte) return ((byte)propertyValue).ToString();
				if (convertible.GetTypeCode() == System.TypeCode.Int16) return ((short)propertyValue).ToString();
				if (convertible.GetTypeCode() == System.TypeCode.Int32) return ((int)propertyValue).ToString();
				if (convertible.GetTypeCode() == System.TypeCode.Int64) return ((long)propertyValue).ToString();
				if (convertible.GetTypeCode() == System.TypeCode.SByte) return ((sbyte)propertyValue).ToString();
				if (convertible.GetTypeCode() == System.TypeCode.UInt16) return ((ushort)propertyValue).ToString();
				if (convertible.GetTypeCode() == System.TypeCode.UInt32) return ((uint)propertyValue).ToString();
				if (convertible.GetTypeCode() == System.TypeCode.UInt64) return ((ulong)propertyValue).ToString();
			}

			// Other types, such as numbers, become invariant-culture text, so 1.5 is written 1.5
			// under any current culture.
			return System.Convert.ToString(propertyValue, System.Globalization.CultureInfo.InvariantCulture);
		}

		#endregion
	}
}
