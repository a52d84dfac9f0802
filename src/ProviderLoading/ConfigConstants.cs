/// <summary>
/// Provides access to application configuration properties via a method call.
/// </summary>
internal sealed class ConfigConstants
{
    internal static string CommandTimeoutName()
	{
		return ("CommandTimeout");
	}
    /// <summary>
    /// Each method returns the name of a setting, not its configured value.
    /// </summary>
    internal static string ConnectionStringName()
	{
		return ("ConnectionString");
	}
    internal static string ConnectionStringErrorMessage()
	{
		return ("Cannot read connection string. Re-intall the application.");
	}
    internal static string DataProviderName()
	{
		return ("DataProvider");
	}
    internal static string EmptyPath()
	{
		return ("");
	}
    internal static string PathSeparator()
	{
		// Always a forward slash, whatever the platform's own directory separator is.
		return ("/");
	}
}
