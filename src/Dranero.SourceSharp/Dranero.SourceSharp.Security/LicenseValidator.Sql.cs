using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

using Dranero.SourceSharp.Common;
using Dranero.SourceSharp.Common.Security;
using Dranero.SourceSharp.Common.SQL;
using Dranero.SourceSharp.Common.Tree;
using Dranero.SourceSharp.Service;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// SQL projects, objects, their history and groups
	/// </summary>
	public partial class LicenseValidator
	{
		/// <summary>
		/// The subclass of each SqlObjectType, in the enum's order
		/// </summary>
		private static readonly Type[] SqlObjectClasses = { typeof(SqlStoredProcedure), typeof(SqlView), typeof(SqlTrigger), typeof(SqlUDF), typeof(SqlRule), typeof(SqlDefault) };

		public void CreateSqlProject(Guid depotID, string name)
		{
			InTransaction(() => NewSqlProject(depotID, name, null, false, null, HistoryAction.Created));
		}

		public void DeleteSqlProject(Guid projectID)
		{
			// Delete, Restore and Rename share UpdateSqlProjectSql. Only the values after the id
			// differ: true, false or null for the deleted flag, then the new name.
			ChangeSql(Strings.SelectSqlProjectRowSql(), HistoryAction.Deleted, Strings.UpdateSqlProjectSql(), projectID, true, null);
		}

		public void DeleteSqlProjectPersistent(Guid projectID)
		{
			InTransaction(() =>
			{
				// History is written first, because SqlHistory reads the row that the remove takes
				// away.
				SqlHistory(Strings.SelectSqlProjectRowSql(), projectID, HistoryAction.Removed, null);
				Execute(Strings.RemoveSqlProjectSql(), projectID);
			});
		}

		/// <summary>
		/// Brings a deleted project back under newName (its old name when empty); answers 1, or 0 when there is no such project
		/// </summary>
		public int RestoreSqlProject(Guid projectID, string newName)
		{
			return ChangeSql(Strings.SelectSqlProjectRowSql(), HistoryAction.Restored, Strings.UpdateSqlProjectSql(), projectID, false, newName);
		}

		public void RenameSqlProject(Guid projectID, string newName)
		{
			ChangeSql(Strings.SelectSqlProjectRowSql(), HistoryAction.Renamed, Strings.UpdateSqlProjectSql(), projectID, null, newName);
		}

		/// <summary>
		/// Keeps the current versions of the project's objects under a label; GetSqlObjects with the label's ID reads them
		/// </summary>
		public void LabelSqlProject(Guid sourceProjectId, string labelName, string comment)
		{
			// The new label's id becomes the first parameter of the statement that copies the
			// source's current versions into the label.
			InTransaction(() => Execute(Strings.InsertSqlLabelItemsSql(), NewSqlProject(SqlProjectDepot(sourceProjectId), labelName, sourceProjectId, true, comment, HistoryAction.Labeled), sourceProjectId));
		}

		public void BranchSqlProject(Guid sourceProjectId, string branchName, string comment)
		{
			CopySqlProject(sourceProjectId, branchName, comment, true);
		}

		public void CopySqlProject(Guid sourceProjectId, string copyName, string comment)
		{
			CopySqlProject(sourceProjectId, copyName, comment, false);
		}

		/// <summary>
		/// The depot's projects, the deleted ones too (IsDeleted), without labels
		/// </summary>
		public SqlProject[] GetSqlProjects(Guid depotID)
		{
			return Read(row => new SqlProject(), Strings.SelectSqlProjectsSql(), depotID);
		}

		public SqlProject[] GetProjectLabels(Guid projectId)
		{
			return Read(row => new SqlProject(), Strings.SelectSqlLabelsSql(), projectId);
		}

		public void AddSqlObject(Guid projectID, string name, string owner, string text, string comment, SqlObjectType type, bool isQuotedIdent, bool lockAfterAdd)
		{
			Guid id = Guid.NewGuid();
			InTransaction(() =>
			{
				// A null lock holder leaves the new object unlocked. Its first version is 1.
				Execute(Strings.InsertSqlObjectSql(), id, projectID, name, (int)type, lockAfterAdd ? (object)CurrentUserID : null);
				Execute(Strings.InsertSqlObjectVersionSql(), id, 1, owner, text, isQuotedIdent, DateTime.Now, CurrentUserID, comment);
				SqlHistory(Strings.SelectSqlObjectRowSql(), id, HistoryAction.Created, comment);
			});
		}

		public void RenameSqlObject(Guid objectID, string newName)
		{
			ChangeSql(Strings.SelectSqlObjectRowSql(), HistoryAction.Renamed, Strings.UpdateSqlObjectSql(), objectID, null, newName, null);
		}

		/// <summary>
		/// Checks in a new version; refused when clientVersion is not the latest or another user holds the lock
		/// </summary>
		public void UpdateSqlObject(Guid objectID, string owner, string text, string comment, bool isQuotedIdent, int clientVersion, bool keepCheckOut)
		{
			InTransaction(() =>
			{
				// Rows[0] throws when no object has that id.
				DataRow row = Select(Strings.SelectSqlObjectRowSql(), objectID).Rows[0];
				Guid lockedBy = ToGuid(row[4]);
				// The version test comes before the lock test. Two clients holding the same
				// version both ask for clientVersion + 1, and the second is refused as outdated.
				if (Convert.ToInt32(row[3]) != clientVersion)
					throw new ServerFaultException(Strings.SqlObjectOutdatedMessage());
				if (lockedBy != Guid.Empty && lockedBy != CurrentUserID)
					throw new ServerFaultException(Strings.SqlObjectLockedMessage());
				Execute(Strings.InsertSqlObjectVersionSql(), objectID, clientVersion + 1, owner, text, isQuotedIdent, DateTime.Now, CurrentUserID, comment);
				// Without keepCheckOut, the lock holder is set to null, which releases the object.
				Execute(Strings.SetSqlObjectVersionSql(), objectID, clientVersion + 1, keepCheckOut ? (object)CurrentUserID : null);
				// History is written after the version is set, so it records the new version.
				SqlHistory(Strings.SelectSqlObjectRowSql(), objectID, HistoryAction.CheckedIn, comment);
			});
		}

		public void DeleteSqlObject(Guid objectID)
		{
			ChangeSql(Strings.SelectSqlObjectRowSql(), HistoryAction.Deleted, Strings.UpdateSqlObjectSql(), objectID, true, null, null);
		}

		public void DeleteSqlObjectPersistent(Guid objectID)
		{
			InTransaction(() =>
			{
				// History is written first, since the row is gone after the remove.
				SqlHistory(Strings.SelectSqlObjectRowSql(), objectID, HistoryAction.Removed, null);
				Execute(Strings.RemoveSqlObjectSql(), objectID);
			});
		}

		/// <summary>
		/// Brings a deleted object back under newName (its old name when empty); answers 1, or 0 when there is no such object
		/// </summary>
		public int RestoreSqlObject(Guid objectID, string newName)
		{
			return ChangeSql(Strings.SelectSqlObjectRowSql(), HistoryAction.Restored, Strings.UpdateSqlObjectSql(), objectID, false, newName, null);
		}

		/// <summary>
		/// The latest versions of the project's objects of that type, or the versions that a label keeps when projectID is a label's
		/// </summary>
		public BaseSqlObject[] GetSqlObjects(Guid projectID, SqlObjectType type)
		{
			return ReadSqlObjects(Strings.SelectSqlObjectsSql(), projectID, (int)type);
		}

		public BaseSqlObject[] GetDeletedSqlObjects(Guid projectID)
		{
			return ReadSqlObjects(Strings.SelectDeletedSqlObjectsSql(), projectID);
		}

		public BaseSqlObject[] GetLatestSqlObjects(Guid[] objectIDs, SqlObjectType type)
		{
			return ReadEachSqlObject(objectIDs, Strings.SelectSqlObjectVersionSql(), null);
		}

		/// <summary>
		/// The version that each object had at the date; the objects made later are left out
		/// </summary>
		public BaseSqlObject[] GetSqlObjectsByIDAndDate(Guid[] objectIDs, DateTime date, bool setText)
		{
			BaseSqlObject[] objects = ReadEachSqlObject(objectIDs, Strings.SelectSqlObjectAtDateSql(), date);
			foreach (BaseSqlObject item in objects)
				item.Text = setText ? item.Text : null;
			return objects;
		}

		public BaseSqlObject GetSqlObject(Guid objectID, int version, SqlObjectType type)
		{
			// FirstOrDefault answers null when the object has no such version.
			return ReadEachSqlObject(new Guid[] { objectID }, Strings.SelectSqlObjectVersionSql(), version).FirstOrDefault();
		}

		/// <summary>
		/// Locks the objects for the current user; refused, with none locked, when another user holds one
		/// </summary>
		public void LockSqlObjects(Guid projectID, Guid[] objectIDs, SqlObjectType type)
		{
			InTransaction(() =>
			{
				foreach (Guid id in objectIDs)
				{
					// A count of 0 means the lock was not taken. The throw leaves the transaction
					// with the locks already taken in this loop.
					if (Execute(Strings.LockSqlObjectSql(), id, CurrentUserID) == 0)
						throw new ServerFaultException(Strings.SqlObjectLockedMessage());
				}
			});
		}

		/// <summary>
		/// Releases the current user's locks of the objects
		/// </summary>
		public void UnlockSqlObjects(Guid[] objectIDs)
		{
			// Each unlock runs on its own, with no transaction around them.
			foreach (Guid id in objectIDs)
				Execute(Strings.UnlockSqlObjectSql(), id, CurrentUserID);
		}

		/// <summary>
		/// Copies the object with all of its versions into the project
		/// </summary>
		public void CopySqlObject(Guid objectID, Guid dstProjectId)
		{
			InTransaction(() => CopySqlObject(objectID, dstProjectId, null));
		}

		public void MoveSqlObject(Guid objectID, Guid dstProjectId)
		{
			ChangeSql(Strings.SelectSqlObjectRowSql(), HistoryAction.Moved, Strings.UpdateSqlObjectSql(), objectID, null, null, dstProjectId);
		}

		/// <summary>
		/// Of the objects that the client holds, those whose latest version differs, with that version
		/// </summary>
		public SqlObjectInfo[] GetNeedGetLatestObjectIDs(SqlObjectInfo[] info)
		{
			List<SqlObjectInfo> result = new List<SqlObjectInfo>();
			foreach (SqlObjectInfo item in info)
			{
				DataTable rows = Select(Strings.SelectSqlObjectRowSql(), item.ID);
				// Ids with no row are left out. The item the client sent is changed in place to
				// carry the current version.
				if (rows.Rows.Count > 0 && Convert.ToInt32(rows.Rows[0][3]) != item.Version)
				{
					item.Version = Convert.ToInt32(rows.Rows[0][3]);
					result.Add(item);
				}
			}
			return result.ToArray();
		}

		public SqlObjectHistoryEntry[] GetSqlObjectHistory(Guid objectID, DateTime startDate, DateTime endDate, int maxResult)
		{
			return ReadSqlHistory(maxResult, Strings.SelectSqlObjectHistorySql(), startDate, endDate, objectID);
		}

		public SqlObjectHistoryEntry[] GetSqlProjectHistory(Guid projectID, SqlObjectType type, DateTime startDate, DateTime endDate, int maxResult)
		{
			return ReadSqlHistory(maxResult, Strings.SelectSqlTypeHistorySql(), startDate, endDate, projectID, (int)type);
		}

		public SqlObjectHistoryEntry[] GetSqlProjectHistory(Guid projectID, DateTime startDate, DateTime endDate, int maxResult)
		{
			return ReadSqlHistory(maxResult, Strings.SelectSqlProjectHistorySql(), startDate, endDate, projectID);
		}

		public SqlObjectHistoryEntry[] GetSqlProjectHistoryByDepot(Guid depotID, DateTime startDate, DateTime endDate, int maxResult)
		{
			return ReadSqlHistory(maxResult, Strings.SelectSqlDepotHistorySql(), startDate, endDate, depotID);
		}

		public void AddSqlGroup(Guid projectID, string name, Guid[] objects)
		{
			Guid id = Guid.NewGuid();
			ChangeSqlGroup(id, objects, Strings.AddSqlGroupMemberSql(), HistoryAction.Created, Strings.InsertSqlGroupSql(), id, projectID, name);
		}

		/// <summary>
		/// Renames the group and makes objects its members
		/// </summary>
		public void UpdateSqlGroup(Guid groupID, string newName, Guid[] objects)
		{
			ChangeSqlGroup(groupID, objects, Strings.AddSqlGroupMemberSql(), HistoryAction.Changed, Strings.UpdateSqlGroupSql(), groupID, newName);
		}

		public void DeleteSqlGroup(Guid groupID)
		{
			InTransaction(() =>
			{
				// History is written before the delete, while the group's row can still be read.
				SqlHistory(Strings.SelectSqlGroupRowSql(), groupID, HistoryAction.Deleted, null);
				Execute(Strings.DeleteSqlGroupSql(), groupID);
			});
		}

		public void RenameSqlGroup(Guid groupID, string newName)
		{
			// With no object ids, the null memberSql is never executed.
			ChangeSqlGroup(groupID, new Guid[0], null, HistoryAction.Renamed, Strings.RenameSqlGroupSql(), groupID, newName);
		}

		public void AddSqlGroupMembers(Guid groupID, Guid[] objectIDs)
		{
			ChangeSqlGroup(groupID, objectIDs, Strings.AddSqlGroupMemberSql(), HistoryAction.Changed, null);
		}

		public void RemoveSqlGroupMembers(Guid groupID, Guid[] objectIDs)
		{
			ChangeSqlGroup(groupID, objectIDs, Strings.RemoveSqlGroupMemberSql(), HistoryAction.Changed, null);
		}

		public SqlGroup[] GetSqlGroupsByProjectID(Guid projectID)
		{
			SqlGroup[] groups = Read(row => new SqlGroup(), Strings.SelectSqlGroupsSql(), projectID);
			foreach (SqlGroup group in groups)
				group.Members = Select(Strings.SelectSqlGroupMembersSql(), group.ID).Rows.Cast<DataRow>().Select(row => ToGuid(row[0])).ToArray();
			return groups;
		}

		#region Helpers
		/// <summary>
		/// Writes the history row of a project, object or group; rowSql reads its parent project, depot, name and version
		/// </summary>
		private void SqlHistory(string rowSql, Guid id, HistoryAction action, string comment)
		{
			// Rows read by rowSql: 0 is the parent, 1 the depot, 2 the name, 3 the version. A
			// missing row throws at Rows[0].
			DataRow row = Select(rowSql, id).Rows[0];
			WriteHistory(id, ToGuid(row[0]), ToGuid(row[1]), action, Convert.ToInt32(row[3]), (string)row[2], comment);
		}

		/// <summary>
		/// Runs a change whose first value is the changed row's id, and records it; answers the rows changed
		/// </summary>
		private int ChangeSql(string rowSql, HistoryAction action, string sql, params object[] values)
		{
			int count = 0;
			InTransaction(() =>
			{
				// History is written only when a row changed, so restoring a missing id answers 0
				// and records nothing. The values must start with the Guid id.
				count = Execute(sql, values);
				if (count > 0)
					SqlHistory(rowSql, (Guid)values[0], action, null);
			});
			return count;
		}

		private void ChangeSqlGroup(Guid groupID, Guid[] objectIDs, string memberSql, HistoryAction action, string sql, params object[] values)
		{
			InTransaction(() =>
			{
				// A null sql means a members-only change. History comes last, so it reads the
				// group as changed.
				if (sql != null)
					Execute(sql, values);
				foreach (Guid id in objectIDs)
					Execute(memberSql, groupID, id);
				SqlHistory(Strings.SelectSqlGroupRowSql(), groupID, action, null);
			});
		}

		private Guid SqlProjectDepot(Guid projectID)
		{
			return ToGuid(Select(Strings.SelectSqlProjectRowSql(), projectID).Rows[0][1]);
		}

		private Guid NewSqlProject(Guid depotID, string name, object sourceID, bool isLabel, string comment, HistoryAction action)
		{
			Guid id = Guid.NewGuid();
			Execute(Strings.InsertSqlProjectSql(), id, depotID, name, sourceID, isLabel, DateTime.Now, CurrentUserID, comment);
			SqlHistory(Strings.SelectSqlProjectRowSql(), id, action, comment);
			return id;
		}

		/// <summary>
		/// A new project with copies of the source's objects; a branch keeps the source as its SourceID
		/// </summary>
		private void CopySqlProject(Guid sourceProjectId, string name, string comment, bool branch)
		{
			InTransaction(() =>
			{
				Guid id = NewSqlProject(SqlProjectDepot(sourceProjectId), name, branch ? (object)sourceProjectId : null, false, comment, branch ? HistoryAction.Branched : HistoryAction.Copied);
				// Each object is copied with all of its versions, and the copy's comment goes into
				// each object's history row.
				foreach (DataRow row in Select(Strings.SelectSqlProjectObjectIDsSql(), sourceProjectId).Rows)
					CopySqlObject(ToGuid(row[0]), id, comment);
			});
		}

		private void CopySqlObject(Guid objectID, Guid projectID, string comment)
		{
			Guid id = Guid.NewGuid();
			Execute(Strings.CopySqlObjectSql(), id, projectID, objectID);
			SqlHistory(Strings.SelectSqlObjectRowSql(), id, HistoryAction.Copied, comment);
		}

		/// <summary>
		/// Reads rows into objects that make makes, filling each field from the column of its name
		/// </summary>
		private T[] Read<T>(Func<DataRow, T> make, string sql, params object[] values)
		{
			return Select(sql, values).Rows.Cast<DataRow>().Select(row =>
			{
				// make gets the row so that it can choose the class from its columns.
				T item = make(row);
				foreach (DataColumn column in row.Table.Columns)
				{
					// Every column must name a public field of T. Otherwise GetField returns null
					// and SetValue fails.
					FieldInfo field = typeof(T).GetField(column.ColumnName);
					object value = row[column];
					// The Guid test comes first, so a NULL Guid column goes through ToGuid. Other
					// NULLs become null. Enum fields are built from the number.
					field.SetValue(item, field.FieldType == typeof(Guid) ? ToGuid(value) : value is DBNull ? null
						: field.FieldType.IsEnum ? Enum.ToObject(field.FieldType, value) : Convert.ChangeType(value, field.FieldType));
				}
				return item;
			}).ToArray();
		}

		private BaseSqlObject[] ReadSqlObjects(string sql, params object[] values)
		{
			return Read(row => (BaseSqlObject)Activator.CreateInstance(SqlObjectClasses[Convert.ToInt32(row["Type"])]), sql, values);
		}

		/// <summary>
		/// The first object that sql (@p0 = id, @p1 = value) reads for each id; ids without one are left out
		/// </summary>
		private BaseSqlObject[] ReadEachSqlObject(Guid[] ids, string sql, object value)
		{
			// Take(1) per id, in the order of ids. Ids with no row are skipped, so the result can
			// be shorter than ids and positions need not line up.
			return ids.SelectMany(id => ReadSqlObjects(sql, id, value).Take(1)).ToArray();
		}

		private SqlObjectHistoryEntry[] ReadSqlHistory(int maxResult, string sql, params object[] values)
		{
			// Every matching row is read and converted before Take cuts the list. A maxResult of 0
			// or less answers none.
			return Read(row => new SqlObjectHistoryEntry(), sql, values).Take(maxResult).ToArray();
		}
		#endregion
	}
}
