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
		Folder,
		/// <summary>
		/// A label node: copies of the files as they were when it was made
		/// </summary>
		Label,
		/// <summary>
		/// A branch node: copies that go on with their own versions
		/// </summary>
		Branch
	}

	public class DepotNode : ITreeNode
	{
		public Guid DepotId;
		public Guid RootID;
		public string DepotName;

		/// <summary>
		/// A depot is the top of the tree: it has no parent, and setting one does nothing.
		/// </summary>
		Guid ITreeNode.ParentID { get { return Guid.Empty; } set { } }
		string ITreeNode.Name { get { return DepotName; } set { DepotName = value; } }
		/// <summary>
		/// A depot's ProjectId is the id of its root folder, while a folder's ProjectId is its own
		/// id.
		/// </summary>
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

	/// <summary>
	/// A folder of a depot's tree (ParentID empty for the root)
	/// </summary>
	public struct FolderStruct
	{
		public Guid ID;
		public Guid ParentID;
		public string Name;
		public bool IsDeleted;
		public DateTime Modified;
		public FolderTypeType FolderType;
	}

	/// <summary>
	/// A file: Version is its latest version; LockedBy is the user who has it checked out (empty when nobody)
	/// </summary>
	public struct FileStruct
	{
		public Guid ID;
		public Guid ParentID;
		public string Name;
		public int Version;
		public bool IsDeleted;
		public DateTime Modified;
		public Guid LockedBy;
	}

	/// <summary>
	/// An object removed for good, from its History row
	/// </summary>
	public struct DeletedObj
	{
		public Guid ID;
		public Guid ParentID;
		public string Name;
		public DateTime Date;
	}

	/// <summary>
	/// An object moved under ParentID, from its History row
	/// </summary>
	public struct MoveInfoStruct
	{
		public Guid ID;
		public Guid ParentID;
		public string Name;
		public DateTime Date;
	}

	public struct FolderPropertiesStruct
	{
		/// <summary>
		/// Every field keeps its default value, so Name is null and Modified is DateTime.MinValue.
		/// </summary>
		public static readonly FolderPropertiesStruct Default = new FolderPropertiesStruct();
		public Guid ID;
		public Guid ParentID;
		public Guid DepotID;
		public string Name;
		public bool IsDeleted;
		public DateTime Modified;
		public Guid UserID;
	}

	public struct FilePropertiesStruct
	{
		public static readonly FilePropertiesStruct Default = new FilePropertiesStruct();
		public Guid ID;
		public Guid ParentID;
		public Guid DepotID;
		public string Name;
		public int Version;
		public int Size;
		public bool IsDeleted;
		public DateTime Modified;
		public Guid UserID;
		public Guid LockedBy;
		/// <summary>
		/// GetFileProperties puts DateTime.MinValue here when the file is not checked out.
		/// </summary>
		public DateTime LockDate;
	}

	public class FileSourceData
	{
		public Guid FileID;
		public int Version;
		/// <summary>
		/// Kept apart from Data; AddVersion stores 0 for null data.
		/// </summary>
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
			// The array is kept by reference, not copied.
			Data = data;
		}
	}

	/// <summary>
	/// A file and the version that the client holds
	/// </summary>
	public struct GetLatestFileInfoStruct
	{
		public Guid FileID;
		/// <summary>
		/// GetLatestVersionFileIDs returns the file when the server holds a version newer than this
		/// one.
		/// </summary>
		public int Version;
	}

	/// <summary>
	/// A change of a folder or a file: Action names it (Created, CheckedIn, Renamed, Moved...), ParentID is the parent after it
	/// </summary>
	public struct HistoryEntryStruct
	{
		public Guid ObjectID;
		public Guid ParentID;
		/// <summary>
		/// The HistoryAction name as text, converted from the stored number by History.
		/// </summary>
		public string Action;
		public int Version;
		public string Name;
		public Guid UserID;
		public string Login;
		public DateTime Date;
		public string Comment;
	}
}
