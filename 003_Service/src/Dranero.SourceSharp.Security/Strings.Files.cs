/// <summary>
/// Statements of folders, files and versions
/// </summary>
internal sealed partial class Strings
{
    internal static string InsertFolderSql()
    {
        return "INSERT INTO Folders (ID, ParentID, DepotID, Name, FolderType, SourceID, IsDeleted, Modified, UserID) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 0, @p6, @p7)";
    }
}
