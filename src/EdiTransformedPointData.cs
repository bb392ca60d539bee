/*
 * Holds one transformed point (X and Y coordinates plus a name and a description) in a single data
 * record and exposes each value through a get/set property. A record can be built empty, copied in
 * field by field from a caller's record, or handed back whole. This lets callers move between this
 * object and the raw record form.
 */
namespace TorvoRo
{
    public class EdiTransformedPointData
    {
        /// <summary>
        /// Backing record for every property, so all reads and writes go through it.
        /// </summary>
        private EdiTransformedPointDataStc m_Data;

        public EdiTransformedPointData()
        {
            m_Data.m_dfX = 0;
            m_Data.m_dfY = 0;
            m_Data.m_csName = "";
            m_Data.m_csDescription = "";
            // Stores the record's unmanaged byte size in its own size field, computed after the
            // other fields are set.
            m_Data.m_iSize = System.Runtime.InteropServices.Marshal.SizeOf(m_Data);
        }
        public EdiTransformedPointData(EdiTransformedPointDataStc Data)
        {
            // Uses the same field-by-field copy as the setter, so both construction paths fill the
            // record alike.
            SetEdiTransformedPointData(Data);
        }
        public void SetEdiTransformedPointData(EdiTransformedPointDataStc Data)
        {
            m_Data.m_dfX = Data.m_dfX;
            m_Data.m_dfY = Data.m_dfY;
            m_Data.m_csName = Data.m_csName;
            m_Data.m_csDescription = Data.m_csDescription;
            // The size is taken as given rather than recomputed, unlike in the default
            // constructor.
            m_Data.m_iSize = Data.m_iSize;
        }
        public EdiTransformedPointDataStc GetEdiTransformedPointDataStc()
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

        public string csName
        {
            get { return m_Data.m_csName; }
            set { m_Data.m_csName = value; }
        }

        public string csDescription
        {
            get { return m_Data.m_csDescription; }
            set { m_Data.m_csDescription = value; }
        }

        public override string ToString()
        {
            string retval;
            // Builds a newline-terminated summary. For example, X 1.5, Y 2 and name A give "X: 1.5
            // Y: 2Name: A Description: ...", with numbers formatted by the current culture.
            retval = "X: " + this.dfX.ToString()+ 
                      " Y: "+ this.dfY.ToString()+ 
                       "Name: "+ this.csName+ 
                       " Description: "+ this.csDescription+ 
                       "\n";
            return retval;
        }
    }
}
