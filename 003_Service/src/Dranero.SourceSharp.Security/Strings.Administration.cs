/// <summary>
/// Statements of depots, users and groups, permissions and server options
/// </summary>
internal sealed partial class Strings
{
    internal static string InsertDepotSql()
    {
        return "INSERT INTO Depots (ID, Name, Description, IsActive, RootID) VALUES (@p0, @p1, @p2, @p3, @p4)";
    }
    internal static string SelectDepotsSql()
    {
        return "SELECT ID, Name, RootID FROM Depots ORDER BY Name";
    }
}
