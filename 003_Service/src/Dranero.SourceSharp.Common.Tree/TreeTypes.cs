using System;

namespace Dranero.SourceSharp.Common.Tree
{
	/// <summary>
	/// A node of a depot's tree
	/// </summary>
	public interface ITreeNode
	{
		Guid ParentID { get; set; }
		string Name { get; set; }
		Guid ProjectId { get; }
	}

	public enum FolderTypeType
	{
		Folder
	}

	public class DepotNode : ITreeNode
	{
		public Guid DepotId;
		public Guid RootID;
		public string DepotName;

		Guid ITreeNode.ParentID { get { return Guid.Empty; } set { } }
		string ITreeNode.Name { get { return DepotName; } set { DepotName = value; } }
		Guid ITreeNode.ProjectId { get { return RootID; } }
	}

	public class FolderItem : ITreeNode
	{
		public Guid ID;
		public Guid ParentID;
		public string Name;
		public FolderTypeType FolderType;

		Guid ITreeNode.ParentID { get { return ParentID; } set { ParentID = value; } }
		string ITreeNode.Name { get { return Name; } set { Name = value; } }
		Guid ITreeNode.ProjectId { get { return ID; } }
	}

	public struct TreeItemStruct
	{
		public Guid ID;
		public string Name;
		public Guid RootID;
		public int Level;

		public TreeItemStruct(Guid id, string name, Guid rootID, int level)
		{
			ID = id;
			Name = name;
			RootID = rootID;
			Level = level;
		}
	}

	public struct FolderStruct
	{
	}

	public struct FileStruct
	{
	}

	public struct DeletedObj
	{
	}

	public struct MoveInfoStruct
	{
	}

	public struct FolderPropertiesStruct
	{
		public static readonly FolderPropertiesStruct Default = new FolderPropertiesStruct();
	}

	public struct FilePropertiesStruct
	{
		public static readonly FilePropertiesStruct Default = new FilePropertiesStruct();
	}

	public class FileSourceData
	{
		public Guid FileID;
		public int Version;
		public int Size;
		public byte[] Data;

		public FileSourceData()
		{
		}

		public FileSourceData(Guid fileID, int version, int size, byte[] data)
		{
			FileID = fileID;
			Version = version;
			Size = size;
			Data = data;
		}
	}

	public struct GetLatestFileInfoStruct
	{
	}

	public struct HistoryEntryStruct
	{
	}
}
