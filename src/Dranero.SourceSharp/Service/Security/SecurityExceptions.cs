/*
 * Defines SOAP fault types for security failures. SecurityException maps an ExceptionType to a
 * message: IncorrectLogin gets the invalid-credentials text, and any other value gets the
 * session-expired text. That text is used both as the fault message and as the inner text of a
 * SOAP detail element, with the security label as the fault code. SoapSecurityException takes a
 * message from the caller instead and uses the permission label or the security label as its fault
 * code, depending on isPermissionError.
 */
using System;
using System.Security;
using System.Web;
using System.Web.Services.Protocols;

namespace Dranero.SourceSharp.Service.Security
{
    public class SecurityException : SoapException
    {
        public enum ExceptionType
        {
            General,
            IncorrectLogin
        }

        /// <summary>
        /// With no arguments the type is General, so the fault carries the session-expired message.
        /// </summary>
        public SecurityException() : this(ExceptionType.General)
        {
        }

        public SecurityException(ExceptionType type, Exception innerException)
            : base(GetMessage(type), new System.Xml.XmlQualifiedName(Strings.SecurityLabel()), Strings.EmptyText(), CreateDetail(type), innerException)
        {
        }

        public SecurityException(Exception innerException) : this(ExceptionType.General, innerException)
        {
        }

        public SecurityException(ExceptionType type) :
            base(GetMessage(type), new System.Xml.XmlQualifiedName(Strings.SecurityLabel()), Strings.EmptyText(), CreateDetail(type))
        {
        }

        private static string GetMessage(ExceptionType e)
        {
            switch (e)
            {
                case ExceptionType.IncorrectLogin:
                    return Strings.InvalidCredentialsMessage();

                default:
                    // This branch covers General and any undefined value cast to ExceptionType.
                    return Strings.SessionExpiredMessage();
            }
        }

        private static System.Xml.XmlNode CreateDetail(ExceptionType e)
        {
            // Each call creates a new XmlDocument to own the node, which uses the standard SOAP
            // detail element name and namespace.
            System.Xml.XmlNode n = new System.Xml.XmlDocument().CreateNode(System.Xml.XmlNodeType.Element, SoapException.DetailElementName.Name, SoapException.DetailElementName.Namespace);
            n.InnerText = GetMessage(e);
            return n;
        }
    }

    public class SoapSecurityException : SoapException
    {
        /// <summary>
        /// This form always uses the security label and not the permission label. Global uses it
        /// when it converts a ProtocolFaultException.
        /// </summary>
        public SoapSecurityException(string message, Exception innerException)
            : this(message, false, innerException)
        {
        }

        public SoapSecurityException(string message, bool isPermissionError, Exception innerException)
            : base(message,
                    isPermissionError ? new System.Xml.XmlQualifiedName(Strings.PermissionLabel())
                    : new System.Xml.XmlQualifiedName(Strings.SecurityLabel()), Strings.EmptyText(), CreateDetail(message), innerException)
        {
        }

        private static System.Xml.XmlNode CreateDetail(string e)
        {
            System.Xml.XmlNode n = new System.Xml.XmlDocument().CreateNode(System.Xml.XmlNodeType.Element, SoapException.DetailElementName.Name, SoapException.DetailElementName.Namespace);
            n.InnerText = e;
            return n;
        }
    }
}
