/*
 * Speaks the service's SOAP protocol by hand. Plain calls go through Call, which wraps the
 * parameters in an envelope and answers the response element. SignIn runs a two-stage exchange
 * that leaves a server RSA key, a session token and an AES session key in the fields. Sealed needs
 * those, since it sends the token in a header, AES-encrypts the whole body with the key and
 * decrypts the answer with it. Post sends every envelope and turns a SOAP fault into a SoapFault,
 * while Xml and Guids build the parameter elements.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Backend.Tests
{
	/// <summary>
	/// A client of the service written against DESIGN.md's protocol: plain calls, the sign-in and sealed calls
	/// </summary>
	public class SoapClient
	{
		public const string Namespace = "htpp://dranero.com/sourcesharp/";
		private readonly string _address;
		/// <summary>
		/// _serverKey, _token and _key stay null until SignIn succeeds.
		/// </summary>
		private string _serverKey;
		private byte[] _token;
		private byte[] _key;

		public SoapClient(string address)
		{
			_address = address;
		}

		public static string Xml(string name, object value)
		{
			// Bytes go as Base64, booleans as lowercase true or false, dates without a time zone,
			// and anything else as escaped text: Xml("maxObjects", 2) gives
			// <maxObjects>2</maxObjects>.
			string text = value is byte[] ? Convert.ToBase64String((byte[])value) : value is bool ? value.ToString().ToLower()
				: value is DateTime ? XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.Unspecified) : System.Security.SecurityElement.Escape(Convert.ToString(value));
			return "<" + name + ">" + text + "</" + name + ">";
		}

		public static string Guids(string name, params Guid[] ids)
		{
			StringBuilder text = new StringBuilder();
			// Each ID becomes a guid element, so Guids("fileIDs", a, b) gives
			// <fileIDs><guid>a</guid><guid>b</guid></fileIDs>.
			foreach (Guid id in ids)
				text.Append(Xml("guid", id));
			return "<" + name + ">" + text + "</" + name + ">";
		}

		public static string Get(string url)
		{
			using (WebClient client = new WebClient())
				return client.DownloadString(url);
		}

		/// <summary>
		/// A plain call; answers the method's response element
		/// </summary>
		public XmlElement Call(string method, params string[] parameters)
		{
			// The Body element's first child is the method's response element.
			return (XmlElement)Post(method, null, Body(method, parameters)).FirstChild;
		}

		public void SignIn(string login, byte[] password)
		{
			// A fresh 1024-bit key pair whose public half the server uses to send back the first
			// AES key.
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
			{
				XmlElement stage1 = Call("AuthenticationStage1", Xml("userPublicKey", rsa.ToXmlString(false)), Xml("flag1", 0));
				// OAEP padding, as for every RSA call here.
				byte[] firstKey = rsa.Decrypt(Convert.FromBase64String(stage1["dec"].InnerText), true);
				// The stage one answer holds the server's public key, a salt and a session ID.
				XmlDocument first = Load(Decrypt(Convert.FromBase64String(stage1["AuthenticationStage1Result"].InnerText), firstKey));
				_serverKey = first.SelectSingleNode("//pk").InnerText;
				byte[] salt = Encoding.UTF8.GetBytes(first.SelectSingleNode("//salt").InnerText);
				byte[] hash = SHA256.Create().ComputeHash(password);
				byte[] salted = new byte[salt.Length + hash.Length];
				salt.CopyTo(salted, 0);
				hash.CopyTo(salted, salt.Length);
				string sid = first.SelectSingleNode("//sid").InnerText;
				// The proof hash is SHA-256 over the salt's UTF-8 bytes followed by the SHA-256 of
				// the password.
				string proof = "<root>" + Xml("sid", sid) + Xml("l", login) + Xml("h", Convert.ToBase64String(SHA256.Create().ComputeHash(salted))) + "</root>";
				byte[] key1 = new byte[32];
				new RNGCryptoServiceProvider().GetBytes(key1);
				// The fresh AES key travels under the server's RSA key and seals the proof.
				XmlElement stage2 = Call("AuthenticationStage2", Xml("dec", Encrypt(key1)), Xml("in", Encrypt(proof, key1)));
				XmlDocument second = Load(Decrypt(Convert.FromBase64String(stage2.InnerText), key1));
				_key = Convert.FromBase64String(second.SelectSingleNode("//k").InnerText);
				// The token is the session ID's GUID bytes under the server's RSA key, sent in the
				// header of each sealed call.
				_token = Encrypt(new Guid(second.SelectSingleNode("//sid").InnerText).ToByteArray());
			}
		}

		/// <summary>
		/// Makes an active depot; answers its entry of GetAllDepots (ID, Name, RootID)
		/// </summary>
		public XmlElement CreateDepot(string name)
		{
			Sealed("CreateDepot", Xml("name", name), Xml("description", ""), Xml("isActive", true));
			// Finds the element that has a child whose text equals name, so the name must be
			// unique among depots, which callers ensure with a GUID.
			return (XmlElement)Sealed("GetAllDepots").SelectSingleNode("//*[*='" + name + "']");
		}

		public Guid CreateFolder(string name, Guid parentID)
		{
			return new Guid(Sealed("CreateFolder", Xml("name", name), Xml("parentID", parentID)).InnerText);
		}

		/// <summary>
		/// Adds a file of one byte in the folders of path under parentID; answers its id
		/// </summary>
		public Guid AddFile(Guid parentID, string path, string name, byte data, bool checkOut)
		{
			return new Guid(Sealed("AddFileWithPath", Xml("firstParentID", parentID), Xml("path", path), Xml("name", name), Xml("data", new byte[] { data }), Xml("comment", ""), Xml("checkOut", checkOut)).InnerText);
		}

		/// <summary>
		/// Checks in a version of one byte; answers AddFileData's true or false
		/// </summary>
		public string CheckIn(Guid fileID, int clientVersion, byte data, bool unlock)
		{
			return Sealed("AddFileData", Xml("fileID", fileID), Xml("data", new byte[] { data }), Xml("clientVersion", clientVersion), Xml("comment", ""), Xml("unLockAfterCheckIn", unlock)).InnerText;
		}

		/// <summary>
		/// A call sealed with the session's key; answers the method's response element
		/// </summary>
		public XmlElement Sealed(string method, params string[] parameters)
		{
			// The token header stays plain SOAP; only the body is sealed.
			string header = "<soap:Header><UserToken xmlns=\"" + Namespace + "\">" + Xml("Token", _token) + "</UserToken></soap:Header>";
			XmlElement body = Post(method, header, Convert.ToBase64String(Encrypt(Body(method, parameters), _key)));
			// The answer Body's text is Base64 of IV and ciphertext, decrypted with the session
			// key and parsed as a document of its own.
			return Load(Decrypt(Convert.FromBase64String(body.InnerText), _key)).DocumentElement;
		}

		private XmlElement Post(string method, string header, string body)
		{
			string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">"
				+ header + "<soap:Body>" + body + "</soap:Body></soap:Envelope>";
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_address + "Service.asmx");
			request.Method = "POST";
			request.ContentType = "text/xml; charset=utf-8";
			request.Headers.Add("SOAPAction", "\"" + Namespace + method + "\"");
			byte[] data = Encoding.UTF8.GetBytes(envelope);
			using (Stream stream = request.GetRequestStream())
				stream.Write(data, 0, data.Length);
			HttpWebResponse response;
			// A fault arrives with an error status, which throws; the answer is then taken from
			// the exception so the fault can still be read.
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException error)
			{
				response = (HttpWebResponse)error.Response;
			}
			XmlDocument document = new XmlDocument();
			using (response)
				document.Load(response.GetResponseStream());
			XmlNamespaceManager names = new XmlNamespaceManager(document.NameTable);
			names.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
			XmlNode fault = document.SelectSingleNode("//soap:Fault", names);
			if (fault != null)
				throw new SoapFault(fault["faultcode"].InnerText, fault["faultstring"].InnerText + " " + (fault["detail"] == null ? "" : fault["detail"].InnerXml));
			return (XmlElement)document.SelectSingleNode("//soap:Body", names);
		}

		private static string Body(string method, string[] parameters)
		{
			return "<" + method + " xmlns=\"" + Namespace + "\">" + string.Concat(parameters) + "</" + method + ">";
		}

		private byte[] Encrypt(byte[] data)
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
				rsa.FromXmlString(_serverKey);
				return rsa.Encrypt(data, true);
			}
		}

		private static byte[] Encrypt(string text, byte[] key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				byte[] data = Encoding.UTF8.GetBytes(text);
				byte[] sealedData = aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
				// The random IV goes first, then the ciphertext, as Decrypt expects.
				byte[] result = new byte[aes.IV.Length + sealedData.Length];
				aes.IV.CopyTo(result, 0);
				sealedData.CopyTo(result, aes.IV.Length);
				return result;
			}
		}

		private static string Decrypt(byte[] data, byte[] key)
		{
			using (Aes aes = Aes.Create())
			{
				// The first 16 bytes, one AES block, are the IV; the rest is ciphertext.
				byte[] iv = new byte[16];
				Array.Copy(data, iv, 16);
				return Encoding.UTF8.GetString(aes.CreateDecryptor(key, iv).TransformFinalBlock(data, 16, data.Length - 16));
			}
		}

		private static XmlDocument Load(string xml)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			return document;
		}
	}

	public class SoapFault : Exception
	{
		/// <summary>
		/// The SOAP faultcode of the fault.
		/// </summary>
		public readonly string Code;

		public SoapFault(string code, string message)
			: base(message)
		{
			Code = code;
		}
	}
}
