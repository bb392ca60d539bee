// Stand-in for the maker's IOSRCommon library: the pool of connections to the map database.
// A connection handle is the database folder path as an ANSI string, which the native core opens.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace IOSRCommon
{
    public enum IOSRConnectType
    {
        ioscDatabase
    }

    public class ConnectPool
    {
        private readonly CConfig m_Config;
        private readonly CLogger m_Logger;
        private readonly object m_Lock = new object();
        private IntPtr[] m_ahConnect = new IntPtr[0];
        private bool[] m_abBusy = new bool[0];

        public ConnectPool(ref CConfig Config, ref CLogger Logger)
        {
            m_Config = Config;
            m_Logger = Logger;
        }

        public void Initialize()
        {
            lock (m_Lock)
            {
                if (m_Config.m_iPoolSize < 1)
                {
                    throw new CWebException("Nie można otworzyć puli połączeń o rozmiarze " + m_Config.m_iPoolSize.ToString());
                }
                m_ahConnect = new IntPtr[m_Config.m_iPoolSize];
                m_abBusy = new bool[m_Config.m_iPoolSize];
                for (int i = 0; i < m_ahConnect.Length; i++)
                {
                    m_ahConnect[i] = Marshal.StringToHGlobalAnsi(m_Config.m_csDatabasePath);
                }
                m_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_INFO, "Otwarto pulę połączeń: " + m_ahConnect.Length.ToString());
            }
        }

        public IntPtr GetConnect(IOSRConnectType eType, bool bWait, ref int iIndex)
        {
            iIndex = -1;
            lock (m_Lock)
            {
                while (true)
                {
                    if (m_ahConnect.Length == 0)
                    {
                        throw new CWebException("Pula połączeń nie jest otwarta");
                    }
                    int iFree = Array.IndexOf(m_abBusy, false);
                    if (iFree >= 0)
                    {
                        m_abBusy[iFree] = true;
                        iIndex = iFree;
                        return m_ahConnect[iFree];
                    }
                    if (!bWait)
                    {
                        throw new CWebException("Brak wolnego połączenia w puli");
                    }
                    Monitor.Wait(m_Lock);
                }
            }
        }

        public IntPtr GetConnect(IOSRConnectType eType, bool bWait, ref int iIndex, bool bTestConnect)
        {
            iIndex = -1;
            if (bTestConnect && !Directory.Exists(m_Config.m_csDatabasePath))
            {
                throw new CWebException("Brak dostępu do bazy mapy: " + m_Config.m_csDatabasePath);
            }
            return GetConnect(eType, bWait, ref iIndex);
        }

        public void ReleaseConnect(int iIndex)
        {
            ReleaseConnect(iIndex, false);
        }

        public void ReleaseConnect(int iIndex, bool bTestConnect)
        {
            lock (m_Lock)
            {
                if (iIndex >= 0 && iIndex < m_abBusy.Length && m_abBusy[iIndex])
                {
                    m_abBusy[iIndex] = false;
                    Monitor.PulseAll(m_Lock);
                }
            }
        }

        public void ReInitConnect(int iIndex, IOSRConnectType eType, bool bWait)
        {
            lock (m_Lock)
            {
                if (iIndex >= 0 && iIndex < m_ahConnect.Length)
                {
                    Marshal.FreeHGlobal(m_ahConnect[iIndex]);
                    m_ahConnect[iIndex] = Marshal.StringToHGlobalAnsi(m_Config.m_csDatabasePath);
                    m_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_INFO, "Odnowiono połączenie: " + iIndex.ToString());
                }
            }
        }

        public void ClosePool()
        {
            lock (m_Lock)
            {
                foreach (IntPtr hConnect in m_ahConnect)
                {
                    Marshal.FreeHGlobal(hConnect);
                }
                m_ahConnect = new IntPtr[0];
                m_abBusy = new bool[0];
                Monitor.PulseAll(m_Lock);
            }
        }
    }
}
