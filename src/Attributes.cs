/*
 * Holds the settings that describe one xml log: a begin and end time, paths for the xml file,
 * database, report and temp location, and a file extension. Each value is a plain string behind a
 * get/set property with no checks.
 */
using System;






// Описание xml файла
class Attributes
{
    /// <summary>
    /// Both times are kept as raw strings; nothing here parses them or checks their format.
    /// </summary>
    string m_sBeginTime;
    string m_sEndTime;

    string m_sXmlPath;
    string m_sDbPath;
    string m_sReportPath;
    string m_sExtension;
    string m_sTempPath;

    public String sBeginTime
    {
        get { return m_sBeginTime; }
        set { m_sBeginTime = value; }
    }

    public String sEndTime
    {
        get { return m_sEndTime; }
        set { m_sEndTime = value; }
    }

    public String sXmlPath
    {
        get { return m_sXmlPath; }
        set { m_sXmlPath = value; }
    }

    public String sDbPath
    {
        get { return m_sDbPath; }
        set { m_sDbPath = value; }
    }

    public String sReportPath
    {
        get { return m_sReportPath; }
        set { m_sReportPath = value; }
    }

    public String sExtension
    {
        get { return m_sExtension; }
        set { m_sExtension = value; }
    }

    public String sTempPath
    {
        get { return m_sTempPath; }
        set { m_sTempPath = value; }
    }
}
