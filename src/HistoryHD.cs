/*
 * Reads fixed-size binary history records and bulk-inserts them as SQL rows into SQLite tables.
 * Setup must run first, because every reader loop finds record boundaries from the block and
 * parameter sizes it stores. Each Make* method reads the consider_the_degree constant from the
 * open database; when it is set, raw integers are divided by powers of ten taken from a dictionary
 * table. Rows are built as string arrays, turned into tuples by MultiInsert, joined into packs and
 * sent through SqlMaster.GetSqlInsert inside one BEGIN/COMMIT. The path-based overloads open their
 * own connection, delegate to the connection-based ones and fold any failure into -1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using Obvavan;
using System.IO;


//
// генератор SQL для SQlite
//
class HistoryHD : Component
{
    /// <summary>
    /// A record is G_size_param * G_size_block bytes long; for example, 4 and 20 give an 80-byte
    /// record.
    /// </summary>
    int G_size_block;
    int G_size_param;
    /// <summary>
    /// Rows per INSERT pack. Setup fixes it at 100.
    /// </summary>
    int G_sql_count;
    /// <summary>
    /// Overwritten at the start of every Make* call from the database constant, so the false set in
    /// Setup only lasts until then.
    /// </summary>
    bool G_consider_the_degree;

    SqlMaster G_sqlMaster;
    Tracelog   G_tracelog;

    /// <summary>
    /// The same tracelog is shared with the SqlMaster that builds the INSERT text.
    /// </summary>
    public HistoryHD(Tracelog tracelog)
    {
        G_tracelog = tracelog;
        G_sqlMaster = new SqlMaster(tracelog);
    }

    /// <summary>
    /// настраиваем параметры
    /// </summary>
    /// <param name="_size_block">размер блока</param>
    /// <param name="_size_param">размер параметра в блоке</param>
    /// <param name="_pos_ident">позиция идентификатора файла в блоке, в байтах</param>
    /// <param name="_pos_time">позиция времени записи в блоке, в байтах</param>
    /// <param name="_pos_params">позиция параметров в блоке, в байтах</param>
    /// <param name="_size_params">размер поля выделенного под параметры, в байтах</param>
    /// <param name="_pos_pupch_state">положение указателя состояния ПУПЧ</param>
    /// <param name="_pos_ksu_state">положение указателя состояния КСУ</param>
    public void Setup(int _size_block, int _size_param, int _pos_ident, int _pos_time, int _pos_params, int _size_params, int _pos_pupch_state, int _pos_ksu_state)
    {
        // Only the block and parameter sizes are stored. The batch size is fixed at 100 and degree
        // scaling starts off.
        this.G_size_block = _size_block;
        this.G_size_param = _size_param;
        this.G_sql_count = 100;
        this.G_consider_the_degree = false;
    }

    /// <summary>
    /// Проверка размера переданного бин-файла. Он должен делиться на размер блока без остатка
    /// </summary>
    /// <param name="filePath">Путь к файлу</param>
    /// <returns>Если все хорошо, то Тру</returns>
    public Boolean ValidateFileParams(string filePath)
    {        
        FileStream fromFileStream = new FileStream(filePath, FileMode.Open);

        // With a 4 × 20 product, an 800-byte file passes (ten records) and an 810-byte file fails.
        // A zero product throws DivideByZeroException, so Setup must have run with non-zero sizes.
        bool valid = fromFileStream.Length % (G_size_param * G_size_block) == 0;
        
        fromFileStream.Close();

        return valid;
    }

    /// <summary>
    /// Заполнение таблицы параметров системы
    /// </summary>
    /// <param name="binFilePath">Путь к бин-файлу</param>
    /// <param name="open_connection">Открытое подключение</param>
    /// <param name="tableName">Название целевой таблицы</param>
    /// <param name="fieldsNames">Строка названий полей в таблице</param>
    /// <returns>0 в случае успеха, -1 при ошибке</returns>
    public int MakeParams(string binFilePath, SQLiteConnection open_connection, string tableName, String[] fieldsNames)
    {
    // Read before the try, so a failing query here throws to the caller instead of returning -1;
    // the path-based overload catches it.
    this.G_consider_the_degree = GetConsiderDegree(open_connection);

    SQLiteCommand transaction = null;
    FileStream fromFileStream = null;
    BinaryReader fromReader = null;

    try {
        // Checked before BEGIN, so a size mismatch returns with no transaction opened and nothing
        // to roll back.
        if ( !ValidateFileParams(binFilePath) )
        {
            Trace.WriteLine(string.Format("{0}::{1} > {2} {3} ", @"..\inc\HistoryHD.cpp", "MakeParams", "Размер файла не соответсвует разеру блока", binFilePath));
            return -1;
        }

        // One divisor per scaled column, in the table's row order. The record loop consumes them
        // by position through dIndex, which restarts at 0 for every record.
        string[] _degree = G_consider_the_degree ? DegreeSetter(open_connection, "params_dictionary") : null;

        // Two slots beyond G_size_block: column 0 holds the record id and column 1 the quoted
        // timestamp.
        string[] insertRow = new String[G_size_block + 2];
        
        // Number of parameter columns, counted from index 2, that stay raw integers even when
        // scaling is on.
        int serviceCount = GetServiceCount(open_connection, "params_service");

        String packString = "";
        
        String param = "";
        int cur_p = 0;
        int cur_pos = 0;
        int count = 0;
        
        fromFileStream = new FileStream(binFilePath, FileMode.Open);
        fromReader = new BinaryReader(fromFileStream);

        transaction = new SQLiteCommand("BEGIN", open_connection);
        transaction.ExecuteNonQuery();

        int dIndex = 0;

        while (fromReader.BaseStream.Position < fromReader.BaseStream.Length)
        {

            cur_pos = (int)fromReader.BaseStream.Position;

            // Every record starts with an int32 id followed by an int32 count of seconds since
            // 1970-01-01.
            insertRow[0] = fromReader.ReadInt32().ToString();

            // For example, 86400 becomes "1970.01.02 00:00:00". The double quotes make the value a
            // literal in the generated SQL text.
            param = "\"" + new DateTime(1970, 1, 1).AddSeconds((ulong)fromReader.ReadInt32()).ToString("yyyy.MM.dd HH:mm:ss") + "\"";
            insertRow[1] = param;

            cur_p = 2;

            // Reads until the record's byte length is used up: with cur_pos 80 and an 80-byte
            // record, the loop stops at position 160.
            while (fromReader.BaseStream.Position < G_size_param * G_size_block + cur_pos)
            {
                // Columns 6 and 7 consume no bytes from the file. They are filled with empty SQL
                // strings and the reader position does not move.
                if ((cur_p >= 6) && (cur_p <= 7))
                {
                    for (int i = 0; i < 2; i++)
                    {
                        insertRow[cur_p] = "''";
                        cur_p++;
                    }
                }
                else
                {
                    if (G_consider_the_degree)
                    {
                        // With serviceCount 3, columns 2, 3 and 4 stay raw, column 5 takes the
                        // first divisor, 6 and 7 are blank, and column 8 takes the second divisor.
                        if (cur_p < serviceCount + 2)
                        {
                            insertRow[cur_p] = fromReader.ReadInt32().ToString();
                            cur_p++;
                        }
                        else
                        {
                            // For example, raw 1234 with a divisor of "100" gives 12.34. The comma
                            // swap keeps a dot as the decimal separator under cultures that format
                            // with a comma.
                            double val = fromReader.ReadInt32() / Convert.ToDouble(_degree[dIndex]);
                            insertRow[cur_p] = val.ToString();
                            
                            insertRow[cur_p] = insertRow[cur_p].Replace(',', '.');
                            
                            cur_p++;
                            dIndex++;
                        }
                    }
                    else
                    {
                        insertRow[cur_p] = fromReader.ReadInt32().ToString();
                        cur_p++;
                    }

                }
            }


            // The flush happens when the next record arrives at a batch boundary: after 100 rows
            // are packed, the 101st sends one INSERT for them and starts a fresh pack. A comma
            // precedes every row except the first of a pack.
            if (count % G_sql_count == 0)
            {
                if (count != 0)
                {
                    Console.Write("* ");
                    transaction.CommandText = G_sqlMaster.GetSqlInsert(tableName, packString);
                    transaction.ExecuteNonQuery();
                    count = 0;
                    packString = "";
                }
            }
            else
            {
                if (count != 0)
                    packString += ",";
            }

            packString += this.MultiInsert(insertRow);

            count++;
            cur_p = 0;
            dIndex = 0;
        }

        // Sends the last partial pack. An empty file leaves the pack empty, so no INSERT is
        // issued.
        if (packString != "")
        {
            transaction.CommandText = G_sqlMaster.GetSqlInsert(tableName, packString);
            transaction.ExecuteNonQuery();
            packString = "";
        }

        fromReader.Close();
        fromFileStream.Close();
    }catch(Exception e){
        // Any exception after BEGIN rolls back every pack already sent in this call, so the table
        // receives either all of this file's records or none.
        Trace.WriteLine(string.Format("{0}::{1} > {2} ", @"..\inc\HistoryHD.cpp", "MakeParams", e.ToString()));

        ReleaseFailedImport(fromReader, fromFileStream, transaction, open_connection);

        return -1;
    }

   // COMMIT runs only on the success path; the early return above comes before BEGIN.
   if ( transaction != null) {
        transaction.CommandText = "COMMIT";
        transaction.ExecuteNonQuery();
    }
        return 0;
    }
    /// <summary>
    /// Opens a connection to pathDB just for this import. A -1 from the inner call leaves the using
    /// block, which disposes the connection.
    /// </summary>
    public int MakeParams(string binFilePath, string pathDB, string tableName, String[] fieldsNames)
    {
        try
        {
            using (SQLiteConnection connection = new SQLiteConnection(String.Format(@"Data Source={0}; Version=3;", pathDB)))
            {
                connection.Open();
                if (MakeParams(binFilePath, connection, tableName, fieldsNames) != 0)
                    return -1;
                connection.Close();
            }
        }catch(Exception e)
        {
            G_tracelog.trace_err(@"..\inc\HistoryHD.cpp", 127, "MakeParams()", e.ToString());
            return -1;
        }
    return 0;
    }
    public int MakeSettings(string binFilePath, SQLiteConnection open_connection, string tableName, String[] fieldsNames)
    {
        this.G_consider_the_degree = GetConsiderDegree(open_connection);

        int serviceCount = GetServiceCount(open_connection, "settings_service");

        Dictionary<string, string> degreeByID = null;

        string[] degreeArray = null;

        if (this.G_consider_the_degree)
        {
            // Divisors keyed by setting number, used to scale each record's old and new values.
            degreeByID = DegreeByIdSetter(open_connection, "settings_dictionary");

            // The same divisors are also copied into an array in the dictionary's enumeration
            // order. The array is consumed by position for each record's trailing values.
            degreeArray = new string[degreeByID.Count];

            int degreeCount = 0;
            foreach (KeyValuePair<string, string> deg in degreeByID)
            {
                degreeArray[degreeCount] = deg.Value;
                degreeCount++;
            }
        }

        int degree_Index = 0;

        SQLiteCommand transaction = null;
        FileStream fromFileStream = null;
        BinaryReader fromReader = null;

        try
        {

            transaction = new SQLiteCommand("BEGIN", open_connection);
            transaction.ExecuteNonQuery();

            // Columns 0 to 5 hold the fixed fields; the rest come from the record tail.
            String[] insertRow = new String[G_size_block];

            String packString = "";

            int cur_pos = 0;
            int cur_p = 0;
            int count = 0;
            string sId = "";


            fromFileStream = new FileStream(binFilePath, FileMode.Open);
            fromReader = new BinaryReader(fromFileStream);

            if (this.G_consider_the_degree)
            {
                while (fromReader.BaseStream.Position < fromReader.BaseStream.Length)
                {
                    cur_pos = (int)fromReader.BaseStream.Position;

                    // Record header: int32 id, int16 operator type, int16 access value, int32
                    // setting number, int32 old value, int32 new value. That is 20 bytes before
                    // the trailing int32 values.
                    int _sId = fromReader.ReadInt32();
                    insertRow[0] = _sId.ToString();

                    short _opType = fromReader.ReadInt16();
                    insertRow[1] = _opType.ToString();

                    short _opVal = fromReader.ReadInt16();
                    insertRow[2] = _opVal.ToString();

                    int _setNum = fromReader.ReadInt32();
                    string setNum = _setNum.ToString();

                    int _set_old = fromReader.ReadInt32();
                    insertRow[4] = _set_old.ToString();

                    int _set_new = fromReader.ReadInt32();
                    insertRow[5] = _set_new.ToString();

                    // The setting number is placed in column 3 only after all header reads. Its
                    // text also serves as the dictionary key below.
                    insertRow[3] = setNum;

                    int digits = 1;
                    // A missing key leaves both values raw, and setting 0 is never scaled. For
                    // example, setting 12 with divisor "100" turns an old value of 2500 into 25.
                    if (degreeByID.TryGetValue(setNum, out sId))
                    {
                        if (setNum != "0")
                        {
                            digits = Convert.ToInt32(sId);
                        }
                        else
                        {
                            digits = 1;
                        }
                        if (digits != 1)
                        {
                            double set_old = (double)_set_old / digits;
                            double set_new = (double)_set_new / digits;
                            insertRow[4] = set_old.ToString();
                            insertRow[5] = set_new.ToString();

                            insertRow[4] = insertRow[4].Replace(',', '.');
                            insertRow[5] = insertRow[5].Replace(',', '.');
                        }
                    }

                    cur_p = 6;

                    // Stops 4 bytes short of the product, so each record here spans G_size_param *
                    // G_size_block - 4 bytes. For example, a product of 40 gives 36 bytes: the
                    // 20-byte header plus four int32 values.
                    while (fromReader.BaseStream.Position < cur_pos + G_size_param * G_size_block - 4)
                    {
                        int set_params = fromReader.ReadInt32();
                        // degree_Index restarts at 0 for every record, so the n-th trailing value
                        // always uses the n-th divisor.
                        double set_params_d = set_params / Convert.ToDouble(degreeArray[degree_Index]);

                        insertRow[cur_p] = set_params_d.ToString();
                        insertRow[cur_p] = insertRow[cur_p].Replace(',', '.');

                        cur_p++;
                        degree_Index++;
                    }

                    // count grows only for stored rows, so a pack holds 100 stored rows no matter
                    // how many records were dropped between them.
                    if (count % G_sql_count == 0)
                    {
                        if (count != 0)
                        {
                            transaction.CommandText = G_sqlMaster.GetSqlInsert(tableName, packString);
                            transaction.ExecuteNonQuery();
                            count = 0;
                            packString = "";
                        }
                    }

                    // Only setting numbers in the range 0 to 2000 are stored; other records are
                    // read and then dropped. A comma is added only before a stored row that
                    // follows another in the pack.
                    if (Convert.ToInt32(insertRow[3]) >= 0 && Convert.ToInt32(insertRow[3]) <= 2000)
                    {
                        if (count != 0)
                            packString += ",";
                        packString += this.MultiInsert(insertRow);
                        count++;
                    }

                    cur_p = 0;
                    degree_Index = 0;
                }
            }
            else
            {
                // Same layout, range filter and batching as above, but every value is stored
                // exactly as read.
                while (fromReader.BaseStream.Position < fromReader.BaseStream.Length)
                {
                    cur_pos = (int)fromReader.BaseStream.Position;

                    insertRow[0] = fromReader.ReadInt32().ToString();
                    insertRow[1] = fromReader.ReadInt16().ToString();
                    insertRow[2] = fromReader.ReadInt16().ToString();

                    insertRow[3] = fromReader.ReadInt32().ToString();
                    insertRow[4] = fromReader.ReadInt32().ToString();
                    insertRow[5] = fromReader.ReadInt32().ToString();

                    cur_p = 6;

                    while (fromReader.BaseStream.Position < cur_pos + G_size_param * G_size_block - 4)
                    {
                        int ptr_par = fromReader.ReadInt32();

                        insertRow[cur_p] = ptr_par.ToString();
                        cur_p++;
                    }

                    if (count % G_sql_count == 0)
                    {
                        if (count != 0)
                        {
                            transaction.CommandText = G_sqlMaster.GetSqlInsert(tableName, packString);
                            transaction.ExecuteNonQuery();
                            count = 0;
                            packString = "";
                        }
                    }

                    if (Convert.ToInt32(insertRow[3]) >= 0 && Convert.ToInt32(insertRow[3]) <= 2000)
                    {
                        if (count != 0)
                            packString += ",";
                        packString += this.MultiInsert(insertRow);
                        count++;
                    }

                    cur_p = 0;
                }
            }

            // The final pack's SQL is also written to the trace log before it is sent.
            if (packString != "")
            {
                transaction.CommandText = G_sqlMaster.GetSqlInsert(tableName, packString);
                this.G_tracelog.trace_msg("settings" + transaction.CommandText);
                transaction.ExecuteNonQuery();

                packString = "";
            }

            // On any exception up to here, the catch hands the reader, the file and the open
            // transaction to ReleaseFailedImport.
            transaction.CommandText = "COMMIT";
            transaction.ExecuteNonQuery();

            fromReader.Close();
            fromFileStream.Close();
        }
        catch (Exception e)
        {
            ReleaseFailedImport(fromReader, fromFileStream, transaction, open_connection);

            this.G_tracelog.trace_err(@"..\inc\HistoryHD.cpp", 485, "MakeSettings()", e.ToString());
            return -1;
        }
        return 0;
    }
    /// <summary>
    /// Same wrapper shape as the MakeParams overload; it also prints the exception to the console.
    /// </summary>
    public int MakeSettings(string binFilePath, string pathDB, string tableName, String[] fieldsNames)
    {
        try
        {
            using (SQLiteConnection connection = new SQLiteConnection(String.Format(@"Data Source={0}; Version=3;", pathDB)))
            {
                connection.Open();
                if (MakeSettings(binFilePath, connection, tableName, fieldsNames) != 0)
                    return -1;
                connection.Close();
            }
        }
        catch (Exception e)
        {
            this.G_tracelog.trace_err(@"..\inc\HistoryHD.cpp", 322, "MakeSettings()", e.ToString());
            Console.WriteLine(e.ToString());
            return -1;
        }
        return 0;
    }
    /// <summary>
    /// Closes the reader and the file of a failed import and rolls back its rows, so the
    /// connection is left with no open transaction.
    /// </summary>
    private void ReleaseFailedImport(BinaryReader fromReader, FileStream fromFileStream, SQLiteCommand transaction, SQLiteConnection open_connection)
    {
        if (fromReader != null)
            fromReader.Close();

        if (fromFileStream != null)
            fromFileStream.Close();

        // AutoCommit is true when no transaction is open. ROLLBACK is therefore sent only when
        // BEGIN took effect and no COMMIT has ended it.
        if (transaction != null && !open_connection.AutoCommit)
        {
            transaction.CommandText = "ROLLBACK";
            transaction.ExecuteNonQuery();
        }
    }
    public int MakeErhistset(string binFilePath, SQLiteConnection open_connection, string tableName, String[] fieldsNames)
    {
        SQLiteCommand transaction = null;

        this.G_consider_the_degree = GetConsiderDegree(open_connection);

        // Here the divisors come from params_dictionary, keyed by parameter number.
        Dictionary<string, string> degreeByID = this.G_consider_the_degree ? DegreeByIdSetter(open_connection, "params_dictionary") : null;      

        FileStream fromFileStream = null;
        BinaryReader fromReader = null;
        try
        {
            transaction = new SQLiteCommand("BEGIN", open_connection);
            transaction.ExecuteNonQuery();

            string[] insertRow = new String[G_size_block];

            String packString = "";
            String param = "";

            int cur_pos = 0;
            int count = 0;
            string sId = "";

            long mul = 1;

            fromFileStream = new FileStream(binFilePath, FileMode.Open);
            fromReader = new BinaryReader(fromFileStream);

            while (fromReader.BaseStream.Position < fromReader.BaseStream.Length)
            {
                cur_pos = (int)fromReader.BaseStream.Position;

                // Record: int32 id, int32 seconds since 1970, int16 parameter number, int32 new
                // value, 14 bytes in all. With no inner loop, the next record is read right after
                // these fields.
                int _sId = fromReader.ReadInt32();
                insertRow[0] = _sId.ToString();

                param = "\"" + new DateTime(1970, 1, 1).AddSeconds((ulong)fromReader.ReadInt32()).ToString("yyyy.MM.dd HH:mm:ss") + "\"";
                insertRow[1] = param;

                short _parnum = fromReader.ReadInt16();
                insertRow[2] = _parnum.ToString();

                int _newPar = fromReader.ReadInt32();
                insertRow[3] = _newPar.ToString();

                // Scaling applies only when the parameter number is in the dictionary and is not
                // 0. For example, parameter 7 with divisor "10" turns 153 into 15.3.
                if (this.G_consider_the_degree && degreeByID.TryGetValue(insertRow[2], out sId))
                {
                    if (insertRow[2] != "0")
                    {
                        mul = System.Convert.ToInt64(sId);
                    }
                    else
                    {
                        mul = 1;
                    }

                    if (mul != 1)
                    {
                        double _newPar_d = Convert.ToDouble(insertRow[3]) / mul;
                        insertRow[3] = _newPar_d.ToString();
                        insertRow[3] = insertRow[3].Replace(',', '.');
                    }
                }

                // Same batching as MakeParams, with each full pack's SQL traced before it is
                // executed.
                if (count % G_sql_count == 0)
                {
                    if (count != 0)
                    {
                        transaction.CommandText = G_sqlMaster.GetSqlInsert(tableName, packString);
                        this.G_tracelog.trace_msg(transaction.CommandText);
                        transaction.ExecuteNonQuery();
                        count = 0;
                        packString = "";
                    }
                }
                else
                {
                    if (count != 0)
                        packString += ",";
                }

                packString += this.MultiInsert(insertRow);

                count++;
            }

            if (packString != "")
            {

                transaction.CommandText = G_sqlMaster.GetSqlInsert(tableName, packString);
                this.G_tracelog.trace_msg(transaction.CommandText);
                transaction.ExecuteNonQuery();

                packString = "";
            }

            transaction.CommandText = "COMMIT";
            transaction.ExecuteNonQuery();

            fromReader.Close();
            fromFileStream.Close();
        }
        catch (Exception)
        {
            // On failure, the rows already sent are committed rather than discarded. The caller's
            // connection is then closed and a modal message box is shown before -1 is returned.
            transaction.CommandText = "COMMIT";
            transaction.ExecuteNonQuery();

            if (fromReader != null)
                fromReader.Close();

            if (fromFileStream != null)
                fromFileStream.Close();

            open_connection.Close();            
            
            System.Windows.Forms.MessageBox.Show("Вероятней всего повреждены файлы журнала истории. Необходимо обновить прошивку КСУ.\n Для открытия поврежденных файлов обратитесь к разработчикам ПО по адресу: support@devteam.example.\n\nВ данный момент доступен журнал без критической истории параметров. Для продолжения нажмите ");
            return -1;
        }
        return 0;
    }
    public int MakeErhistset(string binFilePath, string pathDB, string tableName, String[] fieldsNames)
    {
        try
        {
            using (SQLiteConnection connection = new SQLiteConnection(String.Format(@"Data Source={0}; Version=3;", pathDB)))
            {
                connection.Open();
                // A failure here closes the connection and returns -1, as in the other overloads.
                if (MakeErhistset(binFilePath, connection, tableName, fieldsNames) != 0)
                {
                    connection.Close();
                    return -1;
                }
                connection.Close();
            }
        }
        catch (Exception e)
        {
            this.G_tracelog.trace_err(@"..\inc\HistoryHD.cpp", 509, "MakeErhistset()", e.ToString());
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Вернуть массив названий полей параметров
    /// </summary>
    /// <param name="connection">Открытое подключение к БД</param>
    /// <param name="lenght">Длина массива</param>
    /// <param name="database">Имя файла БД</param>
    /// <returns>Массив строк с названиями полей</returns>
    public string[] Params_ary(SQLiteConnection connection, int lenght, string database)
    {
        SqlMaster _sqlMaster = new SqlMaster(this.G_tracelog);

        string[] ary = null;

        // Builds column names from eight fixed names followed by "p" plus each params_dictionary
        // id, in the order ReadField returns them. For example, ids 1 and 5 give ten names ending
        // in p1 and p5.
        string[] ids = _sqlMaster.ReadField(connection, "params_dictionary", "id");

        ary = new String[8];

        ary[0] = "ID";
        ary[1] = "DTime";
        ary[2] = "ID_Events";
        ary[3] = "KOD_KSU";
        ary[4] = "KOD_PUPCH";
        ary[5] = "ID_Defenses";
        ary[6] = "KODI_PUPCH";
        ary[7] = "KODI_KSU";

        for (int i = 0; i<ids.Length; i++ )
        {
            // Grows by one slot per id, so n ids give 8 + n names.
            Array.Resize<string>(ref ary, ary.Length + 1);            
            ary[8 + i] = "p" + ids[i];
        }

        return ary;
    }

    /// <summary>
    /// Берем массив с названиями полей.
    /// </summary>
    /// <param name="connection">Открытое подключение</param>
    /// <param name="lenght">длинна массива полей</param>
    /// <param name="database">Имя файла БД</param>
    /// <returns>Массив строк-названий полей</returns>
    public string[] Settings_ary(SQLiteConnection connection, int lenght, string database)
    {
        SqlMaster _sqlMaster = new SqlMaster(this.G_tracelog);
        // Sized by lenght, so the caller must pass at least 6 plus the number of
        // settings_dictionary ids, or the fill loop throws IndexOutOfRangeException. Any extra
        // slots stay null.
        String[] ary = new String[lenght];

        String[] ids = _sqlMaster.ReadField(connection, "settings_dictionary", "id");


        ary[0] = "ID";
        ary[1] = "Operator_Type";
        ary[2] = "Access_Value";
        ary[3] = "Set_num";
        ary[4] = "Set_Old";
        ary[5] = "Set_New";

        for (int j =0; j<ids.Length; j++)
           ary[j + 6] = "p" + ids[j];

        return ary;
    }
    public string[] Erhistset_ary()
    {
        // Four fixed names, one for each of the four fields MakeErhistset reads per record.
        string[] ary = new String[4];

        ary[0] = "ID";
        ary[1] = "Dtime";
        ary[2] = "ParNum";
        ary[3] = "NewPar";

        return ary;
    }
    public string MultiInsert(string[] values)
    {
        // Joins the values with ", " inside parentheses; for example, {"1", "\"x\"", "2"} becomes
        // (1, "x", 2). Values are inserted as they are, so text must already carry its quotes. An
        // empty array returns null.
        string str = "(";
        for (int i = 0; i < values.Length; i++)
        {
            if (i == values.Length - 1)
            {
                str += values[i];
                return str + ")";
            }

            str += values[i] + ", ";
        }
        return null;
    }
    private string[] DegreeSetter(SQLiteConnection open_connection, string _table)
    {
        string[] dgr = new string[0];

        string _sql_params = String.Format("SELECT Degree FROM {0}", _table);
        SQLiteCommand open_command = new SQLiteCommand(_sql_params, open_connection);
        SQLiteDataReader reader = open_command.ExecuteReader();

        int counter = 0;
        if (reader.Read())
        {
            do       // пока есть результат запроса
            {
                Array.Resize<string>(ref dgr, dgr.Length+1);
                // Each Degree d becomes the text of 10^d, so 2 gives "100" and 0 gives "1". The
                // order is whatever the SELECT returns, since there is no ORDER BY.
                dgr[counter] = System.Convert.ToString(Math.Pow(10, System.Convert.ToDouble(reader[0])));
                counter++;
            } while (reader.Read());    // считывание элементов
        }
        reader.Close();
        open_command.Dispose();

        return dgr;
    }
    private Dictionary<string, string> DegreeByIdSetter(SQLiteConnection open_connection, string _table)
    {
        Dictionary<string, string> degreeById = new Dictionary<string, string>();

        string _sql_params = String.Format("SELECT ID, Degree FROM {0}", _table);
        SQLiteCommand open_command = new SQLiteCommand(_sql_params, open_connection);
        SQLiteDataReader reader = open_command.ExecuteReader();

        if (reader.Read())
        {
            do       // пока есть результат запроса
            {
                // Keys are the ID as text, so callers look them up with an int's ToString output,
                // such as "12".
                string Key = System.Convert.ToString(reader[0]);
                string Value = System.Convert.ToString(Math.Pow(10, System.Convert.ToDouble(reader[1])));

                // A repeated ID makes Dictionary.Add throw ArgumentException, which aborts the
                // calling import.
                degreeById.Add(Key, Value);

            } while (reader.Read());    // считывание элементов
        }
        reader.Close();
        open_command.Dispose();

        return degreeById;
    }
    private int GetServiceCount(SQLiteConnection open_connection, string _table)
    {
        int count = 0;

        string _sql = String.Format("SELECT count(*) FROM {0};", _table);
        SQLiteCommand sqliteCmd = new SQLiteCommand(_sql, open_connection);
        SQLiteDataReader reader = sqliteCmd.ExecuteReader();

        // Returns the table's row count, or 0 if no row comes back.
        if (reader.Read())
            count = Convert.ToInt32(reader[0]);
        reader.Close();
        sqliteCmd.Dispose();

        return count;
    }
    private bool GetConsiderDegree(SQLiteConnection open_connection)
    {
        bool consider_the_degree = false;

        string _sql = String.Format(@"SELECT Val FROM {0} WHERE constants = ""{1}"";", "constants", "consider_the_degree");
        SQLiteCommand sqliteCmd = new SQLiteCommand(_sql, open_connection);
        SQLiteDataReader reader = sqliteCmd.ExecuteReader();

        // No matching row means false; any non-zero Val means true.
        if (reader.Read())
            consider_the_degree = Convert.ToInt32(reader[0]) != 0;
        reader.Close();
        sqliteCmd.Dispose();

        return consider_the_degree;
    }

}
