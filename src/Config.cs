/*
 * Extends the shared configuration class, passing its validation result back unchanged, and
 * numbers two predefined report lists starting from one.
 */
using System.Xml.Schema;
using IOSRCommon;

namespace TorvoRo
{
	public class CMapaConfig : CConfig
	{
		public CMapaConfig (ref CLogger Logger):base(ref Logger){		}
		public override IOSRFullErrorData Validate ()
		{
			IOSRFullErrorData udtBaseRes = base.Validate ();
			if (udtBaseRes.iRetCode != (int) TErrorCode.eOK)
			{
				return udtBaseRes;
			}
			return udtBaseRes;
		}
    }

    public enum PredefinedReportList
    {
        EDI_REPORTS_FULL = 1,
        EDI_REPORTS_COMMON = 2
    }
}
