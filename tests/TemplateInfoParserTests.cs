/*
 * Checks TemplateInfoParser.ReadTemplateInfo. A Word file is built whose body holds block content
 * controls, each tagged with a template field name and holding one text run, and each value must
 * land on the matching TemplateFile property. A file that is not a Word document must still return
 * a TemplateFile that marks the error instead of throwing.
 */
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DrateZa.Helpers;
using DrateZa.Parsers;
using Xunit;

namespace JalvaTor.Tests
{
    public class TemplateInfoParserTests
    {
        [Fact]
        public void TemplateInfoIsReadFromTaggedContentControls()
        {
            string folder = TestFiles.NewFolder();
            string file = Path.Combine(folder, "Findings report.docx");
            using (WordprocessingDocument document = WordprocessingDocument.Create(file, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                // Space is set to Preserve so that the padding around " true " is written into the
                // file.
                document.AddMainDocumentPart().Document = new Document(new Body(new[]
                {
                    new[] { "TemplateDescription", "All findings per host" },
                    new[] { "TemplateVersion", "2.1" },
                    new[] { "templateauthor", "MeldeVex" },
                    new[] { "TemplateIsFeatured", "True" },
                    new[] { "TemplateAddNewLineAfterTableRowsContentType", " true " }
                }.Select(t => new SdtBlock(new SdtProperties(new Tag() { Val = t[0] }), new SdtContentBlock(new Paragraph(new Run(new Text(t[1]) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve })))))));
            }

            TemplateFile info = new TemplateInfoParser().ReadTemplateInfo(file);
            // FileName is the file name without its extension.
            Assert.Equal(new[] { file, "Findings report", "All findings per host", "2.1", "MeldeVex" }, new[] { info.FilePath, info.FileName, info.Description, info.Version, info.Author });
            Assert.True(info.IsFeatured);
            // The lower-case "templateauthor" tag is still read, and the padded " true " still
            // parses, so tags match in any case and values are trimmed.
            Assert.True(info.AddNewLineAfterTableRowsContentType);

            string notDocx = Path.Combine(folder, "notes.docx");
            File.WriteAllText(notDocx, "not a Word document");
            info = new TemplateInfoParser().ReadTemplateInfo(notDocx);
            // On failure, Author carries the error text, FileName still comes from the path, and
            // Description is filled in.
            Assert.Equal(new[] { "Error reading template", "notes" }, new[] { info.Author, info.FileName });
            Assert.False(string.IsNullOrEmpty(info.Description));
        }
    }
}
