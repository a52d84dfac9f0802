using System;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// A session of a client, pending while it signs in and live after
	/// </summary>
	public class UserAccount
	{
		/// <summary>
		/// The session's id
		/// </summary>
		public Guid SessionID;

		/// <summary>
		/// The signed-in user's id; empty while the session is pending
		/// </summary>
		public Guid AccountID;

		/// <summary>
		/// The server's public key XML
		/// </summary>
		public string ServerPublicKey;

		/// <summary>
		/// The server time when the session opened, the salt of the password proof
		/// </summary>
		public string RegisterServerTime;

		/// <summary>
		/// Sent to the client in the first sign-in answer, and checked before any call whose
		/// attribute sets MustProcess.
		/// </summary>
		public bool IsGlobalAdmin;

		/// <summary>
		/// The key of the sign-in's first answer
		/// </summary>
		public byte[] AnswerKey;

		/// <summary>
		/// When the session went live
		/// </summary>
		public DateTime AccessDateTime;

		/// <summary>
		/// The session key that seals every later call
		/// </summary>
		public byte[] SessionKey;

		/// <summary>
		/// The session id and the time of its last use
		/// </summary>
		public Records.Timestamp Stamp;
	}
}
