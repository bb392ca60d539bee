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
            File.Delete(csPath);
            if (csConfig != null)
            {
                File.WriteAllText(csPath, csConfig);
            }
            Application_Start(this, EventArgs.Empty);
        }

        internal TorvoRoHost() : this(m_csShippedConfig) { }

        public new void Dispose()
        {
            Application_End(this, EventArgs.Empty);
        }
    }
}
