// Stand-in for the maker's IOSRCommon library: the service configuration read from an XML file.
// Drive mapping is a Windows feature: the stand-in keeps the defined drives and maps nothing.
using System;
using System.IO;
using System.Xml;

namespace IOSRCommon
{
    public class CConfig
    {
        protected CLogger m_Logger;
        internal string m_csDatabasePath = "";
        internal int m_iPoolSize = 1;
        public string[] m_DriveDef = new string[0];

        public CConfig(ref CLogger Logger)
        {
            m_Logger = Logger;
        }

        private static string GetFullPath(string csPath)
        {
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, csPath.Trim()));
        }

        public IOSRFullErrorData ReadConfig(string csFileName)
        {
            IOSRFullErrorData iosr_error = new IOSRFullErrorData();
            string csPath = GetFullPath(csFileName);
            try
            {
                XmlDocument xmlConfig = new XmlDocument();
                xmlConfig.Load(csPath);
                XmlElement xmlRoot = xmlConfig.DocumentElement;
                m_csDatabasePath = GetFullPath(xmlRoot["DatabasePath"].InnerText);
                m_iPoolSize = Int32.Parse(xmlRoot["PoolSize"].InnerText);
                m_Logger.m_csLogPath = GetFullPath(xmlRoot["LogPath"].InnerText);
                XmlNodeList xmlDrives = xmlRoot.SelectNodes("Drives/Drive");
                m_DriveDef = new string[xmlDrives.Count];
                for (int i = 0; i < xmlDrives.Count; i++)
                {
                    m_DriveDef[i] = xmlDrives[i].InnerText;
                }
            }
            catch (Exception p_Exc)
            {
                iosr_error.iRetCode = 1;
                iosr_error.csMessage = "Błąd odczytu konfiguracji " + csPath + ": " + p_Exc.Message;
                iosr_error.csStack = p_Exc.StackTrace;
            }
            return iosr_error;
        }

        public virtual IOSRFullErrorData Validate()
        {
            IOSRFullErrorData iosr_error = new IOSRFullErrorData();
            if (!Directory.Exists(m_csDatabasePath))
            {
                iosr_error.iRetCode = 1;
                iosr_error.csMessage = "Katalog bazy mapy nie istnieje: " + m_csDatabasePath;
            }
            return iosr_error;
        }

        public void MapDrive()
        {
            MapDrive(false);
        }

        public void MapDrive(bool bCheck)
        {
        }

        public void UnMapDrives()
        {
        }

        public string GetDiskList()
        {
            string csList = "";
            foreach (DriveInfo Drive in DriveInfo.GetDrives())
            {
                csList += Drive.Name + "\n";
            }
            foreach (string csDrive in m_DriveDef)
            {
                csList += csDrive + " (zdefiniowany, niemapowany)\n";
            }
            return csList;
        }
    }
}
