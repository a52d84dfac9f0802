/// <summary>
/// Texts and statements of the licence, the activation, backup and restore
/// </summary>
internal sealed partial class Strings
{
    internal static string LicenceRefusedMessage()
    {
        return "The licence was not accepted: this is the free single-user version.";
    }
    /// <summary>
    /// Composite format with four placeholders, {0} to {3}, for name, company, version and machine.
    /// </summary>
    internal static string ActivationRequestFormat()
    {
        return "<activation><name>{0}</name><company>{1}</company><version>{2}</version><machine>{3}</machine></activation>";
    }
    internal static string BackupVersionMessage()
    {
        return "The backup was made by another version of the service.";
    }
    /// <summary>
    /// Relative path; BackupFilePattern is a wildcard matching the ending that BackupFileExtension
    /// gives.
    /// </summary>
    internal static string BackupFolder()
    {
        return "App_Data/backups";
    }
    internal static string BackupFilePattern()
    {
        return "*.xml";
    }
    internal static string BackupFileExtension()
    {
        return ".xml";
    }
    internal static string SchemaFile()
    {
        return "App_Data/Schema.sql";
    }
    /// <summary>
    /// Multiline mode makes ^ match at each line start, so every CREATE TABLE line of the schema
    /// file matches, with the table name in group 1.
    /// </summary>
    internal static string CreateTablePattern()
    {
        return @"(?m)^CREATE TABLE (\w+)";
    }
    /// <summary>
    /// Composite formats: {0} takes a table name, and in InsertRowSql {1} and {2} take the column
    /// and value lists, which ListSeparator suits for joining.
    /// </summary>
    internal static string SelectTableSql()
    {
        return "SELECT * FROM {0}";
    }
    internal static string DeleteTableSql()
    {
        return "DELETE FROM {0}";
    }
    internal static string InsertRowSql()
    {
        return "INSERT INTO {0} ({1}) VALUES ({2})";
    }
    internal static string ListSeparator()
    {
        return ", ";
    }
    internal static string NullLiteral()
    {
        return "NULL";
    }
}
