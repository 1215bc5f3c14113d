using System.IO;
using System.Linq;
using System.Reflection;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DrateZa.Output;
using Settings = DrateZa.Properties.Settings;
using Xunit;

namespace JalvaTor.Tests
{
    /// <summary>
    /// The post processors that WordDocumentGeneratorSql.Generate runs on a written report. The report itself
    /// is built through WPF, which the tests can't load, so they are called on a document made here.
    /// </summary>
    public class WordReportPostProcessorTests
    {
        [Fact]
        public void EveryLineBreakIsSplitAndSeverityCellsGetAValidFill()
        {
            string file = Path.Combine(TestFiles.NewFolder(), "report.docx");
            using (WordprocessingDocument document = WordprocessingDocument.Create(file, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                document.AddMainDocumentPart().Document = new Document(new Body(
                    new Paragraph(new Run(new Text("one\ntwo"), new Text("three\nfour"))),
                    new Table(new TableRow(new TableCell(new TableCellProperties(), new Paragraph(new Run(new RunProperties(), new Text(Settings.Default.SeverityColorHighName))))))));
            }

            typeof(WordDocumentGeneratorSql).GetMethod("runPostProcessors", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { file, true, true });

            using (WordprocessingDocument document = WordprocessingDocument.Open(file, false))
            {
                Body body = document.MainDocumentPart.Document.Body;
                Assert.Equal(new[] { "one", "two", "three", "four", Settings.Default.SeverityColorHighName }, body.Descendants<Text>().Select(t => t.Text));
                Assert.Equal(2, body.Descendants<Break>().Count());
                // w:shd's fill is six hex digits, with no '#'.
                Assert.Matches("^[0-9A-F]{6}$", body.Descendants<Shading>().Single().Fill.Value);
            }
        }
    }
}
