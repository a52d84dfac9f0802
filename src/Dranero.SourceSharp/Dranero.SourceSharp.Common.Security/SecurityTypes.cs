using System;

namespace Dranero.SourceSharp.Common.Security
{
	/// <summary>
	/// Rights that a group gives its members
	/// </summary>
	[Flags]
	public enum Rights
	{
		/// <summary>
		/// Bit flags that combine with |: Read | CheckOut | CheckIn is 7.
		/// </summary>
		None = 0,
		Read = 1,
		CheckOut = 2,
		CheckIn = 4,
		Add = 8,
		Delete = 16,
		Rename = 32,
		Label = 64,
		Branch = 128,
		/// <summary>
		/// LoadCurrentPermissionForUsers counts a group's rights when the group has this bit, even
		/// where the object has permissions of its own.
		/// </summary>
		Administrator = 256
	}

	public class User
	{
		public Guid ID;
		public string Login;
		public string Name;
		public string Description;
		public bool IsLocked;
		public bool CanChangePassword;
	}

	public class Group
	{
		public Guid ID;
		public string Name;
		public string Description;
		public Rights Rights;

		/// <summary>
		/// The ids of the users in the group
		/// </summary>
		public Guid[] Members;
	}

	public struct PermissionStruct
	{
		public Guid DepotID;
		public Guid ObjectID;
		public Guid AccessObjectID;
		public Rights Rights;
		public DateTime Modified;
	}

	/// <summary>
	/// Rights of a user or group (AccessObjectID)
	/// </summary>
	public struct PermissionStructLight
	{
		public Guid AccessObjectID;
		public Rights Rights;
	}
}
