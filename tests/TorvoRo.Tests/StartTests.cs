/*
 * xUnit tests of service start-up and shut-down through the host. A good configuration answers the
 * heartbeat with the expected version. A missing, broken or invalid configuration leaves
 * IOSRException.m_GPF set, and a web method call then throws a SoapException that names the cause.
 * Since m_GPF is static, these tests rely on the assembly-wide switch-off of parallel runs in
 * TorvoRoHost.
 */
using System.IO;
using System.Web.Services.Protocols;
using IOSRCommon;
using Xunit;

namespace TorvoRo.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOpensPoolAndEndStopsWebMethods()
        {
            string csTime, csVersion, csExtData;
            double dfX = 0, dfY = 0;
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                IOSRFullErrorData Result = Host.m_Service.CheckHeartBeat(out csTime, out csVersion, out csExtData);
                Assert.Equal(0, Result.iRetCode);
                Assert.Equal("TorvoRo Version 14.3.0.0", csVersion);
                Assert.Null(IOSRException.m_GPF);
            }
            // After the host has ended, even a fresh service instance must refuse calls with a
            // SoapException.
            Assert.Throws<SoapException>(() => new TorvoRo().GetSectionSize(ref dfX, ref dfY));
        }

        [Theory]
        [InlineData(null, "Błąd odczytu konfiguracji")]
        [InlineData("<TorvoRoConfig><DatabasePath>", "Błąd odczytu konfiguracji")]
        [InlineData("<TorvoRoConfig><DatabasePath>BrakMapy</DatabasePath><PoolSize>4</PoolSize><LogPath>../log</LogPath></TorvoRoConfig>",
                    "Katalog bazy mapy nie istnieje")]
        [InlineData("<TorvoRoConfig><DatabasePath>../stubs/CoordSystemCore/Mapa</DatabasePath><PoolSize>0</PoolSize><LogPath>../log</LogPath></TorvoRoConfig>",
                    "puli połączeń")]
        public void MissingUnreadableOrInvalidConfigStopsWebMethods(string csConfig, string csCause)
        {
            // null writes no config file at all. The other cases give broken XML, a database
            // folder that does not exist, and a pool size below 1.
            using (TorvoRoHost Host = new TorvoRoHost(csConfig))
            {
                Assert.NotNull(IOSRException.m_GPF);
                string csName;
                SoapException Fault = Assert.Throws<SoapException>(() => Host.m_Service.GetMapName(new EdiINetVertex(), 1000, out csName));
                Assert.Contains(csCause, Fault.Message);
            }
        }

        [Fact]
        public void HeartBeatFailsWhenDatabaseFolderIsGone()
        {
            // The database folder exists while the host starts, so start-up succeeds. Deleting it
            // afterwards must make the heartbeat fail with a message that names the folder.
            string csFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(csFolder);
            string csConfig = TorvoRoHost.m_csShippedConfig.Replace("../stubs/CoordSystemCore/Mapa", csFolder);
            using (TorvoRoHost Host = new TorvoRoHost(csConfig))
            {
                Directory.Delete(csFolder);
                string csTime, csVersion, csExtData;
                IOSRFullErrorData Result = Host.m_Service.CheckHeartBeat(out csTime, out csVersion, out csExtData);
                Assert.Equal(1, Result.iRetCode);
                Assert.Contains(csFolder, Result.csMessage);
            }
        }
    }
}
