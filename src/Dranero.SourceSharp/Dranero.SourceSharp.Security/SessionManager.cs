using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// Keeps the clients' sessions in memory: signs them in and out and finds the current one
	/// </summary>
	public class SessionManager
	{
		/// <summary>
		/// Minutes that an unused session lives
		/// </summary>
		private const int IdleMinutes = 20;

		/// <summary>
		/// Shared by every request; each read or write takes its lock.
		/// </summary>
		private static readonly Dictionary<Guid, UserAccount> _sessions = new Dictionary<Guid, UserAccount>();

		private static readonly RSACryptoServiceProvider _serverKey = new RSACryptoServiceProvider(2048);

		/// <summary>
		/// The server's RSA key pair as XML
		/// </summary>
		public static string LocalPublicKey
		{
			get { return _serverKey.ToXmlString(true); }
		}

		/// <summary>
		/// The session of the current request, which the HTTP module found
		/// </summary>
		public static UserAccount Current
		{
			// Null outside an HTTP request or when no session was stored under that item.
			get { return HttpContext.Current == null ? null : HttpContext.Current.Items[Strings.SessionItemName()] as UserAccount; }
		}

		/// <summary>
		/// Opens a pending session for a client that sends its public key
		/// </summary>
		public Guid BeginLogin(string publicKey, bool isGlobalAdmin)
		{
			UserAccount session = new UserAccount();
			session.SessionID = Guid.NewGuid();
			// This text later serves as the salt in LoginClient, so invariant culture keeps its
			// form fixed.
			session.RegisterServerTime = DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
			session.ServerPublicKey = _serverKey.ToXmlString(false);
			session.AnswerKey = KeyExchange.NewKey();
			session.IsGlobalAdmin = isGlobalAdmin;
			Store(session);
			return session.SessionID;
		}

		/// <summary>
		/// Makes a pending session live for a user who proved the password
		/// </summary>
		public Guid BeginLogin(Guid sessionID, Guid userID)
		{
			UserAccount session = GetClient(sessionID);
			if (session == null)
				return Guid.Empty;
			session.AccountID = userID;
			session.AccessDateTime = DateTime.Now;
			session.SessionKey = KeyExchange.NewKey();
			// The admin flag is read again for the user, replacing the one given when the pending
			// session was opened.
			session.IsGlobalAdmin = new LicenseValidator().IsGlobalAdministrator(userID);
			return sessionID;
		}

		public UserAccount GetClient(Guid sessionID)
		{
			lock (_sessions)
			{
				UserAccount session;
				if (!_sessions.TryGetValue(sessionID, out session))
					return null;
				// An idle session is dropped only when looked up, and each successful lookup
				// renews its time. Example: last used at 10:00, looked up at 10:21, returns null.
				if (session.Stamp.Time.AddMinutes(IdleMinutes) < DateTime.Now)
				{
					_sessions.Remove(sessionID);
					return null;
				}
				session.Stamp.Time = DateTime.Now;
				return session;
			}
		}

		/// <summary>
		/// Checks a pending session and the password proof: SHA-256 of the salt and the user's password hash
		/// </summary>
		public bool LoginClient(Guid sessionID, string login, byte[] proof, out Guid userID)
		{
			userID = Guid.Empty;
			UserAccount session = GetClient(sessionID);
			// Only a pending session, with no account yet, may log in; a second login on the same
			// session fails.
			if (session == null || session.AccountID != Guid.Empty)
				return false;
			byte[] passwordHash;
			Guid id = new LicenseValidator().FindUnlockedUser(login, out passwordHash);
			if (id == Guid.Empty)
				return false;
			byte[] salt = Encoding.UTF8.GetBytes(session.RegisterServerTime);
			// The input is the UTF-8 salt followed by the hash; a 19-byte salt and a 32-byte hash
			// give 51 bytes.
			byte[] salted = new byte[salt.Length + passwordHash.Length];
			salt.CopyTo(salted, 0);
			passwordHash.CopyTo(salted, salt.Length);
			using (SHA256 sha = SHA256.Create())
			{
				// Compared as Base64 text; a null proof throws here.
				if (Convert.ToBase64String(sha.ComputeHash(salted)) != Convert.ToBase64String(proof))
					return false;
			}
			userID = id;
			return true;
		}

		public void Logout(Guid sessionID)
		{
			lock (_sessions)
				_sessions.Remove(sessionID);
		}

		/// <summary>
		/// Ends the current session
		/// </summary>
		public void Logout()
		{
			if (Current != null)
				Logout(Current.SessionID);
		}

		/// <summary>
		/// Finds the live session whose id the token carries, RSA-encrypted for the server
		/// </summary>
		public UserAccount FindByToken(byte[] token)
		{
			UserAccount session;
			try
			{
				// Any failure to decrypt, or to form a Guid from the result, yields null rather
				// than an exception.
				session = GetClient(new Guid(new KeyExchange().Decrypt(token, LocalPublicKey)));
			}
			catch (Exception)
			{
				return null;
			}
			// A pending session, with no account yet, does not count as found.
			return session == null || session.AccountID == Guid.Empty ? null : session;
		}

		/// <summary>
		/// True when the current user may use the depot: a global administrator, or the user or one of their groups is in its access list
		/// </summary>
		public bool LoginToDepot(Guid depotID)
		{
			return Current != null && new LicenseValidator().MayUseDepot(depotID, Current);
		}

		private static void Store(UserAccount session)
		{
			// Id and time are set before the entry becomes visible, so GetClient never reads an
			// unset time.
			session.Stamp.Id = session.SessionID;
			session.Stamp.Time = DateTime.Now;
			lock (_sessions)
				_sessions[session.SessionID] = session;
		}
	}
}
