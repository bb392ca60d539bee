/*
 * Pairs a 16-character code with a 48-character identifier as fixed inline buffers, giving
 * constant-size records.
 */
using System.Runtime.InteropServices;

namespace TorvoRo
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EdiObjectCodeIdrStc
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string m_csCode;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
        public string m_csIdentifier;
    }
}
