/*
 * Converts server-side exceptions into SOAP faults for web service callers. For any non-null
 * error, ThrowSoapException always ends by throwing: protocol faults become SoapSecurityException,
 * server faults become a SoapException with a small XML detail and the full BuildErrorReport text
 * as its inner exception, and every other exception is rethrown unchanged. BuildErrorReport walks
 * the entire InnerException chain and escapes control characters other than CR, LF and tab.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Services.Protocols;
using System.Xml;

using Dranero.SourceSharp.Service.Security;

namespace Dranero.SourceSharp.Service
{
	/// <summary>
	/// Used to throw nested exceptions as SoapExceptions for complete server exception information
	/// </summary>
	/// <threadsafety instance="false" static="false" />
	public class ServiceException
	{
		#region Constructors
		/// <summary>
		/// Prevents instantiation; all members are static
		/// </summary>
		private ServiceException()
		{
		}
		#endregion

		#region Exception serialization methods
		/// <summary>
		/// Builds a text representation of the exception
		/// </summary>
		/// <param name="e">The exception to serialize</param>
		/// <returns>A text serialization of the exception including any InnerExceptions, with control characters escaped</returns>
		public static string BuildErrorReport
			(System.Exception e)
		{
			// Two buffers are used: builder collects the raw report, and result receives the
			// escaped copy that is returned.
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append(
				Strings.ErrorTypeLabel()
				+ e.GetType().FullName
				+ System.Environment.NewLine + System.Environment.NewLine);

			builder.Append(
				Strings.MessageLabel()
				+ e.Message
				+ System.Environment.NewLine + System.Environment.NewLine);

			builder.Append(
				Strings.StackLabel()
				+ e.StackTrace
				+ System.Environment.NewLine + System.Environment.NewLine);

			builder.Append(
				Strings.SourceLabel()
				+ e.Source
				+ System.Environment.NewLine + System.Environment.NewLine);

			// The heading is written even when there is no inner exception, so every report ends
			// with the "Inner Exception:" line.
			System.Exception inner = e.InnerException;

			builder.Append(
				Strings.InnerExceptionLabel()
				+ System.Environment.NewLine);

			// Each level of the chain gets the tab-indented labels; the loop stops at the first
			// null InnerException, so a chain of three nested exceptions yields three indented
			// blocks.
			while (inner != null)
			{
				builder.Append(
					Strings.IndentedErrorTypeLabel()
					+ inner.GetType().FullName);

				builder.Append(
					Strings.IndentedMessageLabel()
					+ inner.Message
					+ System.Environment.NewLine + System.Environment.NewLine);

				builder.Append(
					Strings.IndentedStackLabel()
					+ inner.StackTrace
					+ System.Environment.NewLine + System.Environment.NewLine);

				builder.Append(
					Strings.IndentedSourceLabel()
					+ inner.Source
					+ System.Environment.NewLine + System.Environment.NewLine);
				inner = inner.InnerException;
			}

			string text = builder.ToString();
            for (int i = 0; i < text.Length; i++)
            {
                // A control character such as code 7 becomes the escape prefix followed by its
                // decimal code, giving "~7". CR, LF and tab are kept because the report's line
                // breaks and indented labels depend on them.
                if (text[i] < ' ' && text[i] != '\r' && text[i] != '\n' && text[i] != '\t')
                {
					result.Append(Strings.EscapePrefix());
                    result.Append((int)text[i]);
                }
                else
                {
                    result.Append(text[i]);
                }
            }

			return result.ToString();
		}
		#endregion

		#region Serializer API
		/// <summary>
		/// Serializes an exception to a proper SoapException
		/// </summary>
		/// <param name="error">The exception to serialize; nothing is thrown when it is null</param>
		public static void ThrowSoapException
			(System.Exception error)
		{
			// A null error returns without throwing, so callers can pass a possibly-null caught
			// value unconditionally.
			if (error != null)
			{
				if(error is ProtocolFaultException)
				{
					ProtocolFaultException serviceError = (ProtocolFaultException)error;
					// Only the TimedOut kind passes the extra true argument; every other kind uses
					// the two-argument form.
					if(serviceError.ErrorType == ProtocolFaultException.FaultKind.TimedOut)
						throw new SoapSecurityException(
							error.Message, 
							true,
							error.InnerException);
					else
						throw new SoapSecurityException(
							error.Message, 
							error.InnerException);
				}

				ServerFaultException serverFault = error as ServerFaultException;
				if (serverFault != null)
				{
					// Write the serialized exception information to the detail
					XmlDocument document = new XmlDocument();
					// The detail element takes the standard SOAP detail name and namespace, and
					// nests servererrorinfo, which holds an error element carrying the server
					// fault's message as an attribute.
					XmlNode detail = document.CreateNode(
						XmlNodeType.Element,
						SoapException.DetailElementName.Name,
						SoapException.DetailElementName.Namespace);
					XmlNode detailError = document.CreateNode(
						XmlNodeType.Element, 
						Strings.ServerErrorInfoElementName(), 
						Strings.EmptyText());
					XmlNode detailErrorRoot = document.CreateNode(
						XmlNodeType.Element,
						Strings.ErrorElementName(), 
						Strings.EmptyText());
					((XmlElement)detailErrorRoot).SetAttribute(
						Strings.MessageAttributeName(), 
						serverFault.Message);
					detailError.AppendChild(detailErrorRoot);
					detail.AppendChild(detailError);

					// This must run inside an HTTP request, because the fault actor is read from
					// HttpContext.Current. Callers see only the generic message and the detail,
					// while the full report travels as the inner exception.
					throw new SoapException(
						Strings.ServerErrorMessage(),
						SoapException.ServerFaultCode,
						HttpContext.Current.Request.Url.AbsoluteUri,
						detail,
						new Exception(BuildErrorReport(error)));
				}
				throw error;
			}
		}
		#endregion
	}
}
