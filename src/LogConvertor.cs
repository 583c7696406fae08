/*
 * Imports an XML log into a SQLite database. LogToDb has SqlMaster create the database, opens one
 * connection and transaction, and runs AllDataToDb. AllDataToDb copies a fixed list of XML blocks
 * into tables of the same names, stopping at the first block that fails. DataToDb turns each item
 * element of one block into one INSERT. ImportParhist, ImportErhist and ImportSethist rebuild the
 * params, erhistset/erhist and settings tables from history files through HistoryHD, and size rows
 * from the row count of dictionary tables that AllDataToDb fills. Public methods return 0 on
 * success and -1 on failure.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Data.SQLite;

using Obvavan;
using System.Xml;



class LogConvertor : Component
{
    String[] xml_attribute;
    String[] attribute_name;
    String[] fields_history;
    String database_path;

    /// <summary>
    /// Built in the constructor from the same trace log and shared by every import method.
    /// </summary>
    SqlMaster G_SqlMaster;
    Tracelog G_tracelog;


    public LogConvertor(Tracelog tracelog)
    {
        G_tracelog = tracelog;
        G_SqlMaster = new SqlMaster(tracelog);

    }

    /// <summary>
    /// Returns 0 only when every block was imported and committed, and -1 when database creation or
    /// any block fails.
    /// </summary>
    public int LogToDb(String pathXML, String pathDb)
    {

        // Creation runs before any connection opens, so a -1 here leaves nothing open.
        if (G_SqlMaster.CreateDbFull(pathDb) == -1)
        {
            return -1;
        }


        // The using block closes the connection, and rolls back the transaction, when the import
        // throws.
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + pathDb + "; Version=3;"))
        {
            connection.Open();

            // DoSQL receives this same connection for every INSERT, so the whole import sits in
            // this one transaction.
            SQLiteTransaction transaction = connection.BeginTransaction();
            Console.WriteLine("Создание таблиц");

            int result = AllDataToDb(pathXML, connection);

            // A failed block leaves no part of the import behind.
            if (result == 0)
                transaction.Commit();
            else
                transaction.Rollback();
            connection.Close();
            connection.Dispose();

            return result;
        }
    }

    /// <summary>
    /// Blocks run in the order listed, with list tables before their detail tables (transcript_list
    /// before transcript). If "bookmarks" fails, grid_settings through oilinfosystem never run, and
    /// LogToDb rolls back the blocks already inserted.
    /// </summary>
    public int AllDataToDb(String pathXML, SQLiteConnection connection)
    {
 
        if (DataToDb(connection, pathXML, "settings_dictionary") == -1)
        {
            return -1;
        };

        if (DataToDb(connection, pathXML, "transcript_list") == -1)
        {
            return -1;
        };

        if (DataToDb(connection, pathXML, "transcript") == -1)
        {
            return -1;
        };

        if (DataToDb(connection, pathXML, "events_dictionary") == -1)
        {
            return -1;
        };
        if (DataToDb(connection, pathXML, "defenses_dictionary") == -1)
        {
            return -1;
        };

        if (DataToDb(connection, pathXML, "params_dictionary") == -1)
        {
            return -1;
        };

        if (DataToDb(connection, pathXML, "status_dictionary") == -1)
        {
            return -1;
        };

        if (DataToDb(connection, pathXML, "constants") == -1)
        {
            return -1;
        };
        if (DataToDb(connection, pathXML, "params_required") == -1)
        {
            return -1;
        };
        if (DataToDb(connection, pathXML, "params_service") == -1)
        {
            return -1;
        };

        if (DataToDb(connection, pathXML, "settings_required") == -1)
        {
            return -1;
        };

        if (DataToDb(connection, pathXML, "settings_service") == -1)
        {
            return -1;
        };

        if (DataToDb(connection, pathXML, "bookmarks_list") == -1)
        {
            return -1;
        };
        if (DataToDb(connection, pathXML, "bookmarks") == -1)
        {
            return -1;
        };
        if (DataToDb(connection, pathXML, "grid_settings") == -1)
        {
            return -1;
        };
        if (DataToDb(connection, pathXML, "grid_params") == -1)
        {
            return -1;
        };

        if (DataToDb(connection, pathXML, "chart_list") == -1)
        {
            return -1;
        };

        if (DataToDb(connection, pathXML, "chart") == -1)
        {
            return -1;
        };

        if (DataToDb(connection, pathXML, "oilinfosystem") == -1)
        {
            return -1;
        };

        return 0;
    }

    /// <summary>
    /// Reopens the log on each call, so the search for blockName always starts at the top of the
    /// document. A block that is absent still returns 0 with no rows. Any exception, from the XML
    /// reader or from DoSQL, returns -1.
    /// </summary>
    public int DataToDb(SQLiteConnection connection, String pathLog, String blockName)
    {
        FileStream file;

        using (file = new FileStream(pathLog, FileMode.Open, FileAccess.Read, FileShare.Read))
        {

            using (XmlReader reader = new XmlTextReader(file))
            {

                try
                {
                    bool isFind;
                    isFind = reader.ReadToDescendant(blockName);

                    if (isFind == true)
                    {
                        // Reading stops at the next node named like the block, which is its end
                        // tag, or at the end of the file.
                        while (reader.Read() && reader.Name != blockName)
                        {
                            // An end tag or an item with no attributes holds no row.
                            if (reader.Name == "item" && reader.AttributeCount > 0)
                            {

                                String block = "", attribute = "", value = "";
                                int attributeCount = reader.AttributeCount;
                                int i;
                         
                                // Every attribute but the last gets a trailing comma, and the last
                                // is added after the loop. For example, item a="1" b="x'y" in
                                // bookmarks gives INSERT INTO bookmarks ("a","b") VALUES
                                // ('1','x''y');
                                for (i = 0; i < attributeCount-1; i++)
                                {
                                    reader.MoveToAttribute(i);
                                    attribute += QuoteIdentifier(reader.Name) + ",";
                                    // The value is looked up by the current attribute's own name.
                                    // A null value becomes an empty string, and single quotes are
                                    // doubled so the literal stays closed.
                                    value += "'" + (reader.GetAttribute(reader.Name) ?? "").Replace("'", "''") + "'" + ",";
                                }
                                reader.MoveToAttribute(i);
                                attribute += QuoteIdentifier(reader.Name);
                                value += "'" + (reader.GetAttribute(reader.Name) ?? "").Replace("'", "''") + "'";



                                // The column names are quoted but blockName is not, so it must be
                                // a plain table name. It comes from the fixed list in AllDataToDb.
                                block = String.Format("INSERT INTO {0} ({1}) VALUES ({2});", blockName, attribute, value);
                                G_SqlMaster.DoSQL(connection, block);

                            }


                        }
                    }
                }
                catch(Exception ex)
                {
                    reader.Close();
                    file.Close();

                    return -1;

                }
                

                reader.Close();
            }



            file.Close();
        }

        return 0;


    }

    /// <summary>
    /// Wraps a name in double quotes and doubles any double quote inside it, so a"b becomes "a""b".
    /// </summary>
    private static String QuoteIdentifier(String name)
    {
        return "\"" + name.Replace("\"", "\"\"") + "\"";
    }

    public int SetDatabasePath(String path)
    {
        database_path = path;
        return 0;
    }

    public String GetDatabasePath()
    {
        return database_path;
    }

    /// <summary>
    /// If the file is missing, an empty params table is still created before returning -1, so later
    /// queries find the table. The row width is the params_dictionary row count plus 6: 20
    /// dictionary rows give a width of 26.
    /// </summary>
    public int ImportParhist(String fileParhist, SQLiteConnection connection)
    {
        String table = "params";
        HistoryHD history;

        if (File.Exists(fileParhist) == false)
        {
            G_SqlMaster.CreateTableParams(connection);
            return -1;
        }

        // A failed drop is ignored, and CreateTableParams runs next either way.
        try
        {
            G_SqlMaster.DeleteTableIfExists(connection, table);
        }
        catch (Exception ex)
        {

        }


        // The count comes from params_dictionary, so that block must already be imported for the
        // width to match.
        int rowCount = G_SqlMaster.RowCount(connection, "params_dictionary");
        G_SqlMaster.CreateTableParams(connection);

        history = new HistoryHD(G_tracelog);
        String[] params_ary = history.Params_ary( connection,  rowCount, fileParhist);
        history.Setup(rowCount + 6, 4, 0, 1, 1, 477, 500, 501);
        int result = history.MakeParams(fileParhist, connection, table, params_ary);

        if (history != null)
            history.Dispose();

        return result;
    }

    /// <summary>
    /// A missing file still creates empty erhistset and erhist tables before returning -1.
    /// Otherwise erhistset is refilled from the file with a fixed width of 4, and ErhistMaster then
    /// builds erhist from it.
    /// </summary>
    public int ImportErhist(String fileParhist, SQLiteConnection connection)
    {
        String table = "erhistset";
        HistoryHD history;

        if (File.Exists(fileParhist) == false)
        {
            G_SqlMaster.CreateTableErhistSet(connection);
            G_SqlMaster.CreateTableErhist(connection);
            return -1;
        }

        try
        {
            G_SqlMaster.DeleteTableIfExists(connection, table);
        }
        catch (Exception ex)
        {

        }
        G_SqlMaster.CreateTableErhistSet(connection);
       


        // Преобразует сырую erhist в таблицу Erhist
        history = new HistoryHD(G_tracelog);
        String[] ErhistSet_ary = history.Erhistset_ary();
        history.Setup(4, 4, 0, 1, 1, 477, 500, 501);


        try
        {
            // erhist is dropped here and not recreated by this method before FillErhist runs.
            G_SqlMaster.DeleteTableIfExists(connection, "erhist");
        }
        catch (Exception ex)
        {

        }

        int result = history.MakeErhistset(fileParhist, connection, table, ErhistSet_ary);

        if (history != null)
            history.Dispose();

        // A failed MakeErhistset returns before FillErhist, so erhist is not filled.
        if (result != 0)
            return -1;

        ErhistMaster erhistInterpreter =  new ErhistMaster(G_tracelog);
        if (erhistInterpreter.FillErhist(connection) == -1)
            return -1;
        // Its outcome does not change the 0 that follows.
        erhistInterpreter._deleteFirstRow(connection);

        return 0;
    }

    /// <summary>
    /// Width is the settings_dictionary row count plus 6: 10 settings give 16. Setup gets the same
    /// arguments as in ImportParhist except the fourth, which is 0 here.
    /// </summary>
    public int ImportSethist(String fileParhist, SQLiteConnection connection)
    {
        String table = "settings";
        HistoryHD history;
        int SethistWidth;


        if (File.Exists(fileParhist) == false)
        {
            G_SqlMaster.CreateTableSettings(connection);
            return -1;
        }

        try
        {
            G_SqlMaster.DeleteTableIfExists(connection, table);
        }
        catch (Exception ex)
        {

        }
        int settingsCount = G_SqlMaster.RowCount(connection, "settings_dictionary");
        SethistWidth = settingsCount + 6;
        G_SqlMaster.CreateTableSettings(connection);

        history = new HistoryHD(G_tracelog);
        String[] Settings_ary = history.Settings_ary(connection, SethistWidth, fileParhist);
        history.Setup(SethistWidth, 4, 0, 0, 1, 477, 500, 501);

        int result = history.MakeSettings(fileParhist, connection, table, Settings_ary);

        if (history != null)
            history.Dispose();

        return result;
    }

}
