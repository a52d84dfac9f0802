/*
 * Declares attributes with no members other than a stored name. Marker can go on assemblies or
 * classes, Alias only on assemblies and may be repeated, and the rest use the default targets.
 */
using System;

namespace App.Data
{
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
	public class MarkerAttribute : Attribute { }

	public class LabelAttribute : Attribute
	{
		private string _name = null;
		public LabelAttribute(string name)
		{
			this._name = name;
		}
	}

	public class TagAttribute : Attribute
	{
		private string _name = null;
		public TagAttribute(string name)
		{
			this._name = name;
		}
	}

	public class FlagAttribute : Attribute { }

	public class SkipAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public class AliasAttribute : Attribute
	{
		private string _name = string.Empty;
		public AliasAttribute(string name)
		{
			this._name = name;
		}
	}
}
