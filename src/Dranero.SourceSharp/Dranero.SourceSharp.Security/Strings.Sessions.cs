/// <summary>
/// Statements and settings of the manager's data access and of the sign-in
/// </summary>
internal sealed partial class Strings
{
    internal static string ParameterName()
    {
        return "@p";
    }
    internal static string DefaultCommandTimeout()
    {
        return "30";
    }
    /// <summary>
    /// Locked users never match, so a locked login finds no row.
    /// </summary>
    internal static string SelectUnlockedUserSql()
    {
        return "SELECT ID, PasswordHash FROM Users WHERE Login = @p0 AND IsLocked = 0";
    }
    internal static string SelectAdministratorGroupSql()
    {
        return "SELECT g.ID FROM Groups g INNER JOIN GroupMembers m ON m.GroupID = g.ID WHERE m.UserID = @p0 AND (g.Rights & @p1) <> 0";
    }
    internal static string InsertHistorySql()
    {
        return "INSERT INTO History (ID, ObjectID, ParentID, DepotID, Action, Version, Name, UserID, Created, Comment) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)";
    }
}
