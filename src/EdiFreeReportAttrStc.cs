/*
 * Describes one report attribute in a byte-exact layout for native interop, with sequential
 * unpadded fields, fixed-length inline strings and one-byte flags.
 */
using System.Runtime.InteropServices;

namespace TorvoRo
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EdiFreeReportAttrStc
    {
        public int m_iSize;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string m_csName;

        public int m_iType;

        /// <summary>
        /// With Pack = 1 each flag occupies exactly one byte, and the next int starts right after
        /// it without alignment padding.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte m_byIsDictionary;

        [MarshalAs(UnmanagedType.U1)]
        public byte m_byIsFloat;
        [MarshalAs(UnmanagedType.U1)]
        public byte m_byMultiValue;

        public int m_iUnitType;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string m_csLabel;


        [MarshalAs(UnmanagedType.U1)]
        public byte m_byDictionaryLegend;

        [MarshalAs(UnmanagedType.U1)]
        public byte m_byIsSum;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string m_csUnit;

        public int m_iDecimals;
    }
}
