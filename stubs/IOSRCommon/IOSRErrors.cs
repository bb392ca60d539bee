// Stand-in for the maker's IOSRCommon library: error types shared by the web services.
using System;
using System.Runtime.InteropServices;
using System.Web.Services.Protocols;

namespace IOSRCommon
{
    public enum TErrorCode
    {
        eOK = 0
    }

    public enum FaultCode
    {
        Server
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IOSRFullErrorDataStc
    {
        public int m_iRetCode;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string m_csMessage;
    }

    public class IOSRFullErrorData
    {
        private int m_iRetCode;
        private string m_csMessage = "";
        private string m_csStack = "";

        public IOSRFullErrorData() { }

        public IOSRFullErrorData(IOSRFullErrorDataStc Data)
        {
            m_iRetCode = Data.m_iRetCode;
            m_csMessage = Data.m_csMessage ?? "";
        }

        public int iRetCode
        {
            get { return m_iRetCode; }
            set { m_iRetCode = value; }
        }

        public string csMessage
        {
            get { return m_csMessage; }
            set { m_csMessage = value; }
        }

        public string csStack
        {
            get { return m_csStack; }
            set { m_csStack = value; }
        }

        public override string ToString()
        {
            return "RetCode: " + m_iRetCode.ToString() + " Message: " + m_csMessage;
        }
    }

    public class CWebException : Exception
    {
        public CWebException(string csMessage) : base(csMessage) { }

        public SoapException RaiseSoapException(string csMethod, FaultCode eCode)
        {
            return new SoapException(Message, SoapException.ServerFaultCode, csMethod);
        }
    }

    public static class IOSRException
    {
        static public SoapException m_GPF = null;
    }
}
