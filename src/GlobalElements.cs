/*
 * Holds process-wide pool, logger and configuration references, each null until assigned.
 */
using System.Data.OleDb;
using IOSRCommon;
using TorvoRo;

namespace TorvoRo
{
	public static class GlobalElements
	{
		static public ConnectPool g_ConnectPool = null;
		static public CLogger     g_Logger = null;
		static public CMapaConfig g_MainConfig = null;
	}
}
