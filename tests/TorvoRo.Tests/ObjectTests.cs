/*
 * xUnit tests of the service's object queries on the sample map database: counting objects by
 * systematics level inside a section, and listing and reading the files attached to an object. A
 * last test covers the error results of bad input. Each test starts a fresh host with the shipped
 * configuration and ends it on dispose. Results are checked through iRetCode, 0 for success and 1
 * for failure.
 */
using System;
using System.IO;
using System.Linq;
using IOSRCommon;
using Xunit;

namespace TorvoRo.Tests
{
    public class ObjectTests
    {
        // the section 1000.1024.1586: every sample object but DR-0001 (Drogi/Gminne)
        private static readonly EdiINetVertex[] m_Section = TorvoRoHost.Points(512000, 634400, 512000, 634800, 512500, 634800, 512500, 634400);

        [Fact]
        public void SystematicsLevelCountsObjectsInArea()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                EdiNetAttribute[] aLevel;
                // Each attribute pairs a group name with its object count as text, and the order
                // of the pairs is part of the assertion.
                Assert.Equal(0, Host.m_Service.GetSystematicsLevel(m_Section, 2, out aLevel).iRetCode);
                Assert.Equal(new[] { "Mieszkalne=2", "Gospodarcze=1", "Prywatne=1", "Gminne=1" }, aLevel.Select(a => a.csName + "=" + a.csValue));
                // objects with a shorter path are left out
                Host.m_Service.GetSystematicsLevel(m_Section, 3, out aLevel);
                Assert.Equal(new[] { "Jednorodzinne=1", "Wielorodzinne=1" }, aLevel.Select(a => a.csName + "=" + a.csValue));
            }
        }

        [Fact]
        public void FileListOfObject()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                EdiINetDoc[] aFiles;
                Assert.Equal(0, Host.m_Service.GetFileList4Object("BUD-0001", out aFiles).iRetCode);
                Assert.Equal(new[] { "BUD-0001/opis.txt", "BUD-0001/szkic.png" }, aFiles.Select(f => f.csIdentifier + "/" + f.csFileName));
                // An object with no attached files still succeeds, but the test expects a null
                // array rather than an empty one.
                Assert.Equal(0, Host.m_Service.GetFileList4Object("DZ-0001", out aFiles).iRetCode);
                Assert.Null(aFiles);
            }
        }

        [Fact]
        public void FileHoldsTheBytesOfTheAttachedFile()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                byte[] vBuffer;
                EdiINetDoc Doc = new EdiINetDoc { csIdentifier = "BUD-0001", csFileName = "szkic.png" };
                Assert.Equal(0, Host.m_Service.GetFile(Doc, out vBuffer).iRetCode);
                // The bytes are read straight from Dokumenty/<identifier>/ in the sample database,
                // so the test checks that GetFile returns the file unchanged.
                string csPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "stubs", "CoordSystemCore", "Mapa", "Dokumenty", "BUD-0001", "szkic.png");
                Assert.Equal(File.ReadAllBytes(csPath), vBuffer);
            }
        }

        [Fact]
        public void ObjectErrors()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                EdiINetDoc[] aFiles;
                byte[] vBuffer;
                EdiNetAttribute[] aLevel;
                // An unknown object, a missing file, level 0 and a two-vertex area that cannot
                // enclose a region must each fail with code 1 and a non-empty message.
                IOSRFullErrorData[] aResults =
                {
                    Host.m_Service.GetFileList4Object("BUD-9999", out aFiles),
                    Host.m_Service.GetFile(new EdiINetDoc { csIdentifier = "BUD-0001", csFileName = "brak.txt" }, out vBuffer),
                    Host.m_Service.GetSystematicsLevel(m_Section, 0, out aLevel),
                    Host.m_Service.GetSystematicsLevel(m_Section.Take(2).ToArray(), 1, out aLevel),
                };
                Assert.All(aResults, r => Assert.Equal(1, r.iRetCode));
                Assert.All(aResults, r => Assert.NotEmpty(r.csMessage));
            }
        }
    }
}
