/*
 * Wraps an EdiINetDocStc record of an identifier and a file name behind string properties. A new
 * instance starts with empty strings and its own unmanaged size in m_iSize. GetEdiINetDocStc
 * returns the struct by value, so changing the result leaves this object as it was.
 */
using System.Runtime.InteropServices;

namespace TorvoRo
{
    public class EdiINetDoc
    {
        private EdiINetDocStc m_Data;

        public EdiINetDoc()
        {
            m_Data.m_csIdentifier = "";
            m_Data.m_csFileName = "";
            m_Data.m_iSize = Marshal.SizeOf(m_Data);
        }

        /// <summary>
        /// Stores the struct exactly as given, so m_iSize keeps whatever value the caller put
        /// there.
        /// </summary>
        public EdiINetDoc(EdiINetDocStc Data)
        {
            m_Data = Data;
        }

        public EdiINetDocStc GetEdiINetDocStc()
        {
            return m_Data;
        }

        public string csIdentifier
        {
            get { return m_Data.m_csIdentifier; }
            set { m_Data.m_csIdentifier = value; }
        }

        public string csFileName
        {
            get { return m_Data.m_csFileName; }
            set { m_Data.m_csFileName = value; }
        }

        public override string ToString()
        {
            return "Identifier: " + csIdentifier + " FileName: " + csFileName + "\n";
        }
    }
}
