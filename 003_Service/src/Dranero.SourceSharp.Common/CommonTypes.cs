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

	public class BackupInfo
	{
	}

	public struct DepotInfoStruct
	{
	}

	public struct LockItemStruct
	{
	}

	/// <summary>
	/// A deleted (restorable) folder or file: when and by whom it was deleted
	/// </summary>
	public struct DeletedObjectInfoStruct
	{
		public Guid ID;
		public Guid ParentID;
		public string Name;
		public bool IsFolder;
		public DateTime Date;
		public Guid UserID;
	}
}
