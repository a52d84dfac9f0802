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
		public Guid ID;
		public string Name;
		public string Description;
		public bool IsActive;
		public Guid RootID;
	}

	public struct LockItemStruct
	{
	}

	public struct DeletedObjectInfoStruct
	{
	}
}
