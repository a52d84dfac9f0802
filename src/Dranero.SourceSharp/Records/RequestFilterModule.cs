/*
 * Checks the session of each SOAP call before its method runs. Requests with no SOAP action, or
 * whose action ends in an excluded sequence, pass untouched. Any other request has its body parsed
 * and its token matched to a session, which is stored in the request's items for later code.
 */
using System;
using System.Web;
using System.Xml;

using Dranero.SourceSharp.Security;
using Dranero.SourceSharp.Service;

namespace Records
{
	public partial class RequestFilterModule
	{
		/// <summary>
		/// Lets pages, the WSDL and the excluded methods pass; any other SOAP call must carry the token of a live session
		/// </summary>
		private void OnAuthenticateRequest(object sender, EventArgs e)
		{
			HttpContext context = ((HttpApplication)sender).Context;
			string action = context.Request.ServerVariables[Strings.SoapActionServerVariable()];
			if (string.IsNullOrEmpty(action))
				return;
			action = action.Trim('"');
			foreach (string sequence in _excludedSequences)
			{
				if (action.EndsWith(sequence))
					return;
			}

			UserAccount session = null;
			XmlDocument document = new XmlDocument();
			// With no resolver, loading fetches nothing that the XML refers to outside itself.
			document.XmlResolver = null;
			try
			{
				document.Load(context.Request.InputStream);
			}
			catch (XmlException error)
			{
				throw new ApplicationException(Strings.ReadRequestErrorMessage(), error);
			}
			finally
			{
				// Rewinds the body even when parsing fails, so the service reads the request from
				// its first byte.
				context.Request.InputStream.Position = 0;
			}
			XmlNode token = document.SelectSingleNode(Strings.TokenXPath());
			if (token != null && token.InnerText.Trim().Length > 0)
				session = new SessionManager().FindByToken(Convert.FromBase64String(token.InnerText.Trim()));
			if (session == null)
				throw new ProtocolFaultException(Strings.SessionExpiredMessage(), ProtocolFaultException.FaultKind.General);
			context.Items[Strings.SessionItemName()] = session;
		}
	}
}
