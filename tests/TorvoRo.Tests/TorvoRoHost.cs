/*
 * Test host that writes TorvoRoConfig.xml next to the test binaries, runs the inherited
 * Application_Start, and runs Application_End on dispose. A helper builds vertex arrays from
 * coordinates. Parallel test runs are switched off for the assembly because every host rewrites
 * the same config file.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorvoRo.Tests
{
    // Starts and ends the service as the ASP.NET host does, with the given text in TorvoRoConfig.xml (null: no file).
    internal class TorvoRoHost : Global, IDisposable
    {
        internal static readonly string m_csShippedConfig =
            File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "src", "TorvoRoConfig.xml"));

        internal readonly TorvoRo m_Service = new TorvoRo();

        internal TorvoRoHost(string csConfig = null)
        {
            string csPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TorvoRoConfig.xml");
            // Any file left by an earlier host is deleted first, so a null config really means
            // that no file exists.
            File.Delete(csPath);
            if (csConfig != null)
            {
                File.WriteAllText(csPath, csConfig);
            }
            Application_Start(this, EventArgs.Empty);
        }

        internal TorvoRoHost() : this(m_csShippedConfig) { }

        // a polygon from X, Y pairs
        internal static EdiINetVertex[] Points(params double[] adfXY)
        {
            // With an odd count of numbers the last one is dropped, because the length is halved
            // by integer division.
            EdiINetVertex[] aPoints = new EdiINetVertex[adfXY.Length / 2];
            for (int i = 0; i < aPoints.Length; i++)
            {
                aPoints[i] = new EdiINetVertex { dfX = adfXY[2 * i], dfY = adfXY[2 * i + 1] };
            }
            return aPoints;
        }

        public new void Dispose()
        {
            Application_End(this, EventArgs.Empty);
        }
    }
}
