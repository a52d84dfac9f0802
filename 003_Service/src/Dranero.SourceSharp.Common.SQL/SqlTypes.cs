using System;

namespace Dranero.SourceSharp.Common.SQL
{
	public enum SqlObjectType
	{
		StoredProcedure,
		View,
		Trigger,
		UDF,
		Rule,
		Default
	}

	public class SqlProject
	{
	}

	public class BaseSqlObject
	{
	}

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

	public class SqlObjectHistoryEntry
	{
	}

	public class SqlObjectInfo
	{
	}

	public class SqlGroup
	{
	}
}
