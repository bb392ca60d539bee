/*
 * Fixed-layout point of 4 + 8 + 8 = 20 bytes, with no padding because Pack = 1.
 */
using System;
using System.Runtime.InteropServices;

namespace TorvoRo
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EdiINetVertexStc
    {
        public int iSize;

        public Double m_dfX;

        public Double m_dfY;
    }
}
