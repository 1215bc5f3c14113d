/*
 * Reads descriptive metadata from a Word template by opening it read-only with the Open XML SDK
 * and visiting every content control in the main document body. Controls are recognised by their
 * tag, compared in lower case, and the text inside each recognised control is copied into a
 * TemplateFile field. Defaults for description and image are set before the document is opened, so
 * a template without those controls still yields usable values. Any failure is turned into a
 * TemplateFile describing the error, never an exception.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DrateZa.Helpers;
using System;
using System.IO;
using System.Linq;

namespace DrateZa.Parsers
{
    public class TemplateInfoParser
    {
        /// <summary>
        /// Never returns null: on failure the result carries "Error reading template" as author,
        /// the exception message as description and the file name, with the other fields as a new
        /// TemplateFile has them.
        /// </summary>
        public TemplateFile ReadTemplateInfo(string filePath)
        {
            try
            {
                TemplateFile templateFile = new TemplateFile();
                Log.log.Debug("Reading template information from " + filePath);
                templateFile.FilePath = filePath;
                templateFile.FileName = Path.GetFileNameWithoutExtension(filePath);
                templateFile.Description = "Description missing";
                templateFile.ImageUri = string.Empty;
                using (WordprocessingDocument doc = WordprocessingDocument.Open(filePath, false))
                {
                    Log.log.Debug("Parsing metadata from document " + filePath);
                    // Only controls in the main document part are searched, not headers, footers
                    // or other parts. When two controls share a tag, the later one in document
                    // order overwrites the earlier.
                    foreach (SdtElement sdt in doc.MainDocumentPart.Document.Descendants<SdtElement>())
                    {
                        // Each control is expected to have an SdtProperties child; when it has
                        // none, the chained call throws and the method returns the error template.
                        Tag tag = sdt.Elements<SdtProperties>().FirstOrDefault().Elements<Tag>().FirstOrDefault();
                        if (tag != null)
                        {
                            if (tag.Val.ToString().ToLower() == "templatedescription")
                            {
                                // The control's content is read whether it holds blocks, runs or
                                // cells, so a control placed inline or in a table cell counts too.
                                OpenXmlElement sdtContentBlock = sdt.Elements().FirstOrDefault(e => e.LocalName == "sdtContent");
                                templateFile.Description = sdtContentBlock.InnerText;
                            }
                            if (tag.Val.ToString().ToLower() == "templateimage")
                            {
                                OpenXmlElement sdtContentBlock = sdt.Elements().FirstOrDefault(e => e.LocalName == "sdtContent");
                                // The control's text is a file name resolved against an Images
                                // folder beside the template, e.g. content "x.png" for a template
                                // in dir gives dir/Images/x.png; the path is not checked for
                                // existence.
                                string imageUri = Path.Combine(Path.GetDirectoryName(filePath), "Images", sdtContentBlock.InnerText);
                                templateFile.ImageUri = imageUri;
                            }
                            if (tag.Val.ToString().ToLower() == "templateversion")
                            {
                                OpenXmlElement sdtContentBlock = sdt.Elements().FirstOrDefault(e => e.LocalName == "sdtContent");
                                templateFile.Version = sdtContentBlock.InnerText;
                            }
                            if (tag.Val.ToString().ToLower() == "templateversionnews")
                            {
                                OpenXmlElement sdtContentBlock = sdt.Elements().FirstOrDefault(e => e.LocalName == "sdtContent");
                                templateFile.VersionNews = sdtContentBlock.InnerText;
                            }
                            if (tag.Val.ToString().ToLower() == "templateauthor")
                            {
                                OpenXmlElement sdtContentBlock = sdt.Elements().FirstOrDefault(e => e.LocalName == "sdtContent");
                                templateFile.Author = sdtContentBlock.InnerText;
                            }
                            if (tag.Val.ToString().ToLower() == "templateisfeatured")
                            {
                                OpenXmlElement sdtContentBlock = sdt.Elements().FirstOrDefault(e => e.LocalName == "sdtContent");
                                // bool.Parse accepts True or False in any letter case, with
                                // surrounding spaces; any other text throws and the whole template
                                // is reported as an error.
                                templateFile.IsFeatured = bool.Parse(sdtContentBlock.InnerText);
                            }
                            if (tag.Val.ToString().ToLower() == "templateaddnewlineaftertablerowscontenttype")
                            {
                                OpenXmlElement sdtContentBlock = sdt.Elements().FirstOrDefault(e => e.LocalName == "sdtContent");
                                templateFile.AddNewLineAfterTableRowsContentType = bool.Parse(sdtContentBlock.InnerText);
                            }
                        }
                    }
                }
                return templateFile;
            }
            catch (Exception oException)
            {
                // Message, inner exception and full text are logged one after another before the
                // error template is built.
                Log.log.Error(oException.Message);
                Log.log.Error(oException.InnerException);
                Log.log.Error(oException.ToString());
                TemplateFile templateFile = new TemplateFile();
                templateFile.Author = "Error reading template";
                templateFile.Description = oException.Message;
                templateFile.FileName = Path.GetFileNameWithoutExtension(filePath);
                return templateFile;
            }
        }
    }
}
