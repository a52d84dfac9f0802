using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml;

using Dranero.SourceSharp.Common;
using Dranero.SourceSharp.Service;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// Licence, activation, backup and restore
	/// </summary>
	public partial class LicenseValidator
	{
		/// <summary>
		/// The request that the customer sends to the vendor to activate: name, company, service version and machine
		/// </summary>
		public string PrepareActivationRequest(string name, string company)
		{
			// Name, company and machine name are XML-escaped before they go into the request
			// format. The service version is not.
			return string.Format(Strings.ActivationRequestFormat(), SecurityElement.Escape(name), SecurityElement.Escape(company), ServiceVersion, SecurityElement.Escape(Environment.MachineName));
		}

		/// <summary>
		/// True when the vendor's check accepts the activation data
		/// </summary>
		public bool CheckActivation(string company, string name, string data)
		{
			return VendorLicenceCheck.Accepts(company, name, data);
		}

		/// <summary>
		/// Refused with a fault unless the vendor's check accepts the licence
		/// </summary>
		public void UpdateLicence(string licence)
		{
			if (!VendorLicenceCheck.Accepts(licence))
				throw new ServerFaultException(Strings.LicenceRefusedMessage());
		}

		/// <summary>
		/// The backups, oldest first
		/// </summary>
		public BackupInfo[] GetBackupInfo()
		{
			// Each backup is named by the Ticks count at its creation. Ticks of present-day dates
			// all have the same number of digits, so sorting the names also sorts the backups by
			// time.
			string[] files = Directory.GetFiles(BackupFolder, Strings.BackupFilePattern());
			Array.Sort(files);
			BackupInfo[] backups = new BackupInfo[files.Length];
			for (int i = 0; i < files.Length; i++)
			{
				DataSet data = new DataSet();
				// Only the schema is read. It carries the ExtendedProperties, so listing the
				// backups never loads their rows.
				data.ReadXmlSchema(files[i]);
				BackupInfo info = backups[i] = new BackupInfo();
				info.Path = Path.GetFileName(files[i]);
				info.Name = (string)data.ExtendedProperties[nameof(info.Name)];
				info.Description = (string)data.ExtendedProperties[nameof(info.Description)];
				// The date was written with RoundtripKind, so reading it with the same mode gives
				// back its DateTimeKind.
				info.Date = XmlConvert.ToDateTime((string)data.ExtendedProperties[nameof(info.Date)], XmlDateTimeSerializationMode.RoundtripKind);
				info.Version = (string)data.ExtendedProperties[nameof(info.Version)];
			}
			return backups;
		}

		/// <summary>
		/// Writes every table of the database to a new backup file (a DataSet as XML with its schema)
		/// </summary>
		public BackupInfo[] CreateBackup(string name, string description)
		{
			DataSet data = new DataSet();
			data.ExtendedProperties[nameof(BackupInfo.Name)] = name;
			data.ExtendedProperties[nameof(BackupInfo.Description)] = description;
			// The date is kept as an XML date string. GetBackupInfo parses it with the same mode.
			data.ExtendedProperties[nameof(BackupInfo.Date)] = XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.RoundtripKind);
			data.ExtendedProperties[nameof(BackupInfo.Version)] = ServiceVersion;
			InTransaction(() =>
			{
				foreach (string table in TableNames())
				{
					DataTable rows = Select(string.Format(Strings.SelectTableSql(), table));
					// The DataTable takes the database table's name, so RestoreBackup inserts its
					// rows into the table of that name.
					rows.TableName = table;
					data.Tables.Add(rows);
				}
			});
			// The file is written after the transaction has ended.
			data.WriteXml(Path.Combine(BackupFolder, DateTime.Now.Ticks + Strings.BackupFileExtension()), XmlWriteMode.WriteSchema);
			return GetBackupInfo();
		}

		public BackupInfo[] DeleteBackup(string path)
		{
			// Only the file name of path is used, so the file is always looked for in
			// BackupFolder.
			File.Delete(Path.Combine(BackupFolder, Path.GetFileName(path)));
			return GetBackupInfo();
		}

		/// <summary>
		/// Puts every table back as the backup holds it; a backup of another service version only when ignoreVersionCheck
		/// </summary>
		public void RestoreBackup(string path, bool ignoreVersionCheck)
		{
			DataSet data = new DataSet();
			data.ReadXml(Path.Combine(BackupFolder, Path.GetFileName(path)));
			// The version is compared before any table is emptied. A backup without a Version
			// property compares as null and is refused unless ignoreVersionCheck.
			if (!ignoreVersionCheck && (string)data.ExtendedProperties[nameof(BackupInfo.Version)] != ServiceVersion)
				throw new ServerFaultException(Strings.BackupVersionMessage());
			InTransaction(() =>
			{
				// Every table named in the schema file is emptied before any row goes in, the
				// tables the backup does not hold too.
				foreach (string table in TableNames())
					Execute(string.Format(Strings.DeleteTableSql(), table));
				foreach (DataTable table in data.Tables)
				{
					// The values array is reused from row to row. Each row rewrites every entry of
					// it.
					string[] columns = new string[table.Columns.Count], values = new string[columns.Length];
					for (int i = 0; i < columns.Length; i++)
						columns[i] = table.Columns[i].ColumnName;
					foreach (DataRow row in table.Rows)
					{
						// a NULL goes in as a literal: SQL Server takes a NULL parameter as nvarchar, which no image column accepts
						for (int i = 0; i < columns.Length; i++)
							values[i] = row.IsNull(i) ? Strings.NullLiteral() : Strings.ParameterName() + i;
						// The statement is built per row, because which columns go in as the NULL
						// literal changes from row to row.
						Execute(string.Format(Strings.InsertRowSql(), table.TableName, string.Join(Strings.ListSeparator(), columns), string.Join(Strings.ListSeparator(), values)), row.ItemArray);
					}
				}
			});
		}

		private static string ServiceVersion
		{
			// Backups compare this exact string, so any change to the assembly version needs
			// ignoreVersionCheck for older backups.
			get { return typeof(LicenseValidator).Assembly.GetName().Version.ToString(); }
		}

		private static string BackupFolder
		{
			// CreateDirectory makes the folder on first use and returns the existing one
			// otherwise, so callers never meet a missing folder.
			get { return Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Strings.BackupFolder())).FullName; }
		}

		/// <summary>
		/// The tables of the database, read from the CREATE TABLE lines of the schema that ships with the site
		/// </summary>
		private static IEnumerable<string> TableNames()
		{
			// Group 1 of the pattern holds the table name. Tables come in the order they appear in
			// the file.
			foreach (Match match in Regex.Matches(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Strings.SchemaFile())), Strings.CreateTablePattern()))
				yield return match.Groups[1].Value;
		}
	}
}
