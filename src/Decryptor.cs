/*
 * Builds an SQLite history database next to an xml-named input file. A LogConvertor first writes
 * the database to the same name with the .his extension. The .parhist and .sethist siblings are
 * then imported into that database over one shared connection. Every failure ends as -1, whether
 * it comes back as a -1 result or as an exception, which is logged through G_tracelog.
 */
using System;
using System.Threading;
using System.IO;
using System.Data.SQLite;
using Obvavan;



// Декодирование xml файла
class Decryptor
{
    
    Tracelog G_tracelog = new Tracelog();

    /// <summary>
    /// Создает файлы бд и проимпортирует в них данные из бинарников
    /// </summary>
    public int Decrypt(string xml_file)
    {
        if (xml_file == "")
            return -1;

        try
        {
            LogConvertor converter = new LogConvertor(G_tracelog);

            String dbPath = Path.ChangeExtension(xml_file, ".his");

            using (converter)
            {
                int loadIteration = 0;

                // Waits for the input to appear, up to five seconds in one-second steps.
                // Conversion is attempted even if the file never shows up.
                while (loadIteration < 5 && !File.Exists(xml_file))
                {
                    Thread.Sleep(1000);
                    loadIteration++;
                }

                if (converter.LogToDb(xml_file, dbPath) == -1)
                {
                    return -1;
                }
            }
                       
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbPath + "; Version=3;"))
            {
                connection.Open();

                // Sibling names come from swapping the extension. For example, C:\log\a.xml gives
                // a.his, a.parhist and a.sethist in C:\log.
                string his_file = Path.ChangeExtension(xml_file, ".parhist");
                string set_file = Path.ChangeExtension(xml_file, ".sethist");

                // Both imports run; Decrypt fails when either of them does.
                int resImParh = converter.ImportParhist(his_file, connection);
                int resImSeth = converter.ImportSethist(set_file, connection);

                connection.Close();
                if (resImParh != 0 || resImSeth != 0)
                    return -1;
            }
        }
        catch (Exception ex)
        {
           this.G_tracelog.trace_err(@"Decryptor.cpp", 52, "Decrypt()", ex.ToString());
            return -1;
        }
        return 0;
    }
}
