using System;
using System.Data;

using Dranero.SourceSharp.Common.Security;
using Dranero.SourceSharp.Service;
using ProviderLoading;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// The manager behind the web methods: it reads and writes the data store through the configured provider
	/// </summary>
	public partial class LicenseValidator
	{
		private IDbConnection _connection;
		private IDbTransaction _transaction;

		public LicenseValidator()
		{
		}

		/// <summary>
		/// Throws unless the vendor's check accepts the licence
		/// </summary>
		public void FromEncoded(Guid id, byte[] data)
		{
			// The id goes to the check as its string form and the bytes as Base64. A refusal
			// surfaces as a ServerFaultException carrying the refusal message.
			if (!VendorLicenceCheck.Accepts(id.ToString(), Convert.ToBase64String(data)))
				throw new ServerFaultException(Strings.LicenceRefusedMessage());
		}

		#region Data access
		/// <summary>
		/// Runs a query; the values are its parameters @p0, @p1...
		/// </summary>
		protected DataTable Select(string sql, params object[] parameters)
		{
			DataTable table = new DataTable();
			Run(command =>
			{
				using (IDataReader reader = command.ExecuteReader())
				{
					// rows are copied as they come: a join may repeat a key, which DataTable.Load refuses
					for (int i = 0; i < reader.FieldCount; i++)
						table.Columns.Add(table.Columns.Contains(reader.GetName(i)) ? reader.GetName(i) + i : reader.GetName(i), reader.GetFieldType(i));
					// One buffer serves every row; Rows.Add copies the values into the new row, so
					// reusing it leaves earlier rows intact.
					object[] values = new object[reader.FieldCount];
					while (reader.Read())
					{
						reader.GetValues(values);
						table.Rows.Add(values);
					}
				}
			}, sql, parameters);
			return table;
		}

		/// <summary>
		/// Runs a statement; the values are its parameters @p0, @p1...
		/// </summary>
		protected int Execute(string sql, params object[] parameters)
		{
			int count = 0;
			Run(command => count = command.ExecuteNonQuery(), sql, parameters);
			return count;
		}

		/// <summary>
		/// Runs work in one transaction: all of its statements land, or none
		/// </summary>
		protected void InTransaction(Action work)
		{
			// While work runs, _connection and _transaction are set, so every Select and Execute
			// inside it joins this connection and transaction instead of opening its own.
			_connection = ProviderFactory.DataProvider.Connection;
			try
			{
				_connection.Open();
				_transaction = _connection.BeginTransaction();
				work();
				// Commit is reached only when work returns; if work throws, the transaction is
				// disposed without being committed.
				_transaction.Commit();
			}
			finally
			{
				if (_transaction != null)
					_transaction.Dispose();
				// Clearing both fields lets later calls outside a transaction open their own
				// connection again.
				_transaction = null;
				_connection.Dispose();
				_connection = null;
			}
		}

		private void Run(Action<IDbCommand> action, string sql, object[] parameters)
		{
			// Outside InTransaction each call opens and disposes a connection of its own; inside,
			// the shared one stays open for the caller.
			IDbConnection connection = _connection ?? ProviderFactory.DataProvider.Connection;
			try
			{
				if (_connection == null)
					connection.Open();
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;
					// Null outside InTransaction.
					command.Transaction = _transaction;
					// The timeout comes from app settings, or else from the default string; either
					// must parse as an int or int.Parse throws.
					command.CommandTimeout = int.Parse(System.Configuration.ConfigurationManager.AppSettings[ConfigConstants.CommandTimeoutName()] ?? Strings.DefaultCommandTimeout());
					for (int i = 0; i < parameters.Length; i++)
						command.Parameters.Add(ProviderFactory.DataProvider.CreateParameter(Strings.ParameterName() + i, parameters[i] ?? DBNull.Value));
					action(command);
				}
			}
			finally
			{
				if (_connection == null)
					connection.Dispose();
			}
		}

		protected static Guid ToGuid(object value)
		{
			// A Guid passes through, and null or DBNull gives Guid.Empty. Any other value is
			// parsed from its text, which throws when that text is not a Guid.
			return value is Guid ? (Guid)value : value == null || value is DBNull ? Guid.Empty : new Guid(value.ToString());
		}
		#endregion

		#region History
		/// <summary>
		/// What a history row records
		/// </summary>
		protected enum HistoryAction
		{
			/// <summary>
			/// History rows store these as ints, so reordering or inserting members changes the
			/// meaning of stored rows.
			/// </summary>
			Created,
			CheckedIn,
			Renamed,
			Deleted,
			Restored,
			Removed,
			Moved,
			Copied,
			Labeled,
			Branched,
			/// <summary>
			/// Settings, members or rights changed
			/// </summary>
			Changed
		}

		/// <summary>
		/// Records a change of an object by the current user
		/// </summary>
		protected void WriteHistory(Guid objectID, Guid parentID, Guid depotID, HistoryAction action, int version, string name, string comment)
		{
			// Values fill @p0 to @p9 in this order; each row gets a new id and the action is
			// stored as its int.
			Execute(Strings.InsertHistorySql(), Guid.NewGuid(), objectID, parentID, depotID, (int)action, version, name, CurrentUserID, DateTime.Now, comment);
		}
		#endregion

		#region Current user
		/// <summary>
		/// The signed-in user of the current request
		/// </summary>
		protected Guid CurrentUserID
		{
			// Guid.Empty outside a request or when no session was found.
			get { return SessionManager.Current == null ? Guid.Empty : SessionManager.Current.AccountID; }
		}

		/// <summary>
		/// Finds an unlocked user by login; returns an empty id when there is none
		/// </summary>
		internal Guid FindUnlockedUser(string login, out byte[] passwordHash)
		{
			passwordHash = null;
			DataTable users = Select(Strings.SelectUnlockedUserSql(), login);
			if (users.Rows.Count == 0)
				return Guid.Empty;
			// Column 0 is the id and column 1 the Base64 hash. Only the first row is used when
			// several match.
			passwordHash = Convert.FromBase64String(users.Rows[0][1].ToString());
			return ToGuid(users.Rows[0][0]);
		}

		/// <summary>
		/// True when one of the user's groups holds the administrator right
		/// </summary>
		internal bool IsGlobalAdministrator(Guid userID)
		{
			return Select(Strings.SelectAdministratorGroupSql(), userID, (int)Rights.Administrator).Rows.Count > 0;
		}
		#endregion
	}
}
