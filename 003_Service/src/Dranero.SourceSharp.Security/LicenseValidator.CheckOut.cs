using System;

using Dranero.SourceSharp.Common;
using Dranero.SourceSharp.Common.Security;
using Dranero.SourceSharp.Common.SQL;
using Dranero.SourceSharp.Common.Tree;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// Check-out, file transactions, history and locks
	/// </summary>
	public partial class LicenseValidator
	{
		public void CheckOutFilesWithCheck(Guid[] fileIDs)
		{
			throw new NotImplementedException();
		}

		public void CheckOutFilesWithoutCheck(Guid[] fileIDs)
		{
			throw new NotImplementedException();
		}

		public void UndoCheckOut(Guid[] fileIDs)
		{
			throw new NotImplementedException();
		}

		public bool AddFileDataTransactional(Guid fileID, int clientVersion, byte[] data, string comment, Guid tranID)
		{
			throw new NotImplementedException();
		}

		public bool CommitFileTransaction(Guid tranID, bool unLockAfterCheckIn)
		{
			throw new NotImplementedException();
		}

		public void RollbackFileTransaction(Guid tranID)
		{
			throw new NotImplementedException();
		}

		public HistoryEntryStruct[] GetHistory(Guid objectID, Guid parentID, DateTime startDate, DateTime endDate, int maxResult)
		{
			throw new NotImplementedException();
		}

		public HistoryEntryStruct[] GetTreeHistory(Guid objectID, Guid parentID, DateTime startDate, DateTime endDate, int maxResult)
		{
			throw new NotImplementedException();
		}

		public LockItemStruct[] GetLockInfo(Guid depotID)
		{
			throw new NotImplementedException();
		}
	}
}
