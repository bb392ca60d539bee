/*
 * Runs once when the application starts and once when it ends, setting up and tearing down the
 * shared state the web methods use: logger, configuration, mapped drives and connection pool, all
 * held in GlobalElements. Startup health is signalled through IOSRException.m_GPF; while it holds
 * a SOAP exception, the web methods throw it instead of doing work. Application_Start sets it at
 * each failure point and clears it only after the pool has initialized and validation has passed.
 * Application_End sets it again before closing the pool and unmapping drives.
 */
using System;
using IOSRCommon;

namespace TorvoRo
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            // The logger is created first because every later step, configuration included,
            // reports through it.
            GlobalElements.g_Logger = new CLogger("TorvoRo", "TorvoRoWeb", "Mapa");
            GlobalElements.g_MainConfig = new CMapaConfig(ref GlobalElements.g_Logger);

            String csLocation = "";
            IOSRFullErrorData iosr_error = GlobalElements.g_MainConfig.ReadConfig("TorvoRoConfig.xml");
            CWebException wException;
            // A read failure leaves the service blocked: m_GPF holds the error text and no pool is
            // created.
            if (iosr_error.iRetCode != 0)
            {
                wException = new CWebException(iosr_error.csMessage);
                IOSRException.m_GPF = wException.RaiseSoapException("Global", FaultCode.Server);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_ERROR, iosr_error, -1);
            }
            else
            {
                GlobalElements.g_Logger.InitLog();
                csLocation = Environment.UserName + ": Uruchamianie WebSerwisu GarsaRo 6 Mapa ver. 14.3.0.0";
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_ALWAYS, csLocation);
                // m_GPF is set to the startup message so that requests arriving before
                // initialization finishes get this exception; it is cleared further down.
                wException = new CWebException(csLocation);
                IOSRException.m_GPF = wException.RaiseSoapException("Global", FaultCode.Server);

                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_ALWAYS, "Początek Application_Start");
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_DEBUG, "Po ReadConfig");

                // iosr_error now holds the validation result, which later decides whether m_GPF
                // may be cleared. Startup carries on even when validation fails.
                iosr_error = GlobalElements.g_MainConfig.Validate();
                if (iosr_error.iRetCode != 0)
                {
                    wException = new CWebException(iosr_error.csMessage);
                    IOSRException.m_GPF = wException.RaiseSoapException("Global", FaultCode.Server);
                    GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_ERROR, iosr_error, -1);
                }

                // Drives are mapped only when the configuration defines some. The disk list is
                // logged before and after mapping so the two lists show what the mapping added.
                if (GlobalElements.g_MainConfig.m_DriveDef != null && GlobalElements.g_MainConfig.m_DriveDef.Length > 0)
                {
                    GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_DEBUG, "Przed mapowaniem dysków");
                    GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_INFO, "Lista dostepnych dysków:");
                    GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_INFO, GlobalElements.g_MainConfig.GetDiskList());
                    GlobalElements.g_MainConfig.MapDrive();
                    GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_DEBUG, "Po mapowaniu dysków");
                    GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_INFO, "Lista dostepnych dysków:");
                    GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_INFO, GlobalElements.g_MainConfig.GetDiskList());
                }
                else
                {
                    GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_DEBUG, "Bez mapowania dysków");
                }

                // The pool receives the configuration through this local variable, so the pool's
                // ref parameter refers to the local and not to the global field.
                CConfig config = GlobalElements.g_MainConfig;
                GlobalElements.g_ConnectPool = new ConnectPool(ref config, ref GlobalElements.g_Logger);
                try
                {
                    GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_DEBUG, "Przed Initialize");
                    GlobalElements.g_ConnectPool.Initialize();
                    GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_DEBUG, "Po Initialize");
                    // The block is cleared only if validation passed; a validation error keeps
                    // requests refused even when the pool works.
                    if (iosr_error.iRetCode == 0)
                        IOSRException.m_GPF = null;
                }
                catch (CWebException p_Exc)
                {
                    // Only a CWebException is turned into a stored SOAP exception here; other
                    // exception types from Initialize leave Application_Start.
                    GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_ERROR, p_Exc);
                    IOSRException.m_GPF = p_Exc.RaiseSoapException("Global", FaultCode.Server);
                }
            }
        }

        protected void Application_End(object sender, EventArgs e)
        {
            try
            {
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_ALWAYS, "Zamykanie systemu");
                CWebException wException = new CWebException("Zamykanie systemu");
                // New requests are blocked before the pool closes, so later web method calls fail
                // at their entry check instead of reaching a closed pool.
                IOSRException.m_GPF = wException.RaiseSoapException("Global", FaultCode.Server);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_DEBUG, "ClosePool");
                GlobalElements.g_ConnectPool.ClosePool();

                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_DEBUG, "UnMapDrive");
                GlobalElements.g_MainConfig.UnMapDrives();

                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_INFO, "Lista dostepnych dysków po odmapowaniu:");
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_INFO, GlobalElements.g_MainConfig.GetDiskList());
            }
            catch (Exception exc)
            {
                // Shutdown errors are logged and not rethrown, and the finally block still records
                // the end.
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_ERROR, exc);
            }
            finally
            {
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_ALWAYS, "System zamknięty");
            }
        }
    }
}
