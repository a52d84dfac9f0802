using System;
using System.Text;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// Text conversions and matching used by the service
	/// </summary>
	public sealed class TextHelper
	{
		/// <summary>
		/// Only static members, so the private constructor prevents instances.
		/// </summary>
		private TextHelper()
		{
		}

		/// <summary>
		/// The product's web site
		/// </summary>
		public static string SiteAddress
		{
			get { return Strings.SiteAddressText(); }
		}

		/// <summary>
		/// Decodes text that a client sends as bytes
		/// </summary>
		public static string GetText(byte[] data)
		{
			// A null array gives EmptyText instead of an exception. Any other input is decoded as
			// UTF-8, so the client must encode with UTF-8 too.
			return data == null ? Strings.EmptyText() : Encoding.UTF8.GetString(data);
		}

		/// <summary>
		/// Matches a dotted version against a pattern such as 2.1.*.*, where * takes any one part
		/// </summary>
		public static bool MatchesPattern(string text, string pattern)
		{
			// Throws on a null text or pattern, which callers must catch.
			string[] parts = text.Split('.');
			string[] patternParts = pattern.Split('.');
			// The part counts must be equal, so "2.1.5" never matches "2.1.*.*".
			if (parts.Length != patternParts.Length)
				return false;
			for (int i = 0; i < parts.Length; i++)
			{
				if (parts[i].Length == 0 || (patternParts[i] != Strings.AnyPart() && parts[i] != patternParts[i]))
					return false;
			}
			return true;
		}
	}
}
