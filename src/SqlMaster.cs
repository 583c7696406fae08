/*
 * Creates, fills and queries SQLite database files through one class that builds its SQL text by
 * joining strings. A new file is made by deleting any old one with retries and then calling
 * SQLiteConnection.CreateFile. CreateDbFull then opens the file, turns off syncing and journaling,
 * and creates the dictionary, lookup, grid, chart and bookmark tables in a fixed order. Wide
 * tables such as settings, params and erhist get one REAL column per id read from
 * settings_dictionary or params_dictionary, so that dictionary must already exist and hold its
 * rows on the same connection. Methods given a path open and close their own connection; methods
 * given an SQLiteConnection expect it open and leave it open. Some failures come back as -1 or
 * null after the exception text goes to the Tracelog; others propagate.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Diagnostics;
using Obvavan;

internal class SqlMaster
{
	
    /// <summary>
    /// Receives the exception text on the error paths of CreateDbFull, ClearDB, ReadFieldsName,
    /// ReadField, ReadOneRow and both table-dropping methods; it is dereferenced there, so a null
    /// value turns each of those logged failures into a NullReferenceException.
    /// </summary>
    private Tracelog G_tracelog;
    public SqlMaster(Tracelog tracelog)
    {
        G_tracelog = tracelog;
    }
    /// <summary>
    /// Replaces any existing file at the path with an empty SQLite file and creates no tables. It
    /// returns -1 only if FileDelete does, and 0 otherwise.
    /// </summary>
    public int CreateDb(String database)
    {
        if (FileDelete(database) == -1)
            return (-1);
        // CreateFile writes a zero-length file, which SQLite accepts as an empty database on first
        // open.
        SQLiteConnection.CreateFile(database);
        return 0;
    }

    /// <summary>
    /// Creates the history table on an already open connection. ID is INTEGER PRIMARY KEY, so
    /// SQLite fills it from the rowid when an insert leaves it null. Any error, including a table
    /// that already exists, propagates as an exception, because 0 is returned only after
    /// ExecuteNonQuery succeeds.
    /// </summary>
    public int CreateTableHistory(SQLiteConnection connection)
    {
        String s = "CREATE TABLE history (" +
          "\"ID\" INTEGER PRIMARY KEY," +
          "\"DT\" TEXT, " +
          "\"EventEXT\" TEXT, "+
          "\"ID_Mode\" TEXT, " +
          "\"ID_Algorith\" TEXT, " +
          "\"RotatingSpeedPED\" INTEGER, " +
          "\"ID_SenseOfRotating\" TEXT, " +
          "\"EngineCurrent\" REAL, " +
          "\"Load\" REAL, " +
          "\"IsolationResist\" REAL, " +
          "\"WellTemp\" REAL, " +
          "\"EngineTemp\" REAL, " +
          "\"VibrateX\" REAL, " +
          "\"VibrateY\" REAL, " +
          "\"VibrateZ\" REAL, " +
          "\"LiquidPressurePumpIn\" REAL, " +
          "\"LiquidPressurePumpOut\" REAL, " +
          "\"OilPressure\" REAL, " +
          "\"CalibrationSense\" INTEGER, " +
          "\"UinA\" REAL, " +
          "\"UinB\" REAL, " +
          "\"UinC\" REAL, " +
          "\"UoutA\" REAL, " +
          "\"UoutB\" REAL, " +
          "\"UoutC\" REAL, " +
          "\"IoutA\" REAL, " +
          "\"IoutB\" REAL, " +
          "\"IoutC\" REAL, " +
          "\"Temp1Rad\" REAL, " +
          "\"Temp2Rad\" REAL"+
          ", \"Status\" TEXT);";

        SQLiteCommand command = new SQLiteCommand(s, connection);
        command.ExecuteNonQuery();
        return 0;
    }

    /// <summary>
    /// Runs one statement on a connection the caller opened and still owns; no result rows are read
    /// and exceptions are not caught.
    /// </summary>
    public void DoSQL(SQLiteConnection connection, String sql)
    {
        SQLiteCommand command = new SQLiteCommand(sql, connection);
        command.ExecuteNonQuery();
    }
    public void DoSQL(String database, String sql)
    {
        // Opens its own connection for this single statement. Exceptions from Open or
        // ExecuteNonQuery are not caught here; the using blocks release both objects.
        using (SQLiteConnection connection = new SQLiteConnection(
            string.Format("Data Source={0}; Version=3;", database)))
        using (SQLiteCommand command = new SQLiteCommand(sql, connection))
        {
            connection.Open();
            command.ExecuteNonQuery();
            connection.Close();
            if (connection != null) connection.Dispose();
        }
    }
    /// <summary>
    /// Creates a two-column id/name table on the open connection, throwing if it already exists.
    /// </summary>
    public int CreateTableDictionary(SQLiteConnection connection)
    {
        String s = "CREATE TABLE dictionary (" +
          "\"ID\" INTEGER PRIMARY KEY, \"Name\" TEXT);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    /// <summary>
    /// Builds settings with six fixed columns plus one REAL column per row of settings_dictionary.
    /// For example, dictionary ids 1 and 5 add "p1" REAL and "p5" REAL. That dictionary is read
    /// through the five-argument ReadField, which does not catch errors, so a missing
    /// settings_dictionary throws here.
    /// </summary>
    public int CreateTableSettings(SQLiteConnection connection)
    {
        String s =
        "CREATE TABLE settings (" +
        "\"ID\" INTEGER, " +
        "\"User_interface\" INTEGER, " +
        "\"User_right\" INTEGER, " +
        "\"Id_settings_dic\" INTEGER, " +
        "\"Value_old\" REAL, " +
        "\"Value_new\" REAL ";
        // With empty order arguments this runs "SELECT id FROM settings_dictionary;", so the extra
        // columns follow the row order SQLite returns.
        string[] p = ReadField(connection, "settings_dictionary", "id", "", "");

        for (int i = 0; i < p.Length; i++)
        {
            s = s + ", \"p" + p[i] + "\" REAL";
        }
        // With an empty dictionary the table keeps only its six fixed columns.
        s = s + ");";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    /// <summary>
    /// AUTOINCREMENT makes SQLite keep the highest issued ID in sqlite_sequence, so IDs of deleted
    /// rows are not handed out again.
    /// </summary>
    public int CreateTableBookmarks_list(SQLiteConnection connection)
    {
        String s = "CREATE TABLE bookmarks_list (" +
        "\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, " +
        "\"Name\" TEXT " +
        ", \"Title\" TEXT);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    /// <summary>
    /// Rows point to a bookmarks_list group through id_bm_group; no foreign key is declared, so
    /// SQLite does not check that link.
    /// </summary>
    public int CreateTableBookmarks(SQLiteConnection connection)
    {
        String s = "CREATE TABLE bookmarks (" +
        "\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, " +
        "\"id_bm_group\" INTEGER ," +
        "\"dic\" INTEGER, " +
        "\"id_dictionary\" INTEGER);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }

    /// <summary>
    /// Produces 501 INTEGER columns named f0 through f500, with no key column.
    /// </summary>
    public int CreateTableHistoryHD(SQLiteConnection connection)
    {
        string s = "CREATE TABLE historyHD (";
        // The i == 500 branch writes the last column without a trailing comma, so the text ends
        // "\"f500\" INTEGER " and then ");" closes it cleanly.
        for (int i = 0; i <= 500; i++)
            if (i == 500)
                s = s + "\"f" + 500 + "\"" + " INTEGER ";
            else
                s = s + "\"f" + i + "\"" + " INTEGER, ";
        s = s + ");";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }

    /// <summary>
    /// The data table links a dateaction row and a dictionary id to one REAL value; the links are
    /// plain integers with no declared constraints.
    /// </summary>
    public int CreateTableData(SQLiteConnection connection)
    {
        String s =
        "CREATE TABLE data (" +
        "\"ID\" INTEGER PRIMARY KEY , " +
        "\"id_dateaction\" INTEGER, " +
        "\"id_dictionary\" INTEGER , " +
        "\"value\" REAL);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    /// <summary>
    /// Each dateaction row holds a DT text stamp whose ID the data table uses as id_dateaction.
    /// </summary>
    public int CreateTableDateaction(SQLiteConnection connection)
    {
        String s =
        "CREATE TABLE dateaction (" +
        "\"ID\" INTEGER PRIMARY KEY, " +
        "\"DT\" TEXT);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    /// <summary>
    /// Unlike the other table builders, this one catches every failure, writes it through
    /// System.Diagnostics.Trace and returns -1. A missing params_dictionary, an empty read, or an
    /// existing params table all end there.
    /// </summary>
    public int CreateTableParams(SQLiteConnection open_connection)
    {
        try
        {
            String scmd = "CREATE TABLE params (" +
                "\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT," +
                "\"DTime\" TEXT, " +
                "\"ID_Events\" INTEGER, " +
                "\"KOD_KSU\" INTEGER, " +
                "\"KOD_PUPCH\" INTEGER,  " +
                "\"ID_Defenses\" INTEGER," +
                " KODI_PUPCH TEXT DEFAULT 'Отсутствуют'," +
                " KODI_KSU TEXT DEFAULT 'Отсутствуют'";

            // Each params_dictionary id becomes a REAL column "p<id>", as in CreateTableSettings;
            // ids 3 and 7 give "p3" and "p7".
            string[] p = ReadField(open_connection, "params_dictionary", "id", "", "");
            for (int i = 0; i < p.Length; i++)
            {
                scmd = scmd + ", \"p" + p[i] + "\" REAL";
            }
            scmd = scmd + ");";
            new SQLiteCommand(scmd, open_connection).ExecuteNonQuery();
        }
        catch (Exception err)
        {
            Trace.WriteLine(string.Format("{0}::{1}::{2} > {3} ", "..\\inc\\SqlMaster.cpp", "MakeParams", "Не удалось создать таблицу params", err.ToString()));
            return (-1);
        }
        return 0;
    }
    public int CreateTableOilInfoSystem(SQLiteConnection connection)
    {
        String s = "CREATE TABLE oilinfosystem" +
        "(\"ID\" INTEGER, \"Name\" TEXT, " +
        "\"dic\" INTEGER, \"id_dictionary\" INTEGER);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }

    /// <summary>
    /// Has the same column layout as params, built from the same params_dictionary ids, but any
    /// error propagates as an exception instead of returning -1.
    /// </summary>
    public int CreateTableErhist(SQLiteConnection connection)
    {
        String s = "CREATE TABLE erhist (" +
            "\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT ," +
            "\"DTime\" TEXT, " +
            "\"ID_Events\" INTEGER, " +
            "\"KOD_KSU\" INTEGER, " +
            "\"KOD_PUPCH\" INTEGER, " +
            "\"ID_Defenses\" INTEGER," +
            " KODI_PUPCH TEXT DEFAULT 'Отсутствуют'," +
            " KODI_KSU TEXT DEFAULT 'Отсутствуют'";

        string[] p = ReadField(connection, "params_dictionary", "id", "", "");

        for (int i = 0; i < p.Length; i++)
        {
            s = s + ", \"p" + p[i] + "\" REAL";
        }
        s = s + ");";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    /// <summary>
    /// Deletes and recreates the file, then creates twenty tables on one connection. It returns 0
    /// only when the file opened, no step threw, and no step returned -1. A failed open is logged
    /// and returns -1 before any table exists.
    /// </summary>
    public int CreateDbFull(String database)
    {
        bool ok = true;
        SQLiteConnection connection = null;
        SQLiteCommand command = null;
        if (FileDelete(database) == -1)
            return (-1);
        SQLiteConnection.CreateFile(database);
        try
        {
            connection = new SQLiteConnection( string.Format("Data Source={0}; Version=3;", database));
            connection.Open();
        }
        catch (Exception err)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 170, "CreateDbFull()", err.ToString());
            return (-1);
        }
        try
        {
            // synchronous=off and journal_mode=off stop SQLite from syncing to disk and from
            // keeping a rollback journal, which speeds up this bulk schema build. A crash partway
            // can leave a damaged file.
            command = new SQLiteCommand("PRAGMA synchronous=off ", connection);
            command.ExecuteNonQuery();
            command = new SQLiteCommand("PRAGMA journal_mode =off", connection);
            command.ExecuteNonQuery();
            // The && chain short-circuits, so once a step returns -1 the remaining builders are
            // not called and ok stays false. Of the builders here, only
            // CreateTableDefenses_dictionary returns -1; the rest report failure by throwing into
            // the catch below.
            ok = ok && (CreateTableSettings_dictionary(connection) != -1);
            ok = ok && (CreateTableTranscript_list(connection) != -1);
            ok = ok && (CreateTableTranscript(connection) != -1);
            ok = ok && (CreateTableEvents_dictionary(connection) != -1);
            ok = ok && (CreateTableDefenses_dictionary(connection) != -1);
            ok = ok && (CreateTableParams_dictionary(connection) != -1);
            ok = ok && (CreateTableStatus_dictionary(connection) != -1);
            ok = ok && (CreateTableStatus(connection) != -1);
            ok = ok && (CreateTableConstants(connection) != -1);
            ok = ok && (CreateTableParams_required(connection) != -1);
            ok = ok && (CreateTableParams_service(connection) != -1);
            ok = ok && (CreateTableSettings_required(connection) != -1);
            ok = ok && (CreateTableSettings_service(connection) != -1);
            ok = ok && (CreateTableGrid_settings(connection) != -1);
            ok = ok && (CreateTableGrid_params(connection) != -1);
            ok = ok && (CreateTableChart_list(connection) != -1);
            ok = ok && (CreateTableChart(connection) != -1);
            ok = ok && (CreateTableBookmarks_list(connection) != -1);
            ok = ok && (CreateTableBookmarks(connection) != -1);
            ok = ok && (CreateTableOilInfoSystem(connection) != -1);
            // Settings, params, erhist and the other wide tables are not created here; they need
            // their dictionaries filled first.
            connection.Close();
        }
        catch (Exception err)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 233, "CreateDbFull()", err.ToString());
            connection.Close();
            if (command != null) command.Dispose();
            if (connection != null) connection.Dispose();
            return (-1);
        }
        if (command != null) command.Dispose();
        if (connection != null) connection.Dispose();
        if (ok)
            return 0;
        return (-1);
    }
    /// <summary>
    /// Drops every user table found in sqlite_master on the open connection. It returns 0 when all
    /// drops succeed and -1 on the first error, so tables before that point are already gone.
    /// </summary>
    public int ClearDB(SQLiteConnection open_connection)
    {
        string[] l = null;
        try
        {
            SQLiteCommand command;
            string scmd = "SELECT name FROM sqlite_master WHERE type='table'";
            command = new SQLiteCommand(scmd, open_connection);
            SQLiteDataReader result = command.ExecuteReader();
            // Starts from an empty array so that a database with no tables gives zero iterations
            // below.
            l = new string[0];
            int n = 0;
            while (result.Read())
            {
                // The array grows by one per row, so the names come out in the order sqlite_master
                // returned them.
                Array.Resize(ref l, l.Length + 1);
                l[n] = result["name"].ToString();
                n = n + 1;
            }
            // All names are collected and the reader is closed before any DROP runs, so the schema
            // is not changed while a read of sqlite_master is still open.
            result.Close();
            string constsql = "DROP TABLE $table";
            for (int i = 0; i < l.Length; ++i)
            {
                // SQLite's own tables, such as sqlite_sequence, cannot be dropped.
                if (l[i].StartsWith("sqlite_"))
                    continue;
                // The table name is put into the text without quoting, so a name that needs
                // quoting in SQL makes this DROP fail and ends the loop with -1.
                scmd = constsql.Replace("$table", l[i]);
                command.CommandText = scmd;
                command.ExecuteNonQuery();
            }
        }
        catch (Exception err)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 312, "ClearDB()", err.ToString());
            return (-1);
        }
        return 0;
    }/*ClearDB*/

    /// <summary>
    /// Opens its own connection and returns the result of the connection overload. That overload
    /// catches its own errors, so the second catch here only sees failures from Close or Dispose.
    /// </summary>
    public int ClearDB(String database)
    {
        SQLiteConnection open_connection = null;

        int ret = (-1);
        try
        {
            open_connection = new SQLiteConnection(
                string.Format("Data Source={0}; Version=3;", database));
            open_connection.Open();
        }
        catch (Exception err)
        {

            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 262, "ClearDB()", err.ToString());
            return (-1);
        }
        try
        {
            ret = ClearDB(open_connection);
            open_connection.Close();
            open_connection.Dispose();
        }
        catch (Exception err)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 273, "ClearDB()", err.ToString());
            open_connection.Close();
            return (-1);
        }
        return ret;
    }/*ClearDB*/

    /// <summary>
    /// Range_min, Range_max, Def and Degree are INTEGER, so any scaling to fractional values has to
    /// happen in code that reads this table.
    /// </summary>
    public int CreateTableSettings_dictionary(SQLiteConnection connection)
    {
        String s = "CREATE TABLE settings_dictionary" +
          "(\"ID\" INTEGER PRIMARY KEY, \"Name\" TEXT, \"Title\" TEXT, \"Units\" TEXT, " +
          "\"Range_min\" INTEGER, \"Range_max\" INTEGER, \"Def\" INTEGER, \"Degree\" INTEGER, \"Transcript\" INTEGER);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    /// <summary>
    /// transcript_list rows are the groups that transcript rows point to through
    /// id_transcript_list.
    /// </summary>
    public int CreateTableTranscript_list(SQLiteConnection connection)
    {
        String s = "CREATE TABLE transcript_list" +
        "(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"Title\" TEXT);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    /// <summary>
    /// Each transcript row pairs an integer Value with a Title inside one transcript_list group.
    /// </summary>
    public int CreateTableTranscript(SQLiteConnection connection)
    {
        String s = "CREATE TABLE transcript" +
        "(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"id_transcript_list\" INTEGER, \"Value\" INTEGER, \"Title\" TEXT);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    public int CreateTableEvents_dictionary(SQLiteConnection connection)
    {
        String s = "CREATE TABLE events_dictionary" +
        "(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"Name\" TEXT, \"Title\" TEXT);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    /// <summary>
    /// The only builder called by CreateDbFull that catches its own error. It returns -1 without
    /// logging, which stops the rest of the CreateDbFull chain.
    /// </summary>
    public int CreateTableDefenses_dictionary(SQLiteConnection connection)
    {
        String s = "CREATE TABLE defenses_dictionary" +
        "(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"Name\" TEXT, \"Title\" TEXT);";
        SQLiteCommand cmd = new SQLiteCommand(s, connection);
        try
        {
            cmd.ExecuteNonQuery();
        }
        catch (Exception)
        {
            return (-1);
        }
        return 0;
    }
    /// <summary>
    /// The ID values in this table later become the p&lt;id&gt; column names of params and erhist,
    /// so they must be set explicitly. That is why ID is a plain INTEGER PRIMARY KEY here rather
    /// than AUTOINCREMENT.
    /// </summary>
    public int CreateTableParams_dictionary(SQLiteConnection connection)
    {
        String s = "CREATE TABLE params_dictionary" +
            "(\"ID\" INTEGER PRIMARY KEY, \"Name\" TEXT, \"Title\" TEXT, \"Units\" TEXT, \"Degree\" INTEGER);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;

    }
    /// <summary>
    /// The Id_bit column name is joined to INTEGER without a space, which SQLite still parses as
    /// column Id_bit with type INTEGER.
    /// </summary>
    public int CreateTableStatus_dictionary(SQLiteConnection connection)
    {
        String s = "CREATE TABLE status_dictionary" +
        "(\"ID\" INTEGER PRIMARY KEY, \"status_type\" INTEGER, \"Id_bit\"INTEGER, \"Title\" TEXT);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    /// <summary>
    /// Every column except id is NOT NULL with default -1, so an insert that omits a column stores
    /// -1 instead of failing.
    /// </summary>
    public int CreateTableStatus(SQLiteConnection connection)
    {
        String s = "CREATE TABLE status " +
        "(id INTEGER PRIMARY KEY AUTOINCREMENT, params_type INTEGER NOT NULL DEFAULT (-1), status_type INTEGER NOT NULL DEFAULT (-1), " +
        "id_params INTEGER NOT NULL DEFAULT (-1),id_bit INTEGER NOT NULL DEFAULT (-1));";
        (new SQLiteCommand(s, connection)).ExecuteNonQuery();
        return 0;
    }
    /// <summary>
    /// Stores named integer constants as constants/Val pairs keyed by an autoincrement ID.
    /// </summary>
    public int CreateTableConstants(SQLiteConnection connection)
    {
        String s = "CREATE TABLE constants" +
        "(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"constants\" TEXT, \"Val\" INTEGER);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;

    }
    /// <summary>
    /// Rows link a Title and Nicname to a dictionary id through id_dictionary.
    /// </summary>
    public int CreateTableParams_required(SQLiteConnection connection)
    {
        String s = "CREATE TABLE params_required" +
        "(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"Title\" TEXT, \"Nicname\" TEXT, \"id_dictionary\" INTEGER);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    public int CreateTableSettings_required(SQLiteConnection connection)
    {
        String s = "CREATE TABLE settings_required" +
        "(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"Title\" TEXT, \"Nicname\" TEXT, \"id_dictionary\" INTEGER);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    /// <summary>
    /// Unlike params_required, ID here is not AUTOINCREMENT, so an insert that leaves it null gets
    /// a rowid-based value.
    /// </summary>
    public int CreateTableParams_service(SQLiteConnection connection)
    {
        String s = "CREATE TABLE params_service" +
        "(\"ID\" INTEGER PRIMARY KEY, \"Nicname\" TEXT, \"Title\" TEXT);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;

    }
    public int CreateTableSettings_service(SQLiteConnection connection)
    {
        String s = "CREATE TABLE settings_service" +
        "(\"ID\" INTEGER PRIMARY KEY, \"Nicname\" TEXT, \"Title\" TEXT);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;

    }
    /// <summary>
    /// Lists dictionary ids as plain integers, one per row, under an autoincrement ID.
    /// </summary>
    public int CreateTableGrid_settings(SQLiteConnection connection)
    {
        String s = "CREATE TABLE grid_settings" +
        "(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"id_dictionary\" INTEGER);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    public int CreateTableGrid_params(SQLiteConnection connection)
    {
        String s =
        "CREATE TABLE grid_params(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"id_dictionary\" INTEGER);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;

    }
    /// <summary>
    /// chart_list rows are the groups that chart rows point to through id_chart_list.
    /// </summary>
    public int CreateTableChart_list(SQLiteConnection connection)
    {
        string s = "CREATE TABLE chart_list(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT, \"Name\" TEXT, \"Title\" TEXT);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    public int CreateTableChart(SQLiteConnection connection)
    {
        String s = "CREATE TABLE chart" +
        "(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT,\"id_chart_list\" INTEGER, \"dic\" INTEGER, \"id_dictionary\" INTEGER);";
        new SQLiteCommand(s, connection).ExecuteNonQuery();
        return 0;
    }
    /// <summary>
    /// Stores one row per changed parameter: a time text, the parameter number and its new REAL
    /// value. Errors propagate.
    /// </summary>
    public int CreateTableErhistSet(SQLiteConnection open_connection)
    {
        (new SQLiteCommand("CREATE TABLE erhistset " +
        "(\"ID\" INTEGER PRIMARY KEY AUTOINCREMENT," +
        "\"DTime\" TEXT, \"ParNum\" INTEGER, \"NewPar\" REAL);", open_connection)).ExecuteNonQuery();
        return 0;
    }
    /// <summary>
    /// Returns 0 at once when no file exists. Otherwise it makes up to six delete attempts,
    /// sleeping 100, 200, up to 600 ms before each, which is about 2.1 s in all. Only IOException
    /// is swallowed, so an access-denied error propagates. The method returns 0 on every path, even
    /// if the file is still there.
    /// </summary>
    public int FileDelete(String path)
    {
        if (!File.Exists(path))
            return 0;
        // A full collection runs before the first attempt, ahead of any waiting.
        GC.Collect();
        {
            bool deleted = false;
            for (int i = 1; i < 7; i++)
            {
                // After a successful delete the next iteration exits here, so no further sleep
                // happens.
                if (deleted)
                    break;
                try
                {
                    System.Threading.Thread.Sleep(i * 100);
                    File.Delete(path);
                    deleted = true;
                }
                catch (IOException)
                {
                }

            }

        }
        return 0;
    }/*FileDelete*/

    /// <summary>
    /// values is appended exactly as given, so it must already be a full parenthesized, quoted list
    /// such as ('a','b').
    /// </summary>
    public String GetSqlInsert(string tablename, string[] fields_list, string values)
    {
        String sql = "INSERT INTO " + tablename + " VALUES " + values;
        return sql;
    }
    /// <summary>
    /// Same text as above: "INSERT INTO t VALUES " followed by values, with nothing escaped.
    /// </summary>
    public String GetSqlInsert(string tablename, string values)
    {
        String sql = "INSERT INTO " + tablename + " VALUES " + values;
        return sql;
    }
    /// <summary>
    /// Builds a column-named insert with every value quoted as text. Fields {"a","b"} and values
    /// {"x","O'K"} on table t give INSERT INTO t (a,b) VALUES ( 'x','O''K' );. Both arrays must
    /// hold at least one element, because the last one is read at index Length - 1.
    /// </summary>
    public String GetSqlInsert(String tablename, String[] filelds_list, String[] values)
    {
        String ret = "INSERT INTO " + tablename + " (";
        for (int i = 0; i < filelds_list.Length - 1; i++)
            ret = ret + filelds_list[i] + ",";
        // Field names are placed as they are, with no quoting or escaping.
        ret = ret + filelds_list[filelds_list.Length - 1] + ") VALUES ( '";
        for (int j = 0; j < values.Length - 1; j++)
            ret = ret + EscapeLiteral(values[j]) + "','";
        ret = ret + EscapeLiteral(values[values.Length - 1]) + "' );";
        return ret;

    }
    /// <summary>
    /// Same quoting as the overload above but with no column list, so values must match the table's
    /// column count and order.
    /// </summary>
    public String GetSqlInsert(String tablename, String[] values)
    {
        String ret = "INSERT INTO " + tablename + " VALUES ('";
        for (int j = 0; j < values.Length - 1; j++)
            ret = ret + EscapeLiteral(values[j]) + "','";
        ret = ret + EscapeLiteral(values[values.Length - 1]) + "');";
        return ret;
    }/*GetSqlInsert*/

    /// <summary>
    /// Doubling each single quote lets the value sit inside a '...' SQL literal, so O'K becomes
    /// O''K. A null value becomes an empty literal.
    /// </summary>
    private static string EscapeLiteral(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Opens its own connection, selects the listed columns from every row, and returns one string
    /// array per row. A table with no rows gives an empty array, not null. Exceptions propagate,
    /// and the connection is then left undisposed.
    /// </summary>
    public String[][] ReadTable(string database, string nameTable, string[] fieldsName)
    {
        SQLiteDataReader result;
        SQLiteConnection open_connection;
        SQLiteCommand command;
        string[][] l = null;
        string scmd; scmd = "SELECT ";
        int i;
        // With one field the condition is 0 < 0, so the loop is skipped and only the last-field
        // line runs: {"ID"} gives "SELECT ID FROM t;". An empty array throws at index -1.
        if (0 < fieldsName.Length - 1)
            for (i = 0; i < fieldsName.Length - 1; i++)
                scmd = scmd + fieldsName[i].ToString() + ",";
        scmd = scmd + fieldsName[fieldsName.Length - 1].ToString() + " FROM " + nameTable + ";";
        open_connection = new SQLiteConnection(
            string.Format("Data Source={0}; Version=3;", database));
        command = new SQLiteCommand(scmd, open_connection);
        open_connection.Open();
        result = command.ExecuteReader();
        int k = 0;
        // Resizing a null array to 0 makes an empty array, which is what the caller gets if no row
        // is read.
        Array.Resize(ref l, 0);
        if (result.Read())
            do
            {
                int fieldCount = result.FieldCount;
                Array.Resize(ref l, k + 1);
                Array.Resize(ref l[k], fieldCount);
                for (i = 0; i < fieldCount; i++)
                {
                    // Values go through ToString, so a SQL NULL (DBNull) comes back as an empty
                    // string and numbers use the current culture's format.
                    l[k][i] = result[i].ToString();
                }
                k = k + 1;
            } while (result.Read());
        result.Close();
        open_connection.Close();
        if (command != null) command.Dispose();
        if (open_connection != null) open_connection.Dispose();
        return l;
    }/*ReadTable*/

    public String[] ReadFields(String database, string nameTable)
    {
        SQLiteDataReader sdr;
        SQLiteConnection open_connection;
        SQLiteCommand scmd;
        String[] l = null;
        string cmpstr = "PRAGMA table_info( " + nameTable + ");";

        open_connection = new SQLiteConnection(
            string.Format("Data Source={0}; Version=3;", database));
        scmd = new SQLiteCommand(cmpstr, open_connection);
        open_connection.Open();
        sdr = scmd.ExecuteReader();
        int i = 0;
        Array.Resize(ref l, 0);
        if (sdr.Read())
            do
            {
                Array.Resize(ref l, l.Length + 1);
                l[i] = sdr[1].ToString();
                i = i + 1;
            } while (sdr.Read());
        sdr.Close();
        open_connection.Close();
        if (scmd != null) scmd.Dispose();
        if (open_connection != null) open_connection.Dispose();
        return l;
    }

    /// <summary>
    /// Same column-name read as ReadFields, but on the caller's open connection, and an error
    /// returns null after logging. The command is disposed only on success.
    /// </summary>
    public String[] ReadFieldsName(SQLiteConnection open_connection, string nameTable)
    {
        SQLiteCommand scmd = null;
        SQLiteDataReader sdr;
        String[] l = new String[0];
        string cmpstr = string.Format("PRAGMA table_info({0});", nameTable);
        try
        {
            scmd = new SQLiteCommand(cmpstr, open_connection);
            sdr = scmd.ExecuteReader();
            int i = 0;
            Array.Resize(ref l, 0);
            while (sdr.Read())
            {
                Array.Resize(ref l, l.Length + 1);
                l[i] = sdr[1].ToString();
                i = i + 1;
            }
            sdr.Close();
        }
        catch (Exception err)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 691, "ReadFieldsName() sql=" + cmpstr, err.ToString());
            return null;
        }
        if (scmd != null) scmd.Dispose();

        return l;
    }/*ReadFieldsName*/

    /// <summary>
    /// Reads the first selected column of each row as a string. _where is put in unchanged as raw
    /// SQL after WHERE, and an empty string leaves out the clause. Any error is logged and gives
    /// null, so callers must tell null (failure) from an empty array (no rows).
    /// </summary>
    public String[] ReadField(SQLiteConnection open_connection, string nameTable, string nameField, string _where)
    {
        SQLiteCommand scmd;
        SQLiteDataReader sdr;
        String[] l = new string[0];
        string scmdfmt;
        string cmpstr;
        if (_where != "")
        {
            scmdfmt = "SELECT {0} FROM {1} WHERE {2};";
            cmpstr = string.Format(scmdfmt, nameField, nameTable, _where);
        }
        else
        {
            scmdfmt = "SELECT {0} FROM {1};";
            cmpstr = string.Format(scmdfmt, nameField, nameTable);
        }
        scmd = new SQLiteCommand(cmpstr, open_connection);
        try
        {
            sdr = scmd.ExecuteReader();
            int i = 0;
            Array.Resize(ref l, 0);
            while (sdr.Read())
            {
                Array.Resize(ref l, l.Length + 1);
                l[i] = sdr[0].ToString();
                i = i + 1;
            }
            sdr.Close();
        }
        catch (Exception err)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 774, "ReadField() sql=" + cmpstr, err.ToString());
            return null;
        }
        return l;
    }

    /// <summary>
    /// Builds "SELECT f FROM t ORDER BY o d;" when orderField is set, or an unordered select
    /// otherwise, and returns column 0 of every row. With orderField "ID" and orderDirect "DESC",
    /// rows come newest id first. No exception is caught here.
    /// </summary>
    public String[] ReadField(SQLiteConnection open_connection, string nameTable, string nameField, string orderField, string orderDirect)
    {
        SQLiteCommand command;
        SQLiteDataReader result;
        String[] l = null;
        string scmdfmt;
        string cmpstr;
        if (orderField != "")
        {
            scmdfmt = "SELECT {0} FROM {1} ORDER BY {2} {3};";
            cmpstr = string.Format(scmdfmt, nameField, nameTable, orderField, orderDirect);
        }
        else
        {
            scmdfmt = "SELECT {0} FROM {1};";
            cmpstr = string.Format(scmdfmt, nameField, nameTable);
        }
        command = new SQLiteCommand(cmpstr, open_connection);
        result = command.ExecuteReader();
        int i = 0;
        Array.Resize(ref l, 0);
        if (result.Read())
            do
            {
                Array.Resize(ref l, l.Length + 1);
                l[i] = result[0].ToString();
                i = i + 1;
            } while (result.Read());

        result.Close();
        return l;
    }/*ReadField*/

    /// <summary>
    /// Delegates with empty order arguments, so the query has no ORDER BY and row order is whatever
    /// SQLite returns.
    /// </summary>
    public String[] ReadField(SQLiteConnection open_connection, string nameTable, string nameField)
    {
        string not_used_str = "";
        return ReadField(open_connection, nameTable, nameField, not_used_str, not_used_str);
    }/*ReadField*/
    /// <summary>
    /// Returns the first result row as strings, ignoring any further rows. The result is null for
    /// an empty or null query, a query with no rows, or an error, which is logged.
    /// </summary>
    public String[] ReadOneRow(SQLiteConnection open_connection, string query)
    {
        if (query == null || query == "")
            return null;
        SQLiteCommand command;
        SQLiteDataReader result;
        string[] row = null;
        try
        {
            command = new SQLiteCommand(query, open_connection);
            result = command.ExecuteReader();
            if (result.Read())
            {
                row = new string[result.FieldCount];
                for (int n = 0; n < result.FieldCount; ++n)
                {
                    row[n] = result[n].ToString();
                }
            }
            result.Close();
        }
        catch (Exception e)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 808, "ReadOneRow() sql=" + query, e.ToString());
            return null;
        }
        return row;
    }/*ReadOneRow*/
    public int RowCount(string database, string nameTable, string nameField, string[] values)
    {
        string sql = "SELECT count(*) FROM " + nameTable + " Where " + nameField + " in ( ";
        SQLiteConnection open_connection;
        int j = 0;
        if (0 < values.Length - 1)
            for (j = 0; j < values.Length - 1; j++)
                sql = sql + "@v" + j + " , ";
        sql = sql + "@v" + (values.Length - 1) + ");";
        open_connection = new SQLiteConnection(
            string.Format("Data Source={0}; Version=3;", database));
        SQLiteDataReader result;
        SQLiteCommand command = new SQLiteCommand(sql, open_connection);
        for (j = 0; j < values.Length; j++)
            command.Parameters.AddWithValue("@v" + j, values[j]);
        open_connection.Open();
        result = command.ExecuteReader();
        // count(*) always yields exactly one row, so Read is not checked before GetInt32.
        result.Read();
        int i = result.GetInt32(0);
        result.Close();
        open_connection.Close();
        if (command != null) command.Dispose();
        if (open_connection != null) open_connection.Dispose();
        return i;
    }/*RowCount*/

    /// <summary>
    /// Counts all rows of the table on the caller's open connection; the table name goes in
    /// unquoted, and exceptions propagate.
    /// </summary>
    public int RowCount(SQLiteConnection open_connection, string nameTable)
    {
        SQLiteDataReader result;
        string sql = "SELECT count(*) FROM " + nameTable + ";";
        SQLiteCommand command = new SQLiteCommand(sql, open_connection);
        result = command.ExecuteReader();
        result.Read();
        int i = result.GetInt32(0);
        result.Close();
        if (command != null) command.Dispose();
        return i;
    }/*RowCount*/

    /// <summary>
    /// Drops one table on the open connection and returns -1 after logging if SQLite refuses, for
    /// example when the table does not exist.
    /// </summary>
    public int DeleteTable(SQLiteConnection open_connection, string table_name)
    {
        try
        {
            (new SQLiteCommand("DROP TABLE " + table_name, open_connection)).ExecuteNonQuery();
        }
        catch (Exception err)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 885, "DeleteTable()", err.ToString());
            return (-1);
        }
        return 0;
    }/*DeleteTable*/
    public int DeleteTable(String database, String table_name)
    {
        // Failure, including a missing table, comes back as -1.
        SQLiteConnection open_connection = new SQLiteConnection(
            string.Format("Data Source={0}; Version=3;", database));
        // Open is outside any try, so an unopenable path throws to the caller instead of returning
        // -1.
        open_connection.Open();
        int ret = DeleteTable(open_connection, table_name);
        open_connection.Close();
        if (open_connection != null) open_connection.Dispose();
        return ret;
    }/*DeleteTable*/

    /// <summary>
    /// IF EXISTS makes a missing table a successful no-op that returns 0. Other failures, such as a
    /// locked database, are logged and give -1.
    /// </summary>
    public int DeleteTableIfExists(SQLiteConnection open_connection, string table_name)
    {
        try
        {
            (new SQLiteCommand("DROP TABLE IF EXISTS " + table_name, open_connection)).ExecuteNonQuery();
        }
        catch (Exception err)
        {
            G_tracelog.trace_err("..\\inc\\SqlMaster.cpp", 905, "DeleteTableIfExists()", err.ToString());
            return (-1);
        }
        return 0;
    }
}
