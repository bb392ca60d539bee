/*
 * Wraps an EdiINetVertexStc point behind double properties. A new instance starts at 0, 0 with its
 * unmanaged size in iSize. GetEdiINetVertexStc returns a copy of the struct, so changing the
 * result leaves this object as it was.
 */
using System.Runtime.InteropServices;

namespace TorvoRo
{
    public class EdiINetVertex
    {
        private EdiINetVertexStc m_Data;

        public EdiINetVertex()
        {
            m_Data.m_dfX = 0.0;
            m_Data.m_dfY = 0.0;
            m_Data.iSize = Marshal.SizeOf(m_Data);
        }

        /// <summary>
        /// Takes the struct as given, including its iSize.
        /// </summary>
        public EdiINetVertex(EdiINetVertexStc Data)
        {
            m_Data = Data;
        }

        public EdiINetVertexStc GetEdiINetVertexStc()
        {
            return m_Data;
        }

        public double dfX
        {
            get { return m_Data.m_dfX; }
            set { m_Data.m_dfX = value; }
        }

        public double dfY
        {
            get { return m_Data.m_dfY; }
            set { m_Data.m_dfY = value; }
        }

        public override string ToString()
        {
            return "X: " + dfX.ToString() + " Y: " + dfY.ToString() + "\n";
        }
    }
}
