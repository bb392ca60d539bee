/*
 * Packs a size field, two doubles, and fixed 32- and 128-character text buffers into a
 * padding-free record for native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace TorvoRo
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EdiTransformedPointDataStc
    {
        public int m_iSize;

        public Double m_dfX;

        public Double m_dfY;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string m_csName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string m_csDescription;
    }
}
