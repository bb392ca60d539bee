/*
 * Wraps a native coordinate and map-sheet library behind instance methods for map names, section
 * vertices, emblems, attribute levels, documents, free and predefined reports, coordinate
 * transforms and a heartbeat check. Most methods follow one sequence. They draw a log key, convert
 * managed inputs into interop structs, map the drive, borrow a database connection from the global
 * pool, and make one native call that fills an error struct. They then copy any returned native
 * buffer into managed objects, free it, and return the error data. Results come back through out
 * parameters, while the returned IOSRFullErrorData carries the native status. Outside the
 * heartbeat, a non-abort exception makes the pool reinitialise the borrowed slot before
 * rethrowing, and the slot is released in finally on every path through the try block.
 */
using System;
using System.Diagnostics;
using System.Web;
using System.Runtime.InteropServices;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Threading;
using IOSRCommon;

namespace TorvoRo
{
	/// <summary>
	/// Declares no fields; all shared state it uses lives in GlobalElements: the logger, the main
	/// configuration that maps the drive, and the connection pool.
	/// </summary>
	public class CoordSystem
	{


		//------------------------------------======== EXTERNAL FUNCTIONS =============----------------------------------------

				#region External Functions



		[DllImport("CoordSystemCore.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, EntryPoint = "GIWebGetSectionSize")]
		private static extern int GIWebGetSectionSize(
			[MarshalAs(UnmanagedType.I4)]IOSRConnectType iIdx,
			IntPtr pDB,
			out Double XSize,
			out Double YSize,		
			ref IOSRFullErrorDataStc ErrInfo
			);

		/// <summary>
		/// Takes one point by reference plus a scale and returns the map name as an ANSI string.
		/// For an out LPStr the interop marshaler copies the native text into a managed string and
		/// frees the native buffer with CoTaskMemFree, so that buffer has to come from the COM task
		/// allocator.
		/// </summary>
		[DllImport("CoordSystemCore.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, EntryPoint = "GIWebMapName")]
		private static extern int GIWebMapName(
			[MarshalAs(UnmanagedType.I4)]IOSRConnectType iIdx,
			IntPtr pDB,
			ref EdiINetVertexStc pPoint,
			[MarshalAs(UnmanagedType.I4)]Int32 iScale,
			[MarshalAs(UnmanagedType.LPStr)]out String MapName,
			ref IOSRFullErrorDataStc ErrInfo
			);

		/// <summary>
		/// Returns a pointer to a run of EdiINetVertexStc records plus their count. GetVertex walks
		/// that run using each record's own iSize field and then frees it with
		/// Marshal.FreeCoTaskMem.
		/// </summary>
		[DllImport("CoordSystemCore.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, EntryPoint = "GIWebGetVertex")]
		private static extern int GIWebGetVertex(
				[MarshalAs(UnmanagedType.I4)]IOSRConnectType iIdx,
				IntPtr pDB,
				[MarshalAs(UnmanagedType.LPStr)]String MapName,
				out IntPtr pPoint,
				[MarshalAs(UnmanagedType.I4)]out Int32 iPoints,
				ref IOSRFullErrorDataStc ErrInfo
			);

		/// <summary>
		/// Passes the area as a C array of vertex structs with its length in iPoints.
		/// GetMapEmblemArrFromArea sends a null array and 0 when it has no points. The emblems come
		/// back as one newline-separated string.
		/// </summary>
		[DllImport("CoordSystemCore.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, EntryPoint = "GIWebGetMapEmblemArrFromArea")]
		private static extern int GIWebGetMapEmblemArrFromArea(
				[MarshalAs(UnmanagedType.I4)]IOSRConnectType iIdx,
				IntPtr pDB,
                [MarshalAs(UnmanagedType.LPArray)] EdiINetVertexStc[] pPoint,
				[MarshalAs(UnmanagedType.I4)]Int32 iPoints,
				[MarshalAs(UnmanagedType.I4)]Int32 iScale,
				[MarshalAs(UnmanagedType.LPStr)]out String MapName,
				ref IOSRFullErrorDataStc ErrInfo
				);

		/// <summary>
		/// Same area inputs as the emblem call plus iDir, returning a single emblem string.
		/// GetSectionNeighbour forwards iDir unchanged without checking its range.
		/// </summary>
		[DllImport("CoordSystemCore.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, EntryPoint = "GIWebGetSectionNeighbour")]
		private static extern int GIWebGetSectionNeighbour(
				[MarshalAs(UnmanagedType.I4)]IOSRConnectType iIdx,
				IntPtr pDB,
                [MarshalAs(UnmanagedType.LPArray)] EdiINetVertexStc[] pPoint,
				[MarshalAs(UnmanagedType.I4)]Int32 iPoints,
				[MarshalAs(UnmanagedType.I4)]Int32 iScale,
                [MarshalAs(UnmanagedType.I4)] Int32 iDir,
				[MarshalAs(UnmanagedType.LPStr)]out String MapName,
				ref IOSRFullErrorDataStc ErrInfo
				);

        /// <summary>
        /// Returns a buffer of attribute records and their count for one level over an area.
        /// GetSystematicsLevel steps through the buffer by each record's m_iSize.
        /// </summary>
        [DllImport("CoordSystemCore.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, EntryPoint = "GIWebGetSystematicsLevel")]
		private static extern int GIWebGetSystematicsLevel(
				[MarshalAs(UnmanagedType.I4)]IOSRConnectType iIdx,
				IntPtr pDB,
                [MarshalAs(UnmanagedType.LPArray)] EdiINetVertexStc[] pPoint,
				[MarshalAs(UnmanagedType.I4)]Int32 iPoints,
				[MarshalAs(UnmanagedType.I4)]Int32 iLevel,
				out IntPtr pSystematics,
				[MarshalAs(UnmanagedType.I4)]out Int32 iSystematics,
				ref IOSRFullErrorDataStc ErrInfo
				);

		/// <summary>
		/// paFileList is declared ref rather than out, so the caller's IntPtr.Zero is sent in and
		/// the native side replaces it with a buffer of EdiINetDocStc records.
		/// </summary>
		[DllImport("CoordSystemCore.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, EntryPoint = "GIWebGetFileList4Object")]
		private static extern int GIWebGetFileList4Object(
				[MarshalAs(UnmanagedType.I4)]IOSRConnectType iIdx,
				IntPtr pDB,
				[MarshalAs(UnmanagedType.LPStr)]String Identifier,
				ref IntPtr paFileList,
				[MarshalAs(UnmanagedType.I4)]out Int32 iFileCount,
				ref IOSRFullErrorDataStc ErrInfo
				);

		/// <summary>
		/// Takes a document struct by ref and hands back a byte buffer pointer and its length
		/// through ref and out. GetFile copies the bytes into a managed array and frees the buffer.
		/// </summary>
		[DllImport("CoordSystemCore.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, EntryPoint = "GIWebGetFile")]
		private static extern int GIWebGetFile(
				[MarshalAs(UnmanagedType.I4)]IOSRConnectType iIdx,
				IntPtr pDB,
                ref EdiINetDocStc pFileList,
				ref IntPtr vBuffer,
				[MarshalAs(UnmanagedType.I4)]out Int32 iFileLength,
				ref IOSRFullErrorDataStc ErrInfo
				);

		/// <summary>
		/// Codes is one ANSI string and iModes an integer, both passed straight through from
		/// DescribeFreeReportAttrs. Attrs receives a buffer of EdiFreeReportAttrStc records with
		/// iAttrLen as their count.
		/// </summary>
		[DllImport("CoordSystemCore.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, EntryPoint = "GIWebDescribeFreeReportAttrs")]
		private static extern int GIWebDescribeFreeReportAttrs(
				[MarshalAs(UnmanagedType.I4)]IOSRConnectType iIdx,
				IntPtr pDB,
				[MarshalAs(UnmanagedType.LPStr)]String Codes,
				[MarshalAs(UnmanagedType.I4)]Int32 iModes,
				ref IntPtr Attrs,
				[MarshalAs(UnmanagedType.I4)]out Int32 iAttrLen,
				ref IOSRFullErrorDataStc ErrInfo
				);

		/// <summary>
		/// Idr and Attr are raw pointers to contiguous struct blocks that FreeReport allocates and
		/// fills itself, each paired with its element count. The report text returns as an ANSI
		/// string.
		/// </summary>
		[DllImport("CoordSystemCore.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, EntryPoint = "GIWebEDIFreeReport")]
		private static extern int GIWebEDIFreeReport (
				[MarshalAs(UnmanagedType.I4)]IOSRConnectType iIdx,
				IntPtr pDB,
				IntPtr Idr,
				[MarshalAs(UnmanagedType.I4)]Int32 iIdrLen,
				IntPtr Attr,
				[MarshalAs(UnmanagedType.I4)]Int32 iNoAttrs,
				[MarshalAs(UnmanagedType.I4)]Int32 iObjSepLine,
				[MarshalAs(UnmanagedType.I4)]Int32 iModes,
				[MarshalAs(UnmanagedType.LPStr)]out String csHTML,
				ref IOSRFullErrorDataStc ErrInfo
				);

		/// <summary>
		/// pCodesArr points to a contiguous block of EdiValueStc records built by
		/// GetPredefinedReportList. The report names come back the same way through pNamesArr with
		/// their count.
		/// </summary>
		[DllImport("CoordSystemCore.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, EntryPoint = "WebEDIGetPredefinedReportsList")]
		private static extern int WebEDIGetPredefinedReportsList(
				[MarshalAs(UnmanagedType.I4)]IOSRConnectType iIdx,
				IntPtr pDB,
				IntPtr pCodesArr,
				[MarshalAs(UnmanagedType.I4)]Int32 iNoCodes,
				[MarshalAs(UnmanagedType.I4)]Int32 iFlag,
				out IntPtr pNamesArr,
				[MarshalAs(UnmanagedType.I4)]out Int32 iNoNames,
				ref IOSRFullErrorDataStc ErrInfo
				);

		/// <summary>
		/// Unlike the pointer-based array parameters, Identifiers is a managed EdiValueStc array
		/// that the runtime marshals, so the caller allocates nothing by hand. The call reports a
		/// file name and a file path as two ANSI strings.
		/// </summary>
		[DllImport("CoordSystemCore.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, EntryPoint = "WebEDIGetPredefinedReport")]
		private static extern int WebEDIGetPredefinedReport (
				[MarshalAs(UnmanagedType.I4)]IOSRConnectType iIdx,
				IntPtr pDB,
				EdiValueStc[] Identifiers,
				[MarshalAs(UnmanagedType.I4)]Int32 iNoIdentifiers,
				[MarshalAs(UnmanagedType.I4)]Int32 iFlag,
				[MarshalAs(UnmanagedType.I4)]Int32 iFormat,
				[MarshalAs(UnmanagedType.LPStr)]String CfgName,
				[MarshalAs(UnmanagedType.LPStr)]out String csFileNames,
				[MarshalAs(UnmanagedType.LPStr)]out String csFilePath,
				ref IOSRFullErrorDataStc ErrInfo
				);

		/// <summary>
		/// Returns a buffer of EdiValueStc records holding names for a base name.
		/// GetTrasformSystemList reads the records at a Marshal.SizeOf stride.
		/// </summary>
		[DllImport("CoordSystemCore.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, EntryPoint = "WebEDIGetTrasformSystemList")]
		private static extern int WebEDIGetTrasformSystemList(
				[MarshalAs(UnmanagedType.I4)]IOSRConnectType iIdx,
				IntPtr pDB,
				[MarshalAs(UnmanagedType.LPStr)]String BaseName,
				out IntPtr pTransformNames,
				[MarshalAs(UnmanagedType.I4)]out Int32 iSize,
				ref IOSRFullErrorDataStc ErrInfo
				);

		/// <summary>
		/// Takes one point, a scale and two system names. It returns a text emblem together with a
		/// buffer of section vertices and their count.
		/// </summary>
		[DllImport("CoordSystemCore.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, EntryPoint = "WebEDIGetTransformedMapEmblemAndSection")]
		private static extern int WebEDIGetTransformedMapEmblemAndSection(
				[MarshalAs(UnmanagedType.I4)]IOSRConnectType iIdx,
				IntPtr pDB,
				ref EdiINetVertexStc Point,
				[MarshalAs(UnmanagedType.I4)]Int32 iScale,
				[MarshalAs(UnmanagedType.LPStr)]String srcName,
				[MarshalAs(UnmanagedType.LPStr)]String dstName,
				[MarshalAs(UnmanagedType.LPStr)]out String MapEmblem,
				out IntPtr pSectionPoints,
				[MarshalAs(UnmanagedType.I4)]out Int32 iSize,
				ref IOSRFullErrorDataStc ErrInfo
				);

		/// <summary>
		/// Returns its whole result as one struct through out, so there is no native buffer to free
		/// afterwards.
		/// </summary>
		[DllImport("CoordSystemCore.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, EntryPoint = "WebEDIGetXYTransformedToAllCoordSystems")]
		private static extern int WebEDIGetXYTransformedToAllCoordSystems(
				[MarshalAs(UnmanagedType.I4)]IOSRConnectType iIdx,
				IntPtr pDB,
				ref EdiINetVertexStc Point,
				[MarshalAs(UnmanagedType.LPStr)]String targetCoordName,
				out EdiFullTransformedPointDataStc pSectionPointsStc,
				ref IOSRFullErrorDataStc ErrInfo
				);

				#endregion


		//------------------------------------======== METHODS =============----------------------------------------

				#region Methods
		public IOSRFullErrorData GetSize(ref Double XSize, ref Double YSize)
		{
			// iFlowKey tags every log line of one call so interleaved requests can be told apart
			// in the log. It comes from a fresh Random, lies in 0..99, and can repeat between
			// calls.
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);

            GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Początek GetSize ##########", iFlowKey);

			// Starts at 0 and is set through ref by GetConnect. The same slot number is later
			// handed to ReInitConnect and ReleaseConnect.
			Int32 iIndex = 0;
			IntPtr hConnect;
			// Zeroed error struct for the native call to fill. Each normal return wraps it in
			// IOSRFullErrorData.
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();
			try
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GetConnect", iFlowKey);
				// The drive is mapped before a connection is taken, in that order in every
				// database method here.
				GlobalElements.g_MainConfig.MapDrive();
                // Borrows a database connection handle from the shared pool. The handle reaches
                // native code as pDB and belongs to the pool again once finally releases it.
                hConnect = GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, true, ref iIndex);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GetConnect", iFlowKey);

				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GIWebGetSectionSize", iFlowKey);
                // The integer result is discarded here, so the caller learns success or failure
                // only through iError. XSize and YSize are written straight into the caller's ref
                // variables.
                GIWebGetSectionSize(IOSRConnectType.ioscDatabase, hConnect, out XSize, out YSize, ref iError);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GIWebGetSectionSize", iFlowKey);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, iError, iFlowKey);

				// Returning inside try still runs finally, so the connection is released before
				// the caller receives the result.
				return new IOSRFullErrorData(iError);
			}
			catch (System.Threading.ThreadAbortException texc)
			{
				// Thread aborts are logged and rethrown without resetting the slot. This handler
				// must stay above the Exception handler, which would otherwise also catch them.
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "Tex: " + texc.Message, iFlowKey);
				throw;
			}
			catch (Exception oExcpt)
			{
				// The failure is logged before the slot is reset, so it is recorded even if
				// ReInitConnect itself throws.
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);

				//zly polaczenie - reinicjalizuj polaczenie
				GlobalElements.g_ConnectPool.ReInitConnect(iIndex, IOSRConnectType.ioscDatabase, true);
				// A bare throw keeps the original stack trace; callers get the exception, not an
				// error object.
				throw;
			}
			finally
			{
				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Koniec GetSize ##########", iFlowKey);
			}
		}

		/// <summary>
		/// Finds the map name for one point at one scale. MapName is overwritten by the native
		/// call.
		/// </summary>
		public IOSRFullErrorData GetMapName(EdiINetVertex point, Int32 iScale, out String MapName)
		{
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);

            GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Początek GetMapName ##########", iFlowKey);
			String csLogMessage = "Skala: " + iScale.ToString() + "\n";
			csLogMessage += "Punkt: \n";
			// The point's description is added to the log text only when a point is given.
			if (point != null)
			{
				csLogMessage += point.ToString();
			}
            GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);

			Int32 iIndex = 0;
			// Assigned up front because every normal return needs the out parameter set; the
			// native call replaces this value.
			MapName = "";
			IntPtr hConnect;
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();

			// Converted before the try block, so a failure here happens before any connection is
			// borrowed and skips the pool handlers.
			EdiINetVertexStc ediPoint = point.GetEdiINetVertexStc();

			try
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GetConnect", iFlowKey);
				GlobalElements.g_MainConfig.MapDrive();
				hConnect = GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, true, ref iIndex);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GetConnect", iFlowKey);

				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GIWebMapName", iFlowKey);
				Int32 iRetCode = GIWebMapName(IOSRConnectType.ioscDatabase, hConnect, ref ediPoint, iScale, out MapName, ref iError);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GIWebMapName", iFlowKey);

				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, iError, iFlowKey);

				// The name is logged only on a zero return code; the error data is returned either
				// way.
				if (iRetCode == 0)
				{
					GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, "MapName: " + MapName, iFlowKey);
				}
				return new IOSRFullErrorData(iError);
			}
			catch (System.Threading.ThreadAbortException texc)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "Tex: " + texc.Message, iFlowKey);
				throw;
			}
			catch (Exception oExcpt)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);

				//zly polaczenie - reinicjalizuj polaczenie
				GlobalElements.g_ConnectPool.ReInitConnect(iIndex, IOSRConnectType.ioscDatabase, true);
				throw;
			}
			finally
			{
				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Koniec GetMapName ##########", iFlowKey);
			}
		}

		/// <summary>
		/// Reads the vertex list of a named map into managed EdiINetVertex objects. pointArr stays
		/// null on a native error or when no points come back.
		/// </summary>
		public IOSRFullErrorData GetVertex(String MapName, out EdiINetVertex[] pointArr)
		{
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);

            GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Początek GetVertex ##########", iFlowKey);
			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, "MapName: " + MapName, iFlowKey);

			Int32 iIndex = 0;
			pointArr = null;
			IntPtr hConnect;
			Int32 iRetCode;
			Int32 numOfPoints = 0;
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();

			try
			{
				// Receives the native buffer, which this method then owns and must free.
				IntPtr pPoint = IntPtr.Zero;

				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GetConnect", iFlowKey);
				GlobalElements.g_MainConfig.MapDrive();
				hConnect = GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, true, ref iIndex);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GetConnect", iFlowKey);

				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GIWebGetVertex", iFlowKey);
				iRetCode = GIWebGetVertex(IOSRConnectType.ioscDatabase, hConnect, MapName, out pPoint, out numOfPoints, ref iError);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GIWebGetVertex", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, iError, iFlowKey);

				// On a non-zero return the buffer is freed at once and the error is returned
				// without reading any points.
				if (iRetCode != 0)
				{
					Marshal.FreeCoTaskMem(pPoint);
					return new IOSRFullErrorData(iError);
				}

				String csLogMessage = "Lista punktów: \n";
				// With zero points the array stays null and only the header line is logged.
				if (numOfPoints > 0)
				{
					// Array.Resize on a null reference creates a new array of the requested
					// length.
					Array.Resize(ref pointArr, numOfPoints);
					// Records are walked by 64-bit address arithmetic, which works with both
					// 32-bit and 64-bit pointers.
					Int64 iPos = pPoint.ToInt64();
					for (Int32 i = 0; i < numOfPoints; i++)
					{
						EdiINetVertexStc stcPoint = (EdiINetVertexStc)Marshal.PtrToStructure(new IntPtr(iPos), typeof(EdiINetVertexStc));
						pointArr[i] = new EdiINetVertex(stcPoint);
						// The stride is taken from each record's own iSize field rather than from
						// Marshal.SizeOf, so the native layout decides the step. With the buffer
						// at address A and records of size 40, the second record is read at A+40
						// and the third at A+80.
						iPos += stcPoint.iSize;
						csLogMessage += pointArr[i].ToString();
						
					}
				}
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);

				// Freed only after every record has been converted into a managed object.
				Marshal.FreeCoTaskMem(pPoint);

				return new IOSRFullErrorData(iError);
			}
			catch (System.Threading.ThreadAbortException texc)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "Tex: " + texc.Message, iFlowKey);
				throw;
			}
			catch (Exception oExcpt)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);

				//zly polaczenie - reinicjalizuj polaczenie
				GlobalElements.g_ConnectPool.ReInitConnect(iIndex, IOSRConnectType.ioscDatabase, true);
				throw;
			}
			finally
			{
				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Koniec GetVertex ##########", iFlowKey);
			}

		}

		/// <summary>
		/// Returns the map emblems covering an area, given as points, at one scale.
		/// </summary>
		public IOSRFullErrorData GetMapEmblemArrFromArea(EdiINetVertex[] pointArr, Int32 iScale, out String[] Emblems)
		{
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);

            GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Początek GetMapEmblemArrFromArea ##########", iFlowKey);

			String csLogMessage = "Scale: " + iScale.ToString() + "\n";

			Int32 iIndex = 0;
			IntPtr hConnect;
			Int32 iRetCode;
			Int32 iPointsCount = 0;
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();
			String emblemsString = "";
			Emblems = null;

			EdiINetVertexStc[] pointArrStc = null;
			// Null or empty input leaves pointArrStc null and iPointsCount 0, which is exactly
			// what the native call receives. The point list is logged only when points exist.
			if ((pointArr != null) && (pointArr.Length > 0))
			{
				csLogMessage += "Lista Punktów: \n";
				iPointsCount = pointArr.Length;
				Array.Resize(ref pointArrStc, iPointsCount);
				for (Int32 i = 0; i < iPointsCount; i++)
				{
					pointArrStc[i] = pointArr[i].GetEdiINetVertexStc();
					csLogMessage += pointArr[i].ToString();
				}

				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);
			}

            try
            {
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GetConnect", iFlowKey);
				GlobalElements.g_MainConfig.MapDrive();
                hConnect = GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, true, ref iIndex);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GetConnect", iFlowKey);

				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GIWebGetMapEmblemArrFromArea", iFlowKey);
				// The emblems arrive as one string in emblemsString, to be split below.
				iRetCode = GIWebGetMapEmblemArrFromArea(IOSRConnectType.ioscDatabase, hConnect, pointArrStc, iPointsCount, iScale, out emblemsString, ref iError);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GIWebGetMapEmblemArrFromArea", iFlowKey);

				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, iError, iFlowKey);

				if (iRetCode == 0)
				{
					// Split keeps empty entries, so a result of A\nB\n yields three elements: A, B
					// and an empty last one.
					Emblems = emblemsString.Split('\n');
					if ((Emblems != null) && (Emblems.Length > 0))
					{
						csLogMessage = "Lista Godeł: \n";
						for (Int32 i = 0; i < Emblems.Length; i++)
						{
							csLogMessage += Emblems[i] + "\n";
						}
					}
				}

				// When no emblems were produced, csLogMessage still holds the earlier input text
				// and that text is logged a second time.
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);

				return new IOSRFullErrorData(iError);
			}
			catch (System.Threading.ThreadAbortException texc)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "Tex: " + texc.Message, iFlowKey);
				throw;
			}
			catch (Exception oExcpt)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);

				//zly polaczenie - reinicjalizuj polaczenie
				GlobalElements.g_ConnectPool.ReInitConnect(iIndex, IOSRConnectType.ioscDatabase, true);
				throw;
			}
			finally
			{
				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Koniec GetMapEmblemArrFromArea ##########", iFlowKey);
			}


		}

		/// <summary>
		/// Gets the emblem of the section next to the given area in direction iDir at one scale.
		/// The native call writes Emblem directly.
		/// </summary>
		public IOSRFullErrorData GetSectionNeighbour(EdiINetVertex[] pointArr, Int32 iScale, Int32 iDir, out String Emblem)
		{
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);

            GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Początek GetSectionNeighbour ##########", iFlowKey);
			String csLogMessage = "Scale: " + iScale.ToString() + " Dir: " + iDir.ToString() + "\n";

			Int32 iIndex = 0;
			IntPtr hConnect;
			Int32 iRetCode;
			Int32 iPointsCount = 0;
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();

			Emblem = null;
			EdiINetVertexStc[] pointArrStc = null;
			// Same conversion as in GetMapEmblemArrFromArea: null or empty input sends a null
			// array with count 0.
			if ((pointArr != null) && (pointArr.Length > 0))
			{
				csLogMessage += "Lista Punktów: \n";
				iPointsCount = pointArr.Length;
				Array.Resize(ref pointArrStc, iPointsCount);
				for (Int32 i = 0; i < iPointsCount; i++)
				{
					pointArrStc[i] = pointArr[i].GetEdiINetVertexStc();
					csLogMessage += pointArr[i].ToString();
				}
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);
			}

            try
            {
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GetConnect", iFlowKey);
				GlobalElements.g_MainConfig.MapDrive();
                hConnect = GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, true, ref iIndex);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GetConnect", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GIWebGetSectionNeighbour", iFlowKey);
				iRetCode = GIWebGetSectionNeighbour(
							IOSRConnectType.ioscDatabase,
							hConnect,
							pointArrStc,
							iPointsCount,
							iScale,
							iDir,
							out Emblem,
							ref iError);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GIWebGetSectionNeighbour", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, iError, iFlowKey);

				// The return code is stored but not tested. The error data is the only status
				// returned, and Emblem holds whatever the native call set.
				return new IOSRFullErrorData(iError);
			}
			catch (System.Threading.ThreadAbortException texc)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "Tex: " + texc.Message, iFlowKey);
				throw;
			}
			catch (Exception oExcpt)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);

				//zly polaczenie - reinicjalizuj polaczenie
				GlobalElements.g_ConnectPool.ReInitConnect(iIndex, IOSRConnectType.ioscDatabase, true);
				throw;
			}
			finally
			{
				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Koniec GetSectionNeighbour ##########", iFlowKey);
			}
			
		}

		/// <summary>
		/// Fetches attribute records for one level over an area and converts them into
		/// EdiNetAttribute objects.
		/// </summary>
		public IOSRFullErrorData GetSystematicsLevel(EdiINetVertex[] pointArr, Int32 iLevel, out EdiNetAttribute[] SystematicsArr)
		{
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);

            GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Początek GetSystematicsLevel ##########", iFlowKey);
			String csLogMessage = "Poziom: " + iLevel.ToString() + "\n";

			Int32 iIndex = 0;
			IntPtr hConnect;
			Int32 iRetCode;
			Int32 iPointsCount = 0;
			Int32 iSystCount = 0;
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();

			IntPtr pSystematics = IntPtr.Zero;
			EdiINetVertexStc[] pointArrStc = null;
			SystematicsArr = null;
            if ((pointArr != null) && (pointArr.Length > 0))
			{
				csLogMessage += "Lista Punktów: \n";
				iPointsCount = pointArr.Length;
				Array.Resize(ref pointArrStc, iPointsCount);
				for (Int32 i = 0; i < iPointsCount; i++)
				{
					pointArrStc[i] = pointArr[i].GetEdiINetVertexStc();
					csLogMessage += pointArr[i].ToString();
				}
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);
			}

            try
            {
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GetConnect", iFlowKey);
				GlobalElements.g_MainConfig.MapDrive();
				hConnect = GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, true, ref iIndex);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GetConnect", iFlowKey);

				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GIWebGetSystematicsLevel", iFlowKey);
				iRetCode = GIWebGetSystematicsLevel(IOSRConnectType.ioscDatabase, hConnect, pointArrStc, iPointsCount, iLevel, out pSystematics, out iSystCount, ref iError);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GIWebGetSystematicsLevel", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, iError, iFlowKey);

				// On a non-zero return the method exits before building SystematicsArr, which
				// stays null.
				if (iRetCode != 0)
				{
					return new IOSRFullErrorData(iError);
				}

				// A count of 0 still resizes, giving an empty array rather than null, unlike the
				// readers that skip the resize when the count is zero.
				Array.Resize(ref SystematicsArr, iSystCount);
				Int64 iPos = pSystematics.ToInt64();
				csLogMessage = "Systematyka: \n";
				for (Int32 i = 0; i < iSystCount; i++)
				{
					EdiNetAttributeStc iSystematicsStc = (EdiNetAttributeStc)Marshal.PtrToStructure(new IntPtr(iPos), typeof(EdiNetAttributeStc));
					SystematicsArr[i] = new EdiNetAttribute(iSystematicsStc);
					// Steps by the record's m_iSize field, the same self-describing stride as in
					// GetVertex.
					iPos += iSystematicsStc.m_iSize;
					csLogMessage += SystematicsArr[i].ToString();
				}
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);
				// Freed after the copy loop, once all records have been read.
				Marshal.FreeCoTaskMem(pSystematics);

				return new IOSRFullErrorData(iError);
			}
			catch (System.Threading.ThreadAbortException texc)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "Tex: " + texc.Message, iFlowKey);
				throw;
			}
			catch (Exception oExcpt)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);

				//zly polaczenie - reinicjalizuj polaczenie
				GlobalElements.g_ConnectPool.ReInitConnect(iIndex, IOSRConnectType.ioscDatabase, true);
				throw;
			}
			finally
			{
				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Koniec GetSystematicsLevel ##########", iFlowKey);
			}
		}

		/// <summary>
		/// Lists the documents attached to one object identifier as managed EdiINetDoc objects.
		/// </summary>
		public IOSRFullErrorData GetFileList4Object(String Identifier, out EdiINetDoc[] FileList)
		{
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);
			
			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Początek GetFileList4Object ##########", iFlowKey);
			String csLogMessage = "Identyfikator: " + Identifier + "\n";
			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);

			Int32 iIndex = 0;
			IntPtr hConnect;
			Int32 iFileCount = 0;
			Int32 iRetCode = 0;
			IntPtr paFileList = IntPtr.Zero;
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();
			FileList = null;

			try
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GetConnect", iFlowKey);
				GlobalElements.g_MainConfig.MapDrive();
				hConnect = GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, true, ref iIndex);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GetConnect", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GIWebGetFileList4Object", iFlowKey);
				// paFileList goes in as IntPtr.Zero by ref and comes back pointing at the native
				// record buffer, with iFileCount set to its length.
				iRetCode = GIWebGetFileList4Object(IOSRConnectType.ioscDatabase, hConnect, Identifier, ref paFileList, out iFileCount, ref iError);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GIWebGetFileList4Object", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, iError, iFlowKey);

				if (iRetCode != 0)
				{
					return new IOSRFullErrorData(iError);
				}
				
				// A zero count leaves FileList null; the free below still runs on the returned
				// pointer.
				if (iFileCount > 0)
				{
					csLogMessage = "Lista plików: \n";
					Array.Resize(ref FileList, iFileCount);
					Int64 iPos = paFileList.ToInt64();
					for (Int32 i = 0; i < iFileCount; i++)
					{
						EdiINetDocStc stcFile = (EdiINetDocStc) Marshal.PtrToStructure(new IntPtr(iPos), typeof(EdiINetDocStc));
						FileList[i] = new EdiINetDoc(stcFile);
						// Each record's m_iSize gives the distance to the next record.
						iPos += stcFile.m_iSize;
						csLogMessage += FileList[i].ToString();
					}
				}

				// When no files were found, this logs the identifier message from entry a second
				// time.
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);
				Marshal.FreeCoTaskMem(paFileList);
                
				return new IOSRFullErrorData(iError);
			}
			catch (System.Threading.ThreadAbortException texc)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "Tex: " + texc.Message, iFlowKey);
				throw;
			}
			catch (Exception oExcpt)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);
				
				//zly polaczenie - reinicjalizuj polaczenie
				GlobalElements.g_ConnectPool.ReInitConnect(iIndex, IOSRConnectType.ioscDatabase, true);
				throw;
			}
			finally
			{
				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Koniec GetFileList4Object ##########", iFlowKey);
			}


		}

		/// <summary>
		/// Fetches the contents of one document as a byte array.
		/// </summary>
		public IOSRFullErrorData GetFile(EdiINetDoc File, out Byte[] vBuffer)
		{
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);
			
			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Początek GetFile ##########", iFlowKey);
			// The document's description is logged only when File is non-null.
			if (File != null)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, File.ToString(), iFlowKey);
			}

			Int32 iIndex = 0;
			IntPtr hConnect;
			Int32 iLength = 0;
			Int32 iRetCode = 0;
			IntPtr pBuffer = IntPtr.Zero;
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();

			vBuffer = null;
			// Converted outside try, so a failure here occurs with no connection held.
			EdiINetDocStc fileStc = File.GetEdiINetDocStc();

			try
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GetConnect", iFlowKey);
				GlobalElements.g_MainConfig.MapDrive();
				hConnect = GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, true, ref iIndex);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GetConnect", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GIWebGetFile", iFlowKey);
				iRetCode = GIWebGetFile(IOSRConnectType.ioscDatabase, hConnect, ref fileStc, ref pBuffer, out iLength, ref iError);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GIWebGetFile", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, iError, iFlowKey);

				if (iRetCode != 0)
				{
					return new IOSRFullErrorData(iError);
				}

				// A zero length leaves vBuffer null.
				if (iLength > 0)
				{
					Array.Resize(ref vBuffer, iLength);
					Int64 iPos = pBuffer.ToInt64();
					// Copies one byte per iteration: PtrToStructure reads a boxed Byte at iPos and
					// SizeOf of a Byte is 1. A 3-byte buffer is therefore read at offsets 0, 1 and
					// 2.
					for (Int32 i = 0; i < iLength; i++)
					{
						vBuffer[i] = (Byte) Marshal.PtrToStructure(new IntPtr(iPos), typeof(Byte));
						iPos += Marshal.SizeOf(vBuffer[i]);
					}
				}
				// Freed on the success path after the copy.
				Marshal.FreeCoTaskMem(pBuffer);

				return new IOSRFullErrorData(iError);
			}
			catch (System.Threading.ThreadAbortException texc)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "Tex: " + texc.Message, iFlowKey);
				throw;
			}
			catch (Exception oExcpt)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);
				
				//zly polaczenie - reinicjalizuj polaczenie
				GlobalElements.g_ConnectPool.ReInitConnect(iIndex, IOSRConnectType.ioscDatabase, true);
				throw;
			}
			finally
			{
				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Koniec GetFile ##########", iFlowKey);
			}
		}

		/// <summary>
		/// Describes the attributes available to free reports for the given codes and mode.
		/// </summary>
		public IOSRFullErrorData DescribeFreeReportAttrs(String csCodes, Int32 iMode, out EdiFreeReportAttr[] AttrArr)
		{
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);

			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Początek DescribeFreeReportAttrs ##########", iFlowKey);
			String csLogMessage = "Codes: " + csCodes + " iMode: " + iMode.ToString();
			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);

			Int32 iIndex = 0;
			IntPtr hConnect;
			Int32 iAttrCount = 0;
			Int32 iRetCode = 0;
			IntPtr paAttr = IntPtr.Zero;
			// Starts as an empty array, so callers get a zero-length array rather than null when
			// the call fails or returns no attributes.
			AttrArr = new EdiFreeReportAttr[0];
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();

			try
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GetConnect", iFlowKey);
				GlobalElements.g_MainConfig.MapDrive();
				hConnect = GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, true, ref iIndex);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GetConnect", iFlowKey);
				

				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GIWebDescribeFreeReportAttrs", iFlowKey);
				iRetCode = GIWebDescribeFreeReportAttrs(IOSRConnectType.ioscDatabase, hConnect, csCodes, iMode, ref paAttr, out iAttrCount, ref iError);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GIWebDescribeFreeReportAttrs", iFlowKey);

				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, iError, iFlowKey);

				// An early return still frees paAttr, because finally releases it whenever it is
				// non-zero.
				if (iRetCode != 0)
				{
					return new IOSRFullErrorData(iError);
				}
				
				if (iAttrCount > 0)
				{
					csLogMessage = "AttrArr:\n";
					Array.Resize(ref AttrArr, iAttrCount);
					Int64 iPos = paAttr.ToInt64();
					for (Int32 i = 0; i < iAttrCount; i++)
					{
						EdiFreeReportAttrStc attrStc = (EdiFreeReportAttrStc) Marshal.PtrToStructure(new IntPtr(iPos), typeof(EdiFreeReportAttrStc));
						AttrArr[i] = new EdiFreeReportAttr(attrStc);
						// Advances by the record's m_iSize field.
						iPos += attrStc.m_iSize;
						csLogMessage += AttrArr[i].ToString();
					}
					
					GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);
				}
				
				return new IOSRFullErrorData(iError);
			}
			catch (System.Threading.ThreadAbortException texc)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "Tex: " + texc.Message, iFlowKey);
				throw;
			}
			catch (Exception oExcpt)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);
				
				//zly polaczenie - reinicjalizuj polaczenie
				GlobalElements.g_ConnectPool.ReInitConnect(iIndex, IOSRConnectType.ioscDatabase, true);
				throw;
			}
			finally
			{
				// Freeing in finally covers success, a native failure and exceptions alike. The
				// zero check skips the free when the call never set a buffer.
				if (paAttr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(paAttr);
				}

				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Koniec DescribeFreeReportAttrs ##########", iFlowKey);
			}
		}

		/// <summary>
		/// Builds a free-form report for the given object identifiers and attributes. The native
		/// call writes the text into csReport.
		/// </summary>
		public IOSRFullErrorData FreeReport(EdiObjectCodeIdr[] Idr, EdiFreeReportAttr[] Attr, Int32 iObjSepLine, Int32 iMode, out String csReport)
		{
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);
			
			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Początek FreeReport ##########", iFlowKey);
			String csLogMessage;
			csLogMessage = "ObjSepLine: " + iObjSepLine.ToString() + " Mode: " + iMode.ToString() + "\n";
			csLogMessage += "Idr: \n";
			Int32 iIdrCount = 0;
			IntPtr paIdr = IntPtr.Zero;
			Int64 iPos = 0;
			// Packs Idr into one unmanaged block before connecting. The block is sized on the
			// first pass from struct size times count, and each struct is then written at a
			// running offset. For 3 items of 16 bytes this allocates 48 bytes and writes at
			// offsets 0, 16 and 32.
			if ((Idr != null) && (Idr.Length > 0))
			{
				iIdrCount = Idr.Length;
				for (Int32 i = 0; i < iIdrCount; i++)
				{
					csLogMessage += Idr[i].ToString();
					EdiObjectCodeIdrStc stcIdr = Idr[i].GetEdiObjectCodeIdrStc();
					if (i == 0)
					{
						paIdr = Marshal.AllocCoTaskMem(iIdrCount * Marshal.SizeOf(stcIdr));
						iPos = paIdr.ToInt64();
					}
					// fDeleteOld is false because the newly allocated memory holds no earlier
					// structure whose fields would need releasing.
					Marshal.StructureToPtr(stcIdr, new IntPtr(iPos), false);
					iPos += Marshal.SizeOf(stcIdr);
				}
			}
			else
			{
				// With no identifiers the pointer stays IntPtr.Zero and the count stays 0, and the
				// log records null.
				csLogMessage += "null\n";
			}

			csLogMessage += "Attr: \n";
			Int32 iAttrCount = 0;
			IntPtr paAttr = IntPtr.Zero;
			// Reset because iPos is reused for the second block.
			iPos = 0;
			// Attr is packed into its own block by the same first-pass sizing and running offset.
			if ((Attr != null) && (Attr.Length > 0))
			{
				iAttrCount = Attr.Length;
				for (Int32 i = 0; i < iAttrCount; i++)
				{
					csLogMessage += Attr[i].ToString();
					EdiFreeReportAttrStc stcAttr = Attr[i].GetEdiFreeReportAttrStc();
					if (i == 0)
					{
						paAttr = Marshal.AllocCoTaskMem(iAttrCount * Marshal.SizeOf(stcAttr));
						iPos = paAttr.ToInt64();
					}
					Marshal.StructureToPtr(stcAttr, new IntPtr(iPos), false);
					iPos += Marshal.SizeOf(stcAttr);
				}
			}
			else
			{
				csLogMessage += "null\n";
			}
			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);

			Int32 iIndex = 0;
			IntPtr hConnect;
			Int32 iRetCode = 0;
			IntPtr pAttr = IntPtr.Zero;
			csReport = "";
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();

			try
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GetConnect", iFlowKey);
				GlobalElements.g_MainConfig.MapDrive();
                // Passes false as the second pool argument, where most methods here pass true.
                hConnect = GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, false, ref iIndex);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GetConnect", iFlowKey);

				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GIWebFreeReport", iFlowKey);
				iRetCode = GIWebEDIFreeReport(IOSRConnectType.ioscDatabase, hConnect, paIdr, iIdrCount, paAttr, iAttrCount, iObjSepLine, iMode, out csReport, ref iError);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GIWebFreeReport", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, iError, iFlowKey);

				if (iRetCode != 0)
				{
					return new IOSRFullErrorData(iError);
				}
				
				// The full report text is logged on success.
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csReport, iFlowKey);

				return new IOSRFullErrorData(iError);
			}
			catch (System.Threading.ThreadAbortException texc)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "Tex: " + texc.Message, iFlowKey);
				throw;
			}
			catch (Exception oExcpt)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);
				
				//zly polaczenie - reinicjalizuj polaczenie
				GlobalElements.g_ConnectPool.ReInitConnect(iIndex, IOSRConnectType.ioscDatabase, true);
				throw;
			}
			finally
			{
				//zwolnij pamiec
				if (paIdr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(paIdr);
				}

				if (paAttr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(paAttr);
				}

				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Koniec FreeReport ##########", iFlowKey);
			}
		}

		/// <summary>
		/// Lists predefined report names for the given codes and flags.
		/// </summary>
		public IOSRFullErrorData GetPredefinedReportList(String[] CodeArr, Int32 iFlags, out String[] ReportNamesArr)
		{
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);
			
			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Początek GetPredefinedReportList ##########", iFlowKey);
			String csLogMessage = "iFlags: " + iFlags.ToString() + "\n";
			ReportNamesArr = null;
			
			IntPtr paIdr = IntPtr.Zero;
			Int64 iPos = 0;
			Int32 iCodesCount = 0;
			// Each code is wrapped in an EdiValueStc and written into one contiguous unmanaged
			// block, using the same packing as FreeReport.
			if ((CodeArr != null) && (CodeArr.Length > 0))
			{
				// This assignment replaces the iFlags text, so when codes are given the entry log
				// shows only the code list.
				csLogMessage = "Lista kodów:\n";
				iCodesCount = CodeArr.Length;
				for (Int32 i = 0; i < iCodesCount; i++)
				{
					EdiValueStc stcIdr = new EdiValueStc();
					csLogMessage += CodeArr[i] + "\n";
					if (i == 0)
					{
						paIdr = Marshal.AllocCoTaskMem(iCodesCount * Marshal.SizeOf(stcIdr));
						iPos = paIdr.ToInt64();
					}
					stcIdr.m_csValue = CodeArr[i];
					Marshal.StructureToPtr(stcIdr, new IntPtr(iPos), false);
					iPos += Marshal.SizeOf(stcIdr);
				}
			}
			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);
			
			Int32 iIndex = 0;
			IntPtr hConnect;
			Int32 iRetCode = 0;
			IntPtr pNamesArr = IntPtr.Zero;
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();
			Int32 iNamesCount = 0;

			try
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GetConnect", iFlowKey);
				GlobalElements.g_MainConfig.MapDrive();
                hConnect = GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, true, ref iIndex);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GetConnect", iFlowKey);

				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed WebEDIGetPredefinedReportsList", iFlowKey);
				iRetCode = WebEDIGetPredefinedReportsList(IOSRConnectType.ioscDatabase, hConnect, paIdr, iCodesCount, iFlags, out pNamesArr, out iNamesCount, ref iError);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po WebEDIGetPredefinedReportsList", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, iError, iFlowKey);

				if (iRetCode != 0)
				{
					return new IOSRFullErrorData(iError);
				}
				
				if (iNamesCount > 0)
				{
					csLogMessage = "Lista raportów:\n";
					Array.Resize(ref ReportNamesArr, iNamesCount);
					// iPos is reused here to walk the returned names at a Marshal.SizeOf stride.
					iPos = pNamesArr.ToInt64();
					for (Int32 i = 0; i < iNamesCount; i++)
					{
						EdiValueStc stcIdr = (EdiValueStc) Marshal.PtrToStructure(new IntPtr(iPos), typeof(EdiValueStc));
						ReportNamesArr[i] = stcIdr.m_csValue;
						csLogMessage += ReportNamesArr[i] + "\n";
						iPos += Marshal.SizeOf(stcIdr);
					}
				}
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);

				return new IOSRFullErrorData(iError);
			}
			catch (System.Threading.ThreadAbortException texc)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "Tex: " + texc.Message, iFlowKey);
				throw;
			}
			catch (Exception oExcpt)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);
				
				//zly polaczenie - reinicjalizuj polaczenie
				GlobalElements.g_ConnectPool.ReInitConnect(iIndex, IOSRConnectType.ioscDatabase, true);
				throw;
			}
			finally
			{
				//zwolnij pamiec
				if (paIdr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(paIdr);
				}

				if (pNamesArr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(pNamesArr);
				}

				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Koniec GetPredefinedReportList ##########", iFlowKey);
			}

		}

		/// <summary>
		/// Runs a predefined report through the native library and returns the produced file's name
		/// together with its bytes.
		/// </summary>
		public IOSRFullErrorData GetPredefinedReport(String[] IdentifierArr, Int32 iFlags, String csCfgName, out String csReportFile, out Byte[] vBuffer)
		{
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);
			
			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Początek GetPredefinedReport ##########", iFlowKey);
			String csLogMessage;
			csLogMessage = "iFlags: " + iFlags.ToString() + " CfgName: " + csCfgName + "\n";
			EdiValueStc[] stcIdentifierArr = null;
			csReportFile = "";

			String targetPath = "";
			Int32 iCodesCount = 0;
			// Identifiers go as a managed struct array for the marshaler to convert. Elements are
			// set in place, which works because an element of a struct array is a variable rather
			// than a copy.
			if ((IdentifierArr != null) && (IdentifierArr.Length > 0))
			{
				csLogMessage += "Lista identyfikatorów:\n";
				iCodesCount = IdentifierArr.Length;
				Array.Resize(ref stcIdentifierArr, iCodesCount);
				for (Int32 i = 0; i < iCodesCount; i++)
				{
					csLogMessage += IdentifierArr[i] + "\n";
					stcIdentifierArr[i].m_csValue = IdentifierArr[i];
				}
			}

			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);
			
			Int32 iIndex = 0;
			IntPtr hConnect;
			Int32 iRetCode = 0;
			vBuffer = null;
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();

			try
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GetConnect", iFlowKey);
				GlobalElements.g_MainConfig.MapDrive();
				hConnect = GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, false, ref iIndex);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GetConnect", iFlowKey);

				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed WebGetPredefinedReport", iFlowKey);
				// The format argument is fixed at 0. The native call fills in the report file name
				// and the path of a file it wrote.
				iRetCode = WebEDIGetPredefinedReport(IOSRConnectType.ioscDatabase, hConnect, stcIdentifierArr, iCodesCount, iFlags, 0, csCfgName, out csReportFile, out targetPath, ref iError);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po WebGetPredefinedReport", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, iError, iFlowKey);

				if (iRetCode != 0)
				{
					return new IOSRFullErrorData(iError);
				}
				
				// The message is replaced here, and the file contents are never logged.
				csLogMessage = "csReportFile: " + csReportFile + "csReportPath: " + targetPath + "\n";

				// An empty path means there is no file to read, and vBuffer stays null.
				if (targetPath != "")
				{
					// Reads the whole file. Length is cast to Int32, so a 2,097,152-byte file
					// gives nBytes of 2097152 and ReadBytes returns that many bytes.
					System.IO.FileStream inFile = new System.IO.FileStream(targetPath, System.IO.FileMode.Open);
					Int32 nBytes = (Int32) inFile.Length;
					System.IO.BinaryReader br = new System.IO.BinaryReader(inFile);
					vBuffer = br.ReadBytes(nBytes);
					br.Close();
					inFile.Close();
					// The file is deleted right after reading, so each returned path is read once
					// and then removed.
					System.IO.File.Delete(targetPath);
				}


				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);

				return new IOSRFullErrorData(iError);
			}
			catch (System.Threading.ThreadAbortException texc)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "Tex: " + texc.Message, iFlowKey);
				throw;
			}
			catch (Exception oExcpt)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);
				
				//zly polaczenie - reinicjalizuj polaczenie
				GlobalElements.g_ConnectPool.ReInitConnect(iIndex, IOSRConnectType.ioscDatabase, true);
				throw;
			}
			finally
			{

				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Koniec GetPredefinedReport ##########", iFlowKey);
			}

		}

		/// <summary>
		/// Lists the transformation names available for a base name.
		/// </summary>
		public IOSRFullErrorData GetTrasformSystemList(String BaseName, out String[] TransformNameArr)
		{
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);
			TransformNameArr = null;

			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Początek GetTrasformSystemList ##########", iFlowKey);
			String csLogMessage = "BaseName: " + BaseName + "\n";
			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);
			
			Int32 iIndex = 0;
			IntPtr hConnect;
			Int32 iRetCode = 0;
			Int32 iNamesCount = 0;
			IntPtr pNamesArr = IntPtr.Zero;
			
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();
			
			try
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GetConnect", iFlowKey);
				GlobalElements.g_MainConfig.MapDrive();
                hConnect = GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, true, ref iIndex);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GetConnect", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed WebEDIGetTrasformSystemList", iFlowKey);
				iRetCode = WebEDIGetTrasformSystemList(IOSRConnectType.ioscDatabase, hConnect, BaseName, out pNamesArr, out iNamesCount, ref iError);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po WebEDIGetTrasformSystemList", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, iError, iFlowKey);

				if (iRetCode != 0)
				{
					return new IOSRFullErrorData(iError);
				}
				
				// Zero names leave TransformNameArr null.
				if (iNamesCount > 0)
				{
					csLogMessage = "Lista transformacji:\n";
					Array.Resize(ref TransformNameArr, iNamesCount);
					Int64 iPos = pNamesArr.ToInt64();
					for (Int32 i = 0; i < iNamesCount; i++)
					{
						EdiValueStc stcTemp = (EdiValueStc) Marshal.PtrToStructure(new IntPtr(iPos), typeof(EdiValueStc));
						TransformNameArr[i] = stcTemp.m_csValue;
						csLogMessage += TransformNameArr[i] + "\n";
						// Steps by Marshal.SizeOf of EdiValueStc, treating the names as fixed-size
						// records.
						iPos += Marshal.SizeOf(stcTemp);
					}
				}
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);

				return new IOSRFullErrorData(iError);
			}
			catch (System.Threading.ThreadAbortException texc)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "Tex: " + texc.Message, iFlowKey);
				throw;
			}
			catch (Exception oExcpt)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);
				
				//zly polaczenie - reinicjalizuj polaczenie
				GlobalElements.g_ConnectPool.ReInitConnect(iIndex, IOSRConnectType.ioscDatabase, true);
				throw;
			}
			finally
			{
				//zwolnij pamiec
				if (pNamesArr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(pNamesArr);
				}

				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Koniec GetTrasformSystemList ##########", iFlowKey);
			}

		}

		/// <summary>
		/// Converts a point between two named systems and returns the resulting map emblem together
		/// with the section's vertices.
		/// </summary>
		public IOSRFullErrorData GetTransformedMapEmblemAndSection(EdiINetVertex Point, Int32 iScale, String srcName, String dstName, out String SectionName, out EdiINetVertex[] SectionArr)
		{
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);
			
			SectionArr = null;

			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Początek GetTransformedMapEmblemAndSection ##########", iFlowKey);
			// Point must be non-null, because it is used for the log text and for the struct
			// conversion before any connection is taken.
			String csLogMessage = "Point: " + Point.ToString() + " Scale: " + iScale.ToString() + "\n";
			csLogMessage += " srcName: " + srcName + " dstName: " + dstName + "\n";
			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);
			
			EdiINetVertexStc stcPoint = Point.GetEdiINetVertexStc();
			Int32 iIndex = 0;
			IntPtr hConnect;
			Int32 iRetCode = 0;
			Int32 iSectionCount = 0;
			IntPtr pSectionArr = IntPtr.Zero;
			
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();

			try
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GetConnect", iFlowKey);
				GlobalElements.g_MainConfig.MapDrive();
				hConnect = GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, true, ref iIndex);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GetConnect", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed WebEDIGetTransformedMapEmblemAndSection", iFlowKey);
				// SectionName is assigned only by this native call, through its out argument.
				iRetCode = WebEDIGetTransformedMapEmblemAndSection(IOSRConnectType.ioscDatabase, hConnect, ref stcPoint, iScale, srcName, dstName, out SectionName, out pSectionArr, out iSectionCount, ref iError);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po WebEDIGetTransformedMapEmblemAndSection", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, iError, iFlowKey);

				if (iRetCode != 0)
				{
					return new IOSRFullErrorData(iError);
				}
				
				// SectionName is logged only when section points exist; otherwise the input
				// description is logged a second time.
				if (iSectionCount > 0)
				{
					csLogMessage = "SectionName: " + SectionName + "\n";
					csLogMessage += "PunktySekcji:\n";
					Array.Resize(ref SectionArr, iSectionCount);
					Int64 iPos = pSectionArr.ToInt64();
					for (Int32 i = 0; i < iSectionCount; i++)
					{
						EdiINetVertexStc stcSectionPoint = (EdiINetVertexStc) Marshal.PtrToStructure(new IntPtr(iPos), typeof(EdiINetVertexStc));
						SectionArr[i] = new EdiINetVertex(stcSectionPoint);
						csLogMessage += SectionArr[i].ToString();
						// Steps by Marshal.SizeOf of the vertex struct, so records are treated as
						// fixed-size.
						iPos += Marshal.SizeOf(stcSectionPoint);
					}
				}
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);

				return new IOSRFullErrorData(iError);
			}
			catch (System.Threading.ThreadAbortException texc)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "Tex: " + texc.Message, iFlowKey);
				throw;
			}
			catch (Exception oExcpt)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);
				
				//zly polaczenie - reinicjalizuj polaczenie
				GlobalElements.g_ConnectPool.ReInitConnect(iIndex, IOSRConnectType.ioscDatabase, true);
				throw;
			}
			finally
			{
				//zwolnij pamiec
				if (pSectionArr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(pSectionArr);
				}

				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Koniec GetTransformedMapEmblemAndSection ##########", iFlowKey);
			}

		}

		/// <summary>
		/// Converts one point and returns the full transformed data for the named target system.
		/// </summary>
		public IOSRFullErrorData GetXYTransformedToAllCoordSystems(EdiINetVertex Point, String targetCoordName, out EdiFullTransformedPointData targetPoint)
		{
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);
			targetPoint = null;
			
			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Początek GetXYTransformedToAllCoordSystems ##########", iFlowKey);
			String csLogMessage = "Point: " + Point.ToString() + " targetCoordName: " + targetCoordName + "\n";
			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);
			
			// Point must be non-null, because it is converted before any connection is borrowed.
			EdiINetVertexStc stcPoint = Point.GetEdiINetVertexStc();
			Int32 iIndex = 0;
			IntPtr hConnect;
			Int32 iRetCode = 0;
			EdiFullTransformedPointDataStc stcTargetPoint = new EdiFullTransformedPointDataStc();
			
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();

			try
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed GetConnect", iFlowKey);
				GlobalElements.g_MainConfig.MapDrive();
				hConnect = GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, true, ref iIndex);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po GetConnect", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Przed WebEDIGetTransformedMapEmblemAndSection", iFlowKey);
				iRetCode = WebEDIGetXYTransformedToAllCoordSystems(IOSRConnectType.ioscDatabase, hConnect, ref stcPoint, targetCoordName, out stcTargetPoint, ref iError);
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.AllDebugInfo, "Po WebEDIGetTransformedMapEmblemAndSection", iFlowKey);
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, iError, iFlowKey);

				if (iRetCode != 0)
				{
					return new IOSRFullErrorData(iError);
				}
				
				// Wraps the returned struct in a managed object; targetPoint stays null on any
				// non-zero return.
				targetPoint = new EdiFullTransformedPointData(stcTargetPoint);
				csLogMessage = targetPoint.ToString();
				
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ImportantDebugInfo, csLogMessage, iFlowKey);

				return new IOSRFullErrorData(iError);
			}
			catch (System.Threading.ThreadAbortException texc)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "Tex: " + texc.Message, iFlowKey);
				throw;
			}
			catch (Exception oExcpt)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);
				
				//zly polaczenie - reinicjalizuj polaczenie
				GlobalElements.g_ConnectPool.ReInitConnect(iIndex, IOSRConnectType.ioscDatabase, true);
				throw;
			}
			finally
			{
				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex);
                GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.ProcessedFlow, "########## Koniec GetXYTransformedToAllCoordSystems ##########", iFlowKey);
			}

		}

		/// <summary>
		/// Liveness check: maps the drive and borrows a connection, without any call into the
		/// native library. It never rethrows: any exception becomes an error object with iRetCode
		/// 1, the message and the stack trace.
		/// </summary>
		public IOSRFullErrorData WebCheckHeartBeat(out String csTime, out String csVersion, out String csExtData)
		{
			Random oRan = new Random();
			Int32 iFlowKey = oRan.Next(0, 100);

			csExtData = "";
			IOSRFullErrorDataStc iError = new IOSRFullErrorDataStc();
			
			// The mark is logged at the Errors level, the level used for failures elsewhere in
			// this class.
			GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, "--- HeartBeat MARK ---", iFlowKey);

			// csTime is always returned empty, and csVersion is a fixed string.
			csTime = "";
			csVersion = "TorvoRo Version 14.3.0.0";
			Int32 iIndex = 0;

			try
			{
				// Both MapDrive and GetConnect take an extra true argument here that the other
				// methods do not pass.
				GlobalElements.g_MainConfig.MapDrive(true);
                // The returned handle is not kept; all that matters is whether acquiring it
                // throws.
                GlobalElements.g_ConnectPool.GetConnect(IOSRConnectType.ioscDatabase, true, ref iIndex, true);
				// 0 marks success in the returned error data.
				iError.m_iRetCode = 0;
				return new IOSRFullErrorData(iError);

			}
			catch (System.AccessViolationException texc)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, texc, iFlowKey);
				IOSRFullErrorData oEx = new IOSRFullErrorData();
				oEx.iRetCode = 1;
				oEx.csMessage = texc.Message;
				oEx.csStack = texc.StackTrace;
				return oEx;
			}
			catch (Exception oExcpt)
			{
				GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.Errors, oExcpt, iFlowKey);
				IOSRFullErrorData oEx = new IOSRFullErrorData();
				oEx.iRetCode = 1;
				oEx.csMessage = oExcpt.Message;
				oEx.csStack = oExcpt.StackTrace;
				return oEx;
			}
			finally
			{
				//oddaj polaczenie
				GlobalElements.g_ConnectPool.ReleaseConnect(iIndex, true);
			}

		}
		#endregion
    }
}
