using System;
using System.Collections.Generic;
using System.Data;

using Dranero.SourceSharp.Common;
using Dranero.SourceSharp.Common.Security;
using Dranero.SourceSharp.Common.SQL;
using Dranero.SourceSharp.Common.Tree;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// Tree refresh, labels and branches. The folders that RefreshTree sends are kept in RefreshFolders under the
	/// client's clientID and refreshID until ConfirmRefresh; every list is paged by ID, a page being the objects after lastObjectID.
	/// </summary>
	public partial class LicenseValidator
	{
		/// <summary>
		/// The folders under parentID (to maxLevel deep, every level when it is 0 or less) changed since lastUpdate
		/// </summary>
		public FolderStruct[] RefreshTree(Guid clientID, Guid refreshID, Guid parentID, DateTime lastUpdate, Guid lastObjectID, int maxLevel, int maxObjects, bool isFirstCall, out bool lastRefresh)
		{
			DataRowCollection all = Select(Strings.SelectDepotFoldersSql(), parentID).Rows;
			List<DataRow> changed = new List<DataRow>();
			HashSet<Guid> level = new HashSet<Guid> { parentID };
			// Breadth-first walk. Each pass takes the rows whose parent (column 1) is in the
			// current level. With maxLevel 1 only the direct children of parentID are looked at.
			// With 0 or less the walk goes on until a level has no children.
			for (int depth = 0; level.Count > 0 && (maxLevel <= 0 || depth < maxLevel); depth++)
			{
				HashSet<Guid> next = new HashSet<Guid>();
				foreach (DataRow row in all)
				{
					if (level.Contains(ToGuid(row[1])))
					{
						// Unchanged folders still join the next level, so changes below them are
						// found.
						next.Add(ToGuid(row[0]));
						if ((DateTime)row[4] > lastUpdate)
							changed.Add(row);
					}
				}
				level = next;
			}
			// Page sorts the changed rows in place and is taken before the transaction. Only the
			// folders of this page are recorded.
			List<DataRow> page = Page(changed, lastObjectID, maxObjects, out lastRefresh);
			InTransaction(() =>
			{
				// On the first call, the folders still kept under this clientID and refreshID are
				// dropped before the new page goes in.
				if (isFirstCall)
					ConfirmRefresh(clientID, refreshID);
				foreach (DataRow row in page)
					Execute(Strings.InsertRefreshFolderSql(), clientID, refreshID, row[0]);
			});
			// Expects the column order ID, parent, name, deleted, modified, folder type.
			return page.ConvertAll(row => new FolderStruct { ID = ToGuid(row[0]), ParentID = ToGuid(row[1]), Name = (string)row[2], IsDeleted = Convert.ToBoolean(row[3]), Modified = (DateTime)row[4], FolderType = (FolderTypeType)Convert.ToInt32(row[5]) }).ToArray();
		}

		/// <summary>
		/// The files of the folders that RefreshTree sent to this refresh
		/// </summary>
		public FileStruct[] RefreshGetFilesInfo(Guid clientID, Guid refreshID, Guid lastObjectID, int maxObjects, out bool lastRefresh)
		{
			return Files(Page(Rows(Strings.SelectRefreshFilesSql(), new object[] { refreshID }, clientID), lastObjectID, maxObjects, out lastRefresh));
		}

		/// <summary>
		/// The files of a folder changed since lastUpdate
		/// </summary>
		public FileStruct[] RefreshFiles(Guid clientID, Guid refreshID, Guid folderID, DateTime lastUpdate, Guid lastObjectID, int maxObjects, bool isFirstCall, out bool lastRefresh)
		{
			return Files(Page(Rows(Strings.SelectChangedFilesSql(), new object[] { lastUpdate }, folderID), lastObjectID, maxObjects, out lastRefresh));
		}

		public FileStruct[] RefreshFiles(Guid clientID, Guid refreshID, Guid[] fileIDs)
		{
			return GetFileInfo(fileIDs);
		}

		public FileStruct[] GetFileInfo(Guid[] fileIDs)
		{
			return Files(Rows(Strings.SelectFileInfoSql(), fileIDs));
		}

		/// <summary>
		/// Forgets the folders kept for a refresh
		/// </summary>
		public void ConfirmRefresh(Guid clientID, Guid refreshID)
		{
			Execute(Strings.DeleteRefreshFoldersSql(), clientID, refreshID);
		}

		/// <summary>
		/// Makes a label node under labelParentID holding copies of the folder's live content as it is now
		/// </summary>
		public Guid LabelFolder(Guid srcFolderID, Guid labelParentID, string labelName, string comment)
		{
			return Node(FolderTypeType.Label, srcFolderID, labelParentID, labelName, null, comment);
		}

		/// <summary>
		/// Makes a label node under labelParentID holding copies of the files as they are now
		/// </summary>
		public Guid LabelFiles(string labelName, Guid labelParentID, Guid srcFolderID, Guid[] fileIDs, string comment)
		{
			return Node(FolderTypeType.Label, srcFolderID, labelParentID, labelName, fileIDs, comment);
		}

		/// <summary>
		/// Copies the files into dstFolderID, where they go on with their own versions
		/// </summary>
		public void BranchFiles(Guid[] fileIDs, Guid dstFolderID, string comment)
		{
			InTransaction(() =>
			{
				foreach (Guid id in fileIDs)
				{
					DataRow item = Item(id);
					Guid depotID = Target(item, dstFolderID);
					// Item row columns: 6 is the version and 3 the name that go into the history
					// row.
					WriteHistory(Copy(item, dstFolderID, depotID), dstFolderID, depotID, HistoryAction.Branched, Convert.ToInt32(item[6]), (string)item[3], comment);
				}
			});
		}

		/// <summary>
		/// Makes a branch node under branchParentID holding copies of the folder's live content, which go on with their own versions
		/// </summary>
		public Guid BranchFolder(Guid srcFolderID, Guid branchParentID, string branchName, string comment)
		{
			return Node(FolderTypeType.Branch, srcFolderID, branchParentID, branchName, null, comment);
		}

		#region Helpers
		/// <summary>
		/// Sorts rows by their ID (column 0) and answers at most maxObjects of those after lastObjectID; last is true when no more follow
		/// </summary>
		private static List<DataRow> Page(List<DataRow> rows, Guid lastObjectID, int maxObjects, out bool last)
		{
			// Sorting and the lastObjectID test both use the ordinal order of the Guid strings.
			// The same key on both sides keeps consecutive pages from skipping or repeating rows.
			rows.Sort((a, b) => string.CompareOrdinal(ToGuid(a[0]).ToString(), ToGuid(b[0]).ToString()));
			rows = rows.FindAll(row => string.CompareOrdinal(ToGuid(row[0]).ToString(), lastObjectID.ToString()) > 0);
			// Example: 5 rows remain after lastObjectID. With maxObjects 5, all five come back and
			// last is true. With maxObjects 3, the first three come back and last is false.
			last = rows.Count <= maxObjects;
			return last ? rows : rows.GetRange(0, maxObjects);
		}

		private static FileStruct[] Files(List<DataRow> rows)
		{
			return rows.ConvertAll(row => new FileStruct { ID = ToGuid(row[0]), ParentID = ToGuid(row[1]), Name = (string)row[2], Version = Convert.ToInt32(row[3]),
				IsDeleted = Convert.ToBoolean(row[4]), Modified = (DateTime)row[5], LockedBy = ToGuid(row[6]) }).ToArray();
		}

		/// <summary>
		/// Makes a label or branch node under parentID holding copies (with their versions) of the live items fileIDs,
		/// or of srcFolderID's live children when fileIDs is null
		/// </summary>
		private Guid Node(FolderTypeType type, Guid srcFolderID, Guid parentID, string name, Guid[] fileIDs, string comment)
		{
			Guid id = Guid.NewGuid();
			InTransaction(() =>
			{
				CheckName(parentID, name, id);
				// The node goes into the depot of its parent, taken from column 2 of the parent's
				// row.
				Guid depotID = ToGuid(Item(parentID)[2]);
				foreach (DataRow item in fileIDs == null ? Rows(Strings.SelectChildrenSql(), new Guid[] { srcFolderID }) : Rows(Strings.SelectItemSql(), fileIDs))
				{
					// Column 5 is the deleted flag. Deleted items are not copied.
					if (!Convert.ToBoolean(item[5]))
						Copy(item, id, depotID);
				}
				// The node's row comes after its content so that copying a folder that holds parentID never meets the node
				Execute(Strings.InsertFolderSql(), id, parentID, depotID, name, (int)type, srcFolderID, DateTime.Now, CurrentUserID);
				// Version 0 is written to the history row of the node itself.
				WriteHistory(id, parentID, depotID, type == FolderTypeType.Label ? HistoryAction.Labeled : HistoryAction.Branched, 0, name, comment);
			});
			return id;
		}
		#endregion
	}
}
