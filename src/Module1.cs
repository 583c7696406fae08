/*
 * Converts a well log given on the command line, either an archived .htr file or a .his database,
 * into an XML export plus a report, returning 0 on success and a negative code on failure. main
 * checks the leading switch, has AttributeMaster parse the arguments into an Attributes object,
 * verifies folders and dates, then takes one of two branches. For .htr input it recreates a temp
 * folder, runs 7z.exe twice to unpack, checks the unpacked XML for an oilinfosystem element,
 * decrypts it and hands the resulting .his path to XmlMaker; .his input goes to XmlMaker directly.
 * The static G_saveHisFlag, set by --save_his in AttributeMaster, is read later by main and
 * DeleteTempFiles to keep or drop the .his database.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

internal partial class Module1
{
    /// <summary>
    /// Entry point. Order of work: help/about switches, argument parsing, path and date checks,
    /// then one branch per source extension (.htr or .his). Negative return values are error codes;
    /// -1 is returned after an unhandled exception.
    /// </summary>
    internal static int main(string[] args)
    {
        try
        {
            if (args.Length == 0)
            {
                ShowHelp();
                return 0;
            }
            // Only args[0] is tested for --help and --about; AttributeMaster has no case for them,
            // so elsewhere in the list they are skipped.
            if (args[0] == "--help")
            {
                ShowHelp();
                return 0;
            }
            if (args[0] == "--about")
            {
                ShowAbout();
                return 0;
            }

            // AttributeMaster writes a prefixed -src file name back into args, and a value-taking
            // switch placed last makes it index past the array, which the catch below turns into
            // -1.
            Attributes attributes = AttributeMaster(args);
            if (!correctAttr)
            {
                return 0;
            }

            string xmlPath = null;

            // sDbPath stays null when no -src switch was given, which is reported as -12.
            if (attributes.sDbPath == null)
            {
                Console.WriteLine("\nОперация не выполнена: " + "не введен путь к файлу. Для дополнительной информации введите \"--help\"");
                return -12;
            }
            // PathVerify checks only that the folder part exists, so a missing file still passes
            // here and is caught by the File.Exists check in each branch; a missing folder gives
            // -9.
            if (PathVerify(attributes.sDbPath) != 0)
            {
                Console.WriteLine("\nОперация не выполнена: " + "не удается найти указанный путь " + ":" + attributes.sDbPath);
                return PathVerify(attributes.sDbPath);
            }
            // PathVerify is evaluated first and returns -9 for a null path without throwing, so
            // the null test is what lets an omitted -out or -rept through.
            if (PathVerify(attributes.sXmlPath) != 0 && attributes.sXmlPath != null)
            {
                Console.WriteLine("\nОперация не выполнена: " + "не удается найти указанный путь " + ":" + attributes.sXmlPath);
                return PathVerify(attributes.sXmlPath);
            }
            if (PathVerify(attributes.sReportPath) != 0 && attributes.sReportPath != null)
            {
                Console.WriteLine("\nОперация не выполнена: " + "не удается найти указанный путь " + ":" + attributes.sReportPath);
                return PathVerify(attributes.sReportPath);
            }
            // By this point a parsed -dt value has already been reformatted to "yyyy.MM.dd
            // HH:mm:ss" by AttributeMaster, so this check sees that text, not the raw argument. A
            // value that did not parse is kept as given and fails here.
            if (DateVerify(attributes.sBeginTime) != 0 && attributes.sBeginTime != null)
            {
                Console.WriteLine("\nОперация не выполнена: " + "не верный формат времени. Для дополнительной информации введите \"--help\"");
                return DateVerify(attributes.sBeginTime);
            }
            if (DateVerify(attributes.sEndTime) != 0 && attributes.sEndTime != null)
            {
                Console.WriteLine("\nОперация не выполнена: " + "не верный формат времени. Для дополнительной информации введите \"--help\"");
                return DateVerify(attributes.sEndTime);
            }

            string sourcePath = attributes.sDbPath;
            if (attributes.sXmlPath != null)
            {
                xmlPath = attributes.sXmlPath;
            }

            // The comparison is case-sensitive: a name ending in .HTR or .HIS matches neither
            // branch and ends with -10.
            if (attributes.sExtension == ".htr")
            {
                if (!File.Exists(sourcePath))
                {
                    Console.WriteLine("\nОперация не выполнена: " + "не найден файл журнала .htr " + sourcePath);
                    return -2;
                }
                Console.WriteLine("Начало конвертации .htr-файла в формат OilInfoSystem.Xml");
                Decryptor decryptor = new Decryptor();
                Console.WriteLine("\nРаспаковка архива...");
                // The 500 ms pauses only space out the console messages; no later step reads
                // anything they wait for.
                Thread.Sleep(500);

                Process process = new Process();
                string startupPath = Application.StartupPath;
                // Deleting and recreating the folder clears files from an earlier run, which
                // matters because getRealImportXmlFileName takes the first .xml it finds there.
                createTempFolderForImport(attributes.sTempPath);
                string firstArguments = MakeArchArguments(attributes, 1);
                string secondArguments = MakeArchArguments(attributes, 2);
                // 7z.exe is expected in the application's startup folder; the first run extracts
                // the .htr into the temp folder, the second extracts from the file there named
                // after the source without its extension (see MakeArchArguments).
                string archiverPath = startupPath + "\\7z.exe";

                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.FileName = archiverPath;
                process.StartInfo.Arguments = firstArguments;
                process.Start();
                // Polls until the archiver exits, since ExitCode cannot be read from a running
                // process; any non-zero exit code counts as an unpacking failure and returns -4.
                while (!process.HasExited)
                {
                }
                if (process.ExitCode != 0)
                {
                    Console.WriteLine("\nОперация не выполнена: " + "ошибка распаковки файла .htr ");
                    process.Close();
                    return -4;
                }
                process.Close();

                // The second run extracts from the inner file the first run produced; a failure
                // gives the same -4.
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.FileName = archiverPath;
                process.StartInfo.Arguments = secondArguments;
                process.Start();
                while (!process.HasExited)
                {
                }
                if (process.ExitCode != 0)
                {
                    Console.WriteLine("\nОперация не выполнена: " + "ошибка распаковки файла .htr ");
                    process.Close();
                    return -4;
                }
                process.Close();

                // Returns -1 without a console message when no .xml file came out of the archive.
                string importXmlPath = getRealImportXmlFileName(attributes.sTempPath);
                if (importXmlPath == "" || importXmlPath == null)
                {
                    return -1;
                }
                // A missing oilinfosystem element gives -8; by then OilInfoSystemBlockVerificy has
                // already deleted the side files next to the import XML.
                if (OilInfoSystemBlockVerificy(importXmlPath) != 0)
                {
                    Console.WriteLine("\nОперация не выполнена: " + "несовместимая версия htr-файла ");
                    return -8;
                }
                Console.WriteLine("\nСоздание файла с базой данных...\n");
                Thread.Sleep(500);
                // Decrypt gets the import XML path and a -1 from it is reported as -5; the
                // database read next is taken from the same path with a .his extension.
                if (decryptor.Decrypt(importXmlPath) == -1)
                {
                    Console.WriteLine("\nОперация не выполнена: " + "нет доступа к файлу .htr ");
                    return -5;
                }
                Console.WriteLine("\n\nФайл с базой данных создан.");
                Thread.Sleep(500);
                Console.WriteLine("\nСоздание файла OilInfoSystem.Xml...");
                Thread.Sleep(500);

                string hisPath = Path.ChangeExtension(importXmlPath, ".his");
                XmlMaker htrMaker = new XmlMaker(attributes.sDbPath, hisPath, attributes.sBeginTime, attributes.sEndTime, xmlPath, attributes.sExtension, G_Cast);
                if (htrMaker.G_errorCode == 0)
                {
                    Console.WriteLine("\nСоздание файла OilInfoSystem.Xml завершено.");
                    Thread.Sleep(500);
                    Console.WriteLine("\nФормирование отчета...");
                    Thread.Sleep(500);
                    // An explicit -rept path is used as given; otherwise MakeReportPath derives
                    // one from the source path.
                    if (attributes.sReportPath != null)
                    {
                        htrMaker.MakeReport(hisPath, htrMaker.G_aryWithSettings, attributes.sReportPath);
                    }
                    if (attributes.sReportPath == null)
                    {
                        string reportPath = htrMaker.MakeReportPath(sourcePath);
                        htrMaker.MakeReport(hisPath, htrMaker.G_aryWithSettings, reportPath);
                    }
                    // With --save_his the temp .his is copied beside the source, overwriting a
                    // file of that name; for C:\Logs\well.htr the copy is C:\Logs\well.his.
                    if (G_saveHisFlag == 1)
                        File.Copy(hisPath, Path.ChangeExtension(sourcePath, ".his"), true);
                    Console.WriteLine("\nГотово.");
                    // Removing the whole temp folder also removes the temp .his and all unpacked
                    // files, so only the copy above survives. If the copy throws, the catch
                    // returns -1 and the folder stays.
                    deleteTempFileForImport(attributes.sTempPath);
                    return 0;
                }
                // When the XML export fails, the temp folder is removed and its error code is
                // returned.
                deleteTempFileForImport(attributes.sTempPath);
                return htrMaker.G_errorCode;
            }

            if (attributes.sExtension == ".his")
            {
                if (!File.Exists(sourcePath))
                {
                    Console.WriteLine("\nОперация не выполнена: " + "не найден файл журнала .his " + sourcePath);
                    return -3;
                }
                Console.WriteLine("Начало конвертации .his-файла в формат OilInfoSystem.Xml");
                Thread.Sleep(500);
                Console.WriteLine("\nСоздание файла OilInfoSystem.Xml...");
                Thread.Sleep(500);

                // Here the user's .his file itself is the database XmlMaker reads, so nothing is
                // unpacked or copied.
                XmlMaker hisMaker = new XmlMaker(attributes.sDbPath, sourcePath, attributes.sBeginTime, attributes.sEndTime, xmlPath, attributes.sExtension, 1);
                int errorCode = hisMaker.G_errorCode;
                if (errorCode == 0)
                {
                    Console.WriteLine("\nСоздание файла OilInfoSystem.Xml завершено.");
                    Thread.Sleep(500);
                    Console.WriteLine("\nФормирование отчета...");
                    Thread.Sleep(500);
                    if (attributes.sReportPath != null)
                    {
                        hisMaker.MakeReport(sourcePath, hisMaker.G_aryWithSettings, attributes.sReportPath);
                    }
                    if (attributes.sReportPath == null)
                    {
                        string reportPath = hisMaker.MakeReportPath(sourcePath);
                        hisMaker.MakeReport(sourcePath, hisMaker.G_aryWithSettings, reportPath);
                    }
                    Console.WriteLine("\nГотово.");
                    // The ".his" extension stops DeleteTempFiles from deleting the user's source
                    // database and the user's files beside it.
                    DeleteTempFiles(sourcePath, ".his");
                    return 0;
                }
                return errorCode;
            }

            // Debug.WriteLine(string, string) takes its second argument as a category, so the
            // extension is written as the message's category.
            Debug.WriteLine("Расширение! ", attributes.sExtension);
            // Reached for any other extension, including the empty one Path.GetExtension returns
            // for a name without a dot.
            if (attributes.sExtension != ".his" && attributes.sExtension != ".htr")
            {
                Console.WriteLine("\nОперация не выполнена: " + "не поддерживается расширение " + Path.GetExtension(attributes.sDbPath));
                return -10;
            }
        }
        catch (Exception)
        {
            Console.WriteLine("Что-то пошло не так.");
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Scans with current on a switch and next on the word after it. A value-taking switch advances
    /// both once in its block and once more at the loop's end, so for "-src a.htr -dt
    /// 2014.05.12_15-14-12" current visits 0 and 2 and the loop stops at 4. The later if statements
    /// in the same pass test the value word, which matches no switch. Unknown words are skipped one
    /// at a time.
    /// </summary>
    internal static Attributes AttributeMaster(string[] ARGS)
    {
        Attributes attributes = new Attributes();
        DateTime beginTime = default(DateTime);
        DateTime endTime = default(DateTime);
        int current = 0;

        if (current < ARGS.Length)
        {
            int next = 1;
            do
            {
                if (ARGS[current] == "-src" && ARGS.Length > 1)
                {
                    // A bare file name gets a ".\" prefix so Path.GetDirectoryName yields "."
                    // rather than an empty string, which Directory.Exists rejects in PathVerify;
                    // "well.htr" becomes ".\well.htr".
                    if (ARGS[next] == Path.GetFileName(ARGS[next]))
                        ARGS[next] = ".\\" + ARGS[next];
                    attributes.sDbPath = ARGS[next];
                    // The extension keeps the case it was typed in; main compares it exactly.
                    attributes.sExtension = Path.GetExtension(attributes.sDbPath);
                    current++;
                    next++;
                }
                if (ARGS[current] == "-dt")
                {
                    // Turns the documented form into one TryParse can read: 2014.05.12_15-14-12
                    // becomes 2014.05.12 15:14:12. Every hyphen is replaced, including any in the
                    // date part.
                    attributes.sBeginTime = ARGS[next].Replace('_', ' ');
                    attributes.sBeginTime = attributes.sBeginTime.Replace('-', ':');
                    // If parsing fails, the string stays invalid, so main's date check refuses it.
                    if (DateTime.TryParse(attributes.sBeginTime, out beginTime))
                        attributes.sBeginTime = beginTime.ToString("yyyy.MM.dd HH:mm:ss");
                    current++;
                    next++;
                }
                if (ARGS[current] == "-enddt")
                {
                    attributes.sEndTime = ARGS[next].Replace('_', ' ');
                    attributes.sEndTime = attributes.sEndTime.Replace('-', ':');
                    if (DateTime.TryParse(attributes.sEndTime, out endTime))
                        attributes.sEndTime = endTime.ToString("yyyy.MM.dd HH:mm:ss");
                    current++;
                    next++;
                }
                if (ARGS[current] == "-out")
                {
                    attributes.sXmlPath = ARGS[next];
                    // A value whose next-to-last character is a quote loses that quote and the
                    // final character, and one ending in a quote loses the quote; either way a
                    // backslash is appended, so C:\Out" becomes C:\Out\. A one-character value
                    // makes the index negative and throws.
                    if (attributes.sXmlPath[attributes.sXmlPath.Length - 2] == '"')
                    {
                        attributes.sXmlPath = attributes.sXmlPath.Remove(attributes.sXmlPath.Length - 2, 2);
                        attributes.sXmlPath += "\\";
                    }
                    if (attributes.sXmlPath[attributes.sXmlPath.Length - 1] == '"')
                    {
                        attributes.sXmlPath = attributes.sXmlPath.Remove(attributes.sXmlPath.Length - 1, 1);
                        attributes.sXmlPath += "\\";
                    }
                    current++;
                    next++;
                }
                if (ARGS[current] == "-rept")
                {
                    attributes.sReportPath = ARGS[next];
                    current++;
                    next++;
                }
                // --save_his takes no value, so only the loop's own step moves past it.
                if (ARGS[current] == "--save_his")
                {
                    G_saveHisFlag = 1;
                }
                current++;
                next++;
            } while (current < ARGS.Length);
        }

        // Path.GetTempPath can throw SecurityException without the needed permission; the fallback
        // puts the folder beside the source file instead. Both forms end with a separator.
        try
        {
            attributes.sTempPath = tempPathForImport();
        }
        catch (SecurityException)
        {
            string separator = "\\";
            attributes.sTempPath = Path.GetDirectoryName(attributes.sDbPath) + separator + "temp_htr2ois" + separator;
        }
        return attributes;
    }

    internal static void ShowHelp()
    {
        Console.WriteLine("\n\t\tПомощь по работе с утилитой htr2ois");
        Console.WriteLine("\nhtr2ois.exe -src \"filedirectoryPath\" [-dt date] [-enddt date] [-out \"filePath\"] [-rept \"filePath\"]");
        Console.WriteLine("\nАттрибуты: ");
        Console.WriteLine("\n-src\t\tПуть к файлу .htr (заключается в кавычки и обязательно \n\t\tзаканчивается символом '\\');");
        Console.WriteLine("\n-dt\t\tДата/время старше которых экспортировать данные (в формате \n\t\tГГГГ.ММ.ДД_ЧЧ-ММ-СС). Параметр не обязательный, в случае \n\t\tотсутствия будут выгружены все замеры;");
        Console.WriteLine("\n-enddt\t\tДата/время меньше которой экспортировать данные (в формате \n\t\tГГГГ.ММ.ДД_ЧЧ-ММ-СС). Параметр не обязательный, в случае \n\t\tотсутствия будут выгружены все замеры;");
        Console.WriteLine("\n-out\t\tПуть к файлу, куда будет сохранен .xml-файл (заключается в \n\t\tкавычки). Параметр не обязательный, в случае отсутствия будет \n\t\tиспользована та же папка, что указана в параметре -src;");
        Console.WriteLine("\n-rept\t\tПуть к файлу, куда будет сохранен отчет о выгрузке (заключается \t\tв кавычки). Параметр не обязательный, в случае отсутствия будет \t\tиспользована та же папка, что указана в параметре -src;");
        Console.WriteLine("\n--about\t\tИнформация об утилите htr2ois;");
        Console.WriteLine("\n--save_his\tСохранение файла формата Obvavan;");
        Console.WriteLine("\n\nПример ввода данных:\nhtr2ois.exe -src \"C:\\PathWithHTR\\file_example.htr\" -dt 2014.05.12_15-14-12 -enddt 2014.05.12_15-17-44 -out \"C:\\PathForXML\\file_example.xml\"");
    }

    /// <summary>
    /// Deletes existing files that share path's folder and base name, with the five side extensions
    /// or with no extension at all; absent ones are skipped.
    /// </summary>
    internal static void DeleteTempFiles(string path, string file_ext)
    {
        string[] files = new string[]
        {
            Path.ChangeExtension(path, ".parhist"),
            Path.ChangeExtension(path, ".sethist"),
            Path.ChangeExtension(path, ".erhist"),
            Path.ChangeExtension(path, ".xml"),
            Path.ChangeExtension(path, ".csv"),
            Path.GetDirectoryName(path) + "\\" + Path.GetFileNameWithoutExtension(path)
        };

        // The side files are unpacked ones only for archived input; beside a user's .his they are
        // the user's own.
        for (int index = 0; index < files.Length && file_ext != ".his"; index++)
        {
            if (File.Exists(files[index]))
                File.Delete(files[index]);
        }

        // Then the .his with that base name is deleted unless --save_his set G_saveHisFlag;
        // DeleteHisFile throws IOException if it stays locked.
        if (G_saveHisFlag == 0 && file_ext != ".his")
        {
            DeleteHisFile(path);
        }
    }

    internal static void ShowAbout()
    {
        Console.WriteLine("\n -------------------------------------------------------");
        Console.WriteLine("|\t\t\t\t\t\t\t|\n|\t\tОб утилите htr2ois.\t\t\t|");
        Console.WriteLine("|\t\t\t\t\t\t\t|\n|\tУтилита htr2ois служит конвертером\t\t| \n|\tфайлов .htr и .his\t\t\t\t| \n|\tв формат OilInfoSystem.Xml.\t\t\t|");
        Console.WriteLine("|\t\t\t\t\t\t\t|\n|\t\tООО \"Северный Вектор\"\t\t\t|");
        Console.WriteLine(string.Format("|\t\t\t\t\t\t\t|\n|\t\tВерсия {0}\t\t\t\t|", "1.02.00"));
        Console.WriteLine("|\t\t\t\t\t\t\t|\n -------------------------------------------------------");
    }

    /// <summary>
    /// Checks only the folder part: for C:\Out\report.txt it tests C:\Out. A root path such as C:\
    /// has no folder part and gives -9, as does a null path.
    /// </summary>
    internal static int PathVerify(string _sPath)
    {
        if (Directory.Exists(Path.GetDirectoryName(_sPath)))
            return 0;
        return -9;
    }

    /// <summary>
    /// Parsing follows the current culture's date rules; null or empty input gives -11.
    /// </summary>
    internal static int DateVerify(string _sDate)
    {
        DateTime date = default(DateTime);
        if (DateTime.TryParse(_sDate, out date))
            return 0;
        return -11;
    }

    internal static int DeleteHisFile(string _path)
    {
        // Path.ChangeExtension adds the dot itself, so "his" gives the .his name.
        _path = Path.ChangeExtension(_path, "his");
        // The connection is created and closed without being opened; GC.Collect then lets the
        // collector reclaim unreachable objects, whose finalizers may release handles on the file
        // before the delete.
        new SQLiteConnection("Data Source=" + _path + ";Version=3;").Close();
        GC.Collect();

        int attempt = 1;
        bool deleted = false;
        // Up to three attempts, waiting 100, 200 and 300 ms first. File.Delete does not throw for
        // a missing file, so an absent .his counts as deleted. Only IOException leads to a retry;
        // other exceptions pass straight out.
        while (attempt < 4 && !deleted)
        {
            try
            {
                Thread.Sleep(attempt * 100);
                File.Delete(_path);
                deleted = true;
            }
            catch (IOException)
            {
                attempt++;
            }
        }
        if (!deleted)
        {
            // This exception reaches main's catch, which returns -1.
            throw new IOException("Unable to close file" + _path);
        }
        return 0;
    }

    internal static string tempPathForImport()
    {
        // The folder name is fixed, so every run uses the same folder, which
        // createTempFolderForImport empties first.
        return Path.GetTempPath() + "temp_htr2ois" + Path.DirectorySeparatorChar;
    }

    internal static void createTempFolderForImport(string _path)
    {
        deleteTempFileForImport(_path);
        Directory.CreateDirectory(_path);
    }

    internal static void deleteTempFileForImport(string _path)
    {
        try
        {
            if (Directory.Exists(_path))
                Directory.Delete(_path, true);
        }
        catch (IOException)
        {
        }
    }

    /// <summary>
    /// Returns the first file, in the order Directory.GetFiles gives, whose extension is exactly
    /// .xml; subfolders are not searched and ".XML" does not match. Returns null when there is
    /// none.
    /// </summary>
    internal static string getRealImportXmlFileName(string _path)
    {
        string[] files = Directory.GetFiles(_path);
        for (int index = 0; index < files.Length; index++)
        {
            if (Path.GetExtension(files[index]) == ".xml")
                return files[index];
        }
        return null;
    }

    internal static int ArgParser(string[] _argv)
    {
        return 0;
    }

    /// <summary>
    /// Returns the word after the first occurrence of attr_name, or null when the name is absent or
    /// is the last word; later occurrences are never looked at.
    /// </summary>
    internal static string DetectParam(string attr_name, string[] _argv)
    {
        for (int index = 0; index < _argv.Length; index++)
        {
            if (_argv[index] == attr_name && _argv.Length > index + 1)
                return _argv[index + 1];
            if (_argv[index] == attr_name)
                return null;
        }
        return null;
    }

    /// <summary>
    /// Returns 0 when the XML at pathLog has an element named oilinfosystem anywhere, root
    /// included, and -8 otherwise; the name match is case-sensitive, and malformed XML throws into
    /// main's catch.
    /// </summary>
    internal static int OilInfoSystemBlockVerificy(string pathLog)
    {
        bool found;
        using (FileStream stream = new FileStream(pathLog, FileMode.Open, FileAccess.Read, FileShare.Read))
        using (XmlTextReader reader = new XmlTextReader(stream))
        {
            // With no resolver, external DTDs and entities are not fetched while reading.
            reader.XmlResolver = null;
            found = reader.ReadToDescendant("oilinfosystem");
            reader.Close();
            stream.Close();
        }
        if (found)
            return 0;

        // Passing ".htr" makes DeleteTempFiles delete the side files next to the import XML and,
        // unless --save_his was given, its .his.
        DeleteTempFiles(pathLog, ".htr");
        return -8;
    }

    /// <summary>
    /// Replaces the extension whether or not path has one; a null path gives null and a null ext
    /// removes the extension.
    /// </summary>
    internal static string SetExtensionIfNULL(string path, string ext)
    {
        return Path.ChangeExtension(path, ext);
    }

    /// <summary>
    /// Builds the 7-Zip command line: "e" extracts without folder structure, -y answers yes to
    /// prompts, -o sets the output folder. For C:\Logs\well.htr, step 1 extracts that file and step
    /// 2 extracts the temp folder's "well", the file step 1 is expected to produce. Any other step
    /// gives null.
    /// </summary>
    internal static string MakeArchArguments(Attributes attr, int step)
    {
        string arguments = null;
        if (step == 1)
        {
            arguments = "e -y \"" + attr.sDbPath + "\"" + " -o\"" + attr.sTempPath + "\"";
        }
        else if (step == 2)
        {
            arguments = "e -y \"" + attr.sTempPath + "\\" + Path.GetFileNameWithoutExtension(attr.sDbPath) + "\"" + " -o\"" + attr.sTempPath + "\"";
        }
        return arguments;
    }

    /// <summary>
    /// Joins with a space after every word, the last included: {"a", "b"} gives "a b ".
    /// </summary>
    internal static string MakeStringArguments(string[] _args)
    {
        string result = "";
        for (int index = 0; index < _args.Length; index++)
        {
            result += _args[index] + " ";
        }
        return result;
    }

    /// <summary>
    /// Splits on spaces only and drops empty pieces, so quotes are not honoured: "C:\My Logs\a.htr"
    /// becomes "C:\My and Logs\a.htr" with the quotes kept.
    /// </summary>
    internal static string[] ParseARGSString(string _sARGV)
    {
        char[] separators = new char[] { ' ' };
        return _sARGV.Split(separators, StringSplitOptions.RemoveEmptyEntries);
    }
}
