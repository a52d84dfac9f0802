using System;
using System.Data;

using Dranero.SourceSharp.Common;
using Dranero.SourceSharp.Common.Security;
using Dranero.SourceSharp.Common.SQL;
using Dranero.SourceSharp.Common.Tree;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// Depots, users and groups, permissions and server options
	/// </summary>
	public partial class LicenseValidator
	{
		public DepotInfoStruct[] GetDepotInfo()
		{
			throw new NotImplementedException();
		}

		public void ActiveDeactiveDepot(Guid depotID, bool activate)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Makes a depot with its root folder
		/// </summary>
		public void CreateDepot(string name, string description, bool isActive)
		{
			Guid depotID = Guid.NewGuid(), rootID = Guid.NewGuid();
			InTransaction(() =>
			{
				Execute(Strings.InsertFolderSql(), rootID, null, depotID, name, (int)FolderTypeType.Folder, null, DateTime.Now, CurrentUserID);
				Execute(Strings.InsertDepotSql(), depotID, name, description, isActive, rootID);
				WriteHistory(depotID, Guid.Empty, depotID, HistoryAction.Created, 0, name, description);
			});
		}

		public void UpdateDepot(Guid depotID, string name, string description)
		{
			throw new NotImplementedException();
		}

		public void DeleteDepot(Guid depotID)
		{
			throw new NotImplementedException();
		}

		public ITreeNode[] GetAllDepots()
		{
			DataTable depots = Select(Strings.SelectDepotsSql());
			ITreeNode[] nodes = new ITreeNode[depots.Rows.Count];
			for (int i = 0; i < nodes.Length; i++)
			{
				DepotNode node = new DepotNode();
				node.DepotId = ToGuid(depots.Rows[i][0]);
				node.DepotName = (string)depots.Rows[i][1];
				node.RootID = ToGuid(depots.Rows[i][2]);
				nodes[i] = node;
			}
			return nodes;
		}

		public Guid[] GetDepotAccessObjects(Guid depotID)
		{
			throw new NotImplementedException();
		}

		public void SaveDepotAccess(Guid depotID, Guid[] newAccessObjects, Guid[] removedAccessObjects)
		{
			throw new NotImplementedException();
		}

		public User[] GetAllUsers()
		{
			throw new NotImplementedException();
		}

		public void SaveUser(Guid userID, string login, string name, string description, bool isLocked, bool canChangePassword)
		{
			throw new NotImplementedException();
		}

		public void SetPassword(Guid userID, byte[] password)
		{
			throw new NotImplementedException();
		}

		public bool DeleteUser(Guid userID)
		{
			throw new NotImplementedException();
		}

		public Group[] GetAllGroups()
		{
			throw new NotImplementedException();
		}

		public void CreateGroup(string name, string description, Rights rights)
		{
			throw new NotImplementedException();
		}

		public void SaveGroup(Guid groupID, string name, string description, Rights rights, Guid[] members)
		{
			throw new NotImplementedException();
		}

		public void DeleteGroup(Guid groupID)
		{
			throw new NotImplementedException();
		}

		public PermissionStruct[] LoadPermissions(Guid parentID, DateTime lastUpdate)
		{
			throw new NotImplementedException();
		}

		public PermissionStruct[] SavePermissions(Guid depotID, Guid objectID, PermissionStructLight[] savePermissions, PermissionStructLight[] delPermission)
		{
			throw new NotImplementedException();
		}

		public PermissionStructLight[] LoadCurrentPermissionForUsers(Guid objectID, Guid depotID)
		{
			throw new NotImplementedException();
		}

		public ServerOptions GetServerOptions(int uploadSize)
		{
			throw new NotImplementedException();
		}

		public ServerOptions SaveServerOptions(ServerOptions newOptions, int uploadSize)
		{
			throw new NotImplementedException();
		}

		public ServerOptions GetServerOptionsForClient(int uploadSize)
		{
			throw new NotImplementedException();
		}

		public ServerOptions GetDefaultServerOptions()
		{
			throw new NotImplementedException();
		}
	}
}
