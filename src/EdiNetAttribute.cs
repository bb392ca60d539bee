/*
 * Wraps an EdiNetAttributeStc name and value pair behind string properties. A new instance starts
 * with empty strings and its own unmanaged size in m_iSize. ToString gives one "Name: … Value: …"
 * line ending in a newline.
 */
using System.Runtime.InteropServices;

namespace TorvoRo
{
    public class EdiNetAttribute
    {
        private EdiNetAttributeStc m_Data;

        public EdiNetAttribute()
        {
            m_Data.m_csName = "";
            m_Data.m_csValue = "";
            m_Data.m_iSize = Marshal.SizeOf(m_Data);
        }

        /// <summary>
        /// Stores the struct as given, so m_iSize is whatever the caller set.
        /// </summary>
        public EdiNetAttribute(EdiNetAttributeStc Data)
        {
            m_Data = Data;
        }

        public string csName
        {
            get { return m_Data.m_csName; }
            set { m_Data.m_csName = value; }
        }

        public string csValue
        {
            get { return m_Data.m_csValue; }
            set { m_Data.m_csValue = value; }
        }

        public override string ToString()
        {
            return "Name: " + csName + " Value: " + csValue + "\n";
        }
    }
}
