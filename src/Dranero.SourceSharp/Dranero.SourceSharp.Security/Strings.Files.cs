/// <summary>
/// Statements of folders, files and versions
/// </summary>
internal sealed partial class Strings
{
    internal static string InsertFolderSql()
    {
        return "INSERT INTO Folders (ID, ParentID, DepotID, Name, FolderType, SourceID, IsDeleted, Modified, UserID) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 0, @p6, @p7)";
    }
    private static string Table(bool folder)
    {
        return folder ? "Folders" : "Files";
    }
    /// <summary>
    /// Folders and files share one column list so they can be read in one pass: IsFolder is 1 for
    /// folders and 0 for files, and folders report Version 0. The column is pasted in; the callers
    /// shown pass ID or ParentID.
    /// </summary>
    private static string ItemsSql(string column)
    {
        return "SELECT ID, ParentID, DepotID, Name, 1 AS IsFolder, IsDeleted, 0 AS Version FROM Folders WHERE " + column + " = @p0 UNION ALL SELECT ID, ParentID, DepotID, Name, 0, IsDeleted, Version FROM Files WHERE " + column + " = @p0";
    }
    internal static string SelectItemSql()
    {
        return ItemsSql("ID");
    }
    internal static string SelectChildrenSql()
    {
        return ItemsSql("ParentID");
    }
    internal static string SelectNameSql()
    {
        return "SELECT ID, 1 AS IsFolder FROM Folders WHERE ParentID = @p0 AND LOWER(Name) = LOWER(@p1) AND IsDeleted = 0 AND ID <> @p2 UNION ALL SELECT ID, 0 FROM Files WHERE ParentID = @p0 AND LOWER(Name) = LOWER(@p1) AND IsDeleted = 0 AND ID <> @p2";
    }
    internal static string UpdateItemSql(bool folder)
    {
        return "UPDATE " + Table(folder) + " SET ParentID = @p0, Name = @p1, IsDeleted = @p2, Modified = @p3, UserID = @p4 WHERE ID = @p5";
    }
    internal static string MoveToDepotSql(bool folder)
    {
        return "UPDATE " + Table(folder) + " SET DepotID = @p0, Modified = @p2 WHERE ID = @p1";
    }
    internal static string DeleteItemSql(bool folder)
    {
        return "DELETE FROM " + Table(folder) + " WHERE ID = @p0";
    }
    internal static string SelectDeletedSql(bool folder)
    {
        return "SELECT ID, ParentID, Name, Modified, UserID FROM " + Table(folder) + " WHERE DepotID = @p0 AND IsDeleted = 1";
    }
    internal static string SelectFolderSql()
    {
        return "SELECT ID, ParentID, DepotID, Name, IsDeleted, Modified, UserID, FolderType FROM Folders WHERE ID = @p0";
    }
    internal static string CopyFolderSql()
    {
        return "INSERT INTO Folders (ID, ParentID, DepotID, Name, FolderType, SourceID, IsDeleted, Modified, UserID) SELECT @p0, @p1, @p2, Name, FolderType, SourceID, 0, @p3, @p4 FROM Folders WHERE ID = @p5";
    }
    internal static string CopyFileSql()
    {
        return "INSERT INTO Files (ID, ParentID, DepotID, Name, Version, IsDeleted, Modified, UserID) SELECT @p0, @p1, @p2, Name, Version, 0, @p3, @p4 FROM Files WHERE ID = @p5";
    }
    /// <summary>
    /// Keeps the version numbers, so the copied file's Version, taken over by CopyFileSql, still
    /// finds its data row.
    /// </summary>
    internal static string CopyVersionsSql()
    {
        return "INSERT INTO FileVersions (FileID, Version, Data, Size, UserID, Created, Comment) SELECT @p0, Version, Data, Size, UserID, Created, Comment FROM FileVersions WHERE FileID = @p1";
    }
    internal static string DeleteVersionsSql()
    {
        return "DELETE FROM FileVersions WHERE FileID = @p0";
    }
    internal static string InsertFileSql()
    {
        return "INSERT INTO Files (ID, ParentID, DepotID, Name, Version, IsDeleted, Modified, UserID, LockedBy, LockDate) VALUES (@p0, @p1, @p2, @p3, 1, 0, @p4, @p5, @p6, @p7)";
    }
    internal static string InsertVersionSql()
    {
        return "INSERT INTO FileVersions (FileID, Version, Data, Size, UserID, Created, Comment) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)";
    }
    internal static string UpdateVersionSql()
    {
        return "UPDATE Files SET Version = @p0, Modified = @p1, UserID = @p2 WHERE ID = @p3 AND Version = @p4" + NotLockedByOthers("@p2");
    }
    internal static string UnlockFileSql()
    {
        return "UPDATE Files SET LockedBy = NULL, LockDate = NULL WHERE ID = @p0";
    }
    /// <summary>
    /// Because the version is joined with an inner join, a file without a FileVersions row for its
    /// current version returns nothing.
    /// </summary>
    internal static string SelectFilePropertiesSql()
    {
        return "SELECT f.ID, f.ParentID, f.DepotID, f.Name, f.Version, v.Size, f.IsDeleted, f.Modified, f.UserID, f.LockedBy, f.LockDate FROM Files f INNER JOIN FileVersions v ON v.FileID = f.ID AND v.Version = f.Version WHERE f.ID = @p0";
    }
    internal static string SelectVersionSql()
    {
        return "SELECT FileID, Version, Size, Data FROM FileVersions WHERE FileID = @p0 AND Version = @p1";
    }
    /// <summary>
    /// Reads the data of the current version of non-deleted files, chosen by id or by parent folder
    /// through the column passed in.
    /// </summary>
    private static string LatestSql(string column)
    {
        return "SELECT v.FileID, v.Version, v.Size, v.Data FROM FileVersions v INNER JOIN Files f ON f.ID = v.FileID AND f.Version = v.Version WHERE f.IsDeleted = 0 AND f." + column + " = @p0";
    }
    internal static string SelectLatestSql()
    {
        return LatestSql("ID");
    }
    internal static string SelectLatestInFolderSql()
    {
        return LatestSql("ParentID");
    }
    internal static string SelectNewerFileSql()
    {
        return "SELECT ID FROM Files WHERE ID = @p0 AND Version > @p1";
    }
    internal static string SelectHistorySinceSql()
    {
        return "SELECT ObjectID, ParentID, Name, Created FROM History WHERE DepotID = @p0 AND Action = @p1 AND Created > @p2 ORDER BY Created";
    }
    internal static string SelectHistoryOfObjectSql()
    {
        return "SELECT ObjectID, ParentID, Name, Created FROM History WHERE DepotID = @p0 AND Action = @p1 AND ObjectID = @p2";
    }
    /// <summary>
    /// Both slash and backslash count as path separators.
    /// </summary>
    internal static string PathSeparators()
    {
        return "/\\";
    }
    internal static string NameExistsMessage()
    {
        return "An object of that name already stands in the folder.";
    }
    internal static string ObjectNotFoundMessage()
    {
        return "The folder or file does not exist.";
    }
    internal static string MoveIntoItselfMessage()
    {
        return "A folder cannot be moved or copied into itself.";
    }
}
