/*
 * Fixed-layout pair of two 64-byte ANSI text fields after the size, 4 + 64 + 64 = 132 bytes with
 * Pack = 1.
 */
using System.Runtime.InteropServices;

namespace TorvoRo
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EdiNetAttributeStc
    {
        public int m_iSize;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string m_csName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string m_csValue;
    }
}
