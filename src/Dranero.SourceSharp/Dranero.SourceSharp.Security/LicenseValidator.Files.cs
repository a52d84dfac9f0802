using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Dranero.SourceSharp.Common;
using Dranero.SourceSharp.Common.Tree;
using Dranero.SourceSharp.Service;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// Folders, files and versions. An item row (Item, SelectChildrenSql) is a folder or a file:
	/// ID, ParentID, DepotID, Name, IsFolder, IsDeleted, Version (0 for a folder).
	/// </summary>
	public partial class LicenseValidator
	{
		public Guid CreateFolder(FolderItem folder)
		{
			Guid id = Guid.Empty;
			// NewFolder checks the name, inserts the folder and writes its history, all under one
			// transaction.
			InTransaction(() => id = NewFolder(folder.ParentID, folder.Name));
			return id;
		}

		/// <summary>
		/// Renames a folder or a file
		/// </summary>
		public void RenameFolder(Guid folderID, string newName)
		{
			InTransaction(() =>
			{
				DataRow item = Item(folderID);
				// item[1] is the parent. The item itself is excluded from the check, so renaming
				// it to its own name passes.
				CheckName(item[1], newName, folderID);
				// The current deleted mark is kept. RenameFile uses this method too, so it works
				// for files.
				Change(item, item[1], newName, Convert.ToBoolean(item[5]), HistoryAction.Renamed);
			});
		}

		public void DeleteFolder(Guid folderID)
		{
			// Only marks the folder deleted, like DeleteFiles with one id; nothing is removed.
			DeleteFiles(new Guid[] { folderID });
		}

		/// <summary>
		/// Brings a deleted folder or file back under newName (its old name when empty); answers how many objects came back
		/// </summary>
		public int RestoreObject(Guid objectID, string newName)
		{
			int count = 0;
			InTransaction(() =>
			{
				DataRow item = Item(objectID);
				// A null or empty newName keeps the stored name, item[3].
				string name = string.IsNullOrEmpty(newName) ? (string)item[3] : newName;
				// An item that is not deleted is left unchanged, and the method answers 0.
				if (!Convert.ToBoolean(item[5]))
					return;
				// The name is checked again, since a live item in the folder may have taken it in
				// the meantime.
				CheckName(item[1], name, objectID);
				// Only this item's mark is cleared, so the count is 0 or 1.
				Change(item, item[1], name, false, HistoryAction.Restored);
				count = 1;
			});
			return count;
		}

		/// <summary>
		/// Removes a folder with all it holds, or a file, for good; each removed object gets a History row (Removed)
		/// </summary>
		public void DeleteObjectPersistent(Guid objectID)
		{
			// Remove takes the children before the item itself.
			InTransaction(() => Remove(Item(objectID)));
		}

		public DeletedObj[] GetPersistentDeletedObjects(Guid depotID, DateTime lastDate)
		{
			// lastDate is the key, so the query gets depotID, the action, then the date.
			return Removed(Rows(Strings.SelectHistorySinceSql(), new object[] { lastDate }, depotID, (int)HistoryAction.Removed));
		}

		public DeletedObj[] GetPersistentDeletedObjectsByIDs(Guid depotID, Guid[] objectIDs)
		{
			// One query per object id, with depotID and the action before it.
			return Removed(Rows(Strings.SelectHistoryOfObjectSql(), objectIDs, depotID, (int)HistoryAction.Removed));
		}

		public FolderPropertiesStruct GetFolderProperties(Guid folderID)
		{
			DataRow row = Row(Strings.SelectFolderSql(), folderID);
			// Column 0 is not read, since folderID is already known.
			return new FolderPropertiesStruct { ID = folderID, ParentID = ToGuid(row[1]), DepotID = ToGuid(row[2]), Name = (string)row[3], IsDeleted = Convert.ToBoolean(row[4]), Modified = (DateTime)row[5], UserID = ToGuid(row[6]) };
		}

		public void CopyTree(Guid sourceID, Guid destinationID)
		{
			// CopyFiles does not use the source folder, so Guid.Empty serves.
			CopyFiles(Guid.Empty, destinationID, new Guid[] { sourceID });
		}

		public void MoveTree(Guid sourceID, Guid destinationID)
		{
			MoveFiles(Guid.Empty, destinationID, new Guid[] { sourceID });
		}

		/// <summary>
		/// The moves since lastUpdate: each object with its new parent
		/// </summary>
		public MoveInfoStruct[] GetMoveInfo(Guid depotID, DateTime lastUpdate)
		{
			// Columns: object id, new parent, name, date.
			return Rows(Strings.SelectHistorySinceSql(), new object[] { lastUpdate }, depotID, (int)HistoryAction.Moved)
				.ConvertAll(row => new MoveInfoStruct { ID = ToGuid(row[0]), ParentID = ToGuid(row[1]), Name = row[2] as string, Date = (DateTime)row[3] }).ToArray();
		}

		/// <summary>
		/// The folders that hold each child, up to the root: a folder comes before the folders it holds, each once
		/// </summary>
		public FolderStruct[] GetAllFoldersByChildIDs(Guid[] childIDs)
		{
			List<FolderStruct> folders = new List<FolderStruct>();
			foreach (Guid childID in childIDs)
			{
				int start = folders.Count;
				// Item throws for an unknown child. The walk stops at a folder already listed,
				// because the folders above it are already in the list too.
				for (Guid id = ToGuid(Item(childID)[1]); id != Guid.Empty && !folders.Exists(folder => folder.ID == id); )
				{
					DataRow row = Row(Strings.SelectFolderSql(), id);
					// Each folder goes in at the position where this child's walk started, so the
					// folders end up root first. For a child in C under B under A: C, then B
					// before it, then A before both gives A, B, C.
					folders.Insert(start, new FolderStruct { ID = id, ParentID = ToGuid(row[1]), Name = (string)row[3], IsDeleted = Convert.ToBoolean(row[4]), Modified = (DateTime)row[5], FolderType = (FolderTypeType)Convert.ToInt32(row[7]) });
					id = ToGuid(row[1]);
				}
			}
			return folders.ToArray();
		}

		/// <summary>
		/// The deleted (restorable) folders and files of a depot
		/// </summary>
		public DeletedObjectInfoStruct[] GetDeleteInfo(Guid depotID)
		{
			List<DeletedObjectInfoStruct> list = new List<DeletedObjectInfoStruct>();
			// Folders are listed first, then files; IsFolder comes from the query that returned
			// the row.
			foreach (bool folder in new bool[] { true, false })
			{
				foreach (DataRow row in Select(Strings.SelectDeletedSql(folder), depotID).Rows)
					list.Add(new DeletedObjectInfoStruct { ID = ToGuid(row[0]), ParentID = ToGuid(row[1]), Name = (string)row[2], IsFolder = folder, Date = (DateTime)row[3], UserID = ToGuid(row[4]) });
			}
			return list.ToArray();
		}

		public void AddFile(Guid folderID, string name, byte[] data, string comment, bool checkOut)
		{
			// A null path puts the file straight into folderID.
			AddFile(folderID, null, name, data, comment, checkOut);
		}

		/// <summary>
		/// Adds a file as version 1 in the folders of path under firstParentID, making those that are missing;
		/// checkOut locks it for the current user
		/// </summary>
		public Guid AddFile(Guid firstParentID, string path, string name, byte[] data, string comment, bool checkOut)
		{
			Guid id = Guid.NewGuid();
			InTransaction(() =>
			{
				Guid folderID = firstParentID;
				// A null path means no folders. Repeated or leading separators give no empty
				// names.
				foreach (string part in (path ?? "").Split(Strings.PathSeparators().ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
				{
					DataTable found = Select(Strings.SelectNameSql(), folderID, part, Guid.Empty);
					// An existing item is reused only when it is a folder (column 1). When the
					// name belongs to a file, NewFolder is called and its name check refuses the
					// name.
					folderID = found.Rows.Count > 0 && Convert.ToBoolean(found.Rows[0][1]) ? ToGuid(found.Rows[0][0]) : NewFolder(folderID, part);
				}
				// id is not stored yet, so any existing item with this name refuses the file.
				CheckName(folderID, name, id);
				Guid depotID = ToGuid(Item(folderID)[2]);
				DateTime now = DateTime.Now;
				// The lock columns get the user and the time only when checkOut is set; otherwise
				// they are null.
				Execute(Strings.InsertFileSql(), id, folderID, depotID, name, now, CurrentUserID, checkOut ? (object)CurrentUserID : null, checkOut ? (object)now : null);
				// New files start at version 1, so the next check-in passes clientVersion 1.
				AddVersion(id, 1, data, comment);
				WriteHistory(id, folderID, depotID, HistoryAction.Created, 1, name, comment);
			});
			return id;
		}

		public void RenameFile(Guid fileID, string newName)
		{
			RenameFolder(fileID, newName);
		}

		public FilePropertiesStruct GetFileProperties(Guid fileID)
		{
			DataRow row = Row(Strings.SelectFilePropertiesSql(), fileID);
			// A lock date that is not a date (null column) becomes DateTime.MinValue.
			return new FilePropertiesStruct { ID = fileID, ParentID = ToGuid(row[1]), DepotID = ToGuid(row[2]), Name = (string)row[3], Version = Convert.ToInt32(row[4]), Size = Convert.ToInt32(row[5]),
				IsDeleted = Convert.ToBoolean(row[6]), Modified = (DateTime)row[7], UserID = ToGuid(row[8]), LockedBy = ToGuid(row[9]), LockDate = row[10] is DateTime ? (DateTime)row[10] : DateTime.MinValue };
		}

		/// <summary>
		/// Copies files or folders (with all they hold, and every version) into dstFolderID
		/// </summary>
		public void CopyFiles(Guid srcFolderID, Guid dstFolderID, Guid[] fileIDs)
		{
			InTransaction(() =>
			{
				foreach (Guid id in fileIDs)
				{
					DataRow item = Item(id);
					// Target refuses a copy into the item itself and a name clash before anything
					// is written. It gives the destination's depot, so a copy can cross depots.
					Copy(item, dstFolderID, Target(item, dstFolderID));
				}
			});
		}

		/// <summary>
		/// Moves files or folders into dstFolderID; each move gets a History row (Moved) whose ParentID is the new parent
		/// </summary>
		public void MoveFiles(Guid srcFolderID, Guid dstFolderID, Guid[] fileIDs)
		{
			InTransaction(() =>
			{
				foreach (Guid id in fileIDs)
				{
					DataRow item = Item(id);
					// Target runs before any change, so moving a folder into itself or into a
					// folder it holds is refused.
					Guid depotID = Target(item, dstFolderID);
					// Name and deleted mark stay; only the parent changes.
					Change(item, dstFolderID, (string)item[3], Convert.ToBoolean(item[5]), HistoryAction.Moved);
					// Crossing depots rewrites the depot of the item and of everything under it.
					if (depotID != ToGuid(item[2]))
						SetDepot(item, depotID);
				}
			});
		}

		/// <summary>
		/// Marks files or folders deleted; RestoreObject brings them back
		/// </summary>
		public bool DeleteFiles(Guid[] fileIDs)
		{
			InTransaction(() =>
			{
				foreach (Guid id in fileIDs)
				{
					DataRow item = Item(id);
					// Parent and name stay the same. Only this item is marked; the items under it
					// keep their own marks.
					Change(item, item[1], (string)item[3], true, HistoryAction.Deleted);
				}
			});
			// The answer is always true; failures throw instead.
			return true;
		}

		/// <summary>
		/// Checks in a new version when clientVersion is the latest one; false when the client is behind or another user has the file checked out
		/// </summary>
		public bool AddFileData(Guid fileID, byte[] data, int clientVersion, string comment, bool unLockAfterCheckIn)
		{
			bool added = false;
			InTransaction(() => added = CheckIn(fileID, data, clientVersion, comment, unLockAfterCheckIn));
			return added;
		}

		/// <summary>
		/// The check-in of AddFileData, inside a transaction; false when the client is behind or another user has the file checked out
		/// </summary>
		private bool CheckIn(Guid fileID, byte[] data, int clientVersion, string comment, bool unLockAfterCheckIn)
		{
			// The update matches only while the file is at clientVersion, so a client at 3 makes
			// the file 4. Zero rows means refused, and then no version is stored.
			if (Execute(Strings.UpdateVersionSql(), clientVersion + 1, DateTime.Now, CurrentUserID, fileID, clientVersion) == 0)
				return false;
			AddVersion(fileID, clientVersion + 1, data, comment);
			if (unLockAfterCheckIn)
				Execute(Strings.UnlockFileSql(), fileID);
			// The item is read after the update to get its parent, depot and name for the history
			// row.
			DataRow item = Item(fileID);
			WriteHistory(fileID, ToGuid(item[1]), ToGuid(item[2]), HistoryAction.CheckedIn, clientVersion + 1, (string)item[3], comment);
			return true;
		}

		public FileSourceData GetFileVersion(Guid fileID, int version)
		{
			return Source(Row(Strings.SelectVersionSql(), fileID, version));
		}

		public FileSourceData[] GetLatestVersion(Guid[] fileIDs)
		{
			// One query per id, and the rows come in the order of fileIDs. An id whose query
			// returns no row gets no entry, so the result can be shorter.
			return Rows(Strings.SelectLatestSql(), fileIDs).ConvertAll(Source).ToArray();
		}

		public FileSourceData[] GetLatestVersionForFolder(Guid folderID)
		{
			return Rows(Strings.SelectLatestInFolderSql(), new Guid[] { folderID }).ConvertAll(Source).ToArray();
		}

		/// <summary>
		/// The files whose latest version is newer than the client's
		/// </summary>
		public Guid[] GetLatestVersionFileIDs(GetLatestFileInfoStruct[] info)
		{
			List<Guid> ids = new List<Guid>();
			foreach (GetLatestFileInfoStruct file in info)
			{
				// One query per file.
				if (Select(Strings.SelectNewerFileSql(), file.FileID, file.Version).Rows.Count > 0)
					ids.Add(file.FileID);
			}
			return ids.ToArray();
		}

		#region Helpers
		private DataRow Row(string sql, params object[] values)
		{
			DataTable rows = Select(sql, values);
			// No row throws ObjectNotFound; when there are several, only the first is used.
			if (rows.Rows.Count == 0)
				throw new ServerFaultException(Strings.ObjectNotFoundMessage());
			return rows.Rows[0];
		}

		/// <summary>
		/// The item row of a folder or a file
		/// </summary>
		private DataRow Item(Guid id)
		{
			return Row(Strings.SelectItemSql(), id);
		}

		/// <summary>
		/// Runs sql once a key, with values and then the key as its parameters; answers all the rows
		/// </summary>
		private List<DataRow> Rows(string sql, IEnumerable keys, params object[] values)
		{
			List<DataRow> rows = new List<DataRow>();
			// The key always goes last: values (a, b) with key k give (a, b, k). The array is
			// reused, but each query's rows are read before the key is overwritten.
			object[] parameters = new object[values.Length + 1];
			values.CopyTo(parameters, 0);
			foreach (object key in keys)
			{
				parameters[values.Length] = key;
				foreach (DataRow row in Select(sql, parameters).Rows)
					rows.Add(row);
			}
			return rows;
		}

		private static DeletedObj[] Removed(List<DataRow> rows)
		{
			return rows.ConvertAll(row => new DeletedObj { ID = ToGuid(row[0]), ParentID = ToGuid(row[1]), Name = row[2] as string, Date = (DateTime)row[3] }).ToArray();
		}

		private static FileSourceData Source(DataRow row)
		{
			return new FileSourceData(ToGuid(row[0]), Convert.ToInt32(row[1]), Convert.ToInt32(row[2]), row[3] as byte[]);
		}

		/// <summary>
		/// Refuses a name that a live folder or file other than exceptID already has in the folder
		/// </summary>
		private void CheckName(object folderID, string name, Guid exceptID)
		{
			if (Select(Strings.SelectNameSql(), folderID, name, exceptID).Rows.Count > 0)
				throw new ServerFaultException(Strings.NameExistsMessage());
		}

		/// <summary>
		/// Refuses to put item into the folder destinationID when that is inside item or holds its name; answers the folder's depot
		/// </summary>
		private Guid Target(DataRow item, Guid destinationID)
		{
			// Walks up from the destination to the root. Meeting the item means the destination is
			// the item itself or lies inside it. An unknown folder on the way throws.
			for (Guid id = destinationID; id != Guid.Empty; id = ToGuid(Item(id)[1]))
			{
				if (id == ToGuid(item[0]))
					throw new ServerFaultException(Strings.MoveIntoItselfMessage());
			}
			CheckName(destinationID, (string)item[3], Guid.Empty);
			return ToGuid(Item(destinationID)[2]);
		}

		private Guid NewFolder(Guid parentID, string name)
		{
			// The depot comes from the parent, so an unknown parent throws before anything is
			// written.
			Guid id = Guid.NewGuid(), depotID = ToGuid(Item(parentID)[2]);
			CheckName(parentID, name, id);
			Execute(Strings.InsertFolderSql(), id, parentID, depotID, name, (int)FolderTypeType.Folder, null, DateTime.Now, CurrentUserID);
			WriteHistory(id, parentID, depotID, HistoryAction.Created, 0, name, null);
			return id;
		}

		/// <summary>
		/// Stores a version of a file's content
		/// </summary>
		private void AddVersion(Guid fileID, int version, byte[] data, string comment)
		{
			// The stored size is the byte length of data, 0 for null.
			Execute(Strings.InsertVersionSql(), fileID, version, data, data == null ? 0 : data.Length, CurrentUserID, DateTime.Now, comment);
		}

		/// <summary>
		/// Updates an item's parent, name and deleted mark, and records the change
		/// </summary>
		private void Change(DataRow item, object parentID, string name, bool deleted, HistoryAction action)
		{
			// item[4] picks the folder or the file statement. The history row takes its version
			// from item[6], which is 0 for a folder.
			Execute(Strings.UpdateItemSql(Convert.ToBoolean(item[4])), parentID, name, deleted, DateTime.Now, CurrentUserID, item[0]);
			WriteHistory(ToGuid(item[0]), ToGuid(parentID), ToGuid(item[2]), action, Convert.ToInt32(item[6]), name, null);
		}

		private Guid Copy(DataRow item, Guid parentID, Guid depotID)
		{
			// The copy gets new ids; the source keeps its own.
			Guid id = Guid.NewGuid(), source = ToGuid(item[0]);
			bool folder = Convert.ToBoolean(item[4]);
			// The copy statements take the other columns from the source row, found by its id.
			Execute(folder ? Strings.CopyFolderSql() : Strings.CopyFileSql(), id, parentID, depotID, DateTime.Now, CurrentUserID, source);
			// A file brings every one of its versions.
			if (!folder)
				Execute(Strings.CopyVersionsSql(), id, source);
			foreach (DataRow child in Select(Strings.SelectChildrenSql(), source).Rows)
			{
				// Deleted children are left out of the copy.
				if (!Convert.ToBoolean(child[5]))
					Copy(child, id, depotID);
			}
			// The Copied row is written after the children are copied, so a folder's row follows
			// those of its contents.
			WriteHistory(id, parentID, depotID, HistoryAction.Copied, Convert.ToInt32(item[6]), (string)item[3], null);
			return id;
		}

		/// <summary>
		/// Puts an item and all it holds into another depot, changed now
		/// </summary>
		private void SetDepot(DataRow item, Guid depotID)
		{
			// The item comes first, then every child in turn, deleted ones included.
			Execute(Strings.MoveToDepotSql(Convert.ToBoolean(item[4])), depotID, item[0], DateTime.Now);
			foreach (DataRow child in Select(Strings.SelectChildrenSql(), item[0]).Rows)
				SetDepot(child, depotID);
		}

		private void Remove(DataRow item)
		{
			Guid id = ToGuid(item[0]);
			// Children are removed before their parent, each writing its own Removed row.
			foreach (DataRow child in Select(Strings.SelectChildrenSql(), id).Rows)
				Remove(child);
			// The versions go before the item row.
			Execute(Strings.DeleteVersionsSql(), id);
			Execute(Strings.DeleteItemSql(Convert.ToBoolean(item[4])), id);
			WriteHistory(id, ToGuid(item[1]), ToGuid(item[2]), HistoryAction.Removed, Convert.ToInt32(item[6]), (string)item[3], null);
		}
		#endregion
	}
}
