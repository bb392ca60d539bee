/*
 * xUnit tests of the service's map-sheet geometry on the sample database. They cover sheet size,
 * the sheet emblem of a point, the corners of a sheet, the sheets an area overlaps, the neighbour
 * in each of eight directions, and the error results. At scale 1000 a sheet spans 500 by 400, and
 * an emblem reads scale.floor(X / 500).floor(Y / 400).
 */
using System.Linq;
using IOSRCommon;
using Xunit;

namespace TorvoRo.Tests
{
    public class SectionTests
    {
        [Fact]
        public void SectionSizeComesFromMapaIni()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                double dfX = 0, dfY = 0;
                // Both values are passed by ref and start at 0, so the asserted 500 and 400 must
                // come from the service.
                Assert.Equal(0, Host.m_Service.GetSectionSize(ref dfX, ref dfY).iRetCode);
                Assert.Equal(500.0, dfX);
                Assert.Equal(400.0, dfY);
            }
        }

        [Fact]
        public void MapNameOfPoint()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                string csName;
                // 512345.6 / 500 = 1024.69 and 634567.8 / 400 = 1586.42, so the point falls in
                // sheet 1024.1586 at scale 1000.
                Assert.Equal(0, Host.m_Service.GetMapName(TorvoRoHost.Points(512345.6, 634567.8)[0], 1000, out csName).iRetCode);
                Assert.Equal("1000.1024.1586", csName);
            }
        }

        [Fact]
        public void VertexListsCornersCounterClockwise()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                EdiINetVertex[] aCorners;
                // The corners are expected at 1024 × 500 = 512000 and 1025 × 500 = 512500 in X,
                // and at 1586 × 400 = 634400 and 1587 × 400 = 634800 in Y.
                Assert.Equal(0, Host.m_Service.GetVertex("1000.1024.1586", out aCorners).iRetCode);
                Assert.Equal(new[] { "512000 634400", "512000 634800", "512500 634800", "512500 634400" },
                             aCorners.Select(p => p.dfX + " " + p.dfY));
            }
        }

        [Fact]
        public void EmblemsOfSectionsOverlappingArea()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                string[] aEmblems;
                // a vertex or a section corner inside; 1000.1025.1588 lies beyond the hypotenuse
                EdiINetVertex[] aTriangle = TorvoRoHost.Points(512100, 634500, 512900, 634500, 512100, 635300);
                Assert.Equal(0, Host.m_Service.GetMapEmblemArrFromArea(aTriangle, 1000, out aEmblems).iRetCode);
                // The triangle spans columns 1024–1025 and rows 1586–1588. Sheet 1025.1588 is left
                // out because its nearest corner, 512500, 635200, has X + Y = 1147700, past the
                // hypotenuse's 1147400. The list runs by column, then by row.
                Assert.Equal(new[] { "1000.1024.1586", "1000.1024.1587", "1000.1024.1588", "1000.1025.1586", "1000.1025.1587" }, aEmblems);
                // only crossing edges in 1000.1025.1586 and 1000.1026.1586
                EdiINetVertex[] aSliver = TorvoRoHost.Points(512100, 634590, 513700, 634600, 512100, 634610);
                Host.m_Service.GetMapEmblemArrFromArea(aSliver, 1000, out aEmblems);
                // The far vertex at X 513700 lies in column 1027, so the expected sheets run from
                // 1024 to 1027 along row 1586.
                Assert.Equal(new[] { "1000.1024.1586", "1000.1025.1586", "1000.1026.1586", "1000.1027.1586" }, aEmblems);
            }
        }

        [Fact]
        public void NeighbourInEachDirection()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                EdiINetVertex[] aArea = TorvoRoHost.Points(512100, 634500, 512400, 634700);
                // The area lies inside sheet 1024.1586. Direction 0 expects the next column, and
                // each step turns a further eighth of a circle: +Y at 2, −X at 4 and −Y at 6.
                string[] aExpected = { "1025.1586", "1025.1587", "1024.1587", "1023.1587", "1023.1586", "1023.1585", "1024.1585", "1025.1585" };
                for (int iDir = 0; iDir < 8; iDir++)
                {
                    string csEmblem;
                    Assert.Equal(0, Host.m_Service.GetSectionNeighbour(aArea, 1000, iDir, out csEmblem).iRetCode);
                    Assert.Equal("1000." + aExpected[iDir], csEmblem);
                }
            }
        }

        [Fact]
        public void SectionErrors()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                string csText;
                string[] aEmblems;
                EdiINetVertex[] aCorners;
                // Each call must fail: scale 750 for a point, an emblem of two parts, scale 750 in
                // an emblem, a two-point area, direction 8 past 0–7, and an empty area.
                IOSRFullErrorData[] aResults =
                {
                    Host.m_Service.GetMapName(TorvoRoHost.Points(512345.6, 634567.8)[0], 750, out csText),
                    Host.m_Service.GetVertex("1000.1024", out aCorners),
                    Host.m_Service.GetVertex("750.1.1", out aCorners),
                    Host.m_Service.GetMapEmblemArrFromArea(TorvoRoHost.Points(512100, 634500, 512900, 634500), 1000, out aEmblems),
                    Host.m_Service.GetSectionNeighbour(TorvoRoHost.Points(512100, 634500), 1000, 8, out csText),
                    Host.m_Service.GetSectionNeighbour(new EdiINetVertex[0], 1000, 0, out csText),
                };
                Assert.All(aResults, r => Assert.Equal(1, r.iRetCode));
                Assert.All(aResults, r => Assert.NotEmpty(r.csMessage));
                // A failed GetVertex must leave its out array null.
                Assert.Null(aCorners);
            }
        }
    }
}
