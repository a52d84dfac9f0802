using System;

using Dranero.SourceSharp.Common;
using Dranero.SourceSharp.Common.Security;
using Dranero.SourceSharp.Common.SQL;
using Dranero.SourceSharp.Common.Tree;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// Tree refresh, labels and branches
	/// </summary>
	public partial class LicenseValidator
	{
		public FolderStruct[] RefreshTree(Guid clientID, Guid refreshID, Guid parentID, DateTime lastUpdate, Guid lastObjectID, int maxLevel, int maxObjects, bool isFirstCall, out bool lastRefresh)
		{
			throw new NotImplementedException();
		}

		public FileStruct[] RefreshGetFilesInfo(Guid clientID, Guid refreshID, Guid lastObjectID, int maxObjects, out bool lastRefresh)
		{
			throw new NotImplementedException();
		}

		public FileStruct[] RefreshFiles(Guid clientID, Guid refreshID, Guid folderID, DateTime lastUpdate, Guid lastObjectID, int maxObjects, bool isFirstCall, out bool lastRefresh)
		{
			throw new NotImplementedException();
		}

		public FileStruct[] RefreshFiles(Guid clientID, Guid refreshID, Guid[] fileIDs)
		{
			throw new NotImplementedException();
		}

		public FileStruct[] GetFileInfo(Guid[] fileIDs)
		{
			throw new NotImplementedException();
		}

		public void ConfirmRefresh(Guid clientID, Guid refreshID)
		{
			throw new NotImplementedException();
		}

		public Guid LabelFolder(Guid srcFolderID, Guid labelParentID, string labelName, string comment)
		{
			throw new NotImplementedException();
		}

		public Guid LabelFiles(string labelName, Guid labelParentID, Guid srcFolderID, Guid[] fileIDs, string comment)
		{
			throw new NotImplementedException();
		}

		public void BranchFiles(Guid[] fileIDs, Guid dstFolderID, string comment)
		{
			throw new NotImplementedException();
		}

		public Guid BranchFolder(Guid srcFolderID, Guid branchParentID, string branchName, string comment)
		{
			throw new NotImplementedException();
		}
	}
}
