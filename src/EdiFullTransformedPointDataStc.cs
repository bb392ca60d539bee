/*
 * Carries two doubles, a fixed 32-character name, and a raw unmanaged pointer with an int beside
 * it, packed without padding for native interop.
 */
using System;
using System.Runtime.InteropServices;

namespace TorvoRo
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EdiFullTransformedPointDataStc
    {
        public int m_iSize;

        public Double m_dfB;

        public Double m_dfL;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string m_csSpheroidName;

        public IntPtr m_pTransformedArr;

        public int m_iTransformedSize;
    }
}
