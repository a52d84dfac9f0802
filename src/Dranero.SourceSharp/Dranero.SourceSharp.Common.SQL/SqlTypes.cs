using System;

namespace Dranero.SourceSharp.Common.SQL
{
	/// <summary>
	/// The kinds of SQL object; BaseSqlObject.Type holds one of them.
	/// </summary>
	public enum SqlObjectType
	{
		StoredProcedure,
		View,
		Trigger,
		UDF,
		Rule,
		Default
	}

	/// <summary>
	/// A SQL project of a depot, or a label of one (then SourceID is the labelled project)
	/// </summary>
	public class SqlProject
	{
		public Guid ID;
		public Guid DepotID;
		public string Name;
		/// <summary>
		/// The project that this one was branched from, or that this label keeps
		/// </summary>
		public Guid SourceID;
		public bool IsDeleted;
		public DateTime Created;
		public Guid UserID;
		public string Comment;
	}

	/// <summary>
	/// One version of a SQL object; the subclass tells its type
	/// </summary>
	public class BaseSqlObject
	{
		public Guid ID;
		public Guid ProjectID;
		public string Name;
		public SqlObjectType Type;
		public int Version;
		public bool IsDeleted;
		public Guid LockedBy;
		public string Owner;
		public bool IsQuotedIdent;
		public DateTime Created;
		public Guid UserID;
		public string Comment;
		public string Text;
	}

	/// <summary>
	/// The subclasses add no members; only the runtime type of an instance tells which kind of
	/// object it is.
	/// </summary>
	public class SqlDefault : BaseSqlObject
	{
	}

	public class SqlRule : BaseSqlObject
	{
	}

	public class SqlStoredProcedure : BaseSqlObject
	{
	}

	public class SqlTrigger : BaseSqlObject
	{
	}

	public class SqlUDF : BaseSqlObject
	{
	}

	public class SqlView : BaseSqlObject
	{
	}

	/// <summary>
	/// A change of a SQL project, object or group; Action is the manager's HistoryAction
	/// </summary>
	public class SqlObjectHistoryEntry
	{
		public Guid ObjectID;
		public Guid ProjectID;
		/// <summary>
		/// Stored as a number, unlike HistoryEntryStruct, whose Action carries the name as text.
		/// </summary>
		public int Action;
		public int Version;
		public string Name;
		public Guid UserID;
		public DateTime Date;
		public string Comment;
	}

	/// <summary>
	/// An object's id and version
	/// </summary>
	public class SqlObjectInfo
	{
		public Guid ID;
		/// <summary>
		/// A number that the object's versions count up.
		/// </summary>
		public int Version;
	}

	public class SqlGroup
	{
		public Guid ID;
		public Guid ProjectID;
		public string Name;
		public Guid[] Members;
	}
}
