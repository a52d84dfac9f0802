using System;
using System.Collections.Generic;
using System.Data;

using Dranero.SourceSharp.Common;
using Dranero.SourceSharp.Common.Tree;
using Dranero.SourceSharp.Service;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// Check-out, file transactions, history and locks. A check-out sets a file's LockedBy and LockDate;
	/// the versions of a file transaction wait in FileTransactions until the commit
	/// </summary>
	public partial class LicenseValidator
	{
		/// <summary>
		/// Checks the files out to the current user; throws, and checks out none, when another user holds one of them
		/// </summary>
		public void CheckOutFilesWithCheck(Guid[] fileIDs)
		{
			CheckOut(fileIDs, true);
		}

		/// <summary>
		/// Checks the files out to the current user even when another user holds them
		/// </summary>
		public void CheckOutFilesWithoutCheck(Guid[] fileIDs)
		{
			CheckOut(fileIDs, false);
		}

		public void UndoCheckOut(Guid[] fileIDs)
		{
			// All the files go in one transaction.
			InTransaction(() => Array.ForEach(fileIDs, id => Execute(Strings.UnlockFileSql(), id)));
		}

		/// <summary>
		/// Keeps a version under the transaction id until CommitFileTransaction lands it
		/// </summary>
		public bool AddFileDataTransactional(Guid fileID, int clientVersion, byte[] data, string comment, Guid tranID)
		{
			// Nothing is checked against the file here; CommitFileTransaction does that. The
			// method always returns true.
			Execute(Strings.InsertWaitingSql(), tranID, fileID, clientVersion, data, comment);
			return true;
		}

		/// <summary>
		/// Checks in all the versions waiting under the transaction id, or none: false when one cannot land
		/// (its client is behind, or another user has the file checked out); they then wait for RollbackFileTransaction
		/// </summary>
		public bool CommitFileTransaction(Guid tranID, bool unLockAfterCheckIn)
		{
			try
			{
				InTransaction(() =>
				{
					// Columns: file id, client version, data, comment.
					foreach (DataRow row in Select(Strings.SelectWaitingSql(), tranID).Rows)
					{
						// The throw leaves the transaction body so that none of the versions
						// lands, and the catch turns it into false. The waiting rows are deleted
						// only on success.
						if (!CheckIn(ToGuid(row[0]), row[2] as byte[], Convert.ToInt32(row[1]), row[3] as string, unLockAfterCheckIn))
							throw new ServerFaultException(Strings.CheckInRefusedMessage());
					}
					Execute(Strings.DeleteWaitingSql(), tranID);
				});
				return true;
			}
			catch (ServerFaultException)
			{
				// Only ServerFaultException is turned into false; other failures reach the caller.
				return false;
			}
		}

		public void RollbackFileTransaction(Guid tranID)
		{
			Execute(Strings.DeleteWaitingSql(), tranID);
		}

		/// <summary>
		/// The history of one folder or file, newest first (an object's id is enough: parentID is not needed)
		/// </summary>
		public HistoryEntryStruct[] GetHistory(Guid objectID, Guid parentID, DateTime startDate, DateTime endDate, int maxResult)
		{
			// parentID is not used.
			return History(new List<Guid> { objectID }, startDate, endDate, maxResult);
		}

		/// <summary>
		/// The history of a folder or file and of all the folders and files under it, newest first
		/// </summary>
		public HistoryEntryStruct[] GetTreeHistory(Guid objectID, Guid parentID, DateTime startDate, DateTime endDate, int maxResult)
		{
			List<Guid> ids = new List<Guid> { objectID };
			// ids grows while the loop runs and Count is read on each pass, so every level of
			// children is visited in turn. Deleted children are included too.
			for (int i = 0; i < ids.Count; i++)
			{
				foreach (DataRow child in Select(Strings.SelectChildrenSql(), ids[i]).Rows)
					ids.Add(ToGuid(child[0]));
			}
			return History(ids, startDate, endDate, maxResult);
		}

		/// <summary>
		/// The checked-out files of a depot, with who holds them
		/// </summary>
		public LockItemStruct[] GetLockInfo(Guid depotID)
		{
			List<LockItemStruct> locks = new List<LockItemStruct>();
			foreach (DataRow row in Select(Strings.SelectLocksSql(), depotID).Rows)
				locks.Add(new LockItemStruct { FileID = ToGuid(row[0]), FileName = (string)row[1], UserID = ToGuid(row[2]), Login = row[3] as string, LockDate = (DateTime)row[4] });
			return locks.ToArray();
		}

		private void CheckOut(Guid[] fileIDs, bool check)
		{
			InTransaction(() =>
			{
				foreach (Guid id in fileIDs)
				{
					// Zero rows changed means the file could not be locked. Throwing inside the
					// transaction keeps every file of the call from staying checked out.
					if (Execute(Strings.LockFileSql(check), CurrentUserID, DateTime.Now, id) == 0)
						throw new ServerFaultException(Strings.FileLockedMessage());
				}
			});
		}

		/// <summary>
		/// The history rows of the objects between the dates, newest first, at most maxResult
		/// </summary>
		private HistoryEntryStruct[] History(List<Guid> ids, DateTime startDate, DateTime endDate, int maxResult)
		{
			// Rows runs the query once per id, so rows from different ids arrive unsorted; they
			// are sorted here by the date in column 7, newest first.
			List<DataRow> rows = Rows(Strings.SelectHistorySql(), ids, startDate, endDate);
			rows.Sort((a, b) => ((DateTime)b[7]).CompareTo((DateTime)a[7]));
			// The cut to maxResult comes after sorting, so the newest rows are kept. A negative
			// maxResult makes GetRange throw ArgumentOutOfRangeException.
			return rows.GetRange(0, Math.Min(maxResult, rows.Count)).ConvertAll(row => new HistoryEntryStruct { ObjectID = ToGuid(row[0]), ParentID = ToGuid(row[1]),
				Action = ((HistoryAction)Convert.ToInt32(row[2])).ToString(), Version = Convert.ToInt32(row[3]), Name = row[4] as string, UserID = ToGuid(row[5]), Login = row[6] as string,
				Date = (DateTime)row[7], Comment = row[8] as string }).ToArray();
		}
	}
}
