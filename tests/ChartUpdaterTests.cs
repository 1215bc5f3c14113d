/*
 * Checks ChartUpdater.UpdateChart on a Word document whose chart part holds a two-series bar
 * chart. The document is written, reopened for editing to run the update, then reopened read-only
 * so the saved chart XML is read back from the package. Running with one and with three series
 * covers both dropping and adding series.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DrateZa.Helpers;
using OpenXmlPowerTools;
using Xunit;

namespace JalvaTor.Tests
{
    public class ChartUpdaterTests
    {
        private static readonly XNamespace c = C.c;

        /// <summary>A bar chart series as Word writes it: name, two categories, two values.</summary>
        private static string series(int i)
        {
            // Every series gets the same placeholder name, categories and values, so the
            // assertions pass only if the update replaced them.
            return "<c:ser><c:idx val=\"" + i + "\"/><c:order val=\"" + i + "\"/>" +
                "<c:tx><c:strRef><c:f>Sheet1!$B$1</c:f><c:strCache><c:ptCount val=\"1\"/><c:pt idx=\"0\"><c:v>Old</c:v></c:pt></c:strCache></c:strRef></c:tx>" +
                "<c:spPr/><c:invertIfNegative val=\"0\"/>" +
                "<c:cat><c:strRef><c:f>Sheet1!$A$2:$A$3</c:f><c:strCache><c:ptCount val=\"2\"/><c:pt idx=\"0\"><c:v>A</c:v></c:pt><c:pt idx=\"1\"><c:v>B</c:v></c:pt></c:strCache></c:strRef></c:cat>" +
                "<c:val><c:numRef><c:f>Sheet1!$B$2:$B$3</c:f><c:numCache><c:formatCode>General</c:formatCode><c:ptCount val=\"2\"/><c:pt idx=\"0\"><c:v>1</c:v></c:pt><c:pt idx=\"1\"><c:v>2</c:v></c:pt></c:numCache></c:numRef></c:val></c:ser>";
        }

        [Theory]
        [InlineData(1)]
        [InlineData(3)]
        public void ChartGetsTheSeriesCategoriesAndValues(int seriesCount)
        {
            string file = Path.Combine(TestFiles.NewFolder(), "chart.docx");
            using (WordprocessingDocument document = WordprocessingDocument.Create(file, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = document.AddMainDocumentPart();
                main.Document = new Document(new Body());
                ChartPart chartPart = main.AddNewPart<ChartPart>("rIdChart");
                using (StreamWriter writer = new StreamWriter(chartPart.GetStream(FileMode.Create)))
                {
                    writer.Write("<c:chartSpace xmlns:c=\"" + c + "\"><c:chart><c:plotArea><c:barChart><c:barDir val=\"col\"/>" +
                        series(0) + series(1) + "</c:barChart></c:plotArea></c:chart></c:chartSpace>");
                }
            }

            // Values holds a row per possible series, and with one series only the first row
            // applies; three categories against the template's two force the caches to grow.
            ChartData data = new ChartData()
            {
                SeriesNames = new[] { "Critical", "High", "Low" }.Take(seriesCount).ToArray(),
                CategoryNames = new[] { "Hosts", "Web", "Mail" },
                Values = new[] { new[] { 3.0, 4.5, 0 }, new[] { 5.0, 6, 7 }, new[] { 9.0, 8, 1 } }
            };
            using (WordprocessingDocument document = WordprocessingDocument.Open(file, true))
            {
                // Disposing the editable document saves the updated part before the read-only
                // reopen.
                ChartUpdater.UpdateChart(document.MainDocumentPart.ChartParts.Single(), data);
            }

            XDocument chart;
            using (WordprocessingDocument document = WordprocessingDocument.Open(file, false))
            using (Stream stream = document.MainDocumentPart.ChartParts.Single().GetStream())
            {
                chart = XDocument.Load(stream);
            }
            // Collects the c:v text of each c:pt under an element, in document order.
            string[] points(XElement e) => e.Descendants(c + "pt").Select(p => (string)p.Element(c + "v")).ToArray();
            XElement[] sers = chart.Descendants(c + "ser").ToArray();
            Assert.Equal(seriesCount, sers.Length);
            for (int i = 0; i < seriesCount; i++)
            {
                // Series are renumbered 0 to n-1, added ones included.
                Assert.Equal(i.ToString(), (string)sers[i].Element(c + "idx").Attribute("val"));
                Assert.Equal(new[] { data.SeriesNames[i] }, points(sers[i].Element(c + "tx")));
                Assert.Equal(data.CategoryNames, points(sers[i].Element(c + "cat")));
                // Values are compared as invariant-culture text: 3.0 as 3, 4.5 as 4.5, 0 as 0.
                Assert.Equal(data.Values[i].Select(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture)), points(sers[i].Element(c + "val")));
                // ptCount must follow the new data: one name, three categories, three values.
                Assert.Equal(new[] { "1", "3", "3" }, new[] { "tx", "cat", "val" }.Select(n => (string)sers[i].Element(c + n).Descendants(c + "ptCount").Single().Attribute("val")));
                // Child order must stay as in the template, and series added beyond the template's
                // two must carry the same spPr and invertIfNegative elements.
                Assert.Equal("idx order tx spPr invertIfNegative cat val", string.Join(" ", sers[i].Elements().Select(e => e.Name.LocalName)));
            }
        }
    }
}
