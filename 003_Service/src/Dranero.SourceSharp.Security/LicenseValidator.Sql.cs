using System;

using Dranero.SourceSharp.Common;
using Dranero.SourceSharp.Common.Security;
using Dranero.SourceSharp.Common.SQL;
using Dranero.SourceSharp.Common.Tree;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// SQL projects, objects, their history and groups
	/// </summary>
	public partial class LicenseValidator
	{
		public void CreateSqlProject(Guid depotID, string name)
		{
			throw new NotImplementedException();
		}

		public void DeleteSqlProject(Guid projectID)
		{
			throw new NotImplementedException();
		}

		public void DeleteSqlProjectPersistent(Guid projectID)
		{
			throw new NotImplementedException();
		}

		public int RestoreSqlProject(Guid projectID, string newName)
		{
			throw new NotImplementedException();
		}

		public void RenameSqlProject(Guid projectID, string newName)
		{
			throw new NotImplementedException();
		}

		public void LabelSqlProject(Guid sourceProjectId, string labelName, string comment)
		{
			throw new NotImplementedException();
		}

		public void BranchSqlProject(Guid sourceProjectId, string branchName, string comment)
		{
			throw new NotImplementedException();
		}

		public void CopySqlProject(Guid sourceProjectId, string copyName, string comment)
		{
			throw new NotImplementedException();
		}

		public SqlProject[] GetSqlProjects(Guid depotID)
		{
			throw new NotImplementedException();
		}

		public SqlProject[] GetProjectLabels(Guid projectId)
		{
			throw new NotImplementedException();
		}

		public void AddSqlObject(Guid projectID, string name, string owner, string text, string comment, SqlObjectType type, bool isQuotedIdent, bool lockAfterAdd)
		{
			throw new NotImplementedException();
		}

		public void RenameSqlObject(Guid objectID, string newName)
		{
			throw new NotImplementedException();
		}

		public void UpdateSqlObject(Guid objectID, string owner, string text, string comment, bool isQuotedIdent, int clientVersion, bool keepCheckOut)
		{
			throw new NotImplementedException();
		}

		public void DeleteSqlObject(Guid objectID)
		{
			throw new NotImplementedException();
		}

		public void DeleteSqlObjectPersistent(Guid objectID)
		{
			throw new NotImplementedException();
		}

		public int RestoreSqlObject(Guid objectID, string newName)
		{
			throw new NotImplementedException();
		}

		public BaseSqlObject[] GetSqlObjects(Guid projectID, SqlObjectType type)
		{
			throw new NotImplementedException();
		}

		public BaseSqlObject[] GetDeletedSqlObjects(Guid projectID)
		{
			throw new NotImplementedException();
		}

		public BaseSqlObject[] GetLatestSqlObjects(Guid[] objectIDs, SqlObjectType type)
		{
			throw new NotImplementedException();
		}

		public BaseSqlObject[] GetSqlObjectsByIDAndDate(Guid[] objectIDs, DateTime date, bool setText)
		{
			throw new NotImplementedException();
		}

		public BaseSqlObject GetSqlObject(Guid objectID, int version, SqlObjectType type)
		{
			throw new NotImplementedException();
		}

		public void LockSqlObjects(Guid projectID, Guid[] objectIDs, SqlObjectType type)
		{
			throw new NotImplementedException();
		}

		public void UnlockSqlObjects(Guid[] objectIDs)
		{
			throw new NotImplementedException();
		}

		public void CopySqlObject(Guid objectID, Guid dstProjectId)
		{
			throw new NotImplementedException();
		}

		public void MoveSqlObject(Guid objectID, Guid dstProjectId)
		{
			throw new NotImplementedException();
		}

		public SqlObjectInfo[] GetNeedGetLatestObjectIDs(SqlObjectInfo[] info)
		{
			throw new NotImplementedException();
		}

		public SqlObjectHistoryEntry[] GetSqlObjectHistory(Guid objectID, DateTime startDate, DateTime endDate, int maxResult)
		{
			throw new NotImplementedException();
		}

		public SqlObjectHistoryEntry[] GetSqlProjectHistory(Guid projectID, SqlObjectType type, DateTime startDate, DateTime endDate, int maxResult)
		{
			throw new NotImplementedException();
		}

		public SqlObjectHistoryEntry[] GetSqlProjectHistory(Guid projectID, DateTime startDate, DateTime endDate, int maxResult)
		{
			throw new NotImplementedException();
		}

		public SqlObjectHistoryEntry[] GetSqlProjectHistoryByDepot(Guid depotID, DateTime startDate, DateTime endDate, int maxResult)
		{
			throw new NotImplementedException();
		}

		public void AddSqlGroup(Guid projectID, string name, Guid[] objects)
		{
			throw new NotImplementedException();
		}

		public void UpdateSqlGroup(Guid groupID, string newName, Guid[] objects)
		{
			throw new NotImplementedException();
		}

		public void DeleteSqlGroup(Guid groupID)
		{
			throw new NotImplementedException();
		}

		public void RenameSqlGroup(Guid groupID, string newName)
		{
			throw new NotImplementedException();
		}

		public void AddSqlGroupMembers(Guid groupID, Guid[] objectIDs)
		{
			throw new NotImplementedException();
		}

		public void RemoveSqlGroupMembers(Guid groupID, Guid[] objectIDs)
		{
			throw new NotImplementedException();
		}

		public SqlGroup[] GetSqlGroupsByProjectID(Guid projectID)
		{
			throw new NotImplementedException();
		}
	}
}
