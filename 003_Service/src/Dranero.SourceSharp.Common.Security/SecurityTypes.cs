using System;

namespace Dranero.SourceSharp.Common.Security
{
	/// <summary>
	/// Rights that a group gives its members
	/// </summary>
	[Flags]
	public enum Rights
	{
		None = 0,
		Read = 1,
		CheckOut = 2,
		CheckIn = 4,
		Add = 8,
		Delete = 16,
		Rename = 32,
		Label = 64,
		Branch = 128,
		Administrator = 256
	}

	public class User
	{
	}

	public class Group
	{
	}

	public struct PermissionStruct
	{
	}

	public struct PermissionStructLight
	{
	}
}
