/*
 * SOAP extension that rewrites a web method's request before it is deserialized and its response
 * after it is serialized, using the session that SessionManager.Current reads from the HTTP
 * context. Each method's SoapEncryptionAttribute reaches the extension through GetInitializer and
 * Initialize. ChainStream then swaps the wire stream for a memory buffer. At BeforeDeserialize,
 * OpenRequest checks the administrative flag, fills the token element with the session id,
 * decrypts the body with the session key and leaves the result in the buffer. At AfterSerialize,
 * SealResponse encrypts the body onto the wire or copies the buffer across unchanged.
 */
using System;
using System.IO;
using System.Web.Services.Protocols;
using System.Xml;

using Dranero.SourceSharp.Security;

namespace Dranero.SourceSharp.Service.Security
{
	/// <summary>
	/// Marks a web method that the attribute-based authentication skips; the HTTP module checks the session
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class AvoidAuthenticationAttribute : Attribute
	{
	}

	/// <summary>
	/// Flags, so both modes can be combined: FullRequest decrypts the body and SpecialHeaderRequest
	/// fills the token element.
	/// </summary>
	[Flags]
	public enum DecryptMode
	{
		None = 0,
		FullRequest = 1,
		SpecialHeaderRequest = 2
	}

	[Flags]
	public enum EncryptMode
	{
		None = 0,
		FullResponse = 1,
		SpecialHeaderResponse = 2
	}

	/// <summary>
	/// Opens the request and seals the response of a web method with the session's key
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class SoapEncryptionAttribute : SoapExtensionAttribute
	{
		private int _priority;

		public DecryptMode Decrypt;

		public EncryptMode Encrypt;

		/// <summary>
		/// The call is administrative: only a global administrator may make it
		/// </summary>
		public bool MustProcess;

		public override Type ExtensionType
		{
			get { return typeof(SoapEncryptionExtension); }
		}

		public override int Priority
		{
			get { return _priority; }
			set { _priority = value; }
		}
	}

	public class SoapEncryptionExtension : SoapExtension
	{
		private SoapEncryptionAttribute _modes;
		private Stream _wireStream;
		private Stream _messageStream;

		/// <summary>
		/// Hands the method's own attribute to Initialize, so each method runs with its own
		/// Decrypt, Encrypt and MustProcess settings.
		/// </summary>
		public override object GetInitializer(LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute)
		{
			return attribute;
		}

		/// <summary>
		/// A service-wide setup gets a fresh attribute whose modes are None and whose MustProcess
		/// is false, so messages pass through without decryption or sealing.
		/// </summary>
		public override object GetInitializer(Type serviceType)
		{
			return new SoapEncryptionAttribute();
		}

		public override void Initialize(object initializer)
		{
			_modes = (SoapEncryptionAttribute)initializer;
		}

		/// <summary>
		/// Keeps the wire stream and gives the framework a memory buffer; OpenRequest and
		/// SealResponse move data between the two.
		/// </summary>
		public override Stream ChainStream(Stream stream)
		{
			_wireStream = stream;
			_messageStream = new MemoryStream();
			return _messageStream;
		}

		public override void ProcessMessage(SoapMessage message)
		{
			switch (message.Stage)
			{
				case SoapMessageStage.BeforeDeserialize:
					OpenRequest();
					break;
				case SoapMessageStage.AfterSerialize:
					// A response that carries an exception is copied out unsealed.
					SealResponse(message.Exception == null);
					break;
			}
		}

		private void OpenRequest()
		{
			XmlDocument document = new XmlDocument();
			document.PreserveWhitespace = true;
			document.Load(_wireStream);
			UserAccount session = SessionManager.Current;
			// Administrative calls need a current session with IsGlobalAdmin set; otherwise a SOAP
			// fault is thrown before the body is read.
			if (_modes.MustProcess && (session == null || !session.IsGlobalAdmin))
				ServiceException.ThrowSoapException(new ProtocolFaultException(Strings.PermissionDeniedMessage(), ProtocolFaultException.FaultKind.TimedOut));
			if (session != null && (_modes.Decrypt & DecryptMode.SpecialHeaderRequest) != 0)
			{
				// The token element's text is replaced with the base64 form of the session id's
				// bytes.
				XmlNode token = document.SelectSingleNode(Strings.TokenXPath());
				if (token != null)
					token.InnerText = Convert.ToBase64String(session.SessionID.ToByteArray());
			}
			XmlNode body = GetBody(document);
			// Only a non-blank body is decrypted: its text is base64-decoded and decrypted with
			// the session key, and the result replaces the body's content as XML.
			if (session != null && body != null && (_modes.Decrypt & DecryptMode.FullRequest) != 0 && body.InnerText.Trim().Length > 0)
				body.InnerXml = new AsymetricEncryption().Decrypt(Convert.FromBase64String(body.InnerText.Trim()), session.SessionKey);
			// Truncates and rewinds the buffer so the framework deserializes only the rewritten
			// document, from its start.
			_messageStream.SetLength(0);
			Save(document, _messageStream);
			_messageStream.Position = 0;
		}

		private void SealResponse(bool seal)
		{
			// Serialization leaves the buffer at its end, so it is rewound before reading.
			_messageStream.Position = 0;
			UserAccount session = SessionManager.Current;
			if (seal && session != null && (_modes.Encrypt & EncryptMode.FullResponse) != 0)
			{
				XmlDocument document = new XmlDocument();
				document.PreserveWhitespace = true;
				document.Load(_messageStream);
				XmlNode body = GetBody(document);
				if (body != null)
					body.InnerText = Convert.ToBase64String(new AsymetricEncryption().Encrypt(body.InnerXml, session.SessionKey));
				Save(document, _wireStream);
			}
			else
				_messageStream.CopyTo(_wireStream);
		}

		private static void Save(XmlDocument document, Stream stream)
		{
			// Writes UTF-8 without a byte order mark; CloseOutput false keeps the stream open when
			// the writer is disposed.
			using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new System.Text.UTF8Encoding(false), CloseOutput = false }))
				document.Save(writer);
		}

		private static XmlNode GetBody(XmlDocument document)
		{
			// The Body child in the root element's namespace; null when the document has no root
			// or no such child.
			return document.DocumentElement == null ? null : document.DocumentElement[Strings.BodyElementName(), document.DocumentElement.NamespaceURI];
		}
	}
}
