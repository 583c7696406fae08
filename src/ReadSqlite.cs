/*
 * Shows SQLite table rows in a WinForms DataGridView and runs queries into DataTables.
 * SetDataGridView must be called first, because the two Reader overloads without a grid parameter
 * and the width and header methods all use the stored grid. The third Reader overload takes its
 * grid as a parameter. Each Reader opens its own connection from a database path, copies every
 * value as a string into the grid, and closes the connection. GetData reads into a DataTable,
 * while Count runs on a connection the caller keeps open.
 */
using System;
using System.Data.SQLite;
using System.Windows.Forms;

class ReadSqlite
{
    DataGridView G_grid;
    String[] G_fieldsName;
    uint[] G_VisibleFields;
    uint[] G_widthFields;
    SQLiteConnection connection;

    public ReadSqlite()
    {
    }

    /// <summary>
    /// Builds "SELECT f1,f2,... FROM table;". For example, {"DT","Status"} and "log" give "SELECT
    /// DT,Status FROM log;". fieldsName needs at least one name, and names and table are inserted
    /// without quoting.
    /// </summary>
    public int Reader(String database, String nameTable, String[] fieldsName)
    {
        String command = "SELECT ";
        for(int j=0; j < fieldsName.Length - 1; j++)
        {
            command += fieldsName[j].ToString() + ",";
        }
        command += fieldsName[fieldsName.Length - 1].ToString() + " " + "FROM " + nameTable + ";";

        SQLiteConnection connection = new SQLiteConnection(String.Format("Data Source={0}; Version=3;", database));
        SQLiteCommand cmd = new SQLiteCommand(command, connection);
        connection.Open();

        SQLiteDataReader reader = cmd.ExecuteReader();

        int k = 0;
        // After the clear, a row is added whenever row k does not exist yet, so the grid ends with
        // one row per result row.
        G_grid.Rows.Clear();
        G_grid.ColumnCount = reader.FieldCount;

        while (reader.Read())
        {
            if (k >= G_grid.RowCount)
            {
                G_grid.RowCount++;
            }
            for (int i = 0; i < reader.FieldCount; i++)
            {
                G_grid[i, k].Value = reader[i].ToString();
            }
            k++;
        }
        reader.Close();
        connection.Close();
        cmd.Dispose();
        connection.Dispose();
        
        return 0;
    }

    public int Reader(String database, String nameTable)
    {
        String command = "SELECT * " + "FROM " + nameTable + ";";

        SQLiteConnection connection = new SQLiteConnection(String.Format("Data Source={0}; Version=3;", database));
        SQLiteCommand cmd = new SQLiteCommand(command, connection);
        connection.Open();

        SQLiteDataReader reader = cmd.ExecuteReader();

        int k = 0;
        G_grid.Rows.Clear();
        G_grid.ColumnCount = reader.FieldCount;

        while (reader.Read())
        {
            if (k >= G_grid.RowCount)
            {
                G_grid.RowCount++;
            }
            for (int i = 0; i < reader.FieldCount; i++)
            {
                G_grid[i, k].Value = reader[i].ToString();
            }
            k++;
        }
        reader.Close();
        connection.Close();
        cmd.Dispose();
        connection.Dispose();

        return 0;
    }

    /// <summary>
    /// The grid starts with 2 rows and gains one after each result row, without a Rows.Clear first.
    /// Reading 3 rows writes rows 0 to 2 and leaves RowCount at 5, with rows 3 and 4 empty.
    /// </summary>
    public void Reader(String database, String nameTable, DataGridView G_grid)
    {
        String[] fieldsName = {
                    "DT","Status","Event","Mode","RotatingspeedPED","EngineCurrent","WellTemp","EngineTemp",
                    "VibrateX","VibrateY","LiquidPressurePumpIn","OilPressure","CalibrationSense","UinA","UinB","UinC",
                    "UoutA","UoutB","UoutC","Temp1Rad","Temp2Rad","IsolationResist","SenseOfRotating","Load","TempLiquidPumpIn",
                    "LiquidPressurePumpOut","IoutA","IoutB","IoutC"};

        String command = "SELECT * " + "FROM " + nameTable + ";";
        SQLiteConnection connection = new SQLiteConnection(String.Format("Data Source={0}; Version=3;", database));
        SQLiteCommand cmd = new SQLiteCommand(command, connection);
        connection.Open();
        SQLiteDataReader reader = cmd.ExecuteReader();
        
        int k = 0;
        G_grid.ColumnCount = reader.FieldCount;
        G_grid.RowCount = 2;

        while (reader.Read())
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                G_grid[i, k].Value = reader[i].ToString();
            }
            G_grid.RowCount++;
            k++;
        }

        reader.Close();
        connection.Close();
        cmd.Dispose();
        connection.Dispose();

        // A table with fewer columns names only the columns it has.
        for (int j = 0; j < fieldsName.Length && j < G_grid.ColumnCount; j++)
        {
            // This sets the column's Name, which GetFieldsName reads back, not the header text
            // that SetFieldsName sets.
            G_grid.Columns[j].Name = fieldsName[j];
        }

    }

    /// <summary>
    /// Stores a copy of the widths and applies them to columns in order. width must not have more
    /// entries than the grid has columns.
    /// </summary>
    public void SetWidthFields(uint[] width)
    {
        Array.Resize(ref G_widthFields, width.Length);
        Array.Copy(width, G_widthFields, width.Length);
        int i = 0;
        foreach (uint W in G_widthFields)
        {
            G_grid.Columns[i].Width = (int)W;
            i++;
        }
    }

    /// <summary>
    /// G_widthFields exists only after SetWidthFields, with at least ColumnCount entries. The
    /// stored array itself is returned and refreshed on each call.
    /// </summary>
    public uint[] GetWidthFields()
    {
        for(int i = 0; i < G_grid.ColumnCount; i++)
        {
            G_widthFields[i] = (uint)G_grid.Columns[i].Width;
        }
        return G_widthFields;
    }

    public void SetDataGridView(DataGridView grid)
    {
        G_grid = grid;
    }

    /// <summary>
    /// With 3 names on a 5-column grid, columns 0 to 2 get headers and no sorting, and the method
    /// returns 0. More names than columns return -1 with nothing changed.
    /// </summary>
    public int SetFieldsName(String[] fieldsName)
    {
        int column = fieldsName.Length;
        if (G_grid.ColumnCount >= column)
        {
            for (int i = 0; i < fieldsName.Length; i++)
            {
                G_grid.Columns[i].HeaderText = fieldsName[i];
                G_grid.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            return 0;
        }
        return -1;
    }

    public int SetFieldsDefault()
    {
        for (int i = 0; i < G_grid.ColumnCount; i++)
        {
            G_grid.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
        }
        return 0;
    }

    /// <summary>
    /// Reads column Names, so it returns the names set by the third Reader, not SetFieldsName's
    /// header texts.
    /// </summary>
    public String[] GetFieldsName()
    {
        String[] nameField = new String[G_grid.ColumnCount];
        for (int i = 0; i < G_grid.ColumnCount; i++)
        {
            nameField[i] = G_grid.Columns[i].Name;
        }
        return nameField;
       
    }

    /// <summary>
    /// Opens its own connection and closes it whether Fill succeeds or throws.
    /// </summary>
    public System.Data.DataTable GetData(String database, String sqlCommand)
    {
        SQLiteConnection connection = new SQLiteConnection("Data Source=" + database + ";Version=3;New=False;Compress=True;");
        connection.Open();
        connection.CreateCommand();

        SQLiteDataAdapter adapter = new SQLiteDataAdapter(sqlCommand, connection);

        System.Data.DataTable dataTable = new System.Data.DataTable();

        try
        {
            adapter.Fill(dataTable);
        }
        catch (Exception)
        {
            connection.Close();
            connection.Dispose();
            // The caller tells a failed query from an empty result by the exception.
            throw;
        }
        connection.Close();
        connection.Dispose();

        return dataTable;
    }

    /// <summary>
    /// Wraps sql as a subquery: "SELECT * FROM params" becomes "Select Count(*) From ( SELECT *
    /// FROM params )". sql must therefore be one SELECT without a trailing semicolon. The
    /// connection stays open for the caller.
    /// </summary>
    public int Count(SQLiteConnection open_connection, String sql)
    {
        sql = "Select Count(*) From ( " + sql + " )";
        SQLiteCommand cmd = new SQLiteCommand(sql, open_connection);

        SQLiteDataReader rsults = cmd.ExecuteReader();
        rsults.Read();
        int count = Convert.ToInt32(rsults[0]);
        rsults.Close();
        cmd.Dispose();

        return count;
    }
}
