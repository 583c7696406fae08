/*
 * Keeps an "erhist" table in SQLite as a running history of parameter snapshots. Each row copies
 * the columns of a "params" row, and each change found in "erhistset" (a time, a parameter number
 * and a new value) produces a new row in which one "p" column is changed. FillErhist rebuilds the
 * history in one pass: it seeds the table from the params row in effect at the oldest change, then
 * replays the changes in ID order inside one transaction. FirstLineErhist and UpdateLine build it
 * step by step from a params row picked through PointIDReturn and IDParamsReturn. Failures return
 * -1 and most are written to the tracelog; success returns 0.
 */
using System;
using System.Data.SQLite;

internal class ErhistMaster
{
  private Obvavan.Tracelog G_tracelog;
  /// <summary>
  /// Shared helper used by FillErhist and its private helpers. Other methods create their own
  /// SqlMaster instances.
  /// </summary>
  private SqlMaster G_sqlMaster;

  public ErhistMaster(Obvavan.Tracelog tracelog)
  {
    G_tracelog = tracelog;
    G_sqlMaster = new SqlMaster(tracelog);
  }

  /// <summary>
  /// Seeds erhist with one row copied from the params row chosen by IDParamsReturn. Columns 2 to 5
  /// are written as zeros, and the ID is replaced by 0 when the INSERT is built.
  /// </summary>
  public int FirstLineErhist(SQLiteConnection connection)
  {
    int i;
    string[] ary;
    SQLiteDataReader reader = null;
    SQLiteCommand command = null;
    string sql;
    IDisposable dw;
    SqlMaster sql_eh = new SqlMaster(G_tracelog);

    try
    {
      int paramsID = IDParamsReturn(connection);
      sql = "SELECT * FROM params WHERE params.ID = " + paramsID;
      command = new SQLiteCommand(sql, connection);
      reader = command.ExecuteReader();
      // Read() is not checked. If no params row has this ID, reader[i] throws, and the catch
      // closes the reader, disposes the command and returns -1.
      reader.Read();
      ary = new string[reader.FieldCount];
      for (i = 0; i < ary.Length; ++i)
      {
        // Example: the params row [3, t, a, b, c, d, e] becomes [3, t, 0, 0, 0, 0, e], and the
        // INSERT then writes ('0','t','0','0','0','0','e').
        if (i >= 2 && i <= 5)
        {
          ary[i] = "0";
          continue;
        }
        ary[i] = reader[i].ToString();
      }
      reader.Close();
      sql = GetSqlInsertForErhist("erhist", ary);
      command.CommandText = sql;
      command.ExecuteNonQuery();
      dw = sql_eh as IDisposable;
      if (dw != null)
        dw.Dispose();
    }
    catch (Exception ex)
    {
      if (reader != null)
        reader.Close();
      if (command != null)
        command.Dispose();
      G_tracelog.trace_err("..\\inc\\ErhistMaster.cpp", 156, "FirstLineErhist()", ex.ToString());
      return -1;
    }
    return 0;
  }

  /// <summary>
  /// Applies erhistset changes to the newest erhist row. For each change at or after the chosen
  /// params time, the newest row is first copied, and then the copy gets the change's time and
  /// value. All of this runs in one explicit transaction.
  /// </summary>
  public int UpdateLine(SQLiteConnection connection)
  {
    string sql = "SELECT * FROM erhistset";
    SQLiteDataReader reader = null;
    try
    {
      reader = new SQLiteCommand(sql, connection).ExecuteReader();
      // The reader is already open when BEGIN runs, and the same command object is reused for each
      // UPDATE and for the COMMIT.
      var comand = new SQLiteCommand("BEGIN", connection);
      comand.ExecuteNonQuery();
      while (reader.Read())
      {
        DateTime changeTime = DateTime.Parse(reader[1].ToString());
        // The params time is worked out again for every erhistset row, and only rows whose time is
        // at or after it produce a new line.
        if (changeTime.Ticks >= DTParamsReturn(connection))
        {
          NextLineErhist(connection);
          // Column 2 of the change row is appended to "p" to name the column that is updated, and
          // MAX(ID) targets the copy that NextLineErhist has just inserted.
          string upd = "UPDATE erhist SET DTime = @dtime,p" + reader[2].ToString() + " = @value WHERE erhist.ID = (SELECT MAX(ID) FROM erhist)";
          comand.CommandText = upd;
          comand.Parameters.Clear();
          comand.Parameters.AddWithValue("@dtime", reader[1].ToString());
          comand.Parameters.AddWithValue("@value", reader[3]);
          // A failed update fails the whole run below, which rolls back the duplicated rows.
          comand.ExecuteNonQuery();
        }
      }
      reader.Close();
      comand.Parameters.Clear();
      comand.CommandText = "COMMIT";
      comand.ExecuteNonQuery();
    }
    catch (Exception ex)
    {
      if (reader != null)
        reader.Close();
      // AutoCommit is false only while a transaction is open, so the ROLLBACK is sent only when
      // BEGIN took effect and COMMIT did not.
      if (!connection.AutoCommit)
        new SQLiteCommand("ROLLBACK", connection).ExecuteNonQuery();
      G_tracelog.trace_err("..\\inc\\ErhistMaster.cpp", 293, "UpdateLine()", ex.ToString());
      return -1;
    }
    return 0;
  }

  /// <summary>
  /// Rebuilds erhist from scratch. It creates the table, seeds it with the params row in effect at
  /// the oldest change, then inserts one row per erhistset change. Each inserted row carries
  /// forward every earlier change plus the new one.
  /// </summary>
  public int FillErhist(SQLiteConnection open_connection)
  {
    string[] row = null;
    SQLiteDataReader sourse_reader;
    int transaction_units_count;
    string sql;
    string[] fields_name = null;

    if (G_sqlMaster.CreateTableErhist(open_connection) == -1)
      return -1;

    // _DateLast holds the DTime of the newest erhistset row, and it is only checked for
    // emptiness. _DateFirst holds the oldest one.
    var _DateLast = _GetDateLast(open_connection, "erhistset");
    if (_DateLast == "")
      return -1;
    var _DateFirst = _GetDateMinPeriod(open_connection, "erhistset");
    if (_DateFirst == "")
      return -1;

    string tablename = "params";
    // In SQLite a scalar subquery yields its first row, so this selects the params row with the
    // highest ID whose DTime is at or before the oldest change.
    sql = "SELECT * FROM {0} WHERE  ID =  (SELECT ID FROM {0} WHERE  DTime<=  '{1}' ORDER BY ID DESC)";
    sql = String.Format(sql, tablename, _DateFirst);
    row = G_sqlMaster.ReadOneRow(open_connection, sql);
    if (row == null)
      return -1;
    if (row.Length <= 1)
      return -1;

    // Column 1 of the params row is its DTime, and it is used to find where replay in erhistset
    // begins.
    var _DateTimeMax = row[1];

    // The same date is passed for both bounds, and _GetIdByDate reads only the first.
    var _idParams = _GetIdByDate(open_connection, "erhistset", _DateTimeMax, _DateTimeMax);
    if (_idParams < 0)
      return -1;

    fields_name = G_sqlMaster.ReadFieldsName(open_connection, "erhist");
    if (fields_name == null)
      return -1;
    if (fields_name.Length == 0)
      return -1;

    // The seed row takes ID 0, and the replayed rows take IDs 1, 2, 3 and so on from
    // transaction_units_count.
    row[0] = "0";
    // The seed row is inserted outside the transaction opened below, so it stays even if a later
    // step fails. A failed insert fails the run.
    if (_InsertRow(open_connection, "erhist", row) != 0)
      return -1;

    sql = String.Format("SELECT * FROM {0} WHERE ID>={1} ORDER BY ID ASC;", "erhistset", _idParams);
    var cmd = new SQLiteCommand(sql, open_connection);

    sourse_reader = cmd.ExecuteReader();

    transaction_units_count = 1;
    var transaction = open_connection.BeginTransaction();
    SQLiteCommand command = open_connection.CreateCommand();
    command.Transaction = transaction;

    // An early return -1 closes the reader and rolls back the rows inserted so far.
    if (sourse_reader.Read())
    {
      do
      {
        string field_name = "p" + sourse_reader["ParNum"];
        // row is changed in place and never reset, so each insert holds the previous snapshot with
        // one more parameter changed. Column 1 of row is overwritten with the change's DTime.
        if (_UpdateRow(ref fields_name, ref row, field_name, sourse_reader["NewPar"].ToString(), 1, sourse_reader["DTime"].ToString(), transaction_units_count) != 0)
        {
          sourse_reader.Close();
          transaction.Rollback();
          return -1;
        }

        if (_InsertRow(command, "erhist", row) != 0)
        {
          sourse_reader.Close();
          transaction.Rollback();
          return -1;
        }

        transaction_units_count++;
      }
      while (sourse_reader.Read());
    }

    sourse_reader.Close();
    transaction.Commit();
    return 0;
  }

  /// <summary>
  /// Removes the erhist row with the lowest ID inside its own BEGIN/COMMIT. Failures are not
  /// logged, only reported as -1.
  /// </summary>
  public int _deleteFirstRow(SQLiteConnection openconnection)
  {
    try
    {
      var sql = "DELETE FROM erhist WHERE ID = (SELECT MIN(ID) FROM erhist);";
      SQLiteCommand command = new SQLiteCommand("BEGIN", openconnection);
      command.ExecuteNonQuery();
      command.CommandText = sql;
      command.ExecuteNonQuery();
      command.CommandText = "COMMIT";
      command.ExecuteNonQuery();
    }
    catch (Exception)
    {
      if (!openconnection.AutoCommit)
        new SQLiteCommand("ROLLBACK", openconnection).ExecuteNonQuery();
      return -1;
    }
    return 0;
  }

  /// <summary>
  /// Picks an erhistset ID as a starting point. With fewer than 200 IDs it returns the smallest
  /// one; otherwise it returns the largest minus 200.
  /// </summary>
  private int PointIDReturn(SQLiteConnection connection)
  {
    string[] ids;
    int count;
    int index;
    uint max;
    SqlMaster sqlMaster = new SqlMaster(G_tracelog);
    max = 0;
    IDisposable dw;

    {
      uint pointID, min;
      pointID = 0;
      min = uint.MaxValue;
      ids = sqlMaster.ReadField(connection, "erhistset", "ID", "ID", "ASC");
      count = ids.Length;

      // With no IDs at all, min stays at uint.MaxValue before the cast.
      if (count < 200)
      {
        index = 0;
        if (0 < count)
        {
          do
          {
            if ((uint)Convert.ToInt32(ids[index]) < min)
              min = (uint)Convert.ToInt32(ids[index]);
            ++index;
          }
          while (index < ids.Length);
        }
        pointID = min;
      }
      else
      {
        index = 0;
        if (0 < count)
        {
          do
          {
            if ((uint)Convert.ToInt32(ids[index]) > max)
              max = (uint)Convert.ToInt32(ids[index]);
            ++index;
          }
          while (index < ids.Length);
        }
        // Example: IDs 1 to 250 give max 250 and pointID 50. That ID may not exist if the IDs have
        // gaps.
        pointID = max - 200;
      }

      dw = sqlMaster as IDisposable;
      if (dw != null)
        dw.Dispose();
      return (int)pointID;
    }
  }

  /// <summary>
  /// Returns the DTime text of the erhistset row with the given ID. Read() is not checked, so a
  /// missing ID throws on reader[0].
  /// </summary>
  private string TimePointReturn(SQLiteConnection connection, int begin_point)
  {
    SQLiteDataReader reader;

    reader = new SQLiteCommand("SELECT erhistset.DTime FROM erhistset WHERE erhistset.ID = " + begin_point, connection).ExecuteReader();
    reader.Read();
    string temp_str = reader[0].ToString();
    reader.Close();
    return temp_str;
  }

  /// <summary>
  /// Finds the last position in the params DTime list whose date is at or before the erhistset time
  /// at PointIDReturn. paramsIndex stays 0 when no date qualifies.
  /// </summary>
  private int IDParamsReturn(SQLiteConnection connection)
  {
    int j, paramsIndex = default(int);
    string[] paramsDates;
    SqlMaster sqlMaster;
    SQLiteDataReader reader;
    IDisposable dw;

    DateTime dtErhist;
    sqlMaster = new SqlMaster(G_tracelog);

    dtErhist = DateTime.Parse(TimePointReturn(connection, PointIDReturn(connection)));
    paramsDates = sqlMaster.ReadField(connection, "params", "DTime");
    int length = paramsDates.Length;

    j = 0;
    if (0 < length)
    {
      do
      {
        // Example: dates 08:00, 09:00 and 10:00 against 09:30 give paramsIndex 1. The loop does
        // not stop at the first match, so the last qualifying position wins.
        if (DateTime.Parse(paramsDates[j].ToString()) <= dtErhist)
        {
          paramsIndex = j;
        }
        ++j;
      }
      while (j < paramsDates.Length);
    }
    dw = sqlMaster as IDisposable;
    if (dw != null)
      dw.Dispose();
    // The list position is used as a params ID. The value read is discarded, so this query only
    // throws when no row has that ID.
    reader = new SQLiteCommand("SELECT params.DTime FROM params WHERE params.ID = " + paramsIndex, connection).ExecuteReader();
    try
    {
      reader.Read();
      reader[0].ToString();
    }
    finally
    {
      reader.Close();
    }
    return paramsIndex;
  }

  /// <summary>
  /// Builds INSERT INTO tablename VALUES (...) with every value quoted and the first value replaced
  /// by 0. Example: ["7","t","x"] gives ('0','t','x'). Values are inserted as text without
  /// escaping.
  /// </summary>
  private string GetSqlInsertForErhist(string tablename, string[] values)
  {
    string str1;
    int num;

    str1 = "INSERT INTO " + tablename + " VALUES ('";
    num = 0;
    if (0 < values.Length - 1)
    {
      do
      {
        if (num == 0)
        {
          str1 = str1 + 0 + "','";
        }
        else
        {
          str1 = str1 + values[num] + "','";
        }
        ++num;
      }
      while (num < values.Length - 1);
    }
    // With a one-element array the loop is skipped, so that single value is written unchanged and
    // is not replaced by 0.
    return str1 + values[values.Length - 1] + "');";
  }

  /// <summary>
  /// Builds a VALUES tuple from the newest erhist row, leaving out column 0 (the ID). Only column 1
  /// is quoted, and the rest are written as they are.
  /// </summary>
  private string LastLineErhist(SQLiteConnection connection)
  {
    string temp_s;
    string[] obj;
    int i;
    SQLiteDataReader reader;
    IDisposable dw;
    SqlMaster sqlMaster = new SqlMaster(G_tracelog);

    // The return value is ignored. This call only runs IDParamsReturn's queries, which can throw.
    IDParamsReturn(connection);

    reader = new SQLiteCommand("SELECT* FROM erhist WHERE erhist.ID = (SELECT MAX(id) FROM erhist)", connection).ExecuteReader();
    reader.Read();
    obj = new string[reader.FieldCount];
    for (i = 0; i < obj.Length; ++i)
      obj[i] = reader[i].ToString();
    reader.Close();
    temp_s = "";
    // Example: the row [12, t, 3, 4] gives "('t', 3,4);". With only two columns, column 1 is
    // written without quotes, as "(t);".
    for (i = 0; i < obj.Length - 1; ++i)
    {
      if (i == 0)
      {
        temp_s = temp_s + "(";
      }
      else if (i == 1)
      {
        temp_s = temp_s + "'" + obj[1] + "', ";
      }
      else
      {
        temp_s = temp_s + obj[i] + ",";
      }
    }
    temp_s = temp_s + obj[obj.Length - 1] + ");";
    dw = sqlMaster as IDisposable;
    if (dw != null)
      dw.Dispose();
    return temp_s;
  }

  private int NextLineErhist(SQLiteConnection connection)
  {
    string temp_s0;
    string[] obj;
    int i;
    SQLiteDataReader reader;
    SQLiteCommand command;
    IDisposable dw;
    SqlMaster sqlMaster = new SqlMaster(G_tracelog);
    string temp_s;

    command = new SQLiteCommand("PRAGMA table_info(erhist);", connection);
    reader = command.ExecuteReader();

    obj = new string[0];
    i = 0;
    if (reader.Read())
    {
      do
      {
        Array.Resize(ref obj, i + 1);
        obj[i] = reader[1].ToString();
        ++i;
      }
      while (reader.Read());
    }
    reader.Close();

    i = 0;
    temp_s0 = "";

    // Example: the columns ID, DTime, p1, p2 give "(DTime,p1,p2)". An empty column list throws on
    // obj[-1].
    if (0 < obj.Length - 1)
    {
      do
      {
        if (i == 0)
        {
          temp_s0 = temp_s0 + "(";
        }
        else
        {
          temp_s0 = temp_s0 + obj[i] + ",";
        }
        ++i;
      }
      while (i < obj.Length - 1);
    }
    temp_s0 = temp_s0 + obj[obj.Length - 1] + ")";

    // The column list and LastLineErhist's tuple both skip column 0 and keep table order, so names
    // and values line up and ID is not set here.
    temp_s = "INSERT INTO erhist " + temp_s0 + " VALUES " +
      LastLineErhist(connection);
    command.CommandText = temp_s;
    command.ExecuteNonQuery();

    dw = sqlMaster as IDisposable;
    if (dw != null)
      dw.Dispose();
    return 0;
  }

  /// <summary>
  /// Same selection as IDParamsReturn, but it returns the DTime of the chosen params row as ticks,
  /// which UpdateLine compares against each change time.
  /// </summary>
  private long DTParamsReturn(SQLiteConnection connection)
  {
    int j, paramsIndex = default(int);
    string[] paramsDates;
    SqlMaster sqlMaster;
    SQLiteDataReader reader;
    IDisposable dw;

    DateTime dtErhist, dtParams = default(DateTime);
    sqlMaster = new SqlMaster(G_tracelog);

    dtErhist = DateTime.Parse(TimePointReturn(connection, PointIDReturn(connection)));
    paramsDates = sqlMaster.ReadField(connection, "params", "DTime");
    int length = paramsDates.Length;

    j = 0;
    if (0 < length)
    {
      do
      {
        if (DateTime.Parse(paramsDates[j].ToString()) <= dtErhist)
        {
          paramsIndex = j;
        }
        ++j;
      }
      while (j < paramsDates.Length);
    }
    dw = sqlMaster as IDisposable;
    if (dw != null)
      dw.Dispose();
    reader = new SQLiteCommand("SELECT params.DTime FROM params WHERE params.ID = " + paramsIndex, connection).ExecuteReader();
    try
    {
      reader.Read();
      dtParams = DateTime.Parse(reader[0].ToString());
    }
    finally
    {
      reader.Close();
    }
    return dtParams.Ticks;
  }

  /// <summary>
  /// DTime of the row with the highest ID, or "" when the read yields nothing. WHERE 1 is always
  /// true.
  /// </summary>
  private string _GetDateLast(SQLiteConnection openconnection, string tablename)
  {
    string[] values;
    string condition = "id=(SELECT MAX(ID) From {0} WHERE 1)";
    condition = String.Format(condition, tablename);

    values = G_sqlMaster.ReadField(openconnection, tablename, "DTime", condition);
    if (values == null)
      return "";
    if (values.Length == 0)
      return "";

    return values[0];
  }

  /// <summary>
  /// DTime of the row whose ID is the highest minus countPoints. Example: highest ID 500 and
  /// countPoints 200 read ID 300, and the result is "" if that ID is missing.
  /// </summary>
  private string _GetDateMinPeriod(SQLiteConnection openconnection, string tablename, int countPoints)
  {
    string[] values;
    string condition = "id= (SELECT MAX(ID)-{1} From {0} WHERE 1)";
    condition = String.Format(condition, tablename, countPoints);
    values = G_sqlMaster.ReadField(openconnection, tablename, "DTime", condition);
    if (values == null)
      return "";
    if (values.Length == 0)
      return "";
    return values[0];
  }

  private string _GetDateMinPeriod(SQLiteConnection openconnection, string tablename)
  {
    string[] values;
    string condition = "id= (SELECT MIN(ID) From {0} WHERE 1)";
    condition = String.Format(condition, tablename);
    values = G_sqlMaster.ReadField(openconnection, tablename, "DTime", condition);
    if (values == null)
      return "";
    if (values.Length == 0)
      return "";
    return values[0];
  }

  private string[] _GetRowNearDateMin(SQLiteConnection openconnection, string tablename, string _DateTime)
  {
    // Returns the row with the highest ID whose DTime is at or before _DateTime, using the same
    // query as FillErhist.
    string sql = "SELECT * FROM {0} WHERE  ID =  (SELECT ID FROM {0} WHERE  DTime<=  '{1}' ORDER BY ID DESC)";
    sql = String.Format(sql, tablename, _DateTime);
    return G_sqlMaster.ReadOneRow(openconnection, sql);
  }

  /// <summary>
  /// Returns the ID just after the last row dated at or before _DateTimeMin. Example: rows up to ID
  /// 4 match, so 5 is returned if row 5 exists. If that row does not exist, the read yields nothing
  /// and 0 is returned.
  /// </summary>
  private int _GetIdByDate(SQLiteConnection openconnection, string tablename, string _DateTimeMin, string _DateTimeMax)
  {
    string[] values;
    string condition = "ID =  (SELECT MAX(ID)+1 FROM {0} WHERE  DTime<=  '{1}' ORDER BY ID DESC)";
    condition = String.Format(condition, tablename, _DateTimeMin);
    values = G_sqlMaster.ReadField(openconnection, tablename, "ID", condition);
    if (values == null)
      return 0;
    if (values.Length == 0)
      return 0;

    var ts = -1;
    try
    {
      ts = Convert.ToInt32(values[0].ToString());
    }
    catch (Exception ex)
    {
      G_tracelog.trace_err("..\\inc\\ErhistMaster.cpp", 375, "_GetIdByDate()", ex.ToString());
      return -1;
    }
    return ts;
  }

  /// <summary>
  /// Ordinal linear search that reports whether any element equals value.
  /// </summary>
  private bool _IsValuePresent(ref string[] ary, string value)
  {
    int j;
    j = 0;
    if (0 < ary.Length)
    {
      do
      {
        if (ary[j] == value)
        {
          return true;
        }
        ++j;
      }
      while (j < ary.Length);
    }
    return false;
  }

  /// <summary>
  /// Returns the index of the first element equal to value, or -1.
  /// </summary>
  private int _FindIDValue(ref string[] ary, string value)
  {
    int i;
    i = 0;
    if (0 < ary.Length)
    {
      do
      {
        if (ary[i] == value)
        {
          return i;
        }
        ++i;
      }
      while (i < ary.Length);
    }
    return -1;
  }

  /// <summary>
  /// Sets one named column, the ID and the DTime in row. It returns -1 when the widths of names and
  /// values differ, or when no column has that name. The first matching name is used.
  /// </summary>
  private int _UpdateRow(ref string[] fields_name, ref string[] row, string field_name, string field_value, int DTime_FieldID, string DTime, int new_id)
  {
    int i;
    if (fields_name.Length != row.Length)
      return -1;
    i = 0;
    if (0 < fields_name.Length)
    {
      do
      {
        if (fields_name[i] == field_name)
        {
          break;
        }
        ++i;
      }
      while (i < fields_name.Length);
    }
    if (i >= fields_name.Length)
      return -1;

    // Order matters: DTime is written last, so it wins if field_name resolves to DTime_FieldID.
    row[0] = new_id.ToString();
    row[i] = field_value;
    row[DTime_FieldID] = DTime;
    return 0;
  }

  /// <summary>
  /// Runs the INSERT through the given command, so it joins whatever transaction that command
  /// carries.
  /// </summary>
  private int _InsertRow(SQLiteCommand command, string tablename, string[] row)
  {
    string sql = G_sqlMaster.GetSqlInsert(tablename, row);
    try
    {
      command.CommandText = sql;
      command.ExecuteNonQuery();
    }
    catch (Exception ex)
    {
      G_tracelog.trace_err("..\\inc\\ErhistMaster.cpp", 443, "_InsertRow() sql=" + sql, ex.ToString());
      return -1;
    }
    return 0;
  }

  /// <summary>
  /// Runs the INSERT directly on the connection through DoSQL, outside any transaction object held
  /// here.
  /// </summary>
  private int _InsertRow(SQLiteConnection openconnection, string tablename, string[] row)
  {
    string sql = G_sqlMaster.GetSqlInsert(tablename, row);
    try
    {
      G_sqlMaster.DoSQL(openconnection, sql);
    }
    catch (Exception ex)
    {
      G_tracelog.trace_err("..\\inc\\ErhistMaster.cpp", 425, "_InsertRow() sql=" + sql, ex.ToString());
      return -1;
    }
    return 0;
  }

  /// <summary>
  /// Returns a copy without the first trim_count elements, or null if trim_count exceeds the
  /// length. Example: ["a","b","c"] with 1 gives ["b","c"], and with 3 gives an empty array.
  /// </summary>
  private string[] _TrimBegining(string[] source, int trim_count)
  {
    int i, n;
    n = source.Length;
    if (n < trim_count)
    {
      return null;
    }

    string[] res = new string[n - trim_count];
    i = trim_count;

    if (trim_count < n)
    {
      int j = 0;
      do
      {
        res[j] = source[i];
        i++;
        j++;
      } while (i < source.Length);
    }
    return res;
  }
}
