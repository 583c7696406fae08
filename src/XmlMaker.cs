/*
 * Exports measurements from a SQLite database into an XML file, and builds matching file names and
 * a text report. The constructor drives the whole export. GetSettings reads the newest settings
 * row into an integer array, SetListOfElements reads the attribute names, and SaveSchema queries
 * the params table, filtered by the user's time range if one is given, and writes one object
 * element per row. SaveSchema leaves its query in G_sqlMain, and FileNameMaster and MakeReport
 * reuse it to find the last measurement time. The naming and report methods index the settings
 * array at 0, 2 and 3, so they need at least four settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Data.SQLite;

class XmlMaker
{
    /// <summary>
    /// Zero on success. GetSettings sets -7 or -8 depending on the source extension when it fails,
    /// and SetListOfElements sets -7; the constructor checks it between steps.
    /// </summary>
    public int G_errorCode;
    /// <summary>
    /// Values from the newest settings row, one per dic = 0 entry of oilinfosystem, in the order
    /// those entries were read. SaveSchema writes them as attributes, and the naming methods use
    /// indices 0, 2 and 3.
    /// </summary>
    public int[] G_aryWithSettings;
    /// <summary>
    /// Names of the same dic = 0 entries, kept parallel to G_aryWithSettings.
    /// </summary>
    public string[] G_aryWithSettingsNames;

    // хранение структуры элементов xml-документа
    private string[] G_ListOfElements;
    // начальная и конечная дата для xml файла (вводит юзер)
    private string G_beginTime;
    /// <summary>
    /// Null means no upper bound. MakeReport also checks whether it is set to choose which
    /// last-date query to run.
    /// </summary>
    private string G_endTime;
    // путь до базы данных
    private string G_dbPath;
    // путь для создания нового xml-файла
    private string G_xmlPath;
    // путь, указанный пользователем
    private string G_userXmlPath;
    // опредеяет является исходный файл htr или no
    private string G_extension;
    // sql-запрос
    private string G_sqlMain;
    // исходный файл
    private string G_sourceFile;
    // кастомная точность
    private int G_Cast;

    /// <summary>
    /// The export runs during construction: settings, then element names, then SaveSchema.
    /// GetSettings must come first because the attribute layout in SaveSchema depends on how many
    /// settings it read.
    /// </summary>
    public XmlMaker(string srcFile, string dbPath, string _beginTime, string _endTime, string xmlPath, string _ext, int cast)
    {
        G_dbPath = dbPath;
        G_sourceFile = srcFile;
        G_beginTime = _beginTime;
        G_endTime = _endTime;
        G_extension = _ext;
        G_Cast = cast;

        G_userXmlPath = xmlPath;
        int settingsResult = GetSettings();

        if (G_errorCode == 0)
        {
            SetListOfElements();
            // If settings failed with an extension other than .his or .htr, GetSettings returns 0
            // but leaves the error code nonzero, so nothing runs; nor does it when the element
            // names could not be read.
            if (settingsResult == 0 && G_errorCode == 0)
            SaveSchema();
        }
    }


    
    /// <summary>
    /// Создает и возвращает путь к создаваемому файлу отчета
    /// </summary>
    public string PathWorker(string srcFile, string _sDbPath, int i)
    {
        // Builds <directory of srcFile>\<last time>_ЭПУ-ИТЦ_<s3>-<s2>-<s0>.xml. For example,
        // settings [11, 5, 22, 4] and a DTime ending in " 12:30:05" give a name ending
        // "_12-30-05_ЭПУ-ИТЦ_4-22-11.xml".
        string dir = Path.GetDirectoryName(srcFile);
        string lastDate = GetLastDate(_sDbPath);
        // Spaces and colons are replaced so the timestamp can appear in a Windows file name, where
        // colons are not allowed.
        lastDate = lastDate.Replace(' ', '_');
        lastDate = lastDate.Replace(':', '-');

        dir += "\\" + lastDate;
        dir += "_ЭПУ-ИТЦ_" + G_aryWithSettings[3];
            dir += "-" + G_aryWithSettings[2];
        dir += "-";
        dir += G_aryWithSettings[0];

        return dir + ".xml";
    }


    /// <summary>
    /// Same name layout as the first overload, but the time is the latest DTime among the rows that
    /// sql returns, not the latest params row.
    /// </summary>
    public string PathWorker(string @out, string _sDbPath, string sql)
    {
        string dir = Path.GetDirectoryName(@out);
        string lastDate = GetLastDate(_sDbPath, sql);
        lastDate = lastDate.Replace(' ', '_');
        lastDate = lastDate.Replace(':', '-');

        dir += "\\" + lastDate;
        dir += "_ЭПУ-ИТЦ_" + G_aryWithSettings[3];
        dir += "-" + G_aryWithSettings[2];
        dir += "-";
        dir += G_aryWithSettings[0];
       

        return dir + ".xml";
    }


    /// <summary>
    /// Same layout again, placed in the database file's own directory and using the latest params
    /// row.
    /// </summary>
    public string PathWorker(string _sDbPath)
    {
        string dir = Path.GetDirectoryName(_sDbPath);
        string lastDate = GetLastDate(_sDbPath);
        lastDate = lastDate.Replace(' ', '_');
        lastDate = lastDate.Replace(':', '-');

        dir += "\\" + lastDate;
        dir += "_ЭПУ-ИТЦ_" + G_aryWithSettings[3];
        dir += "-" + G_aryWithSettings[2];
        dir += "-";
        dir += G_aryWithSettings[0];


        return dir + ".xml";
    }

    /// <summary>
    /// Создает текстовый файл-отчет по результатам работы программы
    /// </summary>
    public void MakeReport(string _dbpath, int[] setAry, string _pathForReport)
    {
        // Only settings 0, 2 and 3 are reported, the same three numbers used in the generated file
        // names, so setAry must hold at least four values.
        string num1 = Convert.ToString(setAry[0]);
        string num3 = Convert.ToString(setAry[2]);
        string num4 = Convert.ToString(setAry[3]);

        string date;
        // With an end time, the date comes from the filtered export query, so it is the last time
        // within the range. Without one, it is the newest params row overall, even when a begin
        // time filtered the export.
        if (G_endTime != null)
        {
            date = GetLastDate(_dbpath, G_sqlMain);
        }
        else
        {
            date = GetLastDate(_dbpath);
        }

        date = date.Replace(' ', '_');
        date = date.Replace(':', '-');

        object[] args =
        {
            date, num1, num3, num4
        };

        string text = String.Format("- дата последнего замера: \t" +
                                           "{0}" +
                                     "\r\n" +
                                     "- номер скважины: \t\t" +
                                           "{1}" +
                                     "\r\n" + 
                                     "- номер куста: \t\t\t" +
                                           "{2}" +
                                     "\r\n" +
                                     "- номер месторождения(цеха): \t" + 
                                           "{3}", args);

        // WriteAllText replaces any existing file at that path.
        File.WriteAllText(_pathForReport, text);
    }


    public string MakeReportPath(string _sInputFilePath)
    {
        // The verbatim literal puts two backslash characters between the source file's directory
        // and a name made from setting 0.
        return Path.GetDirectoryName(_sInputFilePath) + @"\\" + G_aryWithSettings[0] + ".txt";
    }

    /// <summary>
    /// Определяет версию сборки
    /// </summary>
    private long GetKSUVersion()
    {
        SQLiteDataReader _sqlDataReader, oilDataReader;
        SQLiteCommand _sqlCmd;

        string dict_num = null;
        long result = 0;

        var _sqlConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3", G_dbPath));
        _sqlConnection.Open();


        // Two-step lookup: params_dictionary maps the name 'Version' to a number N, and the value
        // is then read from column pN of the newest params row.
        _sqlCmd = new SQLiteCommand("SELECT id " +
                                               "FROM params_dictionary " +
                                              $"WHERE Name = 'Version';", _sqlConnection);
        oilDataReader = _sqlCmd.ExecuteReader();
        //сохраняем таблицу словаря
        if (oilDataReader.Read())
        {
            dict_num = oilDataReader[0].ToString();
        }
        //закрытие ридера
        oilDataReader.Close();

        // If no 'Version' entry exists, there is no version column to read and the version stays 0.
        if (dict_num != null)
        {
            _sqlCmd.CommandText = "SELECT p" + dict_num + " FROM params " +
                                                                 "WHERE id = (SELECT MAX(id) FROM params);";
            _sqlDataReader = _sqlCmd.ExecuteReader();
            //сохраняем таблицу словаря
            if (_sqlDataReader.Read())
            {
                result = Convert.ToInt64(_sqlDataReader[0]);
            }
            //закрытие ридера
            _sqlDataReader.Close();
        }
        _sqlConnection.Close();

        return result;
    }


    /// <summary>
    /// Обновляет таблицу (моя ошибка)
    /// </summary>
    private void UpdateOISTable()
    {
        SQLiteDataReader oilInfoDataReader;
        SQLiteCommand _sqlCmd;

        string dict_num = null;
        SQLiteConnection _sqlConnection = null;

        try
        {
            _sqlConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3", G_dbPath));
            _sqlConnection.Open();


            // Finds the dictionary number of 'p_I' and points the oilinfosystem row named 'iPump'
            // at it, so later reads of that row's id_dictionary resolve to the p_I column.
            _sqlCmd = new SQLiteCommand("SELECT id " +
                                                  "FROM params_dictionary " +
                                                 $"WHERE Name = 'p_I';", _sqlConnection);
            oilInfoDataReader = _sqlCmd.ExecuteReader();
            //сохраняем таблицу словаря
            if (oilInfoDataReader.Read())
            {
                dict_num = oilInfoDataReader[0].ToString();
            }
            //закрытие ридера
            oilInfoDataReader.Close();

            string sql = "UPDATE oilinfosystem " +
                            $"SET id_dictionary=" + dict_num +
                            $" WHERE Name = 'iPump';";
            _sqlCmd.CommandText = sql;
            _sqlCmd.ExecuteNonQuery();
            _sqlConnection.Close();
        }
        catch (Exception)
        {
            if (_sqlConnection != null)
                _sqlConnection.Close();
            return;
        }
    }


    /// <summary>
    /// Создает список индексов градусов
    /// </summary>
    private int[] DegreesGetter(string _sql)
    {
        int[] degreesAry = new int[0];

        var _sqlConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3", G_dbPath));
        _sqlConnection.Open();

        SQLiteDataReader _sqlDataReader;
        var _sqlCommand = new SQLiteCommand(_sql, _sqlConnection);
        _sqlDataReader = _sqlCommand.ExecuteReader();
        
        int z = 0;
        if (_sqlDataReader.Read())
        {
            do
            {
                // The array grows by one per row, so it ends with one entry per row, taken from
                // the first column; no rows give an empty array.
                Array.Resize(ref degreesAry, degreesAry.Length + 1);
                degreesAry[z] = Convert.ToInt32(_sqlDataReader[0]);
                z++;
            } while (_sqlDataReader.Read());
        }
        _sqlDataReader.Close();
        _sqlConnection.Close();
        return degreesAry;
    }


    /// <summary>
    /// Создает выходной файл
    /// </summary>
    private string FileNameMaster(string @out)
    {
        string xmlName = null;

        // Path.GetFileName returns null for null and an empty string for a path ending in a
        // separator, so both cases get a generated name here. G_sqlMain must already be set,
        // because the date comes from it.
        if (Path.GetFileName(@out) == "" || @out == null)
        {
            string date = GetLastDate(G_dbPath, G_sqlMain);
            date = date.Replace(' ', '_');
            date = date.Replace(':', '-');

            xmlName += date;
            xmlName += "_ЭПУ-ИТЦ_" + G_aryWithSettings[3];
            xmlName += "-" + G_aryWithSettings[2];
            xmlName += "-";
            xmlName += G_aryWithSettings[0];
           
            return xmlName + ".xml";
        }
        else if (Path.GetFileName(@out) != "")
        {
            // Otherwise the user's own file name is kept and any directory part is dropped;
            // SaveSchema chooses the directory.
            return Path.GetFileName(@out);
        }

        return null;
    }


    /// <summary>
    /// Возвращает дату последнего замера из БД
    /// </summary>
    private string GetLastDate(string _dbpath)
    {
        string date = "";
        // MAX(ID) picks the newest row by id, not by time. An empty table leaves the result as an
        // empty string.
        string sql = "SELECT DTime FROM params WHERE id = (SELECT MAX(ID) FROM params);";

        var _sqlConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3;", _dbpath));
        _sqlConnection.Open();

        SQLiteDataReader _sqlDataReader;
        var _sqlCommand = new SQLiteCommand(sql, _sqlConnection);
        _sqlDataReader = _sqlCommand.ExecuteReader();

        if (_sqlDataReader.Read())
        {
            date = _sqlDataReader[0].ToString();
        }
        _sqlConnection.Close();

        return date;
    }


    private string GetLastDate(string _dbpath, string _sql)
    {
        string date = "";
        // Wrapping the export query as a subquery takes the maximum only over the rows it selects,
        // such as those within the user's range. With no rows, MAX yields NULL, and the DBNull
        // value's text is empty.
        string sql = $"SELECT MAX(DTime) FROM ({_sql});";

        var _sqlConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3;", _dbpath));
        _sqlConnection.Open();

        SQLiteDataReader _sqlDataReader;
        var _sqlCommand = new SQLiteCommand(sql, _sqlConnection);
        _sqlDataReader = _sqlCommand.ExecuteReader();

        if (_sqlDataReader.Read())
        {
            date = _sqlDataReader[0].ToString();
        }
        _sqlConnection.Close();

        return date;
    }


    /// <summary>
    /// Возвращает искомую дату
    /// </summary>
    private string GetNeedDateFormat(string _dt)
    {
        string dateTime;
        // The same space and colon replacement that the naming methods do inline.
        _dt = _dt.Replace(' ', '_');
        dateTime = _dt.Replace(':', '-');
        return dateTime;
    }


    /// <summary>
    /// Создает условие
    /// </summary>
    private string makeCondition()
    {
        string condition = "";
        // Single quotes are doubled so a typed value stays inside the SQL string literal.
        string beginTime = G_beginTime != null ? G_beginTime.Replace("'", "''") : null;
        string endTime = G_endTime != null ? G_endTime.Replace("'", "''") : null;
        // Both bounds are inclusive. For example, begin a and end b give " WHERE DTime >= 'a' AND
        // DTime <= 'b'".
        if (beginTime != null && endTime != null)
        {
            condition += " WHERE DTime >= '" + beginTime + "' AND " +
                              "DTime <= '"+endTime+"'";
            return condition;
        }

        if (beginTime != null)
        {
            condition += " WHERE DTime >= '" + beginTime + "'";
        }
        // This branch and the one above never both run, because the two-bound case has already
        // returned. With neither bound the condition stays empty.
        if (endTime != null)
        {
            condition += " WHERE DTime <= '" + endTime + "'";
        }
        return condition;
    }


    /// <summary>
    /// Отправляет запрос на создание списка параметров датчиков
    /// </summary>
    private string GetParams()
    {
        long KSUVersion = GetKSUVersion();

        string iPumpnames = "";

        // Versions inside this fixed range get the oilinfosystem update before the column list is
        // read.
        if (KSUVersion >= 150212202 && KSUVersion <= 150318162)
        {
            UpdateOISTable();
        }

        var _sqlConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3", G_dbPath));
        _sqlConnection.Open();

        // list of done values
        var reader = new SQLiteCommand($"SELECT id_dictionary " +
                                         "FROM oilinfosystem " +
                                         "WHERE dic = 1;", _sqlConnection).ExecuteReader();

        if (reader.Read())
        {
            do
            {
                // Each dic = 1 entry names a params column pN. For ids 4 and 9 the list becomes
                // "p4,p9," and, after trimming, "p4,p9".
                iPumpnames += "p" + reader[0] + ",";
            } while (reader.Read());
        }

        // Removes the trailing comma. With no dic = 1 rows the list stays empty.
        if (iPumpnames != "")
            iPumpnames = iPumpnames.Remove(iPumpnames.Length - 1);

        _sqlConnection.Close();
        return iPumpnames;
    }

    /// <summary>
    /// Создает схему xml и записывает в нее выборку значений
    /// </summary>
    private void SaveSchema()
    {
        int settingsIndex = 0;

        // список aryWithSettings
        int[] dataArray = G_aryWithSettings;

        // sql запрос
        DegreesGetter("SELECT degree FROM oilinfosystem, params_dictionary " +
                                      "WHERE oilinfosystem.dic = 1 " +
                                      "AND oilinfosystem.id_dictionary = params_dictionary.id;");

        string iPumpnames = GetParams();
        // Columns come in this order: DTime, then the dic = 1 columns in the order GetParams read
        // them. The attribute loop below consumes them in the same order.
        string sql_line = "SELECT DTime" + (iPumpnames != "" ? " ," + iPumpnames : "") + "  FROM params";
        if (G_beginTime != null || G_endTime != null)
        {
            sql_line += makeCondition();
        }

        // Stored before FileNameMaster runs, because a generated file name takes its date from
        // this query.
        G_sqlMain = sql_line;

        string fileName = FileNameMaster(G_userXmlPath);

        // Three cases. A path with a file name is used as given, a path ending in a separator gets
        // the generated name appended, and a null path puts the generated name beside the source
        // file.
        if (Path.GetFileName(G_userXmlPath) != "" && G_userXmlPath != null)
        {
            G_xmlPath = G_userXmlPath;
        }
        else if (Path.GetFileName(G_userXmlPath) == "")
        {
            G_xmlPath = G_userXmlPath + "\\" + fileName;
        }
        else if (G_userXmlPath == null)
        {
            G_xmlPath = Path.GetDirectoryName(G_sourceFile) + "\\" + fileName;
        }

        var _sqlConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3", G_dbPath));
        _sqlConnection.Open();

        SQLiteDataReader _sqlDataReader;
        var _sqlCommand = new SQLiteCommand(sql_line, _sqlConnection);
        _sqlDataReader = _sqlCommand.ExecuteReader();
        // An empty data root is written with windows-1251 encoding and closed, then reloaded as an
        // XmlDocument so rows can be added as nodes before one save at the end.
        XmlTextWriter textWriter = new XmlTextWriter(G_xmlPath, Encoding.GetEncoding("windows-1251"));

        textWriter.WriteStartDocument();
        textWriter.WriteStartElement("data");
        textWriter.WriteEndElement();
        textWriter.Close();

        XmlDocument xDoc = new XmlDocument();
        xDoc.Load(G_xmlPath);
        // добавление данных в xml
        if (_sqlDataReader.Read())
        {
            do
            {
                // второй элемент документа
                // имя элемента, который содержит атрибуты
                XmlNode xNode = xDoc.CreateElement("object");
                xDoc.DocumentElement.AppendChild(xNode);
                // данные для создания атрибута (первый элемент массива)
                // номер элемента для добавления атрибута
                int readerColumn = 0;
                int i = 0;

                if (0 < G_ListOfElements.Length) { 
                    do
                    {
                        // Index 0 is date; after it come the names of every oilinfosystem row. The
                        // first N names must be the N settings in GetSettings order, and the rest
                        // must match the params columns after DTime. With three settings and two
                        // data columns, i = 1..3 write settings 0..2, and i = 4 and 5 read reader
                        // columns 1 and 2.
                        XmlAttribute attr = xDoc.CreateAttribute(G_ListOfElements[i]);

                        // для даты
                        if (i == 0)
                        {
                            DateTime readingTime = new DateTime();
                            // If parsing fails, readingTime keeps DateTime's default value, and
                            // that value is written instead.
                            DateTime.TryParse(_sqlDataReader[0].ToString(), out readingTime);
                            attr.Value = readingTime.ToString("dd.MM.yyyy HH:mm:ss");
                            xNode.Attributes.Append(attr);
                            // Column 0 held DTime, so data values start at column 1.
                            readerColumn++;
                        }

                        // для градусов
                        if (i < dataArray.Length + 1) // true 0 1 2 3 4 5 6 (i = 0)
                        {
                            if (i != 0)
                            {
                                string attrValue;
                                if (settingsIndex == 4)
                                {
                                    // The setting at index 4 is always written as "0", whatever
                                    // its stored value.
                                    attrValue = "0";
                                }
                                else
                                {
                                    attrValue = Convert.ToString(dataArray[settingsIndex]).Replace(',', '.');
                                }
                                attr.Value = attrValue;
                                xNode.Attributes.Append(attr);
                                settingsIndex++;
                            }
                        }
                        // для данных
                        else
                        {
                            if (i != 0)
                            {
                                string attrValue = _sqlDataReader[readerColumn].ToString();
                                // Values are rendered with the current culture, so any decimal
                                // comma becomes a point.
                                attr.Value = attrValue.Replace(',', '.');
                                xNode.Attributes.Append(attr);
                                readerColumn++;
                            }
                        }
                        i++;
                    } while (i < G_ListOfElements.Length);
                }
                // Reset per row so each object starts again from setting 0.
                settingsIndex = 0;
            } while (_sqlDataReader.Read());
        }
        _sqlConnection.Close();

        // сохранение изменений в документе
        xDoc.Save(G_xmlPath);
    }


    /// <summary>
    /// Задает массив элеменов для создания шаблона XML
    /// </summary>
    private int SetListOfElements()
    {
        SQLiteConnection _sqlConnection = null;
        try
        {
            // список значений из таблицы oilinfosystem
            G_ListOfElements = new string[0];
            // No ORDER BY is used, so names come in the table's natural order, which SaveSchema
            // relies on to match the settings and column order.
            string sql_query = "SELECT Name FROM oilinfosystem;";
            int i_count = 0;

            _sqlConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3", G_dbPath));
            _sqlConnection.Open();

            SQLiteDataReader _sqlDataReader;
            var _sqlCommand = new SQLiteCommand(sql_query, _sqlConnection);
            _sqlDataReader = _sqlCommand.ExecuteReader();

            while (_sqlDataReader.Read())
            {
                Array.Resize(ref G_ListOfElements, G_ListOfElements.Length + 1);
                G_ListOfElements[i_count] = _sqlDataReader[0].ToString();
                i_count++;
            }

            _sqlDataReader.Close();

            //Слияние массивов
            string[] elements = new string[G_ListOfElements.Length + 1];
            // date goes first so that index 0 lines up with DTime in column 0 of the export query.
            // An empty table still yields this one element.
            elements[0] = "date";

            int elementIndex = 0;
            foreach (var name in G_ListOfElements)
            {
                elements[++elementIndex] = name;
            }
            G_ListOfElements = elements;

            _sqlConnection.Close();

            return G_errorCode = 0;
        }
        catch (Exception)
        {
            if (_sqlConnection != null)
                _sqlConnection.Close();
            // Any failure prints the message and waits for a key press on the console before
            // returning -7.
            Console.WriteLine("\n" + "Операция не выполнена: " + "несовместимая версия his-файла ");
            Console.ReadKey();
            return G_errorCode = -7;
        }
    }


    /// <summary>
    /// Создает список настроек
    /// </summary>
    private int GetSettings()
    {
        SQLiteDataReader _sqlDataReader = null;
        SQLiteConnection _sqlConnection = null;
        // значение запроса к БД
        string query = null;
        // кол-во элементов в массиве
        int j = 0;

        try
        {
            j = 0;
            // массив значений (галки, маресы, нпз, цехи)
            G_aryWithSettings = new int[0];
            G_aryWithSettingsNames = new string[0];


            _sqlConnection = new SQLiteConnection(string.Format("Data Source = {0}; Version = 3", G_dbPath));
            _sqlConnection.Open();

            // id_dictionary в текстовом формате
            var _sqlCommand = new SQLiteCommand(
                "SELECT id_dictionary, Name FROM oilinfosystem " +
                                          "WHERE dic = 0;", _sqlConnection);

            _sqlDataReader = _sqlCommand.ExecuteReader();

            while (_sqlDataReader.Read()) // id_dictionary = p + значение (p1, p2, p3, ...)
            {
                // For ids 3 and 7 this builds "p3, p7, ", and the Remove below cuts the last two
                // characters to leave "p3, p7".
                query += "p" + _sqlDataReader[0] + ", ";

                Array.Resize(ref G_aryWithSettingsNames, G_aryWithSettingsNames.Length + 1);
                G_aryWithSettingsNames[j] = _sqlDataReader[1].ToString();
                j++;
            }

            j = 0;
            // удаление запятой + сдвиг
            query = query.Remove(query.Length - 2); // a, b, 

            
            _sqlDataReader.Close();
            // запрос к БД с использованием параметров
            _sqlCommand.CommandText = "SELECT " + query + 
                                         " FROM settings" +
                                         " WHERE id = " +
                                         "(SELECT MAX(id) FROM settings);";
            _sqlDataReader = _sqlCommand.ExecuteReader();

            // запись значений в массив
            if (_sqlDataReader.Read())
            {
                // One int is stored per column. A NULL or non-numeric value makes Convert.ToInt32
                // throw, which sends control to the catch; an empty settings table leaves the
                // array empty.
                while (j < _sqlDataReader.FieldCount)
                {
                    Array.Resize(ref G_aryWithSettings, G_aryWithSettings.Length + 1);
                    // данные з БД в массив значений
                    G_aryWithSettings[j] = Convert.ToInt32(_sqlDataReader[j]);


                    j++;
                }

            }
            _sqlDataReader.Close();
            _sqlConnection.Close();
            return G_errorCode = 0;
        }
        catch (Exception)
        {
            if (_sqlDataReader != null)
                _sqlDataReader.Close();
            if (_sqlConnection != null)
                _sqlConnection.Close();
            // The error code depends on the source extension: -7 for .his and -8 for .htr.
            if (G_extension == ".his")
            {
                Console.WriteLine("\n" + "Операция не выполнена: " + "несовместимая версия his-файла ");
                return G_errorCode = -7;
            }
            if (G_extension == ".htr")
            {
                Console.WriteLine("\n" + "Операция не выполнена: " + "несовместимая версия htr-файла ");
                return G_errorCode = -8;
            }

            // Any other extension returns 0 without assigning G_errorCode, so it keeps its earlier
            // value, which in the constructor is still the field's default of zero.
            return 0;
        }
    }
}
