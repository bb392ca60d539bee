/*
 * Exposes map-section, systematics, attached-file, report and coordinate-transformation functions
 * as SOAP web methods that share one pattern. Every method except CheckHeartBeat first throws
 * IOSRException.m_GPF if Global has stored an exception there during startup, after a failed
 * startup or at shutdown. It then builds a fresh CoordSystem, passes its arguments through
 * unchanged and returns the IOSRFullErrorData it gets back. A CWebException from CoordSystem
 * becomes a SOAP server fault named after the web method; other exception types are not caught
 * here. The class has no fields, so nothing is kept between calls.
 */
using System.Web.Services;
using IOSRCommon;
using System.Web;
using System.Security.Permissions;

namespace TorvoRo
{
    /// <summary>
    /// Services are published under the XML namespace TorvoRo and declared conformant to WS-I Basic
    /// Profile 1.1.
    /// </summary>
    [WebService(Namespace = "TorvoRo")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class TorvoRo : System.Web.Services.WebService
    {
        #region publiczne web metody
        /// <summary>
        /// XSize and YSize are ref, so callers send values in and read back whatever
        /// CoordSystem.GetSize leaves in them.
        /// </summary>
        [WebMethod(Description = "Funkcja zwracająca rozmiar sekcji w mm na mapie")]
        public IOSRFullErrorData GetSectionSize(
               ref double XSize
                 , ref double YSize
            )
        {
            // A stored startup or shutdown exception is rethrown as it is, before any CoordSystem
            // work; every method except CheckHeartBeat repeats this check.
            if (IOSRException.m_GPF != null)
                throw IOSRException.m_GPF;

            // Each call gets a new CoordSystem, so this class shares no CoordSystem instance
            // between requests.
            CoordSystem p_C_CoordSystem = new CoordSystem();
            try
            {
                IOSRFullErrorData FullErrorRet = p_C_CoordSystem.GetSize(
                       ref XSize
                     , ref YSize
                    );
                return FullErrorRet;
            }
            catch (CWebException p_Exc)
            {
                // The SOAP fault is labelled with this web method's name and marked as a
                // server-side failure.
                throw p_Exc.RaiseSoapException("GetSectionSize", FaultCode.Server);
            }
        }

        /// <summary>
        /// Maps one point and a scale to a section name; MapName is filled by
        /// CoordSystem.GetMapName.
        /// </summary>
        [WebMethod(Description = "Funkca zwracająca godło sekcji dla współrzędnych punktu i skali")]
        public IOSRFullErrorData GetMapName(
               EdiINetVertex point
             , int iScale
             , out string MapName
            )
        {
            if (IOSRException.m_GPF != null)
                throw IOSRException.m_GPF;

            CoordSystem p_C_CoordSystem = new CoordSystem();
            try
            {
                IOSRFullErrorData FullErrorRet = p_C_CoordSystem.GetMapName(
                       point
                     , iScale
                     , out MapName
                    );
                return FullErrorRet;
            }
            catch (CWebException p_Exc)
            {
                throw p_Exc.RaiseSoapException("GetMapName", FaultCode.Server);
            }
        }

        [WebMethod(Description = "Funkca zwracająca współrzędne sekcji mapy dla podanego godła")]
        public IOSRFullErrorData GetVertex(
               string MapName
             , out EdiINetVertex[] pointArr
            )
        {
            if (IOSRException.m_GPF != null)
                throw IOSRException.m_GPF;

            CoordSystem p_C_CoordSystem = new CoordSystem();
            // pointArr is set to null before the call; this is the only method here that
            // pre-assigns its out value.
            pointArr = null;
            try
            {
                IOSRFullErrorData FullErrorRet = p_C_CoordSystem.GetVertex(
                       MapName
                     , out pointArr
                    );
                return FullErrorRet;
            }
            catch (CWebException p_Exc)
            {
                throw p_Exc.RaiseSoapException("GetVertex", FaultCode.Server);
            }
        }

        /// <summary>
        /// Emblems receives the section names that CoordSystem.GetMapEmblemArrFromArea computes for
        /// the polygon in pointArr at scale iScale.
        /// </summary>
        [WebMethod(Description = "Funkca dla wieloboku i skali mapy zwraca godła sekcji map, które zawierają się lub przecinają z przekazanym wielobokiem")]
        public IOSRFullErrorData GetMapEmblemArrFromArea(
               EdiINetVertex[] pointArr
             , int iScale
             , out string[] Emblems
            )
        {
            if (IOSRException.m_GPF != null)
                throw IOSRException.m_GPF;

            CoordSystem p_C_CoordSystem = new CoordSystem();
            try
            {
                IOSRFullErrorData FullErrorRet = p_C_CoordSystem.GetMapEmblemArrFromArea(
                       pointArr
                     , iScale
                     , out Emblems
                    );
                return FullErrorRet;
            }
            catch (CWebException p_Exc)
            {
                throw p_Exc.RaiseSoapException("GetMapEmblemArrFromArea", FaultCode.Server);
            }
        }

        /// <summary>
        /// iDir selects the neighbour direction. Its values are interpreted by
        /// CoordSystem.GetSectionNeighbour, not here.
        /// </summary>
        [WebMethod(Description = "Funkca na podstawie przekazanego wieloboku i skali wyznacza sekcję, a następnie, na podstawie kierunku, godło sekcji sąsiedniej")]
        public IOSRFullErrorData GetSectionNeighbour(
               EdiINetVertex[] pointArr
             , int iScale
             , int iDir
             , out string Emblem
            )
        {
            if (IOSRException.m_GPF != null)
                throw IOSRException.m_GPF;

            CoordSystem p_C_CoordSystem = new CoordSystem();
            try
            {
                IOSRFullErrorData FullErrorRet = p_C_CoordSystem.GetSectionNeighbour(
                       pointArr
                     , iScale
                     , iDir
                     , out Emblem
                    );
                return FullErrorRet;
            }
            catch (CWebException p_Exc)
            {
                throw p_Exc.RaiseSoapException("GetSectionNeighbour", FaultCode.Server);
            }
        }

        /// <summary>
        /// pointArr and iLevel go unchanged to CoordSystem.GetSystematicsLevel, which fills
        /// SystematicsArr.
        /// </summary>
        [WebMethod(Description = "Funkca dla wieloboku, poziomu systematyki zwraca systematykę")]
        public IOSRFullErrorData GetSystematicsLevel(
               EdiINetVertex[] pointArr
             , int iLevel
             , out EdiNetAttribute[] SystematicsArr
            )
        {
            if (IOSRException.m_GPF != null)
                throw IOSRException.m_GPF;

            CoordSystem p_C_CoordSystem = new CoordSystem();
            try
            {
                IOSRFullErrorData FullErrorRet = p_C_CoordSystem.GetSystematicsLevel(
                       pointArr
                     , iLevel
                     , out SystematicsArr
                    );
                return FullErrorRet;
            }
            catch (CWebException p_Exc)
            {
                throw p_Exc.RaiseSoapException("GetSystematicsLevel", FaultCode.Server);
            }
        }

        /// <summary>
        /// Identifier selects the object whose attached files are listed. The entries come back as
        /// EdiINetDoc, the same type GetFile takes as input.
        /// </summary>
        [WebMethod(Description = "Funkcja służy do pobrania listy dołączonych plików do stabilnego obiektu o identyfikatorze (identifier) przekazanym jako parametr.")]
        public IOSRFullErrorData GetFileList4Object(
               string Identifier
             , out EdiINetDoc[] FileList
            )
        {
            if (IOSRException.m_GPF != null)
                throw IOSRException.m_GPF;

            CoordSystem p_C_CoordSystem = new CoordSystem();
            try
            {
                IOSRFullErrorData FullErrorRet = p_C_CoordSystem.GetFileList4Object(
                       Identifier
                     , out FileList
                    );
                return FullErrorRet;
            }
            catch (CWebException p_Exc)
            {
                throw p_Exc.RaiseSoapException("GetFileList4Object", FaultCode.Server);
            }
        }

        /// <summary>
        /// vBuffer returns the file content as a byte array, which SOAP carries as base64 text.
        /// </summary>
        [WebMethod(Description = "Funkcja służy do pobrania konkretnego pliku dołączonego do obiektu.")]
        public IOSRFullErrorData GetFile(
               EdiINetDoc File
             , out byte[] vBuffer
            )
        {
            if (IOSRException.m_GPF != null)
                throw IOSRException.m_GPF;

            CoordSystem p_C_CoordSystem = new CoordSystem();
            try
            {
                IOSRFullErrorData FullErrorRet = p_C_CoordSystem.GetFile(
                       File
                     , out vBuffer
                    );
                return FullErrorRet;
            }
            catch (CWebException p_Exc)
            {
                throw p_Exc.RaiseSoapException("GetFile", FaultCode.Server);
            }
        }

        /// <summary>
        /// The EdiFreeReportAttr results travel over SOAP through the class's public properties;
        /// the wrapped struct and its m_iSize are not part of the message.
        /// </summary>
        [WebMethod(Description = "Funkcja pobiera listę atrybutów dla funkcji generowania raportów dowolnych EDIFreeReport().")]
        public IOSRFullErrorData DescribeFreeReportAttrs(
               string csCodes
             , int iMode
             , out EdiFreeReportAttr[] AttrArr
            )
        {
            if (IOSRException.m_GPF != null)
                throw IOSRException.m_GPF;

            CoordSystem p_C_CoordSystem = new CoordSystem();
            try
            {
                IOSRFullErrorData FullErrorRet = p_C_CoordSystem.DescribeFreeReportAttrs(
                       csCodes
                     , iMode
                     , out AttrArr
                    );
                return FullErrorRet;
            }
            catch (CWebException p_Exc)
            {
                throw p_Exc.RaiseSoapException("DescribeFreeReportAttrs", FaultCode.Server);
            }
        }

        /// <summary>
        /// Each Attr element is rebuilt from its public properties on top of the default
        /// constructor's values, so its m_iSize is the one computed by that constructor.
        /// iObjSepLine and iMode are passed through unchanged.
        /// </summary>
        [WebMethod(Description = "Funkcja na podstawie listy identyfikatorów obiektów oraz tablicy atrybutów pobranych wcześniej funkcją EDIDescribeFreeReportAttrs() generuje raport dowolny i zwraca go w postaci tekstu (HTML-a).")]
        public IOSRFullErrorData FreeReport(
               EdiObjectCodeIdr[] Idr
             , EdiFreeReportAttr[] Attr
             , int iObjSepLine
             , int iMode
             , out string csReport
            )
        {
            if (IOSRException.m_GPF != null)
                throw IOSRException.m_GPF;

            CoordSystem p_C_CoordSystem = new CoordSystem();
            try
            {
                IOSRFullErrorData FullErrorRet = p_C_CoordSystem.FreeReport(
                       Idr
                     , Attr
                     , iObjSepLine
                     , iMode
                     , out csReport
                    );
                return FullErrorRet;
            }
            catch (CWebException p_Exc)
            {
                throw p_Exc.RaiseSoapException("FreeReport", FaultCode.Server);
            }
        }

        /// <summary>
        /// iFlags is passed through unchanged, and ReportNamesArr holds whatever names
        /// CoordSystem.GetPredefinedReportList returns for CodeArr.
        /// </summary>
        [WebMethod(Description = "Funkca zwracająca listę dostępntych raportów dla podanych kodów obiektów.")]
        public IOSRFullErrorData GetPredefinedReportList(
               string[] CodeArr
             , int iFlags
             , out string[] ReportNamesArr
            )
        {
            if (IOSRException.m_GPF != null)
                throw IOSRException.m_GPF;

            CoordSystem p_C_CoordSystem = new CoordSystem();
            try
            {
                IOSRFullErrorData FullErrorRet = p_C_CoordSystem.GetPredefinedReportList(
                       CodeArr
                     , iFlags
                     , out ReportNamesArr
                    );
                return FullErrorRet;
            }
            catch (CWebException p_Exc)
            {
                throw p_Exc.RaiseSoapException("GetPredefinedReportList", FaultCode.Server);
            }
        }

        /// <summary>
        /// Returns both a report file name and its content as bytes; IdentifierArr, iFlags and
        /// csCfgName go unchanged to CoordSystem.GetPredefinedReport.
        /// </summary>
        [WebMethod(Description = "Funkca generująca raport predefiniowany (w pliku GiReports.ini).")]
        public IOSRFullErrorData GetPredefinedReport(
               string[] IdentifierArr
             , int iFlags
             , string csCfgName
             , out string csReportFile
             , out byte[] vBuffer
            )
        {
            if (IOSRException.m_GPF != null)
                throw IOSRException.m_GPF;

            CoordSystem p_C_CoordSystem = new CoordSystem();
            try
            {
                IOSRFullErrorData FullErrorRet = p_C_CoordSystem.GetPredefinedReport(
                       IdentifierArr
                     , iFlags
                     , csCfgName
                     , out csReportFile
                     , out vBuffer
                    );
                return FullErrorRet;
            }
            catch (CWebException p_Exc)
            {
                throw p_Exc.RaiseSoapException("GetPredefinedReport", FaultCode.Server);
            }
        }

        /// <summary>
        /// BaseName is the coordinate system to start from; TransformNameArr is filled by
        /// CoordSystem.GetTrasformSystemList.
        /// </summary>
        [WebMethod(Description = "Funkcja dla podanego układu współrzędnych zwraca listę nazw układów współrzędnych dla których istnieje predefiniowana w Mapie transformacja w obie strony.")]
        public IOSRFullErrorData GetTrasformSystemList(
               string BaseName
             , out string[] TransformNameArr
            )
        {
            if (IOSRException.m_GPF != null)
                throw IOSRException.m_GPF;

            CoordSystem p_C_CoordSystem = new CoordSystem();
            try
            {
                IOSRFullErrorData FullErrorRet = p_C_CoordSystem.GetTrasformSystemList(
                       BaseName
                     , out TransformNameArr
                    );
                return FullErrorRet;
            }
            catch (CWebException p_Exc)
            {
                throw p_Exc.RaiseSoapException("GetTrasformSystemList", FaultCode.Server);
            }
        }

        /// <summary>
        /// srcName and dstName go unchanged to CoordSystem together with Point and iScale.
        /// SectionName and SectionArr are both filled by that single call.
        /// </summary>
        [WebMethod(Description = "Funkca zwracająca godło sekcji dla współrzędnych punktu i skali w odpowiednim układzie wsółrzędnych.")]
        public IOSRFullErrorData GetTransformedMapEmblemAndSection(
               EdiINetVertex Point
             , int iScale
             , string srcName
             , string dstName
             , out string SectionName
             , out EdiINetVertex[] SectionArr
            )
        {
            if (IOSRException.m_GPF != null)
                throw IOSRException.m_GPF;

            CoordSystem p_C_CoordSystem = new CoordSystem();
            try
            {
                IOSRFullErrorData FullErrorRet = p_C_CoordSystem.GetTransformedMapEmblemAndSection(
                       Point
                     , iScale
                     , srcName
                     , dstName
                     , out SectionName
                     , out SectionArr
                    );
                return FullErrorRet;
            }
            catch (CWebException p_Exc)
            {
                throw p_Exc.RaiseSoapException("GetTransformedMapEmblemAndSection", FaultCode.Server);
            }
        }

        /// <summary>
        /// targetPoint comes back as an EdiFullTransformedPointData. Sending it over SOAP reads its
        /// TransformedArr property, which copies the transformed points out of its unmanaged block.
        /// </summary>
        [WebMethod(Description = "Funkca zwracająca godło sekcji dla współrzędnych punktu i skali w odpowiednim układzie wsółrzędnych.")]
        public IOSRFullErrorData GetXYTransformedToAllCoordSystems(
               EdiINetVertex Point
             , string targetCoordName
             , out EdiFullTransformedPointData targetPoint
            )
        {
            if (IOSRException.m_GPF != null)
                throw IOSRException.m_GPF;

            CoordSystem p_C_CoordSystem = new CoordSystem();
            try
            {
                IOSRFullErrorData FullErrorRet = p_C_CoordSystem.GetXYTransformedToAllCoordSystems(
                       Point
                     , targetCoordName
                     , out targetPoint
                    );
                return FullErrorRet;
            }
            catch (CWebException p_Exc)
            {
                throw p_Exc.RaiseSoapException("GetXYTransformedToAllCoordSystems", FaultCode.Server);
            }
        }

        [WebMethod(Description = "Funkcja sprawdza, czy webserwis jest aktywny.")]
        public IOSRFullErrorData CheckHeartBeat(out string csTime
                                              , out string csVersion
                                              , out string csExtData
                                          )
        {
            // This method neither checks m_GPF nor catches anything, so it answers even while the
            // other methods are blocked. An exception from WebCheckHeartBeat is not turned into a
            // named SOAP fault here.
            IOSRFullErrorData FullErrorRet;
            CoordSystem p_C_CoordSystem = new CoordSystem();
            FullErrorRet = p_C_CoordSystem.WebCheckHeartBeat(out csTime
                                                             , out csVersion
                                                             , out csExtData);
            return FullErrorRet;
        }
        #endregion
    }
}
