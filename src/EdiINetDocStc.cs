/*
 * Fixed-layout record whose unmanaged size is 4 + 48 + 260 = 312 bytes, since Pack = 1 and each
 * ANSI character takes one byte.
 */
using System.Runtime.InteropServices;

namespace TorvoRo
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EdiINetDocStc
    {
        public int m_iSize;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
        public string m_csIdentifier;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string m_csFileName;
    }
}
