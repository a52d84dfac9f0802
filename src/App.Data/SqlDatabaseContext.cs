using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using ProviderLoading;

using c_ = SqlLiterals;

namespace App.Data
{
	public partial class SqlServerProvider : ICacheStore, IValueFormatter, ICacheRegion
	{
		#region Instantiation

		public SqlServerProvider()
			: base()
		{
			this._scriptName = c_.Empty();
		}

		private SqlServerProvider(string scriptName)
			: base()
		{
			this._scriptName = c_.Empty();
			this._queryParameters = new System.Collections.ArrayList();
			this._scriptName = scriptName;
		}
		#endregion

		#region Interface Implementation

		public IDbConnection Connection
		{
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
				value = (DateTime)value < c_min_date_time ? c_min_date_time : (DateTime)value > c_max_date_time ? c_max_date_time : (DateTime)value;
			// parameter must be named with prepended "@" sign.
			if (parameterName.Length > 0 && parameterName[0] != '@')
				return new SqlParameter(
					string.Concat(c_.ParameterPrefix(), parameterName), value);
			else
				return new SqlParameter(parameterName, value);
		}

		public string ProviderName
		{
			get { return c_.ProviderDescription(); }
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
			this._queryParameters.Add(queryParameter);
		}

		public void Reset()
		{
			this._queryParameters.Clear();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Key
		{
			get
			{
				return this._scriptName;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public System.Collections.IList Items
		{
			get
			{
				return this._queryParameters;
			}
		}

		public string Format(object propertyValue)
		{
			System.Type __type = propertyValue.GetType();
			if (__type == typeof(System.DateTime))
			{
				System.DateTime __datetimeval = (System.DateTime)propertyValue;
				if (__datetimeval < c_min_date_time)
					__datetimeval = c_min_date_time;
				if (__datetimeval > c_max_date_time)
					__datetimeval = c_max_date_time;
				return string.Concat(c_.Quote(), __datetimeval.ToString(c_.DateTimeFormat(), System.Globalization.CultureInfo.InvariantCulture), c_.Quote());
			}
			else if (__type == typeof(System.Guid))
				return string.Concat(c_.Quote(), propertyValue.ToString(), c_.Quote());
			else if (__type == typeof(bool))
				return ((bool)propertyValue) ? "1" : "0";
			else if (__type == typeof(string))
				return string.Concat(c_.NationalQuoteOpen(),
					((string)propertyValue).Replace(c_.Quote(), c_.EscapedQuote()), c_.Quote());
			else if (__type.IsSubclassOf(typeof(System.Enum)))
			{
				System.IConvertible __underlyingtype = propertyValue as System.IConvertible;
				if (__underlyingtype.GetTypeCode() == System.TypeCode.Byte) return ((byte)propertyValue).ToString();
				if (__underlyingtype.GetTypeCode() == System.TypeCode.Int16) return ((short)propertyValue).ToString();
				if (__underlyingtype.GetTypeCode() == System.TypeCode.Int32) return ((int)propertyValue).ToString();
				if (__underlyingtype.GetTypeCode() == System.TypeCode.Int64) return ((long)propertyValue).ToString();
				if (__underlyingtype.GetTypeCode() == System.TypeCode.SByte) return ((sbyte)propertyValue).ToString();
				if (__underlyingtype.GetTypeCode() == System.TypeCode.UInt16) return ((ushort)propertyValue).ToString();
				if (__underlyingtype.GetTypeCode() == System.TypeCode.UInt32) return ((uint)propertyValue).ToString();
				if (__underlyingtype.GetTypeCode() == System.TypeCode.UInt64) return ((ulong)propertyValue).ToString();
			}

			return System.Convert.ToString(propertyValue, System.Globalization.CultureInfo.InvariantCulture);
		}

		#endregion
	}
}
