/*
 * Holds one point's B and L values, a spheroid name and a block of unmanaged memory with the
 * point's transformed variants, all kept in a struct laid out for marshaling. The TransformedArr
 * property is the bridge between the two sides. Reading it copies the unmanaged block into new
 * EdiTransformedPointData objects. Writing it frees the old block, then allocates and fills a new
 * one with CoTaskMem. m_pTransformedArr and m_iTransformedSize describe the same block, so every
 * path changes them together.
 */
using System.Runtime.InteropServices;
using IOSRCommon;

namespace TorvoRo
{
    public class EdiFullTransformedPointData
    {
        /// <summary>
        /// Once the TransformedArr setter has allocated m_pTransformedArr, that block is released
        /// only when TransformedArr is assigned again.
        /// </summary>
        private EdiFullTransformedPointDataStc m_Data;

        /// <summary>
        /// Starts with no transformed points: a zero pointer and a count of 0, which the getter
        /// turns into an empty array.
        /// </summary>
        public EdiFullTransformedPointData()
        {
            m_Data.m_dfB = 0.0;
            m_Data.m_dfL = 0.0;
            m_Data.m_csSpheroidName = "";
            m_Data.m_pTransformedArr = System.IntPtr.Zero;
            m_Data.m_iTransformedSize = 0;
            m_Data.m_iSize = Marshal.SizeOf(m_Data);
        }

        public EdiFullTransformedPointData(EdiFullTransformedPointDataStc Data)
        {
            SetEdiFullTransformedPointData(Data);
        }

        /// <summary>
        /// The pointer is taken over as it is, not duplicated. A later TransformedArr assignment on
        /// this object therefore frees that block with FreeCoTaskMem.
        /// </summary>
        public void SetEdiFullTransformedPointData(EdiFullTransformedPointDataStc Data)
        {
            m_Data.m_dfB = Data.m_dfB;
            m_Data.m_dfL = Data.m_dfL;
            m_Data.m_csSpheroidName = Data.m_csSpheroidName;
            m_Data.m_pTransformedArr = Data.m_pTransformedArr;
            m_Data.m_iTransformedSize = Data.m_iTransformedSize;
            m_Data.m_iSize = Data.m_iSize;
        }

        public EdiFullTransformedPointDataStc GetEdiFullTransformedPointDataStc()
        {
            return m_Data;
        }

        public double dfB
        {
            get { return m_Data.m_dfB; }
            set { m_Data.m_dfB = value; }
        }

        public double dfL
        {
            get { return m_Data.m_dfL; }
            set { m_Data.m_dfL = value; }
        }

        public string csSpheroidName
        {
            get { return m_Data.m_csSpheroidName; }
            set { m_Data.m_csSpheroidName = value; }
        }

        public EdiTransformedPointData[] TransformedArr
        {
            get
            {
                try
                {
                    EdiTransformedPointData[] Data = new EdiTransformedPointData[0];
                    // The getter needs both a positive count and a nonzero pointer; otherwise it
                    // returns an empty array, never null.
                    if (m_Data.m_iTransformedSize > 0 && m_Data.m_pTransformedArr != System.IntPtr.Zero)
                    {
                        System.Array.Resize(ref Data, m_Data.m_iTransformedSize);
                        // Elements sit back to back, so each step advances by the marshaled size
                        // of one struct. For example, 3 elements of 40 bytes are read at offsets
                        // 0, 40 and 80.
                        System.Int64 ptrAddress = m_Data.m_pTransformedArr.ToInt64();

                        for (int i = 0; i < m_Data.m_iTransformedSize; i++)
                        {
                            EdiTransformedPointDataStc Data_stc = (EdiTransformedPointDataStc)Marshal.PtrToStructure(new System.IntPtr(ptrAddress), typeof(EdiTransformedPointDataStc));
                            Data[i] = new EdiTransformedPointData(Data_stc);
                            ptrAddress += Marshal.SizeOf(Data_stc);
                        }
                    }
                    return Data;
                }
                catch (System.Exception p_Exc)
                {
                    // Logs a failure under the property name, then passes it on to the caller.
                    GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_ERROR, "EdiFullTransformedPointData.TransformedArr.get");
                    GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_ERROR, p_Exc);
                    throw p_Exc;
                }
            }
            set
            {
                try
                {
                    // The old block is released and the fields are reset before anything new is
                    // allocated. If allocation below then throws, the object is left with no
                    // points rather than a freed pointer.
                    if (m_Data.m_pTransformedArr != System.IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(m_Data.m_pTransformedArr);
                        m_Data.m_pTransformedArr = System.IntPtr.Zero;
                        m_Data.m_iTransformedSize = 0;
                    }
                    // A null or empty array leaves the object with no block and a count of 0.
                    if (value != null && value.Length > 0)
                    {
                        EdiTransformedPointDataStc[] TransfArr = new EdiTransformedPointDataStc[value.Length];
                        // Allocates one block of element size times count; TransfArr[0] is used
                        // here only to give the element size.
                        System.IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(TransfArr[0]) * value.Length);

                        System.Int64 ptrAddress = ptr.ToInt64();
                        for (int i = 0; i < value.Length; i++)
                        {
                            TransfArr[i] = value[i].GetEdiTransformedPointDataStc();
                            // fDeleteOld is false because the fresh memory holds no earlier
                            // structures to release.
                            Marshal.StructureToPtr(TransfArr[i], new System.IntPtr(ptrAddress), false);
                            ptrAddress += Marshal.SizeOf(TransfArr[i]);
                        }

                        m_Data.m_pTransformedArr = ptr;
                        m_Data.m_iTransformedSize = value.Length;
                    }
                    else
                    {
                        m_Data.m_pTransformedArr = System.IntPtr.Zero;
                        m_Data.m_iTransformedSize = 0;
                    }
                }
                catch (System.Exception p_Exc)
                {
                    GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_ERROR, "EdiFullTransformedPointData.TransformedArr.set");
                    GlobalElements.g_Logger.WriteLog(IOSRDebugLevel.IOSR_DEBUG_LVL_ERROR, p_Exc);
                    throw p_Exc;
                }
            }
        }

        public override string ToString()
        {
            string csRetString = "B: " + dfB.ToString() + " L: " + dfL.ToString() + " csSpheroidName: " + csSpheroidName + "\n";

            // Each TransformedArr access copies the whole unmanaged block again, so this loop
            // marshals it anew on every condition check and every element read.
            csRetString += "Lista punktów: \n";

            if (TransformedArr != null)
            {
                for (int i = 0; i < TransformedArr.Length; i++)
                {
                    csRetString += TransformedArr[i].ToString();
                }
            }
            else
                csRetString += "pusta\n";

            return csRetString;
        }
    }
}
