using System;

using Dranero.SourceSharp.Common;
using Dranero.SourceSharp.Common.Security;
using Dranero.SourceSharp.Common.SQL;
using Dranero.SourceSharp.Common.Tree;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// Folders, files and versions
	/// </summary>
	public partial class LicenseValidator
	{
		public Guid CreateFolder(FolderItem folder)
		{
			throw new NotImplementedException();
		}

		public void RenameFolder(Guid folderID, string newName)
		{
			throw new NotImplementedException();
		}

		public void DeleteFolder(Guid folderID)
		{
			throw new NotImplementedException();
		}

		public int RestoreObject(Guid objectID, string newName)
		{
			throw new NotImplementedException();
		}

		public void DeleteObjectPersistent(Guid objectID)
		{
			throw new NotImplementedException();
		}

		public DeletedObj[] GetPersistentDeletedObjects(Guid depotID, DateTime lastDate)
		{
			throw new NotImplementedException();
		}

		public DeletedObj[] GetPersistentDeletedObjectsByIDs(Guid depotID, Guid[] objectIDs)
		{
			throw new NotImplementedException();
		}

		public FolderPropertiesStruct GetFolderProperties(Guid folderID)
		{
			throw new NotImplementedException();
		}

		public void CopyTree(Guid sourceID, Guid destinationID)
		{
			throw new NotImplementedException();
		}

		public void MoveTree(Guid sourceID, Guid destinationID)
		{
			throw new NotImplementedException();
		}

		public MoveInfoStruct[] GetMoveInfo(Guid depotID, DateTime lastUpdate)
		{
			throw new NotImplementedException();
		}

		public FolderStruct[] GetAllFoldersByChildIDs(Guid[] childIDs)
		{
			throw new NotImplementedException();
		}

		public DeletedObjectInfoStruct[] GetDeleteInfo(Guid depotID)
		{
			throw new NotImplementedException();
		}

		public void AddFile(Guid folderID, string name, byte[] data, string comment, bool checkOut)
		{
			throw new NotImplementedException();
		}

		public Guid AddFile(Guid firstParentID, string path, string name, byte[] data, string comment, bool checkOut)
		{
			throw new NotImplementedException();
		}

		public void RenameFile(Guid fileID, string newName)
		{
			throw new NotImplementedException();
		}

		public FilePropertiesStruct GetFileProperties(Guid fileID)
		{
			throw new NotImplementedException();
		}

		public void CopyFiles(Guid srcFolderID, Guid dstFolderID, Guid[] fileIDs)
		{
			throw new NotImplementedException();
		}

		public void MoveFiles(Guid srcFolderID, Guid dstFolderID, Guid[] fileIDs)
		{
			throw new NotImplementedException();
		}

		public bool DeleteFiles(Guid[] fileIDs)
		{
			throw new NotImplementedException();
		}

		public bool AddFileData(Guid fileID, byte[] data, int clientVersion, string comment, bool unLockAfterCheckIn)
		{
			throw new NotImplementedException();
		}

		public FileSourceData GetFileVersion(Guid fileID, int version)
		{
			throw new NotImplementedException();
		}

		public FileSourceData[] GetLatestVersion(Guid[] fileIDs)
		{
			throw new NotImplementedException();
		}

		public FileSourceData[] GetLatestVersionForFolder(Guid folderID)
		{
			throw new NotImplementedException();
		}

		public Guid[] GetLatestVersionFileIDs(GetLatestFileInfoStruct[] info)
		{
			throw new NotImplementedException();
		}
	}
}
