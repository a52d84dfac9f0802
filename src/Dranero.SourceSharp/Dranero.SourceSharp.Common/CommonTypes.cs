using System;

namespace Dranero.SourceSharp.Common
{
	/// <summary>
	/// Carries a date through SOAP without time zone conversion
	/// </summary>
	public class DateTimeContainer
	{
		public DateTime DateTime;
	}

	/// <summary>
	/// Options of the server that the administrator sets
	/// </summary>
	public class ServerOptions
	{
		/// <summary>
		/// Upload limit in KB (web.config maxRequestLength)
		/// </summary>
		public int FileUploadLimit;
	}

	/// <summary>
	/// A backup of the whole database: one file in the site's App_Data/backups
	/// </summary>
	public class BackupInfo
	{
		/// <summary>
		/// The file's name, which DeleteBackup and RestoreBackup take
		/// </summary>
		public string Path;
		public string Name;
		public string Description;
		public DateTime Date;
		/// <summary>
		/// The version of the service that made it
		/// </summary>
		public string Version;
	}

	public struct DepotInfoStruct
	{
		public Guid ID;
		public string Name;
		public string Description;
		public bool IsActive;
		/// <summary>
		/// The depot's root folder, which CreateDepot makes together with the depot.
		/// </summary>
		public Guid RootID;
	}

	/// <summary>
	/// A checked-out file and the user who holds it
	/// </summary>
	public struct LockItemStruct
	{
		public Guid FileID;
		public string FileName;
		public Guid UserID;
		public string Login;
		/// <summary>
		/// When the check-out was made, taken from the server's local clock in CheckOut.
		/// </summary>
		public DateTime LockDate;
	}

	/// <summary>
	/// A deleted (restorable) folder or file: when and by whom it was deleted
	/// </summary>
	public struct DeletedObjectInfoStruct
	{
		public Guid ID;
		public Guid ParentID;
		public string Name;
		/// <summary>
		/// Set by GetDeleteInfo according to which query returned the row; folders come first.
		/// </summary>
		public bool IsFolder;
		public DateTime Date;
		public Guid UserID;
	}
}
