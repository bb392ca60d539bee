// Stand-in for the map system's native core CoordSystemCore.dll, built as libCoordSystemCore.so.
// Its entry points follow the DllImport signatures in src/TorvoRo/ws_CoordSystem.cs: ANSI strings, results
// allocated with malloc (the C# side frees them), structs packed to 1 byte, each returned struct with its size set.
// The connection handle pDB is the map database folder (see stubs/CoordSystemCore/Mapa).
// iMode of the free-report entry points and iFlag, iFormat of WebEDIGetPredefinedReport have no meaning here.
#include <algorithm>
#include <cmath>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <filesystem>
#include <fstream>
#include <iterator>
#include <memory>
#include <sstream>
#include <stdexcept>
#include <string>
#include <utility>
#include <unistd.h>
#include <vector>
#include <proj.h>

#pragma pack(push, 1)
struct IOSRFullErrorDataStc { int m_iRetCode; char m_csMessage[512]; };
struct EdiINetVertexStc { int iSize; double m_dfX; double m_dfY; };
struct EdiValueStc { char m_csValue[128]; };
struct EdiNetAttributeStc { int m_iSize; char m_csName[64]; char m_csValue[64]; };
struct EdiINetDocStc { int m_iSize; char m_csIdentifier[48]; char m_csFileName[260]; };
struct EdiObjectCodeIdrStc { char m_csCode[16]; char m_csIdentifier[48]; };
struct EdiFreeReportAttrStc
{
    int m_iSize; char m_csName[64]; int m_iType;
    unsigned char m_byIsDictionary, m_byIsFloat, m_byMultiValue;
    int m_iUnitType; char m_csLabel[64];
    unsigned char m_byDictionaryLegend, m_byIsSum;
    char m_csUnit[16]; int m_iDecimals;
};
struct EdiTransformedPointDataStc { int m_iSize; double m_dfX; double m_dfY; char m_csName[32]; char m_csDescription[128]; };
struct EdiFullTransformedPointDataStc
{
    int m_iSize; double m_dfB; double m_dfL; char m_csSpheroidName[32];
    EdiTransformedPointDataStc* m_pTransformedArr; int m_iTransformedSize;
};
#pragma pack(pop)

typedef std::vector<std::pair<std::string, std::string>> IniSection;
typedef std::vector<std::pair<std::string, IniSection>> IniFile;

static void CopyText(char* pDst, size_t iSize, const std::string& csText)
{
    strncpy(pDst, csText.c_str(), iSize - 1);
    pDst[iSize - 1] = 0;
}

static char* NewText(const std::string& csText)
{
    char* pText = (char*)malloc(csText.size() + 1);
    memcpy(pText, csText.c_str(), csText.size() + 1);
    return pText;
}

template <class T> static T* NewArray(const std::vector<T>& aItems)
{
    T* pItems = (T*)malloc(std::max<size_t>(aItems.size(), 1) * sizeof(T));
    std::copy(aItems.begin(), aItems.end(), pItems);
    return pItems;
}

// a malloc'd array of EdiValueStc holding the texts
static EdiValueStc* NewValues(const std::vector<std::string>& aTexts)
{
    std::vector<EdiValueStc> aValues(aTexts.size());
    for (size_t i = 0; i < aTexts.size(); i++)
        CopyText(aValues[i].m_csValue, sizeof(aValues[i].m_csValue), aTexts[i]);
    return NewArray(aValues);
}

static std::string Trim(const std::string& csText)
{
    size_t iBegin = csText.find_first_not_of(" \t\r\n");
    size_t iEnd = csText.find_last_not_of(" \t\r\n");
    return iBegin == std::string::npos ? "" : csText.substr(iBegin, iEnd - iBegin + 1);
}

// a number written with a dot, whatever the process's C locale
static double Number(const std::string& csText)
{
    double dfValue = 0;
    std::istringstream(csText) >> dfValue;
    return dfValue;
}

static std::vector<std::string> Split(const std::string& csText, char cSep)
{
    std::vector<std::string> aParts;
    size_t iPos = 0, iNext;
    while ((iNext = csText.find(cSep, iPos)) != std::string::npos)
    {
        aParts.push_back(Trim(csText.substr(iPos, iNext - iPos)));
        iPos = iNext + 1;
    }
    aParts.push_back(Trim(csText.substr(iPos)));
    return aParts;
}

// the file's lines, trimmed, without empty lines and # comments
static std::vector<std::string> ReadLines(const std::string& csPath)
{
    std::ifstream inFile(csPath);
    if (!inFile)
        throw std::runtime_error("Nie można otworzyć pliku " + csPath);
    std::vector<std::string> aLines;
    std::string csLine;
    while (std::getline(inFile, csLine))
        if (!Trim(csLine).empty() && Trim(csLine)[0] != '#')
            aLines.push_back(Trim(csLine));
    return aLines;
}

static IniFile ReadIni(const std::string& csPath)
{
    IniFile Ini;
    for (const std::string& csLine : ReadLines(csPath))
    {
        size_t iEq = csLine.find('=');
        if (csLine[0] == '[')
            Ini.push_back({Trim(csLine.substr(1, csLine.find(']') - 1)), IniSection()});
        else if (!Ini.empty() && iEq != std::string::npos)
            Ini.back().second.push_back({Trim(csLine.substr(0, iEq)), Trim(csLine.substr(iEq + 1))});
    }
    return Ini;
}

static const IniSection* FindSection(const IniFile& Ini, const std::string& csName)
{
    for (const auto& Section : Ini)
        if (Section.first == csName)
            return &Section.second;
    return nullptr;
}

static const std::string* FindKey(const IniSection* pSection, const std::string& csKey)
{
    if (pSection)
        for (const auto& Entry : *pSection)
            if (Entry.first == csKey)
                return &Entry.second;
    return nullptr;
}

// ---------------------------------------------------------------- map sections
struct Mapa
{
    std::string m_csFolder;
    IniFile m_Ini;
    double m_dfSectionX, m_dfSectionY;
    std::vector<int> m_aiScales;

    explicit Mapa(const char* pDB) : m_csFolder(pDB ? pDB : ""), m_Ini(ReadIni(m_csFolder + "/Mapa.ini"))
    {
        m_dfSectionX = Number(Get("SekcjaX"));
        m_dfSectionY = Number(Get("SekcjaY"));
        for (const std::string& csScale : Split(Get("Skale"), ','))
            m_aiScales.push_back(atoi(csScale.c_str()));
    }

    std::string Get(const std::string& csKey) const
    {
        const std::string* pValue = FindKey(FindSection(m_Ini, "Mapa"), csKey);
        if (!pValue)
            throw std::runtime_error("Brak klucza " + csKey + " w Mapa.ini");
        return *pValue;
    }

    void CheckScale(int iScale) const
    {
        if (std::count(m_aiScales.begin(), m_aiScales.end(), iScale) == 0)
            throw std::runtime_error("Skala 1:" + std::to_string(iScale) + " nie występuje w mapie");
    }

    // section size in metres along X and Y at the scale 1:iScale
    double SectionDX(int iScale) const { CheckScale(iScale); return m_dfSectionX * iScale / 1000.0; }
    double SectionDY(int iScale) const { CheckScale(iScale); return m_dfSectionY * iScale / 1000.0; }

    long SectionI(double dfX, int iScale) const { return (long)std::floor(dfX / SectionDX(iScale)); }
    long SectionJ(double dfY, int iScale) const { return (long)std::floor(dfY / SectionDY(iScale)); }
};

static std::string Emblem(int iScale, long iI, long iJ)
{
    return std::to_string(iScale) + "." + std::to_string(iI) + "." + std::to_string(iJ);
}

// the 4 corners of a section, counter-clockwise from its lowest X and Y
static std::vector<EdiINetVertexStc> SectionCorners(const Mapa& Map, int iScale, long iI, long iJ)
{
    double dfDX = Map.SectionDX(iScale), dfDY = Map.SectionDY(iScale);
    const int aiCornerI[4] = {0, 0, 1, 1}, aiCornerJ[4] = {0, 1, 1, 0};
    std::vector<EdiINetVertexStc> aCorners;
    for (int k = 0; k < 4; k++)
        aCorners.push_back({(int)sizeof(EdiINetVertexStc), (iI + aiCornerI[k]) * dfDX, (iJ + aiCornerJ[k]) * dfDY});
    return aCorners;
}

static bool PointInPolygon(double dfX, double dfY, const EdiINetVertexStc* pPoints, int iPoints)
{
    bool bInside = false;
    for (int i = 0, j = iPoints - 1; i < iPoints; j = i++)
    {
        const EdiINetVertexStc &A = pPoints[i], &B = pPoints[j];
        if ((A.m_dfY > dfY) != (B.m_dfY > dfY)
            && dfX < (B.m_dfX - A.m_dfX) * (dfY - A.m_dfY) / (B.m_dfY - A.m_dfY) + A.m_dfX)
            bInside = !bInside;
    }
    return bInside;
}

struct Bounds
{
    double m_dfMinX, m_dfMaxX, m_dfMinY, m_dfMaxY;

    Bounds(const EdiINetVertexStc* pPoints, int iPoints)
        : m_dfMinX(pPoints[0].m_dfX), m_dfMaxX(pPoints[0].m_dfX), m_dfMinY(pPoints[0].m_dfY), m_dfMaxY(pPoints[0].m_dfY)
    {
        for (int k = 1; k < iPoints; k++)
        {
            m_dfMinX = std::min(m_dfMinX, pPoints[k].m_dfX);
            m_dfMaxX = std::max(m_dfMaxX, pPoints[k].m_dfX);
            m_dfMinY = std::min(m_dfMinY, pPoints[k].m_dfY);
            m_dfMaxY = std::max(m_dfMaxY, pPoints[k].m_dfY);
        }
    }
};

static double Cross(const EdiINetVertexStc& O, const EdiINetVertexStc& A, const EdiINetVertexStc& B)
{
    return (A.m_dfX - O.m_dfX) * (B.m_dfY - O.m_dfY) - (A.m_dfY - O.m_dfY) * (B.m_dfX - O.m_dfX);
}

static bool SegmentsCross(const EdiINetVertexStc& A, const EdiINetVertexStc& B, const EdiINetVertexStc& C, const EdiINetVertexStc& D)
{
    return Cross(A, B, C) * Cross(A, B, D) < 0 && Cross(C, D, A) * Cross(C, D, B) < 0;
}

// a polygon vertex inside the section, a section corner inside the polygon, or crossing edges
static bool SectionOverlaps(const Mapa& Map, int iScale, long iI, long iJ, const EdiINetVertexStc* pPoints, int iPoints)
{
    for (int k = 0; k < iPoints; k++)
        if (Map.SectionI(pPoints[k].m_dfX, iScale) == iI && Map.SectionJ(pPoints[k].m_dfY, iScale) == iJ)
            return true;
    std::vector<EdiINetVertexStc> aCorners = SectionCorners(Map, iScale, iI, iJ);
    bool bOverlaps = false;
    for (int c = 0; c < 4 && !bOverlaps; c++)
    {
        bOverlaps = PointInPolygon(aCorners[c].m_dfX, aCorners[c].m_dfY, pPoints, iPoints);
        for (int k = 0; k < iPoints && !bOverlaps; k++)
            bOverlaps = SegmentsCross(aCorners[c], aCorners[(c + 1) % 4], pPoints[k], pPoints[(k + 1) % iPoints]);
    }
    return bOverlaps;
}

static void CheckPolygon(int iPoints)
{
    if (iPoints < 3)
        throw std::runtime_error("Wielobok musi mieć co najmniej 3 punkty");
}

// ---------------------------------------------------------------- objects (Obiekty.txt) and their files (Dokumenty/)
struct Obiekt
{
    std::string m_csIdentifier, m_csCode;
    double m_dfX, m_dfY;
    std::string m_csSystematics;
    IniSection m_Attributes;
};

static std::vector<Obiekt> ReadObjects(const Mapa& Map)
{
    std::vector<Obiekt> aObjects;
    for (const std::string& csLine : ReadLines(Map.m_csFolder + "/Obiekty.txt"))
    {
        std::vector<std::string> aFields = Split(csLine, ';');
        if (aFields.size() < 5)
            throw std::runtime_error("Niepoprawny wiersz Obiekty.txt: " + csLine);
        Obiekt Object = {aFields[0], aFields[1], Number(aFields[2]), Number(aFields[3]), aFields[4], IniSection()};
        for (size_t i = 5; i < aFields.size(); i++)
            Object.m_Attributes.push_back({aFields[i].substr(0, aFields[i].find('=')), aFields[i].substr(aFields[i].find('=') + 1)});
        aObjects.push_back(Object);
    }
    return aObjects;
}

static Obiekt FindObject(const std::vector<Obiekt>& aObjects, const std::string& csIdentifier)
{
    for (const Obiekt& Object : aObjects)
        if (Object.m_csIdentifier == csIdentifier)
            return Object;
    throw std::runtime_error("Nieznany obiekt: " + csIdentifier);
}

// ---------------------------------------------------------------- attributes (Atrybuty.txt) and reports (GiReports.ini)
static std::vector<std::pair<std::string, EdiFreeReportAttrStc>> ReadAttributes(const Mapa& Map)
{
    std::vector<std::pair<std::string, EdiFreeReportAttrStc>> aAttributes;
    for (const std::string& csLine : ReadLines(Map.m_csFolder + "/Atrybuty.txt"))
    {
        std::vector<std::string> aFields = Split(csLine, ';');
        if (aFields.size() != 7)
            throw std::runtime_error("Niepoprawny wiersz Atrybuty.txt: " + csLine);
        EdiFreeReportAttrStc Attr = {};
        Attr.m_iSize = sizeof(EdiFreeReportAttrStc);
        CopyText(Attr.m_csName, sizeof(Attr.m_csName), aFields[1]);
        CopyText(Attr.m_csLabel, sizeof(Attr.m_csLabel), aFields[2]);
        Attr.m_iType = atoi(aFields[3].c_str());
        CopyText(Attr.m_csUnit, sizeof(Attr.m_csUnit), aFields[4]);
        Attr.m_iDecimals = atoi(aFields[5].c_str());
        Attr.m_byIsDictionary = aFields[6].find('D') != std::string::npos;
        Attr.m_byIsFloat = aFields[6].find('F') != std::string::npos;
        Attr.m_byMultiValue = aFields[6].find('M') != std::string::npos;
        Attr.m_byDictionaryLegend = aFields[6].find('L') != std::string::npos;
        Attr.m_byIsSum = aFields[6].find('S') != std::string::npos;
        aAttributes.push_back({aFields[0], Attr});
    }
    return aAttributes;
}

static std::string FormatNumber(double dfValue, int iDecimals)
{
    std::ostringstream outText;
    outText.setf(std::ios::fixed);
    outText.precision(iDecimals);
    outText << dfValue;
    return outText.str();
}

// the object's value of the attribute, a float one to its decimals
static std::string FormatValue(const Obiekt& Object, const EdiFreeReportAttrStc& Attr)
{
    const std::string* pValue = FindKey(&Object.m_Attributes, Attr.m_csName);
    if (!pValue)
        return "";
    return Attr.m_byIsFloat ? FormatNumber(Number(*pValue), Attr.m_iDecimals) : *pValue;
}

static std::string Label(const EdiFreeReportAttrStc& Attr)
{
    return std::string(Attr.m_csLabel) + (Attr.m_csUnit[0] ? std::string(" [") + Attr.m_csUnit + "]" : "");
}

// ---------------------------------------------------------------- coordinate systems (PROJ)
// Points keep the Polish order X (northing), Y (easting): the axis order of the map's CRSs.
typedef std::unique_ptr<PJ, PJ* (*)(PJ*)> ProjObject;

struct ProjContext
{
    PJ_CONTEXT* m_pCtx;

    ProjContext() : m_pCtx(proj_context_create()) { proj_log_level(m_pCtx, PJ_LOG_NONE); }
    ~ProjContext() { proj_context_destroy(m_pCtx); }

    ProjObject Crs(const Mapa& Map, const std::string& csName) const
    {
        const std::string* pCrs = FindKey(FindSection(Map.m_Ini, "Uklady"), csName);
        PJ* pObject = pCrs ? proj_create(m_pCtx, pCrs->c_str()) : nullptr;
        if (!pObject)
            throw std::runtime_error("Nieznany układ współrzędnych: " + csName);
        return ProjObject(pObject, proj_destroy);
    }

    // nullptr when PROJ has no transformation
    ProjObject Transformation(const PJ* pSrc, const PJ* pDst) const
    {
        return ProjObject(proj_create_crs_to_crs_from_pj(m_pCtx, pSrc, pDst, nullptr, nullptr), proj_destroy);
    }
};

static void Transform(const ProjObject& Transformation, double& dfX, double& dfY)
{
    if (!Transformation)
        throw std::runtime_error("Brak transformacji między układami");
    PJ_COORD Coord = proj_trans(Transformation.get(), PJ_FWD, proj_coord(dfX, dfY, 0, 0));
    if (!std::isfinite(Coord.v[0]) || !std::isfinite(Coord.v[1]))
        throw std::runtime_error("Transformacja punktu nie powiodła się");
    dfX = Coord.v[0];
    dfY = Coord.v[1];
}

// ---------------------------------------------------------------- entry points
// Runs an entry point's body: 0 and m_iRetCode 0 on success, 1 and the message on failure.
template <class F> static int CoreEntry(IOSRFullErrorDataStc* pErr, F fBody)
{
    try
    {
        fBody();
        pErr->m_iRetCode = 0;
        pErr->m_csMessage[0] = 0;
        return 0;
    }
    catch (const std::exception& p_Exc)
    {
        pErr->m_iRetCode = 1;
        CopyText(pErr->m_csMessage, sizeof(pErr->m_csMessage), p_Exc.what());
        return 1;
    }
}

extern "C" {

int GIWebGetSectionSize(int iIdx, const char* pDB, double* pXSize, double* pYSize, IOSRFullErrorDataStc* pErr)
{
    *pXSize = *pYSize = 0;
    return CoreEntry(pErr, [&] {
        Mapa Map(pDB);
        *pXSize = Map.m_dfSectionX;
        *pYSize = Map.m_dfSectionY;
    });
}

int GIWebMapName(int iIdx, const char* pDB, EdiINetVertexStc* pPoint, int iScale, char** pMapName, IOSRFullErrorDataStc* pErr)
{
    *pMapName = nullptr;
    return CoreEntry(pErr, [&] {
        Mapa Map(pDB);
        *pMapName = NewText(Emblem(iScale, Map.SectionI(pPoint->m_dfX, iScale), Map.SectionJ(pPoint->m_dfY, iScale)));
    });
}

int GIWebGetVertex(int iIdx, const char* pDB, const char* pMapName, EdiINetVertexStc** pPoints, int* pCount, IOSRFullErrorDataStc* pErr)
{
    *pPoints = nullptr;
    *pCount = 0;
    return CoreEntry(pErr, [&] {
        Mapa Map(pDB);
        int iScale = 0, iEnd = -1;
        long iI = 0, iJ = 0;
        std::string csName = pMapName ? pMapName : "";
        if (sscanf(csName.c_str(), "%d.%ld.%ld%n", &iScale, &iI, &iJ, &iEnd) != 3 || iEnd != (int)csName.size())
            throw std::runtime_error("Niepoprawne godło sekcji: " + csName);
        *pPoints = NewArray(SectionCorners(Map, iScale, iI, iJ));
        *pCount = 4;
    });
}

int GIWebGetMapEmblemArrFromArea(int iIdx, const char* pDB, EdiINetVertexStc* pPoints, int iPoints, int iScale, char** pEmblems, IOSRFullErrorDataStc* pErr)
{
    *pEmblems = nullptr;
    return CoreEntry(pErr, [&] {
        Mapa Map(pDB);
        CheckPolygon(iPoints);
        Bounds Box(pPoints, iPoints);
        std::string csEmblems;
        for (long iI = Map.SectionI(Box.m_dfMinX, iScale); iI <= Map.SectionI(Box.m_dfMaxX, iScale); iI++)
            for (long iJ = Map.SectionJ(Box.m_dfMinY, iScale); iJ <= Map.SectionJ(Box.m_dfMaxY, iScale); iJ++)
                if (SectionOverlaps(Map, iScale, iI, iJ, pPoints, iPoints))
                    csEmblems += (csEmblems.empty() ? "" : "\n") + Emblem(iScale, iI, iJ);
        *pEmblems = NewText(csEmblems);
    });
}

int GIWebGetSectionNeighbour(int iIdx, const char* pDB, EdiINetVertexStc* pPoints, int iPoints, int iScale, int iDir, char** pMapName, IOSRFullErrorDataStc* pErr)
{
    *pMapName = nullptr;
    return CoreEntry(pErr, [&] {
        Mapa Map(pDB);
        // N, NE, E, SE, S, SW, W, NW: X grows to the north, Y to the east
        const int aiStepI[8] = {1, 1, 0, -1, -1, -1, 0, 1}, aiStepJ[8] = {0, 1, 1, 1, 0, -1, -1, -1};
        if (iDir < 0 || iDir > 7)
            throw std::runtime_error("Niepoprawny kierunek: " + std::to_string(iDir));
        if (iPoints < 1)
            throw std::runtime_error("Brak punktów wieloboku");
        Bounds Box(pPoints, iPoints);
        *pMapName = NewText(Emblem(iScale, Map.SectionI((Box.m_dfMinX + Box.m_dfMaxX) / 2, iScale) + aiStepI[iDir],
                                   Map.SectionJ((Box.m_dfMinY + Box.m_dfMaxY) / 2, iScale) + aiStepJ[iDir]));
    });
}

int WebEDIGetTrasformSystemList(int iIdx, const char* pDB, const char* pBaseName, EdiValueStc** pNames, int* pCount, IOSRFullErrorDataStc* pErr)
{
    *pNames = nullptr;
    *pCount = 0;
    return CoreEntry(pErr, [&] {
        Mapa Map(pDB);
        ProjContext Proj;
        std::string csBase = pBaseName ? pBaseName : "";
        ProjObject Base = Proj.Crs(Map, csBase);
        std::vector<std::string> aNames;
        for (const auto& System : *FindSection(Map.m_Ini, "Uklady"))
        {
            ProjObject Other = Proj.Crs(Map, System.first);
            if (System.first != csBase && Proj.Transformation(Base.get(), Other.get()) && Proj.Transformation(Other.get(), Base.get()))
                aNames.push_back(System.first);
        }
        *pNames = NewValues(aNames);
        *pCount = (int)aNames.size();
    });
}

int WebEDIGetTransformedMapEmblemAndSection(int iIdx, const char* pDB, EdiINetVertexStc* pPoint, int iScale, const char* pSrcName, const char* pDstName,
                                            char** pEmblem, EdiINetVertexStc** pSection, int* pCount, IOSRFullErrorDataStc* pErr)
{
    *pEmblem = nullptr;
    *pSection = nullptr;
    *pCount = 0;
    return CoreEntry(pErr, [&] {
        Mapa Map(pDB);
        ProjContext Proj;
        ProjObject Src = Proj.Crs(Map, pSrcName ? pSrcName : ""), Dst = Proj.Crs(Map, pDstName ? pDstName : "");
        double dfX = pPoint->m_dfX, dfY = pPoint->m_dfY;
        Transform(Proj.Transformation(Src.get(), Dst.get()), dfX, dfY);
        long iI = Map.SectionI(dfX, iScale), iJ = Map.SectionJ(dfY, iScale);
        *pSection = NewArray(SectionCorners(Map, iScale, iI, iJ));
        *pCount = 4;
        *pEmblem = NewText(Emblem(iScale, iI, iJ));
    });
}

int WebEDIGetXYTransformedToAllCoordSystems(int iIdx, const char* pDB, EdiINetVertexStc* pPoint, const char* pTargetName,
                                            EdiFullTransformedPointDataStc* pTarget, IOSRFullErrorDataStc* pErr)
{
    memset(pTarget, 0, sizeof(*pTarget));
    return CoreEntry(pErr, [&] {
        Mapa Map(pDB);
        ProjContext Proj;
        ProjObject Own = Proj.Crs(Map, Map.Get("Uklad")), Target = Proj.Crs(Map, pTargetName ? pTargetName : "");
        ProjObject Datum(proj_crs_get_geodetic_crs(Proj.m_pCtx, Target.get()), proj_destroy);
        ProjObject Ellipsoid(proj_get_ellipsoid(Proj.m_pCtx, Datum.get()), proj_destroy);
        // normalised for visualisation: easting, northing in and longitude, latitude out
        ProjObject ToDatum = Proj.Transformation(Own.get(), Datum.get());
        ProjObject ToDatumLonLat(ToDatum ? proj_normalize_for_visualization(Proj.m_pCtx, ToDatum.get()) : nullptr, proj_destroy);
        double dfL = pPoint->m_dfY, dfB = pPoint->m_dfX;
        Transform(ToDatumLonLat, dfL, dfB);
        std::vector<EdiTransformedPointDataStc> aPoints;
        for (const auto& System : *FindSection(Map.m_Ini, "Uklady"))
        {
            ProjObject Crs = Proj.Crs(Map, System.first);
            EdiTransformedPointDataStc Point = {(int)sizeof(EdiTransformedPointDataStc), pPoint->m_dfX, pPoint->m_dfY, "", ""};
            Transform(Proj.Transformation(Own.get(), Crs.get()), Point.m_dfX, Point.m_dfY);
            CopyText(Point.m_csName, sizeof(Point.m_csName), System.first);
            CopyText(Point.m_csDescription, sizeof(Point.m_csDescription), proj_get_name(Crs.get()));
            aPoints.push_back(Point);
        }
        pTarget->m_iSize = sizeof(EdiFullTransformedPointDataStc);
        pTarget->m_pTransformedArr = NewArray(aPoints);
        pTarget->m_iTransformedSize = (int)aPoints.size();
        pTarget->m_dfB = dfB;
        pTarget->m_dfL = dfL;
        CopyText(pTarget->m_csSpheroidName, sizeof(pTarget->m_csSpheroidName), Ellipsoid ? proj_get_name(Ellipsoid.get()) : "");
    });
}

int GIWebGetSystematicsLevel(int iIdx, const char* pDB, EdiINetVertexStc* pPoints, int iPoints, int iLevel,
                             EdiNetAttributeStc** pSystematics, int* pCount, IOSRFullErrorDataStc* pErr)
{
    *pSystematics = nullptr;
    *pCount = 0;
    return CoreEntry(pErr, [&] {
        Mapa Map(pDB);
        if (iLevel < 1)
            throw std::runtime_error("Niepoprawny poziom systematyki: " + std::to_string(iLevel));
        CheckPolygon(iPoints);
        std::vector<std::pair<std::string, int>> aLevel;
        for (const Obiekt& Object : ReadObjects(Map))
        {
            std::vector<std::string> aPath = Split(Object.m_csSystematics, '/');
            if (!PointInPolygon(Object.m_dfX, Object.m_dfY, pPoints, iPoints) || (int)aPath.size() < iLevel)
                continue;
            auto Found = std::find_if(aLevel.begin(), aLevel.end(), [&](const std::pair<std::string, int>& Item) { return Item.first == aPath[iLevel - 1]; });
            if (Found == aLevel.end())
                aLevel.push_back({aPath[iLevel - 1], 1});
            else
                Found->second++;
        }
        std::vector<EdiNetAttributeStc> aAttributes(aLevel.size());
        for (size_t i = 0; i < aLevel.size(); i++)
        {
            aAttributes[i].m_iSize = sizeof(EdiNetAttributeStc);
            CopyText(aAttributes[i].m_csName, sizeof(aAttributes[i].m_csName), aLevel[i].first);
            CopyText(aAttributes[i].m_csValue, sizeof(aAttributes[i].m_csValue), std::to_string(aLevel[i].second));
        }
        *pSystematics = NewArray(aAttributes);
        *pCount = (int)aAttributes.size();
    });
}

int GIWebGetFileList4Object(int iIdx, const char* pDB, const char* pIdentifier, EdiINetDocStc** pFileList, int* pCount, IOSRFullErrorDataStc* pErr)
{
    *pFileList = nullptr;
    *pCount = 0;
    return CoreEntry(pErr, [&] {
        Mapa Map(pDB);
        Obiekt Object = FindObject(ReadObjects(Map), pIdentifier ? pIdentifier : "");
        std::filesystem::path Folder = std::filesystem::path(Map.m_csFolder) / "Dokumenty" / Object.m_csIdentifier;
        std::vector<std::string> aNames;
        if (std::filesystem::is_directory(Folder))
            for (const auto& Entry : std::filesystem::directory_iterator(Folder))
                if (Entry.is_regular_file())
                    aNames.push_back(Entry.path().filename().string());
        std::sort(aNames.begin(), aNames.end());
        std::vector<EdiINetDocStc> aDocs(aNames.size());
        for (size_t i = 0; i < aNames.size(); i++)
        {
            aDocs[i].m_iSize = sizeof(EdiINetDocStc);
            CopyText(aDocs[i].m_csIdentifier, sizeof(aDocs[i].m_csIdentifier), Object.m_csIdentifier);
            CopyText(aDocs[i].m_csFileName, sizeof(aDocs[i].m_csFileName), aNames[i]);
        }
        *pFileList = NewArray(aDocs);
        *pCount = (int)aDocs.size();
    });
}

int GIWebGetFile(int iIdx, const char* pDB, EdiINetDocStc* pDoc, unsigned char** pBuffer, int* pLength, IOSRFullErrorDataStc* pErr)
{
    *pBuffer = nullptr;
    *pLength = 0;
    return CoreEntry(pErr, [&] {
        Mapa Map(pDB);
        std::string csPath = Map.m_csFolder + "/Dokumenty/" + pDoc->m_csIdentifier + "/" + pDoc->m_csFileName;
        std::ifstream inFile(csPath, std::ios::binary);
        if (!inFile || std::filesystem::is_directory(csPath))
            throw std::runtime_error("Brak pliku: " + csPath);
        std::vector<unsigned char> aBytes((std::istreambuf_iterator<char>(inFile)), std::istreambuf_iterator<char>());
        *pBuffer = NewArray(aBytes);
        *pLength = (int)aBytes.size();
    });
}

int GIWebDescribeFreeReportAttrs(int iIdx, const char* pDB, const char* pCodes, int iMode, EdiFreeReportAttrStc** pAttrs, int* pCount, IOSRFullErrorDataStc* pErr)
{
    *pAttrs = nullptr;
    *pCount = 0;
    return CoreEntry(pErr, [&] {
        Mapa Map(pDB);
        std::vector<std::pair<std::string, EdiFreeReportAttrStc>> aDefinitions = ReadAttributes(Map);
        std::vector<std::string> aCodes = Split(pCodes ? pCodes : "", ',');
        for (const std::string& csCode : aCodes)
            if (std::none_of(aDefinitions.begin(), aDefinitions.end(), [&](const auto& Def) { return Def.first == csCode; }))
                throw std::runtime_error("Nieznany kod obiektu: " + csCode);
        std::vector<EdiFreeReportAttrStc> aAttrs;
        for (const auto& Def : aDefinitions)
            if (std::count(aCodes.begin(), aCodes.end(), Def.first)
                && std::none_of(aAttrs.begin(), aAttrs.end(), [&](const EdiFreeReportAttrStc& Attr) { return !strcmp(Attr.m_csName, Def.second.m_csName); }))
                aAttrs.push_back(Def.second);
        *pAttrs = NewArray(aAttrs);
        *pCount = (int)aAttrs.size();
    });
}

int GIWebEDIFreeReport(int iIdx, const char* pDB, EdiObjectCodeIdrStc* pIdr, int iIdrLen, EdiFreeReportAttrStc* pAttrs, int iAttrs,
                       int iObjSepLine, int iMode, char** pHTML, IOSRFullErrorDataStc* pErr)
{
    *pHTML = nullptr;
    return CoreEntry(pErr, [&] {
        Mapa Map(pDB);
        if (iAttrs < 1)
            throw std::runtime_error("Brak atrybutów raportu");
        std::vector<Obiekt> aObjects = ReadObjects(Map);
        std::vector<double> adfSums(iAttrs, 0.0);
        std::string csHTML = "<table border=\"1\">\n<tr><th></th>";
        for (int a = 0; a < iAttrs; a++)
            csHTML += "<th>" + Label(pAttrs[a]) + "</th>";
        csHTML += "</tr>\n";
        for (int i = 0; i < iIdrLen; i++)
        {
            Obiekt Object = FindObject(aObjects, pIdr[i].m_csIdentifier);
            if (i > 0 && iObjSepLine)
                csHTML += "<tr><td colspan=\"" + std::to_string(iAttrs + 1) + "\"><hr></td></tr>\n";
            csHTML += "<tr><td>" + Object.m_csIdentifier + "</td>";
            for (int a = 0; a < iAttrs; a++)
            {
                csHTML += "<td>" + FormatValue(Object, pAttrs[a]) + "</td>";
                const std::string* pValue = FindKey(&Object.m_Attributes, pAttrs[a].m_csName);
                adfSums[a] += pValue ? Number(*pValue) : 0.0;
            }
            csHTML += "</tr>\n";
        }
        if (std::any_of(pAttrs, pAttrs + iAttrs, [](const EdiFreeReportAttrStc& Attr) { return Attr.m_byIsSum; }))
        {
            csHTML += "<tr><td>Suma</td>";
            for (int a = 0; a < iAttrs; a++)
                csHTML += "<td>" + (pAttrs[a].m_byIsSum ? FormatNumber(adfSums[a], pAttrs[a].m_iDecimals) : "") + "</td>";
            csHTML += "</tr>\n";
        }
        *pHTML = NewText(csHTML + "</table>\n");
    });
}

int WebEDIGetPredefinedReportsList(int iIdx, const char* pDB, EdiValueStc* pCodes, int iCodes, int iFlag, EdiValueStc** pNames, int* pCount, IOSRFullErrorDataStc* pErr)
{
    *pNames = nullptr;
    *pCount = 0;
    return CoreEntry(pErr, [&] {
        Mapa Map(pDB);
        if (iFlag != 1 && iFlag != 2)
            throw std::runtime_error("Niepoprawna flaga listy raportów: " + std::to_string(iFlag));
        std::vector<std::string> aNames;
        for (const auto& Report : ReadIni(Map.m_csFolder + "/GiReports.ini"))
        {
            const std::string* pKody = FindKey(&Report.second, "Kody");
            std::vector<std::string> aReportCodes = Split(pKody ? *pKody : "", ',');
            auto IsReportCode = [&](const EdiValueStc& Code) { return std::count(aReportCodes.begin(), aReportCodes.end(), Code.m_csValue) > 0; };
            // 1: EDI_REPORTS_FULL, for any of the codes; 2: EDI_REPORTS_COMMON, for all of them
            if (iFlag == 1 ? std::any_of(pCodes, pCodes + iCodes, IsReportCode) : std::all_of(pCodes, pCodes + iCodes, IsReportCode))
                aNames.push_back(Report.first);
        }
        *pNames = NewValues(aNames);
        *pCount = (int)aNames.size();
    });
}

int WebEDIGetPredefinedReport(int iIdx, const char* pDB, EdiValueStc* pIdentifiers, int iIdentifiers, int iFlag, int iFormat, const char* pCfgName,
                              char** pFileName, char** pFilePath, IOSRFullErrorDataStc* pErr)
{
    *pFileName = nullptr;
    *pFilePath = nullptr;
    return CoreEntry(pErr, [&] {
        Mapa Map(pDB);
        std::string csReport = pCfgName ? pCfgName : "";
        IniFile Reports = ReadIni(Map.m_csFolder + "/GiReports.ini");
        const std::string* pAtrybuty = FindKey(FindSection(Reports, csReport), "Atrybuty");
        if (!pAtrybuty)
            throw std::runtime_error("Nieznany raport: " + csReport);
        std::vector<std::pair<std::string, EdiFreeReportAttrStc>> aDefinitions = ReadAttributes(Map);
        std::vector<Obiekt> aObjects = ReadObjects(Map);
        std::string csHTML = "<html><head><meta charset=\"utf-8\"><title>" + csReport + "</title></head><body>\n<h1>" + csReport + "</h1>\n";
        for (int i = 0; i < iIdentifiers; i++)
        {
            Obiekt Object = FindObject(aObjects, pIdentifiers[i].m_csValue);
            csHTML += "<h2>" + Object.m_csIdentifier + "</h2>\n<table>\n";
            for (const std::string& csName : Split(*pAtrybuty, ','))
            {
                EdiFreeReportAttrStc Attr = {};
                CopyText(Attr.m_csName, sizeof(Attr.m_csName), csName);
                CopyText(Attr.m_csLabel, sizeof(Attr.m_csLabel), csName);
                for (const auto& Def : aDefinitions)
                    if (Def.first == Object.m_csCode && csName == Def.second.m_csName)
                        Attr = Def.second;
                csHTML += "<tr><th>" + Label(Attr) + "</th><td>" + FormatValue(Object, Attr) + "</td></tr>\n";
            }
            csHTML += "</table>\n";
        }
        std::string csPath = (std::filesystem::temp_directory_path() / "GiReportXXXXXX.html").string();
        int hFile = mkstemps(&csPath[0], 5);
        if (hFile < 0)
            throw std::runtime_error("Nie można utworzyć pliku raportu " + csPath);
        csHTML += "</body></html>\n";
        bool bWritten = write(hFile, csHTML.data(), csHTML.size()) == (ssize_t)csHTML.size();
        close(hFile);
        if (!bWritten)
            throw std::runtime_error("Nie można zapisać pliku raportu " + csPath);
        *pFileName = NewText(csReport + ".html");
        *pFilePath = NewText(csPath);
    });
}

}
