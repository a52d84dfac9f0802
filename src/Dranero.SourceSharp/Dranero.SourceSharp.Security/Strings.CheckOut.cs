/// <summary>
/// Statements of check-out, file transactions, history and locks
/// </summary>
internal sealed partial class Strings
{
    /// <summary>
    /// The argument is pasted into the SQL as is; LockFileSql and UpdateVersionSql pass a parameter
    /// name, so the test compares LockedBy with that parameter's value.
    /// </summary>
    internal static string NotLockedByOthers(string user)
    {
        return " AND (LockedBy IS NULL OR LockedBy = " + user + ")";
    }
    internal static string LockFileSql(bool check)
    {
        return "UPDATE Files SET LockedBy = @p0, LockDate = @p1 WHERE ID = @p2" + (check ? NotLockedByOthers("@p0") : "");
    }
    internal static string InsertWaitingSql()
    {
        return "INSERT INTO FileTransactions (TranID, FileID, Version, Data, Comment) VALUES (@p0, @p1, @p2, @p3, @p4)";
    }
    internal static string SelectWaitingSql()
    {
        return "SELECT FileID, Version, Data, Comment FROM FileTransactions WHERE TranID = @p0 ORDER BY Version";
    }
    internal static string DeleteWaitingSql()
    {
        return "DELETE FROM FileTransactions WHERE TranID = @p0";
    }
    internal static string SelectHistorySql()
    {
        return "SELECT h.ObjectID, h.ParentID, h.Action, h.Version, h.Name, h.UserID, u.Login, h.Created, h.Comment FROM History h LEFT JOIN Users u ON u.ID = h.UserID WHERE h.Created >= @p0 AND h.Created <= @p1 AND h.ObjectID = @p2";
    }
    internal static string SelectLocksSql()
    {
        return "SELECT f.ID, f.Name, f.LockedBy, u.Login, f.LockDate FROM Files f LEFT JOIN Users u ON u.ID = f.LockedBy WHERE f.DepotID = @p0 AND f.LockedBy IS NOT NULL";
    }
    internal static string FileLockedMessage()
    {
        return "The file is checked out by another user.";
    }
    internal static string CheckInRefusedMessage()
    {
        return "A file of the transaction has a newer version or is checked out by another user.";
    }
}
