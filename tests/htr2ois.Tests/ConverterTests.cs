/*
 * Runs the built converter as a separate mono process and checks its exit code, console text and
 * the files it writes. Each test instance gets its own temp folder, which the constructor creates
 * and Dispose deletes with everything in it. .his inputs are built directly as SQLite databases,
 * while MakeHtr writes the xml description and the binary history files and packs them twice with
 * 7zz. Objects reads the written XML back, and Run narrows exit codes so that negative results
 * from main compare as negative numbers.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Xunit;

// The .htr branch unpacks into one shared temp folder, so the runs must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ConverterTests : IDisposable
{
    /// <summary>
    /// The "N" format gives 32 hex digits with no dashes, so every test instance writes into a
    /// folder of its own.
    /// </summary>
    private readonly string G_dir = Path.Combine(Path.GetTempPath(), "htr2ois_test_" + Guid.NewGuid().ToString("N"));

    public ConverterTests()
    {
        Directory.CreateDirectory(G_dir);
    }

    public void Dispose()
    {
        // The recursive delete also removes the out folder, the reports and any .htr left behind
        // by a test.
        Directory.Delete(G_dir, true);
    }

    /// <summary>
    /// Starts the built program as the README does (mono, MONO_IOMAP=all) and returns its exit code
    /// with the sign that main returned.
    /// </summary>
    private static int Run(out string output, params string[] args)
    {
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "htr2ois.exe");
        // Each argument is wrapped in double quotes so that a path containing spaces reaches the
        // program as a single argument.
        var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.StandardOutputEncoding = Encoding.UTF8;
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        // Together with StandardOutputEncoding this keeps the Cyrillic messages readable as UTF-8
        // on both sides of the pipe, so Contains can match them.
        info.EnvironmentVariables["LANG"] = "C.UTF-8";
        using (Process process = Process.Start(info))
        {
            // All output is read before WaitForExit, because a child that fills the pipe buffer
            // would otherwise block while the test waits on it forever.
            output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // On Unix an exit code is 0..255, so a main returning -12 exits with 244, and the
            // sbyte cast turns 244 back into -12.
            return (sbyte)process.ExitCode;
        }
    }

    /// <summary>
    /// Rows with dic 1 name a params column through id_dictionary (10 gives p10, 11 gives p11). The
    /// expected attribute values in the tests bear this out.
    /// </summary>
    private const string OilInfoSystem = "<oilinfosystem><item ID=\"1\" Name=\"well\" dic=\"0\" id_dictionary=\"1\"/>" +
        "<item ID=\"2\" Name=\"kind\" dic=\"0\" id_dictionary=\"2\"/><item ID=\"3\" Name=\"pad\" dic=\"0\" id_dictionary=\"3\"/>" +
        "<item ID=\"4\" Name=\"field\" dic=\"0\" id_dictionary=\"4\"/><item ID=\"5\" Name=\"iPump\" dic=\"1\" id_dictionary=\"10\"/>" +
        "<item ID=\"6\" Name=\"uIn\" dic=\"1\" id_dictionary=\"11\"/></oilinfosystem>\n";

    /// <summary>
    /// Packs log.htr in G_dir as the controller does: a 7z archive holding the 7z archive "log",
    /// which holds log.xml, log.parhist and log.sethist. Two params records, the first at Unix time
    /// firstTime, and three settings records, the last with a setting number outside 0..2000 that
    /// is not stored; parhistTail extra bytes break the .parhist record length.
    /// </summary>
    private string MakeHtr(string oilinfosystem = OilInfoSystem, int degree = 1, int firstTime = 1577872800, int parhistTail = 0)
    {
        string name = "log";
        string dir = Path.Combine(G_dir, "pack");
        Directory.CreateDirectory(dir);
        // Degree in params_dictionary sets the decimal places once consider_the_degree is 1. With
        // Degree 1 a raw 15 becomes 1.5, and with Degree 2 a raw 38012 becomes 380.12.
        File.WriteAllText(Path.Combine(dir, name + ".xml"),
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<log>\n" +
            "<settings_dictionary><item ID=\"1\" Name=\"well\" Degree=\"0\"/><item ID=\"2\" Name=\"kind\" Degree=\"0\"/>" +
            "<item ID=\"3\" Name=\"pad\" Degree=\"0\"/><item ID=\"4\" Name=\"field\" Degree=\"0\"/></settings_dictionary>\n" +
            "<params_dictionary><item ID=\"9\" Name=\"Version\" Degree=\"0\"/><item ID=\"10\" Name=\"p_I\" Degree=\"1\"/>" +
            "<item ID=\"11\" Name=\"U\" Degree=\"2\"/></params_dictionary>\n" +
            "<constants><item constants=\"consider_the_degree\" Val=\"" + degree + "\"/></constants>\n" +
            "<params_service><item ID=\"1\" Nicname=\"ev\"/><item ID=\"2\" Nicname=\"ksu\"/><item ID=\"3\" Nicname=\"pupch\"/>" +
            "<item ID=\"4\" Nicname=\"def\"/></params_service>\n" + oilinfosystem + "</log>\n");
        // params: id, Unix time, ID_Events, KOD_KSU, KOD_PUPCH, ID_Defenses, then p9, p10, p11.
        using (var writer = new BinaryWriter(File.Create(Path.Combine(dir, name + ".parhist"))))
        {
            // Each params record is 9 ints, or 36 bytes. 1577872800 is 2020-01-01 10:00:00 UTC and
            // the second time is 25.5 hours later, which the tests expect back as the first date
            // and as the 11-30-00 in the file name.
            foreach (int[] record in new[] { new[] { 1, firstTime, 0, 0, 0, 0, 1, 15, 38012 }, new[] { 2, 1577964600, 0, 0, 0, 0, 1, 16, 38013 } })
                foreach (int value in record)
                    writer.Write(value);
            // With parhistTail 3 the file is 75 bytes long, which is not a multiple of the 36-byte
            // record.
            writer.Write(new byte[parhistTail]);
        }
        // settings: id, two int16, setting number, old, new, then p1 to p4.
        using (var writer = new BinaryWriter(File.Create(Path.Combine(dir, name + ".sethist"))))
        {
            // A settings record is 4 + 2 + 2 + 6 × 4 = 32 bytes. The second record carries p1..p4
            // = 345, 2, 7, 12, which the tests expect as well, kind, pad and field. The third
            // record has setting number 3000.
            foreach (int[] record in new[] { new[] { 1, 1, 0, 0, 111, 1, 11, 1111 }, new[] { 2, 1, 0, 0, 345, 2, 7, 12 }, new[] { 3, 3000, 0, 0, 999, 9, 99, 9999 } })
            {
                writer.Write(record[0]);
                writer.Write((short)0);
                writer.Write((short)0);
                foreach (int value in record.Skip(1))
                    writer.Write(value);
            }
        }
        // The inner archive is created as inner.7z and then renamed, which is how it ends up named
        // log with no extension.
        SevenZip(dir, "a -t7z inner.7z " + name + ".xml " + name + ".parhist " + name + ".sethist");
        File.Move(Path.Combine(dir, "inner.7z"), Path.Combine(dir, name));
        // `7zz a` adds to an archive that already exists, so an .htr from an earlier MakeHtr call
        // in the same test is removed first. File.Delete does nothing if the file is missing.
        File.Delete(Path.Combine(G_dir, name + ".htr"));
        // The working directory is pack, so ../log.htr lands in G_dir and survives the deletion of
        // pack on the next line.
        SevenZip(dir, "a -t7z ../" + name + ".htr " + name);
        Directory.Delete(dir, true);
        return Path.Combine(G_dir, name + ".htr");
    }

    private static void SevenZip(string dir, string arguments)
    {
        // -bso0 silences the standard output messages of 7zz.
        var info = new ProcessStartInfo("7zz", "-bso0 " + arguments);
        info.UseShellExecute = false;
        info.WorkingDirectory = dir;
        using (Process process = Process.Start(info))
        {
            process.WaitForExit();
            // A failed pack fails the test here, before the converter is ever run.
            Assert.Equal(0, process.ExitCode);
        }
    }

    private static XmlNodeList Objects(string xmlPath)
    {
        var document = new XmlDocument();
        document.Load(xmlPath);
        // Nodes come back in document order, and the tests expect one object for each params row
        // that is exported.
        return document.SelectNodes("/data/object");
    }

    [Fact]
    public void HelpAndAbout()
    {
        string text;
        // Run with no arguments, the program is expected to print its usage and exit with 0.
        // --about is expected to show only the version text, without the option list.
        Assert.Equal(0, Run(out text));
        Assert.Contains("htr2ois.exe -src", text);
        Assert.Equal(0, Run(out text, "--help"));
        Assert.Contains("--save_his", text);
        Assert.Equal(0, Run(out text, "--about"));
        Assert.Contains("Версия 1.02.00", text);
        Assert.DoesNotContain("--save_his", text);
    }

    [Fact]
    public void HisToXmlInDateRange()
    {
        string his = Path.Combine(G_dir, "log.his");
        using (var connection = new SQLiteConnection("Data Source=" + his + "; Version=3;"))
        {
            connection.Open();
            new SQLiteCommand(
                "CREATE TABLE oilinfosystem(ID INTEGER, Name TEXT, dic INTEGER, id_dictionary INTEGER);" +
                "INSERT INTO oilinfosystem VALUES (1,'well',0,1),(2,'kind',0,2),(3,'pad',0,3),(4,'field',0,4)," +
                "(5,'zero',0,5),(6,'iPump',1,10),(7,'uIn',1,11);" +
                "CREATE TABLE settings(ID INTEGER, p1 REAL, p2 REAL, p3 REAL, p4 REAL, p5 REAL);" +
                "INSERT INTO settings VALUES (1,111,1,11,1111,9),(2,345,2,7,12,5);" +
                "CREATE TABLE params_dictionary(ID INTEGER, Name TEXT, Degree INTEGER);" +
                "INSERT INTO params_dictionary VALUES (9,'Mode',0),(10,'p_I',1),(11,'U',0);" +
                "CREATE TABLE params(ID INTEGER PRIMARY KEY, DTime TEXT, p9 REAL, p10 REAL, p11 REAL);" +
                "INSERT INTO params VALUES (1,'2020.01.01 10:00:00',1,1.5,380),(2,'2020.01.02 11:30:00',1,2.5,381)," +
                "(3,'2020.01.03 12:00:00',1,3.5,382),(4,'2020.01.04 13:00:00',1,4.5,383);", connection).ExecuteNonQuery();
        }
        // The log has no Version parameter, and a file of the user's stands beside it.
        File.WriteAllText(Path.Combine(G_dir, "log.xml"), "<user/>");
        string outDir = Path.Combine(G_dir, "out") + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(outDir);
        string report = Path.Combine(G_dir, "report.txt");

        string text;
        // -dt and -enddt take yyyy.MM.dd_HH-mm-ss. The range from 01-02 00:00 to 01-03 23:00 holds
        // only params rows 2 and 3, so two objects are expected.
        Assert.Equal(0, Run(out text, "-src", his, "-dt", "2020.01.02_00-00-00", "-enddt", "2020.01.03_23-00-00", "-out", outDir, "-rept", report));
        Assert.Contains("Готово.", text);

        // The file name joins the time of the last exported row with field-pad-well, here
        // 12-7-345.
        XmlNodeList objects = Objects(Path.Combine(outDir, "2020.01.03_12-00-00_ЭПУ-ИТЦ_12-7-345.xml"));
        Assert.Equal(2, objects.Count);
        XmlAttributeCollection first = objects[0].Attributes;
        // Attributes are expected as date first, then the oilinfosystem names in ID order. The
        // date is written as dd.MM.yyyy HH:mm:ss.
        Assert.Equal(new[] { "date", "well", "kind", "pad", "field", "zero", "iPump", "uIn" }, first.Cast<XmlAttribute>().Select(a => a.Name));
        Assert.Equal(new[] { "02.01.2020 11:30:00", "345", "2", "7", "12", "0", "2.5", "381" }, first.Cast<XmlAttribute>().Select(a => a.Value));
        Assert.Equal("03.01.2020 12:00:00", objects[1].Attributes["date"].Value);

        string reportText = File.ReadAllText(report);
        Assert.Contains("2020.01.03_12-00-00", reportText);
        Assert.Contains("номер скважины: \t\t345", reportText);
        Assert.Contains("номер куста: \t\t\t7", reportText);
        Assert.Contains("номер месторождения(цеха): \t12", reportText);
        // The converter must leave the user's own log.xml beside the .his untouched.
        Assert.Equal("<user/>", File.ReadAllText(Path.Combine(G_dir, "log.xml")));
    }

    [Fact]
    public void InputErrors()
    {
        string text;
        // The folder is new, so log.his never exists. A missing directory gives -9 while a missing
        // file in an existing directory gives -3. Month 13 and hour 25 both give -11.
        Assert.Equal(-12, Run(out text, "-src"));
        Assert.Contains("не введен путь к файлу", text);
        Assert.Equal(-9, Run(out text, "-src", Path.Combine(G_dir, "none", "log.his")));
        Assert.Contains("не удается найти указанный путь", text);
        Assert.Equal(-10, Run(out text, "-src", Path.Combine(G_dir, "log.txt")));
        Assert.Contains("не поддерживается расширение .txt", text);
        Assert.Equal(-3, Run(out text, "-src", Path.Combine(G_dir, "log.his")));
        Assert.Contains("не найден файл журнала .his", text);
        Assert.Equal(-11, Run(out text, "-src", Path.Combine(G_dir, "log.his"), "-dt", "2020.13.45_00-00-00"));
        Assert.Contains("не верный формат времени", text);
        Assert.Equal(-11, Run(out text, "-src", Path.Combine(G_dir, "log.his"), "-enddt", "2020.01.02_25-00-00"));
        Assert.Contains("не верный формат времени", text);
    }

    [Fact]
    public void HtrToXmlWithDegree()
    {
        string htr = MakeHtr();
        string text;
        Assert.Equal(0, Run(out text, "-src", htr));
        Assert.Contains("Готово.", text);

        // Without -out and -rept the test expects the XML, and a report named after the well
        // number, in the folder of the .htr.
        XmlNodeList objects = Objects(Path.Combine(G_dir, "2020.01.02_11-30-00_ЭПУ-ИТЦ_12-7-345.xml"));
        Assert.Equal(2, objects.Count);
        // The values come from settings record 2, because record 3 with setting number 3000 is not
        // stored. The params are scaled by Degree: 15 becomes 1.5 and 38012 becomes 380.12.
        Assert.Equal(new[] { "01.01.2020 10:00:00", "345", "2", "7", "12", "1.5", "380.12" }, objects[0].Attributes.Cast<XmlAttribute>().Select(a => a.Value));
        Assert.Equal("1.6", objects[1].Attributes["iPump"].Value);
        Assert.Contains("номер скважины: \t\t345", File.ReadAllText(Path.Combine(G_dir, "345.txt")));
        // The shared unpack folder under the system temp folder must be gone after a successful
        // run.
        Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), "temp_htr2ois")));
    }

    [Fact]
    public void HtrWithoutDegree()
    {
        string htr = MakeHtr(degree: 0);
        string text;
        Assert.Equal(0, Run(out text, "-src", htr));
        XmlNodeList objects = Objects(Path.Combine(G_dir, "2020.01.02_11-30-00_ЭПУ-ИТЦ_12-7-345.xml"));
        // With consider_the_degree 0 the raw integers 15 and 38012 pass through unscaled.
        Assert.Equal(new[] { "01.01.2020 10:00:00", "345", "2", "7", "12", "15", "38012" }, objects[0].Attributes.Cast<XmlAttribute>().Select(a => a.Value));
    }

    [Fact]
    public void HtrWithBrokenParhistIsRefused()
    {
        string text;
        // A .parhist whose length is not a whole number of records.
        Assert.Equal(-5, Run(out text, "-src", MakeHtr(parhistTail: 3)));
        Assert.Contains("нет доступа к файлу .htr", text);
        // A record whose time cannot be read fails the import part way.
        Assert.Equal(-5, Run(out text, "-src", MakeHtr(firstTime: -1)));
        Assert.Contains("нет доступа к файлу .htr", text);
        // Neither failed run may leave any XML output behind in G_dir.
        Assert.Empty(Directory.GetFiles(G_dir, "*.xml"));
    }

    [Fact]
    public void HtrIncompatibleIsRefused()
    {
        string text;
        Assert.Equal(-8, Run(out text, "-src", MakeHtr(oilinfosystem: "")));
        Assert.Contains("несовместимая версия htr-файла", text);
        // An oilinfosystem block with no settings (dic = 0) rows fails the export.
        Assert.Equal(-8, Run(out text, "-src", MakeHtr(oilinfosystem: "<oilinfosystem><item ID=\"5\" Name=\"iPump\" dic=\"1\" id_dictionary=\"10\"/></oilinfosystem>\n")));
        Assert.Contains("несовместимая версия htr-файла", text);
        Assert.Empty(Directory.GetFiles(G_dir, "*.xml"));
    }

    [Fact]
    public void SaveHisKeepsTheDatabase()
    {
        string htr = MakeHtr();
        string his = Path.Combine(G_dir, "log.his");
        string text;
        Assert.Equal(0, Run(out text, "-src", htr));
        // Without --save_his the intermediate database is not left beside the .htr.
        Assert.False(File.Exists(his));

        // With --save_his the database remains as log.his in the folder of the .htr. Times are
        // stored as yyyy.MM.dd HH:mm:ss, and p10 holds the already scaled 1.5 and 1.6.
        Assert.Equal(0, Run(out text, "-src", htr, "--save_his"));
        using (var connection = new SQLiteConnection("Data Source=" + his + "; Version=3;"))
        {
            connection.Open();
            using (SQLiteDataReader reader = new SQLiteCommand("SELECT DTime, p10 FROM params ORDER BY ID;", connection).ExecuteReader())
            {
                Assert.True(reader.Read());
                Assert.Equal("2020.01.01 10:00:00", reader.GetString(0));
                Assert.Equal(1.5, reader.GetDouble(1));
                Assert.True(reader.Read());
                Assert.Equal(1.6, reader.GetDouble(1));
                Assert.False(reader.Read());
            }
        }
    }
}
