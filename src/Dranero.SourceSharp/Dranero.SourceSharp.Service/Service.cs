/*
 * Exposes a SOAP web service that forwards operations on SQL projects and objects, SQL groups,
 * depots, folders, files, users, groups, permissions, backups and server options to helper
 * classes. Nearly every web method has the same shape: it creates a fresh LicenseValidator
 * (SessionManager for session calls, CryptoKeys for file data uploads), passes the arguments
 * through, and hands any exception to ServiceException.ThrowSoapException, with a typed empty or
 * sentinel value as the trailing return. Login is a two-call handshake. AuthenticationStage1
 * returns session and key material wrapped for the client's public key. AuthenticationStage2
 * checks the client's proof and returns the session key, after which methods are called with a
 * UserToken SOAP header under SoapEncryption processing. Between calls, the class itself keeps
 * only the static upload-size cache, which mirrors a value in the web configuration file.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

using Dranero.SourceSharp.Common;
using Dranero.SourceSharp.Common.Security;
using Dranero.SourceSharp.Common.SQL;
using Dranero.SourceSharp.Common.Tree;

using Dranero.SourceSharp.Security;
using Dranero.SourceSharp.Service.Security;

using Records;

namespace Dranero.SourceSharp.Service
{
	// Service itself.
	[WebService(Namespace="htpp://dranero.com/sourcesharp/")]
	public class Service:System.Web.Services.WebService
	{
		// Service version
		private const string serviceVersion="2.1.*.*";
		/// <summary>
		/// Constant for MaxResult request
		/// </summary>
		public const int ItemLimit=150;

		/// <summary>
		/// The SOAP runtime fills this public field from the incoming UserToken header for every
		/// method marked SoapHeader("UserToken"). Those attributes refer to it by name, so renaming
		/// or removing the field breaks all of them. ASMX creates a service instance per request,
		/// so the value belongs to the current call only.
		/// </summary>
		public UserToken UserToken;

		/// <summary>
		/// Designer component container. It stays null because InitializeComponent adds nothing, so
		/// Dispose skips it.
		/// </summary>
		private IContainer components=null;

		/// <summary>
		/// Cached maxRequestLength value from the web configuration file. Being static, it is
		/// shared by all service instances in the application domain. The value -1 means not
		/// loaded: the UploadSize getter fills it on first read, and the setter resets it to -1 so
		/// the next read reloads the saved file.
		/// </summary>
		private static int maxUploadSize=-1;

		#region Class init

		/// <summary>
		/// Runs once for each request's service instance. Its only work is the empty designer hook,
		/// so construction is cheap and has no side effects.
		/// </summary>
		public Service()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		/// <summary>
		/// Has an empty body, so constructing the service creates no components and components
		/// stays null.
		/// </summary>
		private void InitializeComponent() 
		{}

		/// <summary>
		/// Dispose resources
		/// </summary>
		/// <param name="disposing">Determine if we need to cll Dispose</param>
		protected override void Dispose(bool disposing)
		{
			// Only managed components are released, and only when disposing is true, meaning the
			// call came from Dispose rather than a finalizer.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			// The base WebService cleanup must run whether or not any components existed, so it
			// sits outside the check.
			base.Dispose(disposing);
		}

		#endregion

		#region Security

		/// <summary>
		/// First half of the login handshake, callable without a session. SessionManager starts a
		/// login for the given client public key. On success, the method returns an XML block
		/// (session id, server public key, RegisterServerTime and a one/zero admin flag) encrypted
		/// with the user's AnswerKey, while dec carries that AnswerKey encrypted for the client's
		/// public key. The client must unwrap dec first to read the result, then use the session id
		/// in AuthenticationStage2.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		public byte[] AuthenticationStage1(string userPublicKey, out byte[] dec, int flag1)
		{
			// An out parameter must be assigned on every exit. Setting dec to an empty array first
			// means the not-found return and the post-exception return both give an empty dec,
			// never null.
			dec=new byte[0];
			try
			{
				SessionManager authManager=new SessionManager();

				// The second argument is true only when flag1 equals that exact fixed value; any
				// other number gives false. How BeginLogin uses the flag is decided inside
				// SessionManager.
				Guid clientID=authManager.BeginLogin(userPublicKey,flag1==80482);

				// user stays null when BeginLogin returned Guid.Empty, so one empty-array exit
				// covers both cases: no login was started, or no client exists for the returned
				// id.
				UserAccount user=null;
				// Check for user
				if(clientID!=Guid.Empty)
					user=authManager.GetClient(clientID);

				if(user==null)
					// No such user, send empty array.
				{
					// Rejection is reported as an empty byte array, with dec also empty, rather
					// than an exception. Callers must test Length to detect it.
					return new byte[0];
				}

				// The XML is built in memory as a string because it is encrypted as a whole
				// afterwards.
				StringWriter sw=new StringWriter();
				XmlTextWriter xtw=new XmlTextWriter(sw);

				#region Format user stringData
				// Format user stringData
				xtw.WriteStartElement(Strings.RootElementName());

				// Element names come from Strings, and clients read values by those names. The
				// SaltName element carries RegisterServerTime, and the ExponentName element
				// carries the admin flag.
				xtw.WriteStartElement(Strings.SessionIdName());
				xtw.WriteString(user.SessionID.ToString());
				xtw.WriteEndElement();
				xtw.WriteStartElement(Strings.PublicKeyName());
				xtw.WriteString(user.ServerPublicKey);
				xtw.WriteEndElement();
				xtw.WriteStartElement(Strings.SaltName());
				xtw.WriteString(user.RegisterServerTime);
				xtw.WriteEndElement();
				xtw.WriteStartElement(Strings.ExponentName());
				// Writes Strings.OneText() when the account is a global administrator and
				// Strings.ZeroText() otherwise.
				xtw.WriteString(user.IsGlobalAdmin ? Strings.OneText() : Strings.ZeroText());
				xtw.WriteEndElement();

				xtw.WriteEndElement();
				// Closing the writer flushes the pending end elements into the StringWriter.
				// Without it, sw.ToString() below could return truncated XML.
				xtw.Close();
				
				sw.Close();
				#endregion

				// This static switch is set before any KeyExchange call in the handshake;
				// AuthenticationStage2 sets it the same way before decrypting. What it changes is
				// decided inside KeyExchange.
				KeyExchange.SetSecureChannelEstablished(true);

                // dec send's encoded user UserSettings & Key 
				dec=new KeyExchange().Encrypt(user.AnswerKey,userPublicKey);

				// return encoded stringData
				return new AsymetricEncryption().Encrypt(sw.ToString(),user.AnswerKey);
			}
			catch(Exception e)
			{
				// Any failure here, from SessionManager, XML writing or either encryption call,
				// goes to ThrowSoapException so the client receives a SOAP fault.
				ServiceException.ThrowSoapException(e);
			}
			// C# requires a value on this path. It is reached only if ThrowSoapException returns
			// instead of throwing, and then yields an empty array.
			return new byte[0];
		}

		[WebMethod]
		[AvoidAuthentication]
		public byte[] AuthenticationStage2(byte[] dec, byte[] @in)
		{
			SessionManager authManager=new SessionManager();

            KeyExchange.SetSecureChannelEstablished(true);
			// Unwraps key1 from dec using SessionManager.LocalPublicKey. This step and the
			// decryption of @in run before the try, so a bad key or payload escapes as whatever
			// exception the crypto code throws, not as IncorrectLogin.
			byte[] key1=new KeyExchange().Decrypt(dec,SessionManager.LocalPublicKey);

			AsymetricEncryption asymetric=new AsymetricEncryption();
			string xml=asymetric.Decrypt(@in,key1);


			XmlDocument doc=new XmlDocument();
			// With no resolver, LoadXml fetches no external DTDs or entities while parsing the
			// client-supplied XML.
			doc.XmlResolver=null;
			// result stays false and userName empty unless all three nodes are found and
			// LoginClient accepts, so any gap falls through to the logout-and-throw branch.
			bool result=false;
			string userName=Strings.EmptyText();

			Guid userID=Guid.Empty,
					sessionID=Guid.Empty;

			try
			{
				doc.LoadXml(xml);
				// The lookups are nested: the login is read only after a session id is found, and
				// the proof only after a login. The first missing node stops the chain with result
				// still false.
				XmlNode n=doc.SelectSingleNode(Strings.SidXPath());

				if(n!=null)
				{
					// A session id that is not a valid Guid string throws FormatException here,
					// which the catch turns into IncorrectLogin.
					sessionID=new Guid(n.InnerText);

					n=doc.SelectSingleNode(Strings.LoginXPath());
					if(n!=null)
					{
						userName=n.InnerText;
						n=doc.SelectSingleNode(Strings.HashXPath());
						if(n!=null)
						{
							// The proof travels as Base64 text. Malformed Base64 throws
							// FormatException, which is also reported as IncorrectLogin.
							byte[] proof=Convert.FromBase64String(n.InnerText);

							// LoginClient decides whether the proof is valid. On success it sets
							// userID, which the BeginLogin overload below needs.
							result=authManager.LoginClient(sessionID,userName,proof,out userID);
						}
					}
				}
			}
			catch(Exception e)
			{
				// Wraps parsing and verification failures as IncorrectLogin, keeping the original
				// exception as the inner exception for diagnostics.
				throw new Security.SecurityException(Security.SecurityException.ExceptionType.IncorrectLogin,e);
			}
			
			// Both conditions must hold: LoginClient accepted, and a non-empty login name was
			// read. An empty name is rejected even when the proof passed.
			if(result && userName.Length>0)
			{
				// This overload starts the full session from the pending session id and the
				// verified user id. The returned id is used only to fetch the account.
				Guid clientID=authManager.BeginLogin(sessionID,userID);
				// Check for user
				UserAccount user=authManager.GetClient(clientID);

				if(user==null)
				{
					// A verified login whose account cannot be loaded throws a plain
					// SecurityException, without the IncorrectLogin type.
					throw new Security.SecurityException();
				}

				StringWriter sw=new StringWriter();
				XmlTextWriter xtw=new XmlTextWriter(sw);

				#region Format user string
				// Format user string
				xtw.WriteStartElement(Strings.RootElementName());

				xtw.WriteStartElement(Strings.SessionIdName());
				xtw.WriteString(user.SessionID.ToString());
				xtw.WriteEndElement();
				// Clients read values by element name. The UserIdName element carries
				// AccessDateTime as text, and the UserNameKey element carries RegisterServerTime.
				xtw.WriteStartElement(Strings.UserIdName());
				xtw.WriteString(user.AccessDateTime.ToString());
				xtw.WriteEndElement();
				xtw.WriteStartElement(Strings.UserNameKey());
				xtw.WriteString(user.RegisterServerTime);
				xtw.WriteEndElement();
				xtw.WriteStartElement(Strings.KeyName());

				// The session key is raw bytes, so it is written as Base64 content of the key
				// element. The client must decode it with Convert.FromBase64String.
				xtw.WriteBase64(user.SessionKey,0,user.SessionKey.Length);

				xtw.WriteEndElement();

				xtw.WriteEndElement();
				// Closing flushes the final end element, so it must come before sw.ToString()
				// below.
				xtw.Close();
				sw.Close();
				#endregion

				// Encrypted with key1, the key the client sent in dec, so only that client can
				// read the session key it receives.
				return (asymetric.Encrypt(sw.ToString(),key1));
			}
			else
			{
				/*No such user or Login or Password invalid*/
				authManager.Logout(sessionID);
				// Reached when the proof failed, a node was missing or the name was empty. The
				// preceding Logout receives whatever sessionID was parsed, which is Guid.Empty if
				// none was. Every failure kind then throws the same IncorrectLogin, so the client
				// cannot tell which check failed.
				throw new Security.SecurityException(Security.SecurityException.ExceptionType.IncorrectLogin);
			}
		}

		/// <summary>
		/// Ends the caller's session through the parameterless Logout overload, which decides from
		/// its own context which session to close; no id is passed. Like the methods that follow,
		/// it binds the UserToken header and runs under SoapEncryption for both request and
		/// response.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void Disconnect()
		{
			try
			{
				// A new SessionManager is created per call; nothing about the session is kept on
				// the service instance.
				SessionManager am=new SessionManager();

				am.Logout();
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}

		}       
		#endregion

		#region Projects management

		/// <summary>
		/// Creates a SQL project in the given depot through a fresh LicenseValidator. Nothing is
		/// returned, so the new project's id is visible only through a later query such as
		/// GetSqlProjects(depotID). This construct, forward and convert-the-exception shape repeats
		/// in almost every method below.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void CreateSqlProject(Guid depotID,string name)
		{
            try
            {
                LicenseValidator man = new LicenseValidator();
                man.CreateSqlProject(depotID, name);

            }
            catch (Exception e)
            {
                // Both the LicenseValidator constructor and the call sit inside the try, so
                // exceptions from either reach ThrowSoapException and become a SOAP fault.
                ServiceException.ThrowSoapException(e);
            }
		}
        
        /// <summary>
        /// One of two project delete paths. What separates this call from
        /// DeleteSqlProjectPersistent is decided by the LicenseValidator method each one calls.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void DeleteSqlProject(Guid projectID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.DeleteSqlProject(projectID);

			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// The persistent variant of project deletion. It takes only the project id and returns
        /// nothing, so the caller must refresh its project list to see the effect.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void DeleteSqlProjectPersistent(Guid projectID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.DeleteSqlProjectPersistent(projectID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

		/// <summary>
		/// Returns whatever int LicenseValidator.RestoreSqlProject produces for the project and new
		/// name. newName is passed through unchanged.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public int RestoreSqlProject(Guid projectID,string newName)
		{
            try
            {
                LicenseValidator man = new LicenseValidator();
                return man.RestoreSqlProject(projectID, newName);
            }
            catch (Exception e)
            {
                ServiceException.ThrowSoapException(e);
            }
            // Fallback value -1, reached only if ThrowSoapException returns. The object and tree
            // restore methods below use -99 for the same purpose.
            return -1;

		}
		
        /// <summary>
        /// Renames a project by id. The new name is forwarded without checks in this method, so
        /// validation and duplicate handling belong to LicenseValidator.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void RenameSqlProject(Guid projectID,string newName)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.RenameSqlProject(projectID,newName);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

		/// <summary>
		/// Labels the source project with a name and comment. The resulting labels can be read back
		/// through GetSqlProjectLabels, which returns them as SqlProject entries.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void LabelSqlProject(Guid sourceProjectId,string labelName,string comment)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.LabelSqlProject(sourceProjectId,labelName,comment);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}

		}
		
        /// <summary>
        /// Same three-argument shape as LabelSqlProject and CopySqlProject: source project, new
        /// name, comment. No id of the branch is returned.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void BranchSqlProject(Guid sourceProjectId,string branchName,string comment)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.BranchSqlProject(sourceProjectId,branchName,comment);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Copies the source project under copyName with a comment. Like branch and label, it
        /// returns nothing, so the caller finds the copy by listing projects again.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void CopySqlProject(Guid sourceProjectId,string copyName,string comment)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.CopySqlProject(sourceProjectId,copyName,comment);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

		/// <summary>
		/// Lists projects of one depot.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public SqlProject[] GetSqlProjects(Guid depotID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				
				return man.GetSqlProjects(depotID);

			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}

			// Empty typed array rather than null, so a SOAP client always gets a serialisable
			// array even on the fallback path.
			return new SqlProject[]{};
		}
        
        /// <summary>
        /// The web method name differs from the callee: it forwards to
        /// LicenseValidator.GetProjectLabels and returns each label as a SqlProject record.
        /// </summary>
        [WebMethod]
        [AvoidAuthentication]
        [SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
        [SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
        public SqlProject[] GetSqlProjectLabels(Guid projectId)
        {
            try
            {
                LicenseValidator man = new LicenseValidator();
                return man.GetProjectLabels(projectId);
            }
            catch (Exception e)
            {
                ServiceException.ThrowSoapException(e);
            }
            return new SqlProject[] { };
        }
		#endregion

		#region Objects management

		/// <summary>
		/// Deletes one SQL object by id. The persistent counterpart is DeleteSqlObjectPersistent;
		/// which kind of delete each performs is decided inside LicenseValidator.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void DeleteSqlObject(Guid objectID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.DeleteSqlObject(objectID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Persistent variant of object deletion, taking only the object id.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void DeleteSqlObjectPersistent(Guid objectID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.DeleteSqlObjectPersistent(objectID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Restores a SQL object under newName and returns the callee's int result.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public int RestoreSqlObject(Guid objectID,string newName)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.RestoreSqlObject(objectID,newName);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			// The object restore fallback is -99, not the -1 used by RestoreSqlProject, so the two
			// sentinels must not be treated alike by callers.
			return -99;
		}
        
        /// <summary>
        /// Adds a SQL object to a project. The text arrives as bytes and is converted to a string
        /// by TextHelper.GetText before forwarding, so a conversion failure is also reported as a
        /// SOAP fault. lockAfterAdd and isQuotedIdent are passed through unchanged.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void AddSqlObject(Guid projectID,string name,string owner,byte[] text,string comment,SqlObjectType type,bool isQuotedIdent,bool lockAfterAdd)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.AddSqlObject(projectID,name,owner,TextHelper.GetText(text),comment,type,isQuotedIdent,lockAfterAdd);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Renames a SQL object by id; the name is forwarded unchanged.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void RenameSqlObject(Guid objectID,string newName)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.RenameSqlObject(objectID,newName);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

        /// <param name="keepCheckOut">Again check out file after data added</param>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
        public void UpdateSqlObject(Guid objectID, string owner, byte[] text, string comment, bool isQuotedIdent, int clientVersion, bool keepCheckOut)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
              
                // As in AddSqlObject, the text bytes become a string through TextHelper.GetText.
                // clientVersion and keepCheckOut are passed on unchanged; whether the version must
                // match the stored one is decided by LicenseValidator.
                man.UpdateSqlObject(objectID, owner, TextHelper.GetText(text), comment, isQuotedIdent, clientVersion, keepCheckOut);            
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}

		}
		
        /// <summary>
        /// Returns objects of one type for a project as BaseSqlObject[]. The XmlInclude attributes
        /// tell XmlSerializer which subclasses may appear in that array. Returning a subclass not
        /// listed there makes serialization of the response fail, so new object types must be added
        /// to the list.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
        [XmlInclude(typeof(SqlDefault)), XmlInclude(typeof(SqlRule)), XmlInclude(typeof(SqlStoredProcedure)), XmlInclude(typeof(SqlTrigger)),XmlInclude(typeof(SqlUDF)),XmlInclude(typeof(SqlView))]
        public BaseSqlObject[] GetSqlObjects(Guid projectID, SqlObjectType type)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetSqlObjects(projectID,type);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new BaseSqlObject[]{};
		}

		/// <summary>
		/// Lists a project's deleted SQL objects. It needs the same XmlInclude list because the
		/// array holds subclasses of BaseSqlObject.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
        [XmlInclude(typeof(SqlDefault)), XmlInclude(typeof(SqlRule)), XmlInclude(typeof(SqlStoredProcedure)), XmlInclude(typeof(SqlTrigger)),XmlInclude(typeof(SqlUDF)),XmlInclude(typeof(SqlView))]
        public BaseSqlObject[] GetDeletedSqlObjects(Guid projectID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetDeletedSqlObjects(projectID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new BaseSqlObject[]{};
		}
		/// <summary>
		/// Fetches the latest state of the given object ids for one type. An empty id array is
		/// forwarded as is; the result then depends on LicenseValidator.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
        [XmlInclude(typeof(SqlDefault)), XmlInclude(typeof(SqlRule)), XmlInclude(typeof(SqlStoredProcedure)), XmlInclude(typeof(SqlTrigger)), XmlInclude(typeof(SqlUDF)), XmlInclude(typeof(SqlView))]
        public BaseSqlObject[] GetLatestSqlObjects(Guid[] objectIDs,SqlObjectType type)
		{

			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetLatestSqlObjects(objectIDs,type);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new BaseSqlObject[]{};
		}
        /// <summary>
        /// Fetches objects as they were at a point in time. setText is forwarded unchanged.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
        [XmlInclude(typeof(SqlDefault)), XmlInclude(typeof(SqlRule)), XmlInclude(typeof(SqlStoredProcedure)), XmlInclude(typeof(SqlTrigger)), XmlInclude(typeof(SqlUDF)), XmlInclude(typeof(SqlView))]
        public BaseSqlObject[] GetSqlObjectsByIDAndDate(Guid[] objectIDs, DateTimeContainer date, bool setText)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				// date is a wrapper. A null container throws NullReferenceException inside the
				// try, which is then reported as a SOAP fault like any other error.
				return man.GetSqlObjectsByIDAndDate(objectIDs,date.DateTime,setText);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new BaseSqlObject[]{};
		}

		
        /// <summary>
        /// Fetches one object at a given version and type.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public BaseSqlObject GetSqlObject(Guid objectID, int version, SqlObjectType type)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetSqlObject(objectID,version,type);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			// The fallback is a fresh BaseSqlObject instance rather than null, so callers never
			// receive a null object.
			return new BaseSqlObject();
		}
		
        /// <summary>
        /// Locks the listed objects of one type in a project. UnlockSqlObjects takes only the ids,
        /// so the project and type are not needed to release them.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void LockSqlObjects(Guid projectID,Guid[] objectIDs,SqlObjectType type)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.LockSqlObjects(projectID,objectIDs,type);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
		/// <summary>
		/// Releases locks on the given object ids.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void UnlockSqlObjects(Guid[] objectIDs)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.UnlockSqlObjects(objectIDs);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Copies one object into the destination project. Nothing is returned, so the new object's
        /// id must be found by listing that project.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void CopySqlObject(Guid objectID, Guid dstProjectId)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.CopySqlObject(objectID,dstProjectId);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

		/// <summary>
		/// Moves one object into the destination project, with the same arguments as CopySqlObject.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void MoveSqlObject(Guid objectID, Guid dstProjectId)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.MoveSqlObject(objectID,dstProjectId);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Returns history for one object between two dates, capped by maxResult. Both date
        /// containers are unwrapped inside the try, so a null one becomes a SOAP fault.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public SqlObjectHistoryEntry[] GetSqlObjectHistory(Guid objectID,DateTimeContainer startDate,DateTimeContainer endDate,int maxResult)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetSqlObjectHistory(objectID,startDate.DateTime,endDate.DateTime,maxResult);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new SqlObjectHistoryEntry[]{};

		}

		/// <summary>
		/// Forwards to the GetSqlProjectHistory overload that takes a type, so only entries for
		/// that object type in the project are requested.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public SqlObjectHistoryEntry[] GetSqlProjectHistoryByType(Guid projectID,SqlObjectType type,DateTimeContainer startDate,DateTimeContainer endDate,int maxResult)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetSqlProjectHistory(projectID,type,startDate.DateTime,endDate.DateTime,maxResult);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new SqlObjectHistoryEntry[]{};
		}

		/// <summary>
		/// Depot-wide history between two dates, capped by maxResult.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public SqlObjectHistoryEntry[] GetSqlProjectHistoryByDepot(Guid depotID,DateTimeContainer startDate,DateTimeContainer endDate,int maxResult)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetSqlProjectHistoryByDepot(depotID,startDate.DateTime,endDate.DateTime,maxResult);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new SqlObjectHistoryEntry[]{};
		}
		
        /// <summary>
        /// Forwards to the GetSqlProjectHistory overload without a type. The web method name adds
        /// ByProject because ASMX needs distinct names for the operations.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public SqlObjectHistoryEntry[] GetSqlProjectHistoryByProject(Guid projectId, DateTimeContainer startDate, DateTimeContainer endDate, int maxResult)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetSqlProjectHistory(projectId,startDate.DateTime,endDate.DateTime,maxResult);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new SqlObjectHistoryEntry[]{};
		}
		
        /// <summary>
        /// Sends the client's current object information and returns the SqlObjectInfo entries
        /// LicenseValidator selects from it.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
        public SqlObjectInfo[] GetNeedGetLatestObjectIDs(SqlObjectInfo[] info)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
                return man.GetNeedGetLatestObjectIDs(info); 
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}

            // The fallback is a zero-length array, equivalent to the empty initializers used
            // elsewhere.
            return new SqlObjectInfo[0];
			
		}
		#endregion

		#region SqlGroups management

		/// <summary>
		/// Creates a SQL group in a project with an initial member list. Nothing is returned, so
		/// the group id comes from GetSqlGroupsByProjectID.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void AddSqlGroup(Guid projectID,string name,Guid[] objects)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.AddSqlGroup(projectID,name,objects);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Changes a group's name and member list in one call. RenameSqlGroup and the member
        /// add/remove methods each change one aspect only.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void UpdateSqlGroup(Guid groupID,string newName,Guid[] objects)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.UpdateSqlGroup(groupID,newName,objects);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Deletes a group by id.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void DeleteSqlGroup(Guid groupID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.DeleteSqlGroup(groupID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Renames a group without touching its members.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void RenameSqlGroup(Guid groupID,string newName )
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.RenameSqlGroup(groupID,newName);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Adds the listed object ids to a group. The effect of ids already in the group is decided
        /// by LicenseValidator.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void AddSqlGroupMembers(Guid groupID,Guid[] objectIDs)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.AddSqlGroupMembers(groupID,objectIDs);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Removes the listed object ids from a group.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void RemoveSqlGroupMembers(Guid groupID,Guid[] objectIDs)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.RemoveSqlGroupMembers(groupID,objectIDs);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Lists the SQL groups of a project, with an empty array on the fallback path.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public SqlGroup[] GetSqlGroupsByProjectID(Guid projectID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetSqlGroupsByProjectID(projectID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new SqlGroup[]{};
		}
		#endregion

		#region Activation

		/// <summary>
		/// Builds an activation request string from name and company. This method and the
		/// administration methods after it set MustProcess=true on SoapEncryption; the project,
		/// object and tree methods do not.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public string PrepareActivationRequest(string name,string company)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
                return man.PrepareActivationRequest(name, company);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}

			// Fallback is Strings.EmptyText(), so callers check for that value rather than null.
			return Strings.EmptyText();
		}


		/// <summary>
		/// Forwards the data with company first and name second to
		/// LicenseValidator.CheckActivation, the reverse of this method's parameter order.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public bool CheckActivation(string name,string company,string data)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.CheckActivation(company,name,data);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return false;
		}

		/// <summary>
		/// Forwards a licence string unchanged; the result is reported only through a fault on
		/// failure.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public void UpdateLicence(string licence)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.UpdateLicence(licence);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		#endregion

		#region Server's monitoring

		/// <summary>
		/// Returns summary records for every depot LicenseValidator reports.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public DepotInfoStruct[] GetDepotInfo()
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetDepotInfo();
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new DepotInfoStruct[]{};
		}

		/// <summary>
		/// A single flag selects the direction: activate true turns the depot on, false turns it
		/// off.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public void ActiveDeactiveDepot(Guid depotID,bool activate)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.ActiveDeactiveDepot(depotID,activate);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

		/// <summary>
		/// Creates a depot with its initial active state. No id is returned, so the new depot is
		/// found through GetDepotInfo or GetAllDepots.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public void CreateDepot(string name,string description,bool isActive)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();

				man.CreateDepot(name,description,isActive);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

		/// <summary>
		/// Updates name and description of an existing depot.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public void UpdateDepot(Guid depotID,string name,string description)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.UpdateDepot(depotID,name,description);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

		/// <summary>
		/// Deletes a depot by id.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public void DeleteDepot(Guid depotID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.DeleteDepot(depotID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

		/// <summary>
		/// The return type is written fully qualified, naming the User type from Common.Security
		/// explicitly.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public Dranero.SourceSharp.Common.Security.User[] GetAllUsers()
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetAllUsers();
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new Dranero.SourceSharp.Common.Security.User[]{};
		}

		/// <summary>
		/// Lists all groups; the fallback is an empty array.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public Group[] GetAllGroups()
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetAllGroups();
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new Group[]{};
		}

		/// <summary>
		/// Returns the ids of the users or groups that have access to a depot.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public Guid[] GetDepotAccessObjects(Guid depotID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetDepotAccessObjects(depotID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new Guid[]{};
		}

		/// <summary>
		/// Applies access grants and removals for one depot in one call. The two id lists are
		/// handled separately by LicenseValidator.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public void SaveDepotAccess(Guid depotID, Guid[] newAccessObjects, Guid[] removedAccessObjects)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.SaveDepotAccess(depotID,newAccessObjects,removedAccessObjects);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Returns lock records for one depot.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public LockItemStruct[] GetLockInfo(Guid depotID)
		{

			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetLockInfo(depotID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new LockItemStruct[]{};
		}
		
        /// <summary>
        /// Returns deleted-object records for one depot.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public DeletedObjectInfoStruct[] GetDeleteInfo(Guid depotID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetDeleteInfo(depotID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new DeletedObjectInfoStruct[]{};
		}

		/// <summary>
		/// Saves a user's login, name, description, lock state and password-change right in one
		/// call. The password is set separately through SetPassword.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public void SaveUser(Guid userID,string login,string name,string description,bool isLocked,bool canChangePassword)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.SaveUser(userID,login,name,description,isLocked,canChangePassword);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

		/// <summary>
		/// The password arrives as a byte array and is forwarded unchanged. Any processing of it
		/// happens inside LicenseValidator.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public void SetPassword(Guid userID,byte[] password)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.SetPassword(userID,password);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

		/// <summary>
		/// Returns the callee's bool result. The fallback false is also what a caller sees if
		/// ThrowSoapException returns.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public bool DeleteUser(Guid userID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.DeleteUser(userID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return false;
		}
		
        /// <summary>
        /// Creates a group with a Rights value. Members are assigned later through SaveGroup.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public void CreateGroup(string name,string description,Rights rights)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.CreateGroup(name,description,rights);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Saves name, description, rights and the full member list in one call.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public void SaveGroup(Guid groupID,string name, string description, Rights rights, Guid[] members )
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.SaveGroup(groupID,name,description,rights,members);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Deletes a group by id.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public void DeleteGroup(Guid groupID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.DeleteGroup(groupID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

		/// <summary>
		/// Loads permission records under parentID, passing the unwrapped lastUpdate date to
		/// LicenseValidator.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public PermissionStruct[] LoadPermissions(Guid parentID, DateTimeContainer lastUpdate)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.LoadPermissions(parentID,lastUpdate.DateTime);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new PermissionStruct[]{};
		}
		
        /// <summary>
        /// Applies saved and deleted permission entries for one object in a depot, then returns the
        /// PermissionStruct records produced by LicenseValidator.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public PermissionStruct[] SavePermissions(Guid depotID, Guid objectID, PermissionStructLight[] savePermissions, PermissionStructLight[] delPermission )
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.SavePermissions(depotID,objectID,savePermissions,delPermission);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new PermissionStruct[]{};
		}
		
        /// <summary>
        /// Returns the current permission entries for one object in a depot.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public PermissionStructLight[] LoadCurrentPermissionForUsers(Guid objectID, Guid depotID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.LoadCurrentPermissionForUsers(objectID,depotID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new PermissionStructLight[]{};
		}
		#endregion

		#region Backup/Restore
		/// <summary>
		/// Lists available backups.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public BackupInfo[] GetBackupInfo()
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetBackupInfo();
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new BackupInfo[]{};
		}

		/// <summary>
		/// Creates a backup and returns the backup list produced by LicenseValidator, so no
		/// separate GetBackupInfo call is needed afterwards.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public BackupInfo[] CreateBackup(string name,string description)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.CreateBackup(name,description);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new BackupInfo[]{};
		}

		/// <summary>
		/// Deletes the backup at path and returns the resulting list. The path string is forwarded
		/// unchanged.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public BackupInfo[] DeleteBackup(string path)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.DeleteBackup(path);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new BackupInfo[]{};

		}

		/// <summary>
		/// Restores from the backup at path. ignoreVersionCheck is passed on so LicenseValidator
		/// can skip its version comparison.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public void RestoreBackup(string path,bool ignoreVersionCheck)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.RestoreBackup(path,ignoreVersionCheck);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}

		}
		#endregion


		#region Server options

		/// <summary>
		/// Reads and writes the maxRequestLength attribute in the web configuration file, caching
		/// the value in maxUploadSize. Both accessors use HttpContext.Current.Server.MapPath, so
		/// they only work while a request is being handled.
		/// </summary>
		private static int UploadSize
		{
			get
			{
                // A cached value is returned without touching the file. The cache is cleared only
                // by the setter or an application restart.
                if (maxUploadSize != -1)
                    return maxUploadSize;
                
                XmlDocument doc = new XmlDocument();
				doc.Load(HttpContext.Current.Server.MapPath(Strings.WebConfigFileName()));
				XmlNode attribute=doc.SelectSingleNode(Strings.MaxRequestLengthXPath());
				if(attribute!=null)
				{
					try
					{
						// A missing attribute makes the indexer return null, and non-numeric text
						// makes int.Parse throw. Either way the empty catch swallows the error and
						// the default below is used.
						maxUploadSize=int.Parse(attribute.Attributes[Strings.MaxRequestLengthName()].Value);
						return maxUploadSize;
					}
					catch
					{}
				}
				// Falls back to 4096, which is also ASP.NET's default maxRequestLength in
				// kilobytes. The fallback is cached, so the file is not re-read until the setter
				// clears the cache.
				maxUploadSize=4096;
				return maxUploadSize; 
			}
			set
			{
                // The setter reloads the file instead of using the cache, so it edits the current
                // content on disk.
                XmlDocument doc = new XmlDocument();
                doc.Load(HttpContext.Current.Server.MapPath(Strings.WebConfigFileName()));
                XmlNode attribute = doc.SelectSingleNode(Strings.MaxRequestLengthXPath());
                // If the node is missing, nothing is written and the cache is left as it was.
                if (attribute != null)
                {
                    (new FileIOPermission(PermissionState.Unrestricted)).Assert();
           
                    // The preceding Assert grants unrestricted file IO permission for this write
                    // under code access security.
                    attribute.Attributes[Strings.MaxRequestLengthName()].Value = value.ToString();
                    // Saving the web configuration file normally makes ASP.NET restart the
                    // application, which also clears this static cache.
                    doc.Save(HttpContext.Current.Server.MapPath(Strings.WebConfigFileName()));
                                     
                    // Resetting to -1 makes the next getter read the value just saved rather than
                    // a stale one.
                    maxUploadSize = -1;
                }
			}
		}
        
        /// <summary>
        /// Saves server options through LicenseValidator, then updates the upload limit in the
        /// configuration file only if it changed. Example: the stored limit is 4096 and
        /// newOptions.FileUploadLimit is 8192. The values differ, so the setter writes 8192 and
        /// clears the cache, and the getter re-reads 8192 into the result.
        /// </summary>
        [WebMethod]
        [AvoidAuthentication]
        [SoapHeader("UserToken", Direction = SoapHeaderDirection.In)]
        [SoapEncryption(Decrypt = DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest, Encrypt = EncryptMode.FullResponse | EncryptMode.SpecialHeaderResponse, MustProcess = true)]
        public ServerOptions SaveServerOptions(ServerOptions newOptions)
        {
            try
            {
                LicenseValidator man = new LicenseValidator();
                // Reading UploadSize here also loads maxUploadSize. The comparison below depends
                // on this order, because before this read the cache may still be -1.
                var result = man.SaveServerOptions(newOptions, UploadSize);

                if (maxUploadSize != newOptions.FileUploadLimit)
                {
                    // Writes the new limit to the configuration file, then re-reads it so the
                    // returned options reflect what was actually stored.
                    UploadSize = newOptions.FileUploadLimit;
                    result.FileUploadLimit = UploadSize;
                }

                return result;
            }
            catch (Exception e)
            {
                ServiceException.ThrowSoapException(e);
            }
            // Fallback returns LicenseValidator's default options. A new validator is created
            // because the one in the try is out of scope.
            return new LicenseValidator().GetDefaultServerOptions();
        }

		/// <summary>
		/// Returns server options with the current upload limit read through UploadSize.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse,MustProcess=true)]
		public ServerOptions GetServerOptions()
		{
			try
			{
				LicenseValidator man=new LicenseValidator();

				return man.GetServerOptions(UploadSize);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}

            return new LicenseValidator().GetDefaultServerOptions();
		}

		/// <summary>
		/// Client-facing variant. It also reads UploadSize, but its SoapEncryption attribute omits
		/// MustProcess.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public ServerOptions GetServerOptionsForClient()
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetServerOptionsForClient(UploadSize);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
            return new LicenseValidator().GetDefaultServerOptions();
		}
		#endregion

		#region Tree

        /// <summary>
        /// Returns one batch of the folder tree under parentID, paged by lastObjectID and
        /// maxObjects, with lastRefresh reporting whether this was the final batch. The same
        /// clientID and refreshID pair is also passed to the other refresh methods and to
        /// ConfirmRefresh.
        /// </summary>
        [WebMethod]
        [AvoidAuthentication]
        [SoapHeader("UserToken", Direction = SoapHeaderDirection.In)]
        [SoapEncryption(Decrypt = DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest, Encrypt = EncryptMode.FullResponse | EncryptMode.SpecialHeaderResponse)]
        public FolderStruct[] RefreshTree(Guid clientID,Guid refreshID,Guid parentID,DateTimeContainer lastUpdate,Guid lastObjectID,int maxLevel,int maxObjects,bool isFirstCall,out bool lastRefresh)
        {
            // The out flag is assigned before the try, so every exit, including the fallback,
            // hands back a defined value.
            lastRefresh = false;
            try
            {
                LicenseValidator man = new LicenseValidator();
                return man.RefreshTree(clientID, refreshID, parentID, lastUpdate.DateTime, lastObjectID, maxLevel, maxObjects, isFirstCall, out lastRefresh);
            }
            catch (Exception e)
            {
                ServiceException.ThrowSoapException(e);
            }
            return new FolderStruct[] { };
		}
		
        /// <summary>
        /// Continues a refresh for file information using the same clientID, refreshID and paging
        /// arguments. lastRefresh is preset to false for the same reason as in RefreshTree.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public FileStruct[] RefreshGetFilesInfo(Guid clientID,Guid refreshID,Guid lastObjectID,int maxObjects,out bool lastRefresh)
		{
            lastRefresh = false;
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.RefreshGetFilesInfo(clientID,refreshID,lastObjectID,maxObjects,out lastRefresh);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new FileStruct[]{};
		}


		/// <summary>
		/// Returns file records for the given ids, with no refresh state involved.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public FileStruct[] GetFileInfo(Guid[] fileIDs)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetFileInfo(fileIDs);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new FileStruct[]{};
		}
		
        /// <summary>
        /// Pages through one folder's files for the given refresh, with lastUpdate unwrapped inside
        /// the try.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public FileStruct[] RefreshFiles(Guid clientID,Guid refreshID, Guid folderID, DateTimeContainer lastUpdate,Guid lastObjectID,int maxObjects,bool isFirstCall,out bool lastRefresh)
		{
            lastRefresh = false;
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.RefreshFiles(clientID,refreshID,folderID,lastUpdate.DateTime,lastObjectID,maxObjects,isFirstCall,out lastRefresh);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new FileStruct[]{};
		}

		/// <summary>
		/// Forwards to the RefreshFiles overload that takes explicit file ids, so no paging or out
		/// flag is involved.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public FileStruct[] RefreshFilesByIDs(Guid clientID,Guid refreshID, Guid[] fileIDs)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.RefreshFiles(clientID,refreshID,fileIDs);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new FileStruct[]{};
		}

		/// <summary>
		/// Returns folder records for the given child ids.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public FolderStruct[] GetAllFoldersByChildIDs( Guid[] childIDs)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetAllFoldersByChildIDs(childIDs);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new FolderStruct[]{};
		}
		
        /// <summary>
        /// Confirms the refresh identified by clientID and refreshID.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void ConfirmRefresh(Guid clientID,Guid refreshID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.ConfirmRefresh(clientID,refreshID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

		/// <summary>
		/// Converts each depot node into a TreeItemStruct carrying the depot id, name, project id
		/// and a fixed final value of 0.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public TreeItemStruct[] GetAllDepots()
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				ArrayList depots=new ArrayList();

				foreach(ITreeNode info in man.GetAllDepots())
				{
					// The cast assumes every node from GetAllDepots is a DepotNode. Any other type
					// throws InvalidCastException, which becomes a SOAP fault and discards the
					// whole list.
					depots.Add(new TreeItemStruct(((DepotNode)info).DepotId,info.Name,info.ProjectId,0));
				}
				// ToArray with the element type yields a typed TreeItemStruct[] that can be cast
				// directly; the untyped ArrayList would give object[].
				return (TreeItemStruct[])depots.ToArray(typeof(TreeItemStruct));
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new TreeItemStruct[]{};
		}

		/// <summary>
		/// Depot login goes through SessionManager, not LicenseValidator. The result is the bool it
		/// returns, with false on the fallback path.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public bool LoginToDepot(Guid depotID)
		{
			try
			{
				SessionManager am=new SessionManager();

				return am.LoginToDepot(depotID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return false;
		}

		/// <summary>
		/// Copies the subtree at sourceID under destinationID.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void CopyTree(Guid sourceID,Guid destinationID)
		{

			try
			{
				LicenseValidator man=new LicenseValidator();

				man.CopyTree(sourceID,destinationID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}

		}

		/// <summary>
		/// Moves the subtree at sourceID under destinationID, with the same arguments as CopyTree.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void MoveTree(Guid sourceID,Guid destinationID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.MoveTree(sourceID,destinationID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		//
		// folders management
		//

		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public Guid CreateFolder(string name, Guid parentID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				// The FolderItem is built here: FolderType is always Folder, and ParentID and Name
				// come from the caller. The new folder's id is returned, or Guid.Empty on the
				// fallback path.
				FolderItem folder=new FolderItem();
				folder.ParentID=parentID;
				folder.FolderType=FolderTypeType.Folder;
				folder.Name=name;
				return man.CreateFolder(folder);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return Guid.Empty;
		}

		/// <summary>
		/// Deletes a folder by id.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void DeleteFolder(Guid folderID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.DeleteFolder(folderID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

		/// <summary>
		/// Persistently deletes a tree object by id.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void DeleteObjectPersistent(Guid objectID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.DeleteObjectPersistent(objectID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

		/// <summary>
		/// Returns persistently deleted objects of a depot, passing the unwrapped lastDate to
		/// LicenseValidator.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public DeletedObj[] GetPersistentDeletedObjects(Guid depotID, DateTimeContainer lastDate)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetPersistentDeletedObjects(depotID,lastDate.DateTime);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new DeletedObj[]{};
		}
		
        /// <summary>
        /// Same query as above, restricted to the listed object ids instead of a date.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public DeletedObj[] GetPersistentDeletedObjectsByIDs(Guid depotID, Guid[] objectIDs)
		{
			try
			{
                LicenseValidator man = new LicenseValidator();
                return man.GetPersistentDeletedObjectsByIDs(depotID, objectIDs);
            }
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new DeletedObj[]{};
		}
		
        /// <summary>
        /// Returns move records for a depot, passing the unwrapped lastUpdate to LicenseValidator.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public MoveInfoStruct[] GetMoveInfo(Guid depotID,DateTimeContainer lastUpdate)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetMoveInfo(depotID,lastUpdate.DateTime);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new MoveInfoStruct[]{};
		}

		
		/// <summary>
		/// Fallback is the struct's Default value.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public FolderPropertiesStruct GetFolderProperties(Guid folderID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetFolderProperties(folderID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return Dranero.SourceSharp.Common.Tree.FolderPropertiesStruct.Default;
		}

		/// <summary>
		/// Restores a tree object under newName, returning the callee's int. The fallback -99
		/// matches RestoreSqlObject.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public int RestoreObject(Guid objectID,string newName)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.RestoreObject(objectID,newName);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return -99;
		}

		/// <summary>
		/// Renames a folder by id.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void RenameFolder(Guid folderID, string newName)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.RenameFolder(folderID,newName);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}

		}

		/// <summary>
		/// Labels a folder under labelParentID and returns the label's id. The validator is
		/// constructed before the try, so an exception from its constructor escapes without going
		/// through ThrowSoapException.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public Guid LabelFolder(Guid srcFolderID,Guid labelParentID,string labelName,string comment)
		{
			LicenseValidator man=new LicenseValidator();
			try
			{
				return man.LabelFolder(srcFolderID,labelParentID,labelName,comment);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return Guid.Empty;
		}
		
        /// <summary>
        /// Labels selected files of srcFolderID under labelParentID. The label name comes first
        /// here, unlike LabelFolder; the new id is returned.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public Guid LabelFiles(string labelName,Guid labelParentID, Guid srcFolderID,Guid[] fileIDs,string comment)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.LabelFiles(labelName,labelParentID,srcFolderID,fileIDs,comment);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return Guid.Empty;
		}
        	
        /// <summary>
        /// Branches the listed files into dstFolderID and returns nothing. BranchFolder, by
        /// contrast, returns the new folder id.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void BranchFiles(Guid[] fileIDs, Guid dstFolderID,string comment)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.BranchFiles(fileIDs,dstFolderID,comment);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Branches a folder under branchParentID with a name and comment, returning the new id or
        /// Guid.Empty on fallback.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public Guid BranchFolder(Guid srcFolderID,Guid branchParentID,string branchName,string comment)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.BranchFolder(srcFolderID,branchParentID,branchName,  comment);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return Guid.Empty;
		}

		//
		// files management
		//
		
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public FilePropertiesStruct GetFileProperties(Guid fileID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				// Returns a file's properties, with FilePropertiesStruct.Default on the fallback
				// path.
				return man.GetFileProperties(fileID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return FilePropertiesStruct.Default;
		}

		/// <summary>
		/// Renames a file by id.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void RenameFile(Guid fileID,string newName)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.RenameFile(fileID,newName);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Adds a file into an existing folder and returns nothing. The path-based overload below
        /// returns the new file id.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void AddFile(Guid folderID, string name, byte[] data, string comment, bool checkOut)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.AddFile(folderID, name, data, comment,checkOut);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}

		/// <summary>
		/// Overloaded web methods need distinct SOAP operation names, so this one is exposed as
		/// AddFileWithPath. It returns the id LicenseValidator produces for the file placed via
		/// path under firstParentID.
		/// </summary>
		[WebMethod(MessageName="AddFileWithPath")]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public Guid AddFile(Guid firstParentID,string path, string name, byte[] data,string comment,bool checkOut)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.AddFile(firstParentID,path, name, data,comment,checkOut);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return Guid.Empty;
		}


		/// <summary>
		/// Uploads new content for a file through CryptoKeys rather than LicenseValidator, and
		/// returns its bool result.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public bool AddFileData(Guid fileID, byte[] data,int clientVersion,string comment, bool unLockAfterCheckIn)
		{
            try
            {
                CryptoKeys man = new CryptoKeys();
                return man.AddFileData(fileID, data, clientVersion, comment, unLockAfterCheckIn);
            }
            catch (Exception e)
            {
                ServiceException.ThrowSoapException(e);
            }
            return false;
		}
		
        /// <summary>
        /// Adds content as part of the transaction tranID. CryptoKeys receives clientVersion before
        /// data, unlike this method's parameter order. The transaction is later finished with
        /// CommitFileTransaction or RollbackFileTransaction.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public bool AddFileDataTransactional(Guid fileID, byte[] data, int clientVersion, string comment, Guid tranID)
		{
            try
            {
                CryptoKeys man = new CryptoKeys();
                return man.AddFileDataTransactional(fileID, clientVersion, data, comment, tranID);
            }
            catch (Exception e)
            {
                ServiceException.ThrowSoapException(e);
            }
            return false;
		}
		
        /// <summary>
        /// Returns one stored version of a file.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public FileSourceData GetFileVersion(Guid fileID,int version)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetFileVersion(fileID,version);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			// Fallback data has an empty id, zeros and an empty byte array rather than null
			// content.
			return new FileSourceData(Guid.Empty,0,0,new byte[]{});
		}

		/// <summary>
		/// Returns latest content for several files in one call.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public FileSourceData[] GetLatestVersion(Guid[] fileIDs)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetLatestVersion(fileIDs);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new FileSourceData[]{};
		}
		
        
        /// <summary>
        /// Overloaded web methods need distinct SOAP operation names, so this single-file form is
        /// exposed as GetLatestVersionForFile. It reuses the array call with a one-element request.
        /// </summary>
        [WebMethod(MessageName = "GetLatestVersionForFile")]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
        public FileSourceData GetLatestVersion(Guid fileID)
		{

			try
			{
				LicenseValidator man=new LicenseValidator();
                Guid[] req = { fileID };
                var result = man.GetLatestVersion(req);
                // Only the first result is used. An empty result falls through to the default
                // FileSourceData below instead of throwing.
                if (result.Length > 0)
                    return result[0];
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new FileSourceData();

		}

		/// <summary>
		/// Returns latest content for the files of one folder.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public FileSourceData[]  GetLatestVersionForFolder(Guid folderID)
		{

			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetLatestVersionForFolder(folderID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new FileSourceData[]{};

		}
		
        /// <summary>
        /// Returns the ids of files, chosen by LicenseValidator from the client's info, for which
        /// latest content should be fetched.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public Guid[] GetLatestVersionFileIDs(GetLatestFileInfoStruct[] info)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetLatestVersionFileIDs(info);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new Guid[]{};
		}
		
        /// <summary>
        /// Copies the listed files from srcFolderID to dstFolderID.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
        public void CopyFiles(Guid srcFolderID, Guid dstFolderID,Guid[] fileIDs)
        {

			try
			{
				LicenseValidator man=new LicenseValidator();
				man.CopyFiles(srcFolderID,dstFolderID,fileIDs);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Moves the listed files between folders, with the same arguments as CopyFiles.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void MoveFiles(Guid srcFolderID, Guid dstFolderID, Guid[] fileIDs)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.MoveFiles(srcFolderID,dstFolderID,fileIDs);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
		}
		
        /// <summary>
        /// Returns the callee's bool, or false on the fallback path.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public bool DeleteFiles(Guid[] fileIDs)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.DeleteFiles(fileIDs);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return false;
		}
		
        /// <summary>
        /// Reports success as true only when CheckOutFilesWithCheck completes. Any exception is
        /// swallowed and turned into false, so no fault reaches the client. The validator is
        /// created outside the try, so an exception from its constructor does escape.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public bool CheckOutFilesWithCheck(Guid[] fileIDs)
		{
           
			LicenseValidator man=new LicenseValidator();
			try
			{
				man.CheckOutFilesWithCheck(fileIDs);
				return true;
			}
			catch
			{
			}

			return false;
		}
		
        /// <summary>
        /// Unlike the checked variant, failures here are raised as SOAP faults. Here too, only the
        /// forwarded call sits inside the try.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void CheckOutFilesWithoutCheck(Guid[] fileIDs)
		{
			LicenseValidator man=new LicenseValidator();
			try
			{
				man.CheckOutFilesWithoutCheck(fileIDs);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}

		}
		
        /// <summary>
        /// Same pattern as CheckOutFilesWithCheck: completion returns true, and any exception is
        /// swallowed and returns false.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public bool UndoCheckOut(Guid[] fileIDs)
		{
			LicenseValidator man=new LicenseValidator();
			try
			{
				man.UndoCheckOut(fileIDs);
				return true;
			}
			catch
			{
			}
			return false;
		}
		
        /// <summary>
        /// Issues a fresh random Guid and records nothing, so the transaction exists only as the id
        /// the client passes to later calls.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public Guid BeginFileTransaction()
		{
			return Guid.NewGuid();
		}

		/// <summary>
		/// No try here, so exceptions from LicenseValidator leave the method as they are rather
		/// than through ThrowSoapException. unLockAfterCheckIn is passed on unchanged.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public bool CommitFileTransaction(Guid tranID, bool unLockAfterCheckIn)
		{
			LicenseValidator man=new LicenseValidator();
			return man.CommitFileTransaction(tranID, unLockAfterCheckIn);
		}
		
        /// <summary>
        /// Rolls back the transaction tranID, with errors converted by ThrowSoapException.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void RollbackFileTransaction(Guid tranID)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				man.RollbackFileTransaction(tranID);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}

		}

		/// <summary>
		/// The range runs from a fixed early start, which is also the lowest value SQL Server's
		/// datetime type stores, to DateTime.MaxValue. In effect no date filter applies, and only
		/// maxResult limits the entries.
		/// </summary>
		[WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public HistoryEntryStruct[] GetTreeHistory(Guid objectID, Guid parentID,int maxResult)
		{

			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetTreeHistory(objectID,parentID,new DateTime(1753,1,1),DateTime.MaxValue,maxResult);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new HistoryEntryStruct[]{};
		}
		
        /// <summary>
        /// Same all-time range as GetTreeHistory, but forwarded to LicenseValidator.GetHistory.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public HistoryEntryStruct[] GetHistory(Guid objectID, Guid parentID,int maxResult)
		{
			try
			{
				LicenseValidator man=new LicenseValidator();
				return man.GetHistory(objectID,parentID,new DateTime(1753,1,1),DateTime.MaxValue,maxResult);
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return new HistoryEntryStruct[]{};
		}
		#endregion

		#region Sysinfo
        
        /// <summary>
        /// Has an empty body, so a successful call shows only that the request got through the SOAP
        /// pipeline, including header binding and SoapEncryption processing.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		[SoapHeader("UserToken",Direction=SoapHeaderDirection.In)]
		[SoapEncryption(Decrypt=DecryptMode.FullRequest | DecryptMode.SpecialHeaderRequest,Encrypt=EncryptMode.FullResponse  | EncryptMode.SpecialHeaderResponse)]
		public void Peek()
		{
			return;
		}
		
        /// <summary>
        /// Reports the executing assembly's version, not the serviceVersion constant.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		public string GetServiceVersion()
		{
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}
		
        /// <summary>
        /// Returns the pattern string itself. This method and the two around it carry no SoapHeader
        /// or SoapEncryption attributes, so clients can call them before the handshake.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		public string GetSupportedClientVersion()
		{
			return Strings.VersionPattern();
		}
		
        /// <summary>
        /// Matches the client's version string against the same pattern GetSupportedClientVersion
        /// returns, so the two methods always agree.
        /// </summary>
        [WebMethod]
		[AvoidAuthentication]
		public bool CheckClient(string client)
		{
			try
			{
				return TextHelper.MatchesPattern(client,Strings.VersionPattern());
			}
			catch(Exception e)
			{
				ServiceException.ThrowSoapException(e);
			}
			return false;

		}
		#endregion
	}
}
