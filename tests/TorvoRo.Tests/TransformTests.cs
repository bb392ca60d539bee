/*
 * xUnit tests for the service's coordinate transform calls. Each test opens its own TorvoRoHost in
 * a using block, so the host is disposed when the test ends, and calls methods on its m_Service. A
 * return code of 0 means success and 1 means an unknown system name.
 */
using System;
using System.Linq;
using IOSRCommon;
using Xunit;

namespace TorvoRo.Tests
{
    // The point B 52°, L 19° (GRS 1980): in 1992 (EPSG:2180) X 459309.209, Y 500000.000,
    // in 2000/18 (EPSG:2177) X 5763372.029, Y 6568671.888 (Krüger series, independent of PROJ).
    public class TransformTests
    {
        /// <summary>
        /// The 1992 coordinates of the reference point. Points returns an array and [0] takes its
        /// first vertex; the static field is shared by every test.
        /// </summary>
        private static readonly EdiINetVertex m_Point = TorvoRoHost.Points(459309.2094, 500000.0)[0];

        [Fact]
        public void TransformSystemListNamesTheOtherSystems()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                string[] aNames;
                // Assert.Equal on arrays compares element by element, so the order of the names
                // matters. The source system "1992" is not in the list.
                Assert.Equal(0, Host.m_Service.GetTrasformSystemList("1992", out aNames).iRetCode);
                Assert.Equal(new[] { "2000/15", "2000/18", "2000/21", "2000/24", "1965/1" }, aNames);
            }
        }

        [Fact]
        public void TransformedEmblemAndSectionInTargetSystem()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                string csEmblem;
                EdiINetVertex[] aSection;
                Assert.Equal(0, Host.m_Service.GetTransformedMapEmblemAndSection(m_Point, 1000, "1992", "2000/18", out csEmblem, out aSection).iRetCode);
                Assert.Equal("1000.11526.16421", csEmblem);
                Assert.Equal(4, aSection.Length);
                // The section's first corner lies below the transformed point (5763372.029 and
                // 6568671.888 in 2000/18), so the point falls inside the sheet.
                Assert.Equal(5763000.0, aSection[0].dfX);
                Assert.Equal(6568400.0, aSection[0].dfY);
            }
        }

        [Fact]
        public void PointTransformedToAllSystems()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                EdiFullTransformedPointData Target;
                Assert.Equal(0, Host.m_Service.GetXYTransformedToAllCoordSystems(m_Point, "2000/18", out Target).iRetCode);
                // The int argument sets the number of decimal places compared: 7 for degrees here,
                // and 2 (centimetres) for metres below.
                Assert.Equal(52.0, Target.dfB, 7);
                Assert.Equal(19.0, Target.dfL, 7);
                Assert.Equal("GRS 1980", Target.csSpheroidName);
                // Unlike the list in the first test, this array also includes the input system, so
                // index 2 is 2000/18.
                Assert.Equal(new[] { "1992", "2000/15", "2000/18", "2000/21", "2000/24", "1965/1" }, Target.TransformedArr.Select(p => p.csName));
                EdiTransformedPointData Zone18 = Target.TransformedArr[2];
                Assert.Equal(5763372.029, Zone18.dfX, 2);
                Assert.Equal(6568671.888, Zone18.dfY, 2);
                Assert.Contains("CS2000/18", Zone18.csDescription);

                // The same numbers are read as 1965/1 coordinates. Only the spheroid name is
                // checked, not the return code.
                Host.m_Service.GetXYTransformedToAllCoordSystems(m_Point, "1965/1", out Target);
                Assert.Equal("Krassowsky 1940", Target.csSpheroidName);
            }
        }

        [Fact]
        public void UnknownSystemErrors()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                string[] aNames;
                string csEmblem;
                EdiINetVertex[] aSection;
                EdiFullTransformedPointData Target;
                IOSRFullErrorData[] aResults =
                {
                    Host.m_Service.GetTrasformSystemList("1942", out aNames),
                    Host.m_Service.GetTransformedMapEmblemAndSection(m_Point, 1000, "1942", "2000/18", out csEmblem, out aSection),
                    Host.m_Service.GetTransformedMapEmblemAndSection(m_Point, 1000, "1992", "1942", out csEmblem, out aSection),
                    Host.m_Service.GetXYTransformedToAllCoordSystems(m_Point, "1942", out Target),
                };
                // "1942" is tried as the source system and as the target system; every call must
                // return code 1 and name the system in its message.
                Assert.All(aResults, r => Assert.Equal(1, r.iRetCode));
                Assert.All(aResults, r => Assert.Contains("1942", r.csMessage));
            }
        }
    }
}
