/// <summary>
/// String constants used in the service layer
/// </summary>
internal sealed partial class Strings
{
    #region Constants
    /// <summary>
    /// The last two parts of this pattern are the same text that AnyPart returns.
    /// </summary>
    internal static string VersionPattern()
    {
        return "2.1.*.*";
    }
    internal static string EmptyText()
    {
        return "";
    }
    internal static string AnyPart()
    {
        return "*";
    }
    internal static string SiteAddressText()
    {
        return "http://dranero.com/sourcesharp/";
    }

    /// <summary>
    /// These XPath expressions begin with "//", so they match elements of that name anywhere in a
    /// loaded document, not only at its root. SidXPath matches the same element name that
    /// SessionIdName returns.
    /// </summary>
    internal static string SidXPath()
    {
        return "//sid";
    }
    internal static string LoginXPath()
    {
        return "//l";
    }
    internal static string HashXPath()
    {
        return "//h";
    }

    /// <summary>
    /// Short element and key names used when building or reading XML; several are one or two
    /// letters long.
    /// </summary>
    internal static string RootElementName()
    {
        return "root";
    }
    internal static string SessionIdName()
    {
        return "sid";
    }
    internal static string UserIdName()
    {
        return "uid";
    }
    internal static string UserNameKey()
    {
        return "uname";
    }
    internal static string KeyName()
    {
        return "k";
    }
    internal static string PublicKeyName()
    {
        return "pk";
    }
    internal static string SaltName()
    {
        return "salt";
    }
    internal static string ExponentName()
    {
        return "e";
    }

    internal static string ZeroText()
    {
        return "0";
    }
    internal static string OneText()
    {
        return "1";
    }

    /// <summary>
    /// The assembly, type and method names are given as text rather than as compiled type
    /// references, and the type name is fully qualified.
    /// </summary>
    internal static string WebServicesAssemblyName()
    {
        return "system.web.services";
    }
    internal static string ProtocolFactoryTypeName()
    {
        return "System.Web.Services.Protocols.SoapServerProtocolFactory";
    }
    internal static string CreateMethodName()
    {
        return "Create";
    }
    internal static string WriteExceptionMethodName()
    {
        return "WriteException";
    }

    /// <summary>
    /// Labels for the two editions of the product.
    /// </summary>
    internal static string FullVersionLabel()
    {
        return "Full Version";
    }
    internal static string FreeVersionLabel()
    {
        return "Free Single-User Version";
    }

    internal static string SecurityLabel()
    {
        return "Security";
    }
    internal static string PermissionLabel()
    {
        return "Permission";
    }

    /// <summary>
    /// Messages shown to users when their credentials are rejected or their session has expired.
    /// </summary>
    internal static string InvalidCredentialsMessage()
    {
        return "Invalid login or password.";
    }
    internal static string SessionExpiredMessage()
    {
        return "Your session has expired. Please re-login.";
    }

    /// <summary>
    /// Names of service operations, kept as text so they can be compared with incoming method
    /// names.
    /// </summary>
    internal static string AuthenticationStage1Method()
    {
        return "AuthenticationStage1";
    }
    internal static string AuthenticationStage2Method()
    {
        return "AuthenticationStage2";
    }
    internal static string GetServiceVersionMethod()
    {
        return "GetServiceVersion";
    }
    internal static string GetSupportedClientVersionMethod()
    {
        return "GetSupportedClientVersion";
    }
    internal static string CheckClientMethod()
    {
        return "CheckClient";
    }

    /// <summary>
    /// local-name() matches Token inside UserToken whatever namespace prefix the message uses.
    /// </summary>
    internal static string TokenXPath()
    {
        return "//*[local-name()='UserToken']/*[local-name()='Token']";
    }
    internal static string SessionItemName()
    {
        return "SourceSharpSession";
    }
    internal static string PermissionDeniedMessage()
    {
        return "You have no permission for this operation.";
    }
    internal static string BodyElementName()
    {
        return "Body";
    }
    internal static string SoapPrefix()
    {
        return "soap";
    }
    /// <summary>
    /// HTTP_SOAPACTION is the server variable form of the SOAPAction HTTP header.
    /// </summary>
    internal static string SoapActionServerVariable()
    {
        return "HTTP_SOAPACTION";
    }
    internal static string LoadMethodName()
    {
        return "Load";
    }
    internal static string ReadRequestErrorMessage()
    {
        return "Unable to read SOAP request";
    }

    /// <summary>
    /// ThrowSoapException uses these three names to build the servererrorinfo element containing an
    /// error element that carries a message attribute.
    /// </summary>
    internal static string ServerErrorInfoElementName()
    {
        return "servererrorinfo";
    }
    internal static string ErrorElementName()
    {
        return "error";
    }
    internal static string MessageAttributeName()
    {
        return "message";
    }
    internal static string ServerErrorMessage()
    {
        return "Server error occurred";
    }

    /// <summary>
    /// BuildErrorReport prefixes the top-level exception's fields with these labels.
    /// </summary>
    internal static string ErrorTypeLabel()
    {
        return "Error type: ";
    }
    internal static string MessageLabel()
    {
        return "Message: ";
    }
    internal static string StackLabel()
    {
        return "Stack: ";
    }
    internal static string SourceLabel()
    {
        return "Source: ";
    }
    internal static string InnerExceptionLabel()
    {
        return "Inner Exception: ";
    }
    /// <summary>
    /// The leading tab places each inner exception's fields under the "Inner Exception:" heading,
    /// and it survives escaping because tab is exempt.
    /// </summary>
    internal static string IndentedErrorTypeLabel()
    {
        return "\tError type: ";
    }
    internal static string IndentedMessageLabel()
    {
        return "\tMessage: ";
    }
    internal static string IndentedStackLabel()
    {
        return "\tStack: ";
    }
    internal static string IndentedSourceLabel()
    {
        return "\tSource: ";
    }

    /// <summary>
    /// BuildErrorReport writes this before the decimal code of each escaped control character.
    /// </summary>
    internal static string EscapePrefix()
    {
        return "~";
    }

    internal static string WebConfigFileName()
    {
        return "web.config";
    }
    /// <summary>
    /// Matches only httpRuntime elements whose maxRequestLength attribute is present and not empty;
    /// MaxRequestLengthName is the name of that attribute.
    /// </summary>
    internal static string MaxRequestLengthXPath()
    {
        return "configuration/system.web/httpRuntime[@maxRequestLength!=\"\"]";
    }
    internal static string MaxRequestLengthName()
    {
        return "maxRequestLength";
    }
    #endregion
}
