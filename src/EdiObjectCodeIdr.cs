/*
 * Carries an object code and identifier pair as a struct, with string properties that read and
 * write that struct directly and GetEdiObjectCodeIdrStc returning a copy of it.
 */
using IOSRCommon;

namespace TorvoRo
{
    public class EdiObjectCodeIdr
    {
        private EdiObjectCodeIdrStc m_Data;

        public EdiObjectCodeIdr()
        {
            m_Data.m_csCode = "";
            m_Data.m_csIdentifier = "";
        }

        public EdiObjectCodeIdr(EdiObjectCodeIdrStc Data)
        {
            SetEdiObjectCodeIdr(Data);
        }

        public void SetEdiObjectCodeIdr(EdiObjectCodeIdrStc Data)
        {
            m_Data.m_csCode = Data.m_csCode;
            m_Data.m_csIdentifier = Data.m_csIdentifier;
        }

        /// <summary>
        /// The struct is returned by value; edits to the copy do not reach this object.
        /// </summary>
        public EdiObjectCodeIdrStc GetEdiObjectCodeIdrStc()
        {
            return m_Data;
        }

        public string csCode
        {
            get { return m_Data.m_csCode; }
            set { m_Data.m_csCode = value; }
        }

        public string csIdentifier
        {
            get { return m_Data.m_csIdentifier; }
            set { m_Data.m_csIdentifier = value; }
        }

        public override string ToString()
        {
            string csRetString = "Code: " + csCode + " Identifier: " + csIdentifier + "\n";
            return csRetString;
        }
    }
}
