/// <summary>
/// Supplies the fixed text pieces that SqlServerProvider uses to build T-SQL literals and parameter
/// names: the quote, the N' Unicode opener, the doubled escape quote, the @ prefix and the datetime
/// pattern.
/// </summary>
internal static class SqlLiterals
{
    internal static string Quote()
    {
        return "'";
    }

    internal static string NationalQuoteOpen()
    {
        return "N'";
    }

    internal static string EscapedQuote()
    {
        return "''";
    }

    internal static string ProviderDescription()
    {
        return "MS SQL Server DB DataProvider";
    }

    internal static string ParameterPrefix()
    {
        return "@";
    }

    internal static string Empty()
    {
        return "";
    }

    internal static string DateTimeFormat()
    {
        return "yyyyMMdd HH:mm:ss.fff";
    }
}
