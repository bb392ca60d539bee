/*
 * xUnit tests of the service's reports on the sample database. They describe the free-report
 * attributes of object codes, build the HTML free report, list the predefined reports and fetch
 * one as a file, and then cover the errors of each call. Tests first ask DescribeFreeReportAttrs
 * for the attribute array and pass that array back into FreeReport, so the two calls are checked
 * together.
 */
using System.Linq;
using System.Text;
using IOSRCommon;
using Xunit;

namespace TorvoRo.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Builds one object reference per identifier, in the given order, each with the code BUBD.
        /// </summary>
        private static EdiObjectCodeIdr[] Idr(params string[] aIdentifiers)
        {
            return aIdentifiers.Select(csId => new EdiObjectCodeIdr { csCode = "BUBD", csIdentifier = csId }).ToArray();
        }

        [Fact]
        public void FreeReportAttrsOfCodesEachNameOnce()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                EdiFreeReportAttr[] aAttrs;
                // Both codes are passed in one comma-separated string, and the expected list holds
                // each attribute name only once.
                Assert.Equal(0, Host.m_Service.DescribeFreeReportAttrs("BUBD,EGDE", 0, out aAttrs).iRetCode);
                Assert.Equal(new[] { "Powierzchnia", "Kondygnacje", "Material", "Numer", "Wlasciciel" }, aAttrs.Select(a => a.csName));
                // Label, unit and decimal count are joined with spaces, so "Powierzchnia
                // zabudowy", "m2" and 2 give the expected text.
                Assert.Equal("Powierzchnia zabudowy m2 2", aAttrs[0].csLabel + " " + aAttrs[0].csUnit + " " + aAttrs[0].iDecimals);
                // The first attribute must be a summed float, the third a dictionary with legend
                // and the fifth multi-valued. The next line checks that these flags do not show up
                // on the other attributes.
                Assert.True(aAttrs[0].bIsFloat && aAttrs[0].bIsSum && aAttrs[2].bIsDictionary && aAttrs[2].bIsDictionaryLegend && aAttrs[4].bIsMultiValue);
                Assert.False(aAttrs[2].bIsFloat || aAttrs[2].bIsSum || aAttrs[3].bIsMultiValue);
            }
        }

        [Fact]
        public void FreeReportTableWithSeparatorsAndSums()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                EdiFreeReportAttr[] aAttrs;
                string csReport;
                Host.m_Service.DescribeFreeReportAttrs("BUBD", 0, out aAttrs);
                // BUBD yields three attribute columns here. With the third argument 1, the
                // expected table has a separator row between the two objects.
                Assert.Equal(0, Host.m_Service.FreeReport(Idr("BUD-0001", "BUD-0002"), aAttrs, 1, 0, out csReport).iRetCode);
                // Sum row: 142.46 + 812.50 = 954.96, and 2 + 5 = 7. The floor area keeps its 2
                // decimals, and the wall material is not summed, so its cell stays empty.
                Assert.Equal("<table border=\"1\">\n"
                    + "<tr><th></th><th>Powierzchnia zabudowy [m2]</th><th>Liczba kondygnacji</th><th>Materiał ścian</th></tr>\n"
                    + "<tr><td>BUD-0001</td><td>142.46</td><td>2</td><td>cegła</td></tr>\n"
                    + "<tr><td colspan=\"4\"><hr></td></tr>\n"
                    + "<tr><td>BUD-0002</td><td>812.50</td><td>5</td><td>beton</td></tr>\n"
                    + "<tr><td>Suma</td><td>954.96</td><td>7</td><td></td></tr>\n"
                    + "</table>\n", csReport);
                // Here the separator argument is 0, and after Skip(2) only the wall material
                // remains, which has no sum flag, so neither a rule nor a sum row may appear.
                Host.m_Service.FreeReport(Idr("BUD-0001", "BUD-0002"), aAttrs.Skip(2).ToArray(), 0, 0, out csReport);
                Assert.DoesNotContain("<hr>", csReport);
                Assert.DoesNotContain("Suma", csReport);
            }
        }

        [Fact]
        public void PredefinedReportsForAnyOrAllCodes()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                string[] aNames;
                // EDI_REPORTS_FULL expects the reports of any of the codes. EDI_REPORTS_COMMON, on
                // the next call, expects only the report both codes share.
                Assert.Equal(0, Host.m_Service.GetPredefinedReportList(new[] { "BUBD", "EGDE" }, (int)PredefinedReportList.EDI_REPORTS_FULL, out aNames).iRetCode);
                Assert.Equal(new[] { "Kartoteka budynku", "Wypis działki", "Zestawienie powierzchni" }, aNames);
                Host.m_Service.GetPredefinedReportList(new[] { "BUBD", "EGDE" }, (int)PredefinedReportList.EDI_REPORTS_COMMON, out aNames);
                Assert.Equal(new[] { "Zestawienie powierzchni" }, aNames);
            }
        }

        [Fact]
        public void PredefinedReportFile()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                string csFile;
                byte[] vBuffer;
                // Identifiers of two different codes go in one call. The file name is the report
                // name plus .html, and the buffer is UTF-8 HTML with one heading and one table per
                // object.
                Assert.Equal(0, Host.m_Service.GetPredefinedReport(new[] { "BUD-0001", "DZ-0001" }, 0, "Zestawienie powierzchni", out csFile, out vBuffer).iRetCode);
                Assert.Equal("Zestawienie powierzchni.html", csFile);
                string csHTML = Encoding.UTF8.GetString(vBuffer);
                Assert.Contains("<title>Zestawienie powierzchni</title>", csHTML);
                // Areas are printed with two decimals, so the parcel's 1250 must appear as
                // 1250.00.
                Assert.Contains("<h2>BUD-0001</h2>\n<table>\n<tr><th>Powierzchnia zabudowy [m2]</th><td>142.46</td></tr>", csHTML);
                Assert.Contains("<h2>DZ-0001</h2>\n<table>\n<tr><th>Powierzchnia ewidencyjna [m2]</th><td>1250.00</td></tr>", csHTML);
            }
        }

        [Fact]
        public void ReportErrors()
        {
            using (TorvoRoHost Host = new TorvoRoHost())
            {
                EdiFreeReportAttr[] aAttrs, aNone;
                string csText;
                string[] aNames;
                byte[] vBuffer;
                Host.m_Service.DescribeFreeReportAttrs("BUBD", 0, out aAttrs);
                // In order: an unknown code in the list, an unknown object, an empty attribute
                // list, list mode 3, an unknown report name, and an unknown object for a known
                // report.
                IOSRFullErrorData[] aResults =
                {
                    Host.m_Service.DescribeFreeReportAttrs("BUBD,XXXX", 0, out aNone),
                    Host.m_Service.FreeReport(Idr("BUD-9999"), aAttrs, 0, 0, out csText),
                    Host.m_Service.FreeReport(Idr("BUD-0001"), new EdiFreeReportAttr[0], 0, 0, out csText),
                    Host.m_Service.GetPredefinedReportList(new[] { "BUBD" }, 3, out aNames),
                    Host.m_Service.GetPredefinedReport(new[] { "BUD-0001" }, 0, "Brak raportu", out csText, out vBuffer),
                    Host.m_Service.GetPredefinedReport(new[] { "BUD-9999" }, 0, "Kartoteka budynku", out csText, out vBuffer),
                };
                // This array pairs with aResults by index. Each message must contain the failing
                // input, or "atrybutów" for the empty attribute list.
                string[] aExpected = { "XXXX", "BUD-9999", "atrybutów", "3", "Brak raportu", "BUD-9999" };
                for (int i = 0; i < aResults.Length; i++)
                {
                    Assert.Equal(1, aResults[i].iRetCode);
                    Assert.Contains(aExpected[i], aResults[i].csMessage);
                }
            }
        }
    }
}
