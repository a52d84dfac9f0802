using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;

using Dranero.SourceSharp.Common;
using Dranero.SourceSharp.Common.Security;
using Dranero.SourceSharp.Common.SQL;
using Dranero.SourceSharp.Common.Tree;
using Dranero.SourceSharp.Service;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// Depots, users and groups, permissions and server options
	/// </summary>
	public partial class LicenseValidator
	{
		public DepotInfoStruct[] GetDepotInfo()
		{
			// Columns by position: id, name, description (may be null), active flag, root folder
			// id.
			return Select(Strings.SelectDepotInfoSql()).Rows.Cast<DataRow>().Select(row => new DepotInfoStruct { ID = ToGuid(row[0]), Name = (string)row[1], Description = row[2] as string, IsActive = (bool)row[3], RootID = ToGuid(row[4]) }).ToArray();
		}

		/// <summary>
		/// An inactive depot is neither listed by GetAllDepots nor entered by LoginToDepot
		/// </summary>
		public void ActiveDeactiveDepot(Guid depotID, bool activate)
		{
			InTransaction(() =>
			{
				Execute(Strings.UpdateDepotActiveSql(), depotID, activate);
				// The depot's own id serves as both the object and the depot of the history row.
				WriteHistory(depotID, Guid.Empty, depotID, HistoryAction.Changed, 0, null, null);
			});
		}

		/// <summary>
		/// Makes a depot with its root folder
		/// </summary>
		public void CreateDepot(string name, string description, bool isActive)
		{
			// Both ids are made before the rows are written, so each row can refer to the other.
			Guid depotID = Guid.NewGuid(), rootID = Guid.NewGuid();
			InTransaction(() =>
			{
				// The root folder has no parent and is inserted before the depot row that names it
				// through rootID.
				Execute(Strings.InsertFolderSql(), rootID, null, depotID, name, (int)FolderTypeType.Folder, null, DateTime.Now, CurrentUserID);
				Execute(Strings.InsertDepotSql(), depotID, name, description, isActive, rootID);
				WriteHistory(depotID, Guid.Empty, depotID, HistoryAction.Created, 0, name, description);
			});
		}

		/// <summary>
		/// Renames a depot with its root folder
		/// </summary>
		public void UpdateDepot(Guid depotID, string name, string description)
		{
			InTransaction(() =>
			{
				Execute(Strings.UpdateDepotSql(), depotID, name, description);
				WriteHistory(depotID, Guid.Empty, depotID, HistoryAction.Renamed, 0, name, description);
			});
		}

		/// <summary>
		/// Removes a depot for good with its folders, access list and permissions
		/// </summary>
		public void DeleteDepot(Guid depotID)
		{
			InTransaction(() =>
			{
				Execute(Strings.DeleteDepotSql(), depotID);
				WriteHistory(depotID, Guid.Empty, depotID, HistoryAction.Removed, 0, null, null);
			});
		}

		public ITreeNode[] GetAllDepots()
		{
			return Select(Strings.SelectDepotsSql()).Rows.Cast<DataRow>().Select(row => new DepotNode { DepotId = ToGuid(row[0]), DepotName = (string)row[1], RootID = ToGuid(row[2]) }).ToArray();
		}

		/// <summary>
		/// The users and groups that may use a depot
		/// </summary>
		public Guid[] GetDepotAccessObjects(Guid depotID)
		{
			return Select(Strings.SelectDepotAccessSql(), depotID).Rows.Cast<DataRow>().Select(row => ToGuid(row[0])).ToArray();
		}

		public void SaveDepotAccess(Guid depotID, Guid[] newAccessObjects, Guid[] removedAccessObjects)
		{
			InTransaction(() =>
			{
				// Removals run before additions, so an id in both lists ends up with access. A
				// null list counts as empty.
				foreach (Guid id in removedAccessObjects ?? new Guid[0])
					Execute(Strings.DeleteDepotAccessSql(), depotID, id);
				foreach (Guid id in newAccessObjects ?? new Guid[0])
					Execute(Strings.InsertDepotAccessSql(), depotID, id);
				// One Changed row per call, however many ids changed.
				WriteHistory(depotID, Guid.Empty, depotID, HistoryAction.Changed, 0, null, null);
			});
		}

		/// <summary>
		/// True when the depot is active and the user is a global administrator or in its access list, or one of their groups is
		/// </summary>
		internal bool MayUseDepot(Guid depotID, UserAccount session)
		{
			DataTable rows = Select(Strings.SelectDepotEntrySql(), depotID, session.AccountID);
			// Column 0 is the depot's active flag and column 1 a count of matching access entries.
			// No row means an unknown depot, which is refused, and a global administrator still
			// needs the depot to be active.
			return rows.Rows.Count > 0 && (bool)rows.Rows[0][0] && (session.IsGlobalAdmin || Convert.ToInt32(rows.Rows[0][1]) > 0);
		}

		public User[] GetAllUsers()
		{
			return Select(Strings.SelectUsersSql()).Rows.Cast<DataRow>().Select(row => new User { ID = ToGuid(row[0]), Login = (string)row[1], Name = row[2] as string, Description = row[3] as string, IsLocked = (bool)row[4], CanChangePassword = (bool)row[5] }).ToArray();
		}

		/// <summary>
		/// Saves a user; an empty or unknown id makes a new one with an empty password. A login that another user has is refused
		/// </summary>
		public void SaveUser(Guid userID, string login, string name, string description, bool isLocked, bool canChangePassword)
		{
			if (Select(Strings.SelectOtherLoginSql(), login, userID).Rows.Count > 0)
				throw new ServerFaultException(Strings.LoginTakenMessage());
			// An empty id gets a fresh one. The same values array feeds both the update and the
			// insert, and HashPassword(null) is the hash of zero bytes.
			object[] values = { userID == Guid.Empty ? Guid.NewGuid() : userID, login, name, description, isLocked, canChangePassword, HashPassword(null) };
			// When the update changes no row the id is unknown, and the user is inserted under
			// that id.
			if (userID == Guid.Empty || Execute(Strings.UpdateUserSql(), values) == 0)
				Execute(Strings.InsertUserSql(), values);
		}

		/// <summary>
		/// Stores base64 SHA-256 of the bytes, which the sign-in checks
		/// </summary>
		public void SetPassword(Guid userID, byte[] password)
		{
			Execute(Strings.UpdatePasswordSql(), userID, HashPassword(password));
		}

		/// <summary>
		/// A null password hashes the same as an empty one.
		/// </summary>
		private static string HashPassword(byte[] password)
		{
			using (SHA256 sha = SHA256.Create())
				return Convert.ToBase64String(sha.ComputeHash(password ?? new byte[0]));
		}

		/// <summary>
		/// False for the current user or an unknown one
		/// </summary>
		public bool DeleteUser(Guid userID)
		{
			// The current-user test comes first, so that account is never passed to
			// DeleteAccessObject.
			return userID != CurrentUserID && DeleteAccessObject(userID) > 0;
		}

		/// <summary>
		/// Removes a user or group with their memberships, depot access and permissions
		/// </summary>
		private int DeleteAccessObject(Guid id)
		{
			int count = 0;
			// count is the number of rows the single statement affected.
			InTransaction(() => count = Execute(Strings.DeleteAccessObjectSql(), id));
			return count;
		}

		public Group[] GetAllGroups()
		{
			// All memberships are read in one query and matched to their groups in memory. Column
			// 0 holds the group id and column 1 the member id.
			DataRow[] members = Select(Strings.SelectGroupMembersSql()).Rows.Cast<DataRow>().ToArray();
			return Select(Strings.SelectGroupsSql()).Rows.Cast<DataRow>().Select(row => new Group { ID = ToGuid(row[0]), Name = (string)row[1], Description = row[2] as string, Rights = (Rights)Convert.ToInt32(row[3]),
				Members = members.Where(member => ToGuid(member[0]) == ToGuid(row[0])).Select(member => ToGuid(member[1])).ToArray() }).ToArray();
		}

		public void CreateGroup(string name, string description, Rights rights)
		{
			Execute(Strings.InsertGroupSql(), Guid.NewGuid(), name, description, (int)rights);
		}

		public void SaveGroup(Guid groupID, string name, string description, Rights rights, Guid[] members)
		{
			InTransaction(() =>
			{
				Execute(Strings.UpdateGroupSql(), groupID, name, description, (int)rights);
				foreach (Guid member in members ?? new Guid[0])
					Execute(Strings.InsertGroupMemberSql(), groupID, member);
			});
		}

		public void DeleteGroup(Guid groupID)
		{
			// The row count is dropped, so an unknown group is not reported.
			DeleteAccessObject(groupID);
		}

		/// <summary>
		/// The permissions saved after lastUpdate in the depot parentID, or on the object parentID and its child folders
		/// </summary>
		public PermissionStruct[] LoadPermissions(Guid parentID, DateTime lastUpdate)
		{
			return Select(Strings.SelectPermissionsSql(), parentID, lastUpdate).Rows.Cast<DataRow>().Select(row => new PermissionStruct { DepotID = ToGuid(row[0]), ObjectID = ToGuid(row[1]), AccessObjectID = ToGuid(row[2]), Rights = (Rights)Convert.ToInt32(row[3]), Modified = Convert.ToDateTime(row[4]) }).ToArray();
		}

		/// <summary>
		/// Returns what was saved
		/// </summary>
		public PermissionStruct[] SavePermissions(Guid depotID, Guid objectID, PermissionStructLight[] savePermissions, PermissionStructLight[] delPermission)
		{
			// One time stamp for every row, so the structs returned carry the same Modified value
			// that is stored.
			DateTime now = DateTime.Now;
			PermissionStruct[] saved = (savePermissions ?? new PermissionStructLight[0]).Select(permission => new PermissionStruct { DepotID = depotID, ObjectID = objectID, AccessObjectID = permission.AccessObjectID, Rights = permission.Rights, Modified = now }).ToArray();
			InTransaction(() =>
			{
				// Saved entries are deleted first too, so saving replaces an access object's
				// rights on the object instead of adding a second row.
				foreach (PermissionStructLight permission in (delPermission ?? new PermissionStructLight[0]).Concat(savePermissions ?? new PermissionStructLight[0]))
					Execute(Strings.DeletePermissionSql(), objectID, permission.AccessObjectID);
				foreach (PermissionStruct permission in saved)
					Execute(Strings.InsertPermissionSql(), depotID, objectID, permission.AccessObjectID, (int)permission.Rights, now);
				WriteHistory(objectID, Guid.Empty, depotID, HistoryAction.Changed, 0, null, null);
			});
			return saved;
		}

		/// <summary>
		/// Each user's rights on an object: those given to the user and their groups on the nearest of the object, its parent
		/// folders and the depot that has permissions; where none has any, their groups' rights. An administrators' group gives all its rights
		/// </summary>
		public PermissionStructLight[] LoadCurrentPermissionForUsers(Guid objectID, Guid depotID)
		{
			DataTable rows, parent;
			// Walks up from the object through its parent folders to the depot and stops at the
			// first that has any permission rows. When no parent row is found, the walk jumps to
			// the depot; it also ends at the depot when that has none.
			while ((rows = Select(Strings.SelectObjectPermissionsSql(), objectID)).Rows.Count == 0 && objectID != depotID)
				objectID = (parent = Select(Strings.SelectFolderParentSql(), objectID)).Rows.Count == 0 ? depotID : ToGuid(parent.Rows[0][0]);
			Dictionary<Guid, Rights> users = new Dictionary<Guid, Rights>();
			// One row per user and group membership: user id, group id, group rights (null reads
			// as None). A user in several groups comes once per group, and the dictionary collects
			// the rights across those rows.
			foreach (DataRow user in Select(Strings.SelectUserGroupsSql()).Rows)
			{
				Rights rights, groupRights = user[2] is DBNull ? Rights.None : (Rights)Convert.ToInt32(user[2]);
				users.TryGetValue(ToGuid(user[0]), out rights);
				// Group rights count only when no permissions were found up the chain, or when the
				// group has Administrator. Example: group rights Read | Administrator and CheckOut
				// given to the user on the object give 1 + 256 + 2 = 259.
				if (rows.Rows.Count == 0 || (groupRights & Rights.Administrator) != 0)
					rights |= groupRights;
				foreach (DataRow row in rows.Rows)
				{
					// A permission row applies when its access object is the user or the group of
					// this row.
					if (ToGuid(row[0]) == ToGuid(user[0]) || ToGuid(row[0]) == ToGuid(user[1]))
						rights |= (Rights)Convert.ToInt32(row[1]);
				}
				users[ToGuid(user[0])] = rights;
			}
			return users.Select(user => new PermissionStructLight { AccessObjectID = user.Key, Rights = user.Value }).ToArray();
		}

		public ServerOptions GetServerOptions(int uploadSize)
		{
			// Nothing is read from storage; the limit is whatever the caller passes.
			return new ServerOptions { FileUploadLimit = uploadSize };
		}

		/// <summary>
		/// The web method itself writes a new upload limit into web.config
		/// </summary>
		public ServerOptions SaveServerOptions(ServerOptions newOptions, int uploadSize)
		{
			// newOptions is not stored here; the result repeats the uploadSize that the caller
			// passes.
			return GetServerOptions(uploadSize);
		}

		public ServerOptions GetServerOptionsForClient(int uploadSize)
		{
			return GetServerOptions(uploadSize);
		}

		/// <summary>
		/// ASP.NET's default upload limit, 4096 KB
		/// </summary>
		public ServerOptions GetDefaultServerOptions()
		{
			return GetServerOptions(4096);
		}
	}
}
