/*
 * Wraps one report attribute structure, EdiFreeReportAttrStc, so callers see plain .NET types
 * while the fields keep a layout that can be marshaled. The struct is held by value in m_Data. The
 * string and int properties read and write it directly, and the five flag properties turn its byte
 * fields into bool. Values arrive either field by field through the properties or all at once
 * through SetEdiFreeReportAttr, and GetEdiFreeReportAttrStc hands the struct back out.
 */
using System.Runtime.InteropServices;
using IOSRCommon;

namespace TorvoRo
{
    public class EdiFreeReportAttr
    {
        /// <summary>
        /// Value-type storage for the attribute; the constructor writes its fields without
        /// allocating it, and every property works on it in place.
        /// </summary>
        private EdiFreeReportAttrStc m_Data;

        /// <summary>
        /// Blank attribute with empty strings and zero numbers and flags. m_byIsDictionary and
        /// m_iUnitType are not assigned here and keep the struct's zero default.
        /// </summary>
        public EdiFreeReportAttr()
        {
            m_Data.m_csName = "";
            m_Data.m_iType = 0;
            m_Data.m_byDictionaryLegend = 0;
            m_Data.m_byIsFloat = 0;
            m_Data.m_csLabel = "";
            m_Data.m_byDictionaryLegend = 0;
            m_Data.m_byIsSum = 0;
            m_Data.m_csUnit = "";
            m_Data.m_iDecimals = 0;
            m_Data.m_byMultiValue = 0;
            // Set last so the recorded size is the struct's unmanaged byte size as Marshal.SizeOf
            // measures it.
            m_Data.m_iSize = Marshal.SizeOf(m_Data);
        }

        public EdiFreeReportAttr(EdiFreeReportAttrStc Data)
        {
            SetEdiFreeReportAttr(Data);
        }

        /// <summary>
        /// Copies each field of Data, m_iSize included, so the size carried by the source struct is
        /// kept rather than recomputed.
        /// </summary>
        public void SetEdiFreeReportAttr(EdiFreeReportAttrStc Data)
        {
            m_Data.m_byDictionaryLegend = Data.m_byDictionaryLegend;
            m_Data.m_byIsDictionary = Data.m_byIsDictionary;
            m_Data.m_byIsFloat = Data.m_byIsFloat;
            m_Data.m_byIsSum = Data.m_byIsSum;
            m_Data.m_csLabel = Data.m_csLabel;
            m_Data.m_csName = Data.m_csName;
            m_Data.m_csUnit = Data.m_csUnit;
            m_Data.m_iDecimals = Data.m_iDecimals;
            m_Data.m_iType = Data.m_iType;
            m_Data.m_iUnitType= Data.m_iUnitType;
            m_Data.m_byMultiValue = Data.m_byMultiValue;
            m_Data.m_iSize = Data.m_iSize;
        }

        /// <summary>
        /// Returns m_Data by value, so changing the returned struct does not change this object;
        /// edits must go through the properties or SetEdiFreeReportAttr.
        /// </summary>
        public EdiFreeReportAttrStc GetEdiFreeReportAttrStc()
        {
            return m_Data;
        }

        public string csName
        {
            get { return m_Data.m_csName; }
            set { m_Data.m_csName = value; }
        }

        public string csLabel
        {
            get { return m_Data.m_csLabel; }
            set { m_Data.m_csLabel = value; }
        }

        public string csUnit
        {
            get { return m_Data.m_csUnit; }
            set { m_Data.m_csUnit = value; }
        }

        public int iType
        {
            get { return m_Data.m_iType; }
            set { m_Data.m_iType = value; }
        }

        public int iUnitType
        {
            get { return m_Data.m_iUnitType; }
            set { m_Data.m_iUnitType = value; }
        }

        public int iDecimals
        {
            get { return m_Data.m_iDecimals; }
            set { m_Data.m_iDecimals = value; }
        }

        /// <summary>
        /// Flag bytes read as true for any nonzero value and are written back as 0 or 1. For
        /// example, a stored 2 reads true and becomes 1 after bIsDictionary = bIsDictionary. The
        /// four flags below follow the same rule.
        /// </summary>
        public bool bIsDictionary
        {
            get
            {
                if (m_Data.m_byIsDictionary == 0)
                    return false;
                return true;
            }
            set
            {
                if (value == false)
                    m_Data.m_byIsDictionary = 0;
                else
                    m_Data.m_byIsDictionary = 1;
            }
        }

        public bool bIsFloat
        {
            get
            {
                if (m_Data.m_byIsFloat == 0)
                    return false;
                return true;
            }
            set
            {
                if (value == false)
                    m_Data.m_byIsFloat = 0;
                else
                    m_Data.m_byIsFloat = 1;
            }
        }

        public bool bIsMultiValue
        {
            get
            {
                if (m_Data.m_byMultiValue == 0)
                    return false;
                return true;
            }
            set
            {
                if (value == false)
                    m_Data.m_byMultiValue = 0;
                else
                    m_Data.m_byMultiValue = 1;
            }
        }

        public bool bIsDictionaryLegend
        {
            get
            {
                if (m_Data.m_byDictionaryLegend == 0)
                    return false;
                return true;
            }
            set
            {
                if (value == false)
                    m_Data.m_byDictionaryLegend = 0;
                else
                    m_Data.m_byDictionaryLegend = 1;
            }
        }

        public bool bIsSum
        {
            get
            {
                if (m_Data.m_byIsSum == 0)
                    return false;
                return true;
            }
            set
            {
                if (value == false)
                    m_Data.m_byIsSum = 0;
                else
                    m_Data.m_byIsSum = 1;
            }
        }

        /// <summary>
        /// Builds three newline-terminated lines: the texts, then the numbers, then the flags
        /// printed as True or False.
        /// </summary>
        public override string ToString()
        {
            string csRetString = 
                  "Name: " + csName 
                + " Label: " + csLabel 
                + " Unit: " + csUnit 
                + "\n";

            csRetString += "Type: " + iType.ToString()
                        + " UnitType: " + iUnitType.ToString()
                        + " Decimals: " + iDecimals.ToString()
                        + "\n";

            csRetString += "IsDictionary: " + bIsDictionary.ToString()
                        + " IsFloat: " + bIsFloat.ToString()
                        + " IsMultiValue: " + bIsMultiValue.ToString()
                        + " IsDictionaryLegend: " + bIsDictionaryLegend.ToString()
                        + " IsSum: " + bIsSum.ToString()
                        + "\n";
            return csRetString;
        }
    }
}
