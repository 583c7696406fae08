/*
 * Calls classes from Obvavan directly, each test working against its own temp SQLite file with the
 * .his extension. Open creates or opens that file, runs the setup SQL and hands back the open
 * connection, which the caller must close or dispose. Dispose clears the connection pools before
 * deleting, so that no pooled connection still holds the file.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Obvavan;
using Xunit;

/// <summary>
/// The parts that the converter's own runs do not reach, called directly.
/// </summary>
public class PartsTests : IDisposable
{
    private readonly string G_db = Path.Combine(Path.GetTempPath(), "htr2ois_parts_" + Guid.NewGuid().ToString("N") + ".his");

    public void Dispose()
    {
        SQLiteConnection.ClearAllPools();
        File.Delete(G_db);
    }

    private SQLiteConnection Open(string sql)
    {
        var connection = new SQLiteConnection("Data Source=" + G_db + "; Version=3;");
        connection.Open();
        new SQLiteCommand(sql, connection).ExecuteNonQuery();
        return connection;
    }

    [Fact]
    public void PeriodRefusesTimesOutsideItAndShowsNegativeLengths()
    {
        var period = new Period();
        period.SetAbsStart(new DateTime(2020, 1, 1, 10, 0, 0));
        period.SetIntervalSec(3600);
        // Start 10:00 with a 3600 s interval is expected to reject each of these values with -1
        // and to leave the user stop at 11:00.
        Assert.Equal(-1, period.SetUserAbsStop("2020-01-01 12:00:00"));
        Assert.Equal(-1, period.SetUserStart("02:00:00"));
        Assert.Equal(-1, period.SetUserStop("02:00:00"));
        Assert.Equal(new DateTime(2020, 1, 1, 11, 0, 0), period.UserAbsStop());

        period.SetAbsStop(new DateTime(2020, 1, 1, 9, 0, 0));
        // The expected text is built with the same culture's long time format, so the check does
        // not depend on the machine's locale.
        string hour = new DateTime(0).AddHours(1).ToLongTimeString();
        // A stop at 09:00, one hour before the start, is expected to show as a minus sign followed
        // by one hour.
        Assert.Equal("-" + hour, period.StopStr());
        Assert.Equal("-" + hour, period.UserStopStr());
    }

    [Fact]
    public void ClearDbDropsEveryTableOfAnAutoincrementDatabase()
    {
        // AUTOINCREMENT makes SQLite keep its own sqlite_sequence table in the file. The
        // connection is closed at once so that ClearDB works on a file no one else holds open.
        Open("CREATE TABLE a (ID INTEGER PRIMARY KEY AUTOINCREMENT, x TEXT); INSERT INTO a (x) VALUES ('1');" +
             "CREATE TABLE b (y TEXT);").Close();
        Assert.Equal(0, new SqlMaster(new Tracelog()).ClearDB(G_db));
        using (SQLiteConnection connection = Open("SELECT 1;"))
            Assert.Equal(0L, new SQLiteCommand("SELECT count(*) FROM sqlite_master WHERE name IN ('a', 'b');", connection).ExecuteScalar());
    }

    [Fact]
    public void MakeParamsReportsAFailedImport()
    {
        Open("CREATE TABLE constants (ID INTEGER, constants TEXT, Val INTEGER);").Close();
        string parhist = Path.ChangeExtension(G_db, ".parhist");
        // Five bytes cannot form a whole record, so the import is expected to fail with -1.
        File.WriteAllBytes(parhist, new byte[5]);
        var history = new HistoryHD(new Tracelog());
        history.Setup(1, 4, 0, 1, 1, 477, 500, 501);
        Assert.Equal(-1, history.MakeParams(parhist, G_db, "params", new string[0]));
        File.Delete(parhist);
    }

    [Fact]
    public void FillErhistLeavesNoTransactionOpenWhenAChangeNamesNoColumn()
    {
        using (SQLiteConnection connection = Open(
            "CREATE TABLE params_dictionary (ID INTEGER PRIMARY KEY, Name TEXT, Degree INTEGER);" +
            "INSERT INTO params_dictionary VALUES (10, 'p_I', 0);" +
            "CREATE TABLE params (ID INTEGER PRIMARY KEY, DTime TEXT, ID_Events INTEGER, KOD_KSU INTEGER, KOD_PUPCH INTEGER," +
            " ID_Defenses INTEGER, KODI_PUPCH TEXT, KODI_KSU TEXT, p10 REAL);" +
            "INSERT INTO params VALUES (1, '2020.01.01 10:00:00', 0, 0, 0, 0, '', '', 1.5);" +
            "CREATE TABLE erhistset (ID INTEGER PRIMARY KEY, DTime TEXT, ParNum INTEGER, NewPar REAL);" +
            "INSERT INTO erhistset VALUES (1, '2020.01.01 11:00:00', 77, 2.5);"))
        {
            // ParNum 77 matches no params column, since only p10 exists. AutoCommit being true
            // afterwards shows that no transaction was left open.
            Assert.Equal(-1, new ErhistMaster(new Tracelog()).FillErhist(connection));
            Assert.True(connection.AutoCommit);
        }
    }
}
