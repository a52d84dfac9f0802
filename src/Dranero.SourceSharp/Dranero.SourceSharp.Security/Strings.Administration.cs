/// <summary>
/// Statements of depots, users and groups, permissions and server options
/// </summary>
internal sealed partial class Strings
{
    internal static string InsertDepotSql()
    {
        return "INSERT INTO Depots (ID, Name, Description, IsActive, RootID) VALUES (@p0, @p1, @p2, @p3, @p4)";
    }
    /// <summary>
    /// Lists only active depots, by name; SelectDepotInfoSql lists all of them with description and
    /// flag.
    /// </summary>
    internal static string SelectDepotsSql()
    {
        return "SELECT ID, Name, RootID FROM Depots WHERE IsActive = 1 ORDER BY Name";
    }
    internal static string SelectDepotInfoSql()
    {
        return "SELECT ID, Name, Description, IsActive, RootID FROM Depots ORDER BY Name";
    }
    internal static string UpdateDepotActiveSql()
    {
        return "UPDATE Depots SET IsActive = @p1 WHERE ID = @p0";
    }
    /// <summary>
    /// Two statements in one batch: the depot gets the new name, and so does its top folder (the
    /// folder of the depot whose ParentID is null), so the two names stay equal.
    /// </summary>
    internal static string UpdateDepotSql()
    {
        return "UPDATE Depots SET Name = @p1, Description = @p2 WHERE ID = @p0; UPDATE Folders SET Name = @p1 WHERE DepotID = @p0 AND ParentID IS NULL";
    }
    internal static string DeleteDepotSql()
    {
        return "DELETE FROM DepotAccess WHERE DepotID = @p0; DELETE FROM Permissions WHERE DepotID = @p0; DELETE FROM Folders WHERE DepotID = @p0; DELETE FROM FileVersions WHERE FileID IN (SELECT ID FROM Files WHERE DepotID = @p0); DELETE FROM Files WHERE DepotID = @p0; "
            + "DELETE FROM SqlObjectVersions WHERE ObjectID IN (SELECT ID FROM SqlObjects WHERE ProjectID IN (SELECT ID FROM SqlProjects WHERE DepotID = @p0)); DELETE FROM SqlLabelItems WHERE LabelID IN (SELECT ID FROM SqlProjects WHERE DepotID = @p0); "
            + "DELETE FROM SqlGroupMembers WHERE GroupID IN (SELECT ID FROM SqlGroups WHERE ProjectID IN (SELECT ID FROM SqlProjects WHERE DepotID = @p0)); DELETE FROM SqlGroups WHERE ProjectID IN (SELECT ID FROM SqlProjects WHERE DepotID = @p0); "
            + "DELETE FROM SqlObjects WHERE ProjectID IN (SELECT ID FROM SqlProjects WHERE DepotID = @p0); DELETE FROM SqlProjects WHERE DepotID = @p0; DELETE FROM Depots WHERE ID = @p0";
    }
    internal static string SelectDepotAccessSql()
    {
        return "SELECT ObjectID FROM DepotAccess WHERE DepotID = @p0";
    }
    internal static string DeleteDepotAccessSql()
    {
        return "DELETE FROM DepotAccess WHERE DepotID = @p0 AND ObjectID = @p1";
    }
    /// <summary>
    /// Deletes the pair first, so granting access twice to the same user or group still leaves a
    /// single row.
    /// </summary>
    internal static string InsertDepotAccessSql()
    {
        return "DELETE FROM DepotAccess WHERE DepotID = @p0 AND ObjectID = @p1; INSERT INTO DepotAccess (DepotID, ObjectID) VALUES (@p0, @p1)";
    }
    internal static string SelectDepotEntrySql()
    {
        return "SELECT d.IsActive, (SELECT COUNT(*) FROM DepotAccess a WHERE a.DepotID = d.ID AND (a.ObjectID = @p1 OR a.ObjectID IN (SELECT GroupID FROM GroupMembers WHERE UserID = @p1))) FROM Depots d WHERE d.ID = @p0";
    }
    internal static string SelectUsersSql()
    {
        return "SELECT ID, Login, Name, Description, IsLocked, CanChangePassword FROM Users ORDER BY Login";
    }
    internal static string SelectOtherLoginSql()
    {
        return "SELECT ID FROM Users WHERE Login = @p0 AND ID <> @p1";
    }
    internal static string InsertUserSql()
    {
        return "INSERT INTO Users (ID, Login, Name, Description, IsLocked, CanChangePassword, PasswordHash) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)";
    }
    /// <summary>
    /// Leaves PasswordHash alone; UpdatePasswordSql changes it separately.
    /// </summary>
    internal static string UpdateUserSql()
    {
        return "UPDATE Users SET Login = @p1, Name = @p2, Description = @p3, IsLocked = @p4, CanChangePassword = @p5 WHERE ID = @p0";
    }
    internal static string UpdatePasswordSql()
    {
        return "UPDATE Users SET PasswordHash = @p1 WHERE ID = @p0";
    }
    /// <summary>
    /// One id may name a user or a group. The batch therefore clears memberships on both sides,
    /// then access and permission rows, then deletes from both Users and Groups; the table that
    /// lacks the id just deletes nothing.
    /// </summary>
    internal static string DeleteAccessObjectSql()
    {
        return "DELETE FROM GroupMembers WHERE UserID = @p0 OR GroupID = @p0; DELETE FROM DepotAccess WHERE ObjectID = @p0; DELETE FROM Permissions WHERE AccessObjectID = @p0; DELETE FROM Users WHERE ID = @p0; DELETE FROM Groups WHERE ID = @p0";
    }
    internal static string LoginTakenMessage()
    {
        return "A user with this login already exists.";
    }
    internal static string SelectGroupsSql()
    {
        return "SELECT ID, Name, Description, Rights FROM Groups ORDER BY Name";
    }
    internal static string SelectGroupMembersSql()
    {
        return "SELECT GroupID, UserID FROM GroupMembers";
    }
    internal static string InsertGroupSql()
    {
        return "INSERT INTO Groups (ID, Name, Description, Rights) VALUES (@p0, @p1, @p2, @p3)";
    }
    /// <summary>
    /// Also empties the group's member list, so the caller has to insert the members again with
    /// InsertGroupMemberSql after running this.
    /// </summary>
    internal static string UpdateGroupSql()
    {
        return "UPDATE Groups SET Name = @p1, Description = @p2, Rights = @p3 WHERE ID = @p0; DELETE FROM GroupMembers WHERE GroupID = @p0";
    }
    internal static string InsertGroupMemberSql()
    {
        return "INSERT INTO GroupMembers (GroupID, UserID) VALUES (@p0, @p1)";
    }
    internal static string SelectPermissionsSql()
    {
        return "SELECT DepotID, ObjectID, AccessObjectID, Rights, Modified FROM Permissions WHERE (DepotID = @p0 OR ObjectID = @p0 OR ObjectID IN (SELECT ID FROM Folders WHERE ParentID = @p0)) AND Modified > @p1";
    }
    internal static string DeletePermissionSql()
    {
        return "DELETE FROM Permissions WHERE ObjectID = @p0 AND AccessObjectID = @p1";
    }
    internal static string InsertPermissionSql()
    {
        return "INSERT INTO Permissions (DepotID, ObjectID, AccessObjectID, Rights, Modified) VALUES (@p0, @p1, @p2, @p3, @p4)";
    }
    internal static string SelectObjectPermissionsSql()
    {
        return "SELECT AccessObjectID, Rights FROM Permissions WHERE ObjectID = @p0";
    }
    internal static string SelectFolderParentSql()
    {
        return "SELECT COALESCE(ParentID, DepotID) FROM Folders WHERE ID = @p0 UNION SELECT ParentID FROM Files WHERE ID = @p0";
    }
    /// <summary>
    /// The LEFT JOINs keep users without groups: such a user gives one row with GroupID and Rights
    /// null, and a user in three groups gives three rows.
    /// </summary>
    internal static string SelectUserGroupsSql()
    {
        return "SELECT u.ID, m.GroupID, g.Rights FROM Users u LEFT JOIN GroupMembers m ON m.UserID = u.ID LEFT JOIN Groups g ON g.ID = m.GroupID";
    }
}
