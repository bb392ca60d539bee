/*
 * One fixed 128-character ANSI text field, with no size field ahead of it.
 */
using System.Runtime.InteropServices;

namespace TorvoRo
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EdiValueStc
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string m_csValue;
    }
}
