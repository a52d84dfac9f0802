/// <summary>
/// Statements and messages of SQL projects, objects, their history and groups
/// </summary>
internal sealed partial class Strings
{
    /// <summary>
    /// Ends in WHERE so each caller appends its condition. The inner join gives one row per stored
    /// version, so the condition must pick which version.
    /// </summary>
    private static string SqlObjectColumns()
    {
        return "SELECT o.ID, o.ProjectID, o.Name, o.ObjectType AS Type, v.Version, o.IsDeleted, o.LockedBy, v.Owner, v.IsQuotedIdent, v.Created, v.UserID, v.Comment, v.Text FROM SqlObjects o INNER JOIN SqlObjectVersions v ON v.ObjectID = o.ID WHERE ";
    }
    private static string SqlProjectColumns()
    {
        return "SELECT ID, DepotID, Name, SourceID, IsDeleted, Created, UserID, Comment FROM SqlProjects WHERE ";
    }
    private static string SqlHistoryColumns()
    {
        return "SELECT ObjectID, ParentID AS ProjectID, Action, Version, Name, UserID, Created AS Date, Comment FROM History WHERE Created >= @p0 AND Created <= @p1 AND ";
    }
    /// <summary>
    /// IsLabel marks a label: a row whose SourceID points to the project it was taken from, read
    /// back by SelectSqlLabelsSql.
    /// </summary>
    internal static string InsertSqlProjectSql()
    {
        return "INSERT INTO SqlProjects (ID, DepotID, Name, SourceID, IsLabel, IsDeleted, Created, UserID, Comment) VALUES (@p0, @p1, @p2, @p3, @p4, 0, @p5, @p6, @p7)";
    }
    internal static string InsertSqlLabelItemsSql()
    {
        return "INSERT INTO SqlLabelItems (LabelID, ObjectID, Version) SELECT @p0, ID, Version FROM SqlObjects WHERE ProjectID = @p1 AND IsDeleted = 0";
    }
    internal static string UpdateSqlProjectSql()
    {
        return "UPDATE SqlProjects SET IsDeleted = COALESCE(@p1, IsDeleted), Name = COALESCE(NULLIF(@p2, ''), Name) WHERE ID = @p0";
    }
    internal static string RemoveSqlProjectSql()
    {
        return "DELETE FROM SqlObjectVersions WHERE ObjectID IN (SELECT ID FROM SqlObjects WHERE ProjectID = @p0); DELETE FROM SqlObjects WHERE ProjectID = @p0; "
            + "DELETE FROM SqlGroupMembers WHERE GroupID IN (SELECT ID FROM SqlGroups WHERE ProjectID = @p0); DELETE FROM SqlGroups WHERE ProjectID = @p0; "
            + "DELETE FROM SqlLabelItems WHERE LabelID = @p0 OR LabelID IN (SELECT ID FROM SqlProjects WHERE SourceID = @p0 AND IsLabel = 1); DELETE FROM SqlProjects WHERE ID = @p0 OR (SourceID = @p0 AND IsLabel = 1)";
    }
    /// <summary>
    /// For a label, returns its source project's id, so a label and its project resolve to the same
    /// id; the constant 0 fills the fourth column, as in SelectSqlGroupRowSql.
    /// </summary>
    internal static string SelectSqlProjectRowSql()
    {
        return "SELECT CASE WHEN IsLabel = 1 THEN SourceID ELSE ID END, DepotID, Name, 0 FROM SqlProjects WHERE ID = @p0";
    }
    internal static string SelectSqlProjectsSql()
    {
        return SqlProjectColumns() + "DepotID = @p0 AND IsLabel = 0 ORDER BY Name";
    }
    internal static string SelectSqlLabelsSql()
    {
        return SqlProjectColumns() + "SourceID = @p0 AND IsLabel = 1 ORDER BY Created DESC";
    }
    internal static string SelectSqlProjectObjectIDsSql()
    {
        return "SELECT ID FROM SqlObjects WHERE ProjectID = @p0 AND IsDeleted = 0";
    }
    internal static string InsertSqlObjectSql()
    {
        return "INSERT INTO SqlObjects (ID, ProjectID, Name, ObjectType, Version, IsDeleted, LockedBy) VALUES (@p0, @p1, @p2, @p3, 1, 0, @p4)";
    }
    internal static string InsertSqlObjectVersionSql()
    {
        return "INSERT INTO SqlObjectVersions (ObjectID, Version, Owner, Text, IsQuotedIdent, Created, UserID, Comment) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)";
    }
    internal static string SetSqlObjectVersionSql()
    {
        return "UPDATE SqlObjects SET Version = @p1, LockedBy = @p2 WHERE ID = @p0";
    }
    /// <summary>
    /// Each null argument keeps its column, and an empty name keeps Name too, so one statement can
    /// rename, move or mark deleted.
    /// </summary>
    internal static string UpdateSqlObjectSql()
    {
        return "UPDATE SqlObjects SET IsDeleted = COALESCE(@p1, IsDeleted), Name = COALESCE(NULLIF(@p2, ''), Name), ProjectID = COALESCE(@p3, ProjectID) WHERE ID = @p0";
    }
    internal static string CopySqlObjectSql()
    {
        return "INSERT INTO SqlObjects (ID, ProjectID, Name, ObjectType, Version, IsDeleted, SourceID) SELECT @p0, @p1, Name, ObjectType, Version, 0, ID FROM SqlObjects WHERE ID = @p2; "
            + "INSERT INTO SqlObjectVersions (ObjectID, Version, Owner, Text, IsQuotedIdent, Created, UserID, Comment) SELECT @p0, Version, Owner, Text, IsQuotedIdent, Created, UserID, Comment FROM SqlObjectVersions WHERE ObjectID = @p2";
    }
    internal static string RemoveSqlObjectSql()
    {
        return "DELETE FROM SqlObjectVersions WHERE ObjectID = @p0; DELETE FROM SqlGroupMembers WHERE ObjectID = @p0; DELETE FROM SqlLabelItems WHERE ObjectID = @p0; DELETE FROM SqlObjects WHERE ID = @p0";
    }
    internal static string LockSqlObjectSql()
    {
        return "UPDATE SqlObjects SET LockedBy = @p1 WHERE ID = @p0 AND (LockedBy IS NULL OR LockedBy = @p1)";
    }
    internal static string UnlockSqlObjectSql()
    {
        return "UPDATE SqlObjects SET LockedBy = NULL WHERE ID = @p0 AND LockedBy = @p1";
    }
    internal static string SelectSqlObjectRowSql()
    {
        return "SELECT o.ProjectID, p.DepotID, o.Name, o.Version, o.LockedBy FROM SqlObjects o INNER JOIN SqlProjects p ON p.ID = o.ProjectID WHERE o.ID = @p0";
    }
    internal static string SelectSqlObjectsSql()
    {
        return SqlObjectColumns() + "o.ObjectType = @p1 AND ((o.ProjectID = @p0 AND o.IsDeleted = 0 AND v.Version = o.Version) OR v.Version IN (SELECT Version FROM SqlLabelItems WHERE LabelID = @p0 AND ObjectID = o.ID)) ORDER BY o.Name";
    }
    internal static string SelectDeletedSqlObjectsSql()
    {
        return SqlObjectColumns() + "o.ProjectID = @p0 AND o.IsDeleted = 1 AND v.Version = o.Version ORDER BY o.Name";
    }
    internal static string SelectSqlObjectVersionSql()
    {
        return SqlObjectColumns() + "o.ID = @p0 AND v.Version = COALESCE(@p1, o.Version)";
    }
    internal static string SelectSqlObjectAtDateSql()
    {
        return SqlObjectColumns() + "o.ID = @p0 AND v.Created <= @p1 ORDER BY v.Version DESC";
    }
    internal static string SelectSqlObjectHistorySql()
    {
        return SqlHistoryColumns() + "ObjectID = @p2 ORDER BY Created DESC";
    }
    internal static string SelectSqlProjectHistorySql()
    {
        return SqlHistoryColumns() + "ParentID = @p2 ORDER BY Created DESC";
    }
    internal static string SelectSqlTypeHistorySql()
    {
        return SqlHistoryColumns() + "ParentID = @p2 AND ObjectID IN (SELECT ID FROM SqlObjects WHERE ObjectType = @p3) ORDER BY Created DESC";
    }
    /// <summary>
    /// Depot-wide history, limited to entries whose parent is a SQL project.
    /// </summary>
    internal static string SelectSqlDepotHistorySql()
    {
        return SqlHistoryColumns() + "DepotID = @p2 AND ParentID IN (SELECT ID FROM SqlProjects) ORDER BY Created DESC";
    }
    internal static string InsertSqlGroupSql()
    {
        return "INSERT INTO SqlGroups (ID, ProjectID, Name) VALUES (@p0, @p1, @p2)";
    }
    internal static string RenameSqlGroupSql()
    {
        return "UPDATE SqlGroups SET Name = @p1 WHERE ID = @p0";
    }
    /// <summary>
    /// Renames the group and empties its member list in one batch; the members have to be added
    /// again with AddSqlGroupMemberSql.
    /// </summary>
    internal static string UpdateSqlGroupSql()
    {
        return RenameSqlGroupSql() + "; DELETE FROM SqlGroupMembers WHERE GroupID = @p0";
    }
    internal static string DeleteSqlGroupSql()
    {
        return "DELETE FROM SqlGroupMembers WHERE GroupID = @p0; DELETE FROM SqlGroups WHERE ID = @p0";
    }
    internal static string RemoveSqlGroupMemberSql()
    {
        return "DELETE FROM SqlGroupMembers WHERE GroupID = @p0 AND ObjectID = @p1";
    }
    /// <summary>
    /// Removes the pair before inserting it, so adding an object twice keeps one membership row.
    /// </summary>
    internal static string AddSqlGroupMemberSql()
    {
        return RemoveSqlGroupMemberSql() + "; INSERT INTO SqlGroupMembers (GroupID, ObjectID) VALUES (@p0, @p1)";
    }
    /// <summary>
    /// Same shape as SelectSqlProjectRowSql: owner project, depot, name and a constant 0.
    /// </summary>
    internal static string SelectSqlGroupRowSql()
    {
        return "SELECT g.ProjectID, p.DepotID, g.Name, 0 FROM SqlGroups g INNER JOIN SqlProjects p ON p.ID = g.ProjectID WHERE g.ID = @p0";
    }
    internal static string SelectSqlGroupsSql()
    {
        return "SELECT ID, ProjectID, Name FROM SqlGroups WHERE ProjectID = @p0 ORDER BY Name";
    }
    internal static string SelectSqlGroupMembersSql()
    {
        return "SELECT ObjectID FROM SqlGroupMembers WHERE GroupID = @p0";
    }
    internal static string SqlObjectOutdatedMessage()
    {
        return "The object has a newer version: get the latest version first.";
    }
    internal static string SqlObjectLockedMessage()
    {
        return "The object is locked by another user.";
    }
}
