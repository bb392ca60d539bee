// Stand-in for the maker's IOSRCommon library: the logger. Before InitLog it writes to standard error,
// after it to <log folder>/<module>.log; every line carries its date and level.
using System;
using System.IO;

namespace IOSRCommon
{
    public enum IOSRDebugLevel
    {
        IOSR_DEBUG_LVL_ALWAYS,
        IOSR_DEBUG_LVL_ERROR,
        IOSR_DEBUG_LVL_INFO,
        IOSR_DEBUG_LVL_DEBUG,
        Errors,
        ImportantDebugInfo,
        ProcessedFlow,
        AllDebugInfo
    }

    public class CLogger
    {
        private readonly string m_csApplication;
        private readonly string m_csModule;
        private readonly string m_csSystem;
        private readonly object m_Lock = new object();
        internal string m_csLogPath = "";
        private string m_csLogFile = null;

        public CLogger(string csApplication, string csModule, string csSystem)
        {
            m_csApplication = csApplication;
            m_csModule = csModule;
            m_csSystem = csSystem;
        }

        public void InitLog()
        {
            try
            {
                Directory.CreateDirectory(m_csLogPath);
                m_csLogFile = Path.Combine(m_csLogPath, m_csModule + ".log");
            }
            catch (Exception p_Exc)
            {
                m_csLogFile = null;
                WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_ERROR, "Nie można utworzyć katalogu logów: " + p_Exc.Message);
            }
        }

        public void WriteLog(IOSRDebugLevel eLevel, string csMessage)
        {
            WriteLog(eLevel, csMessage, -1);
        }

        public void WriteLog(IOSRDebugLevel eLevel, string csMessage, int iFlowKey)
        {
            string csLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + eLevel.ToString() + "]"
                          + (iFlowKey >= 0 ? " [" + iFlowKey.ToString() + "]" : "")
                          + " " + m_csApplication + "/" + m_csSystem + ": " + csMessage;
            lock (m_Lock)
            {
                if (m_csLogFile == null)
                {
                    Console.Error.WriteLine(csLine);
                    return;
                }
                try
                {
                    File.AppendAllText(m_csLogFile, csLine + Environment.NewLine);
                }
                catch (Exception)
                {
                    Console.Error.WriteLine(csLine);
                }
            }
        }

        public void WriteLog(IOSRDebugLevel eLevel, Exception p_Exc)
        {
            WriteLog(eLevel, p_Exc, -1);
        }

        public void WriteLog(IOSRDebugLevel eLevel, Exception p_Exc, int iFlowKey)
        {
            WriteLog(eLevel, p_Exc.GetType().Name + ": " + p_Exc.Message + "\n" + p_Exc.StackTrace, iFlowKey);
        }

        public void WriteLog(IOSRDebugLevel eLevel, IOSRFullErrorData Error, int iFlowKey)
        {
            WriteLog(eLevel, Error.ToString(), iFlowKey);
        }

        public void WriteLog(IOSRDebugLevel eLevel, IOSRFullErrorDataStc Error, int iFlowKey)
        {
            WriteLog(eLevel, new IOSRFullErrorData(Error), iFlowKey);
        }
    }
}
