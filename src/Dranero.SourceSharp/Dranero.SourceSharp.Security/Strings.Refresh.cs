/// <summary>
/// Statements of the tree refresh
/// </summary>
internal sealed partial class Strings
{
    internal static string SelectDepotFoldersSql()
    {
        // @p0 is any folder id, and the result is every folder of that folder's depot, deleted
        // ones included.
        return "SELECT ID, ParentID, Name, IsDeleted, Modified, FolderType FROM Folders WHERE DepotID IN (SELECT DepotID FROM Folders WHERE ID = @p0)";
    }
    internal static string InsertRefreshFolderSql()
    {
        // Rows are scoped by the pair ClientID, RefreshID, so refreshes of different clients or of
        // different runs do not mix.
        return "INSERT INTO RefreshFolders (ClientID, RefreshID, FolderID) VALUES (@p0, @p1, @p2)";
    }
    internal static string DeleteRefreshFoldersSql()
    {
        return "DELETE FROM RefreshFolders WHERE ClientID = @p0 AND RefreshID = @p1";
    }
    private static string FilesSql(string condition)
    {
        // The condition is appended after WHERE, so callers pass only the predicate, with
        // parameters numbered from @p0.
        return "SELECT ID, ParentID, Name, Version, IsDeleted, Modified, LockedBy FROM Files WHERE " + condition;
    }
    internal static string SelectRefreshFilesSql()
    {
        // Returns the files of the folders that were recorded for the same client and refresh
        // pair.
        return FilesSql("ParentID IN (SELECT FolderID FROM RefreshFolders WHERE ClientID = @p0 AND RefreshID = @p1)");
    }
    internal static string SelectChangedFilesSql()
    {
        // The comparison is strict, so a file modified exactly at @p1 is not returned again.
        return FilesSql("ParentID = @p0 AND Modified > @p1");
    }
    internal static string SelectFileInfoSql()
    {
        return FilesSql("ID = @p0");
    }
}
