using System;

namespace Records
{
	/// <summary>
	/// Simple guid/authentication time combination
	/// </summary>
	public struct Timestamp
	{
		/// <summary>
		/// The guid of the session
		/// </summary>
		public System.Guid Id;

		/// <summary>
		/// The time the user was authenticated
		/// </summary>
		public System.DateTime Time;
	}
}
