/*
 * Fills a Word template with query results and writes the result as a new document. Generate
 * deletes any old output, then GenerateDocument copies the template into memory and rebuilds its
 * main body with the recursive Transform. Transform replaces each content control, chosen by the
 * alias in its properties, with values, repeated blocks, tables or charts drawn from the
 * SqliteDatabaseHandler, and the package is then saved to the output path. Generate then reopens
 * the saved file twice: first to turn newline characters into Word breaks, then, if asked, to
 * colour table cells whose whole text equals a configured severity name. Each complex content
 * control finds its query, content, title or match text in nested controls looked up by alias.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using log4net;
using Fonts = System.Windows.Media.Fonts;
using DrateZa.Database;
using DrateZa.Helpers;
using OpenXmlPowerTools;
using RunProperties = DocumentFormat.OpenXml.Wordprocessing.RunProperties;
using Text = DocumentFormat.OpenXml.Wordprocessing.Text;
using Color = DocumentFormat.OpenXml.Wordprocessing.Color;
using Settings = DrateZa.Properties.Settings;
using System.Windows.Controls;
using DrateZa.Properties;

namespace DrateZa.Output
{
    /// <summary>
    /// Every member is static, so callers use the class without creating an instance.
    /// </summary>
    public class WordDocumentGeneratorSql
    {
        #region Private Members
        /// <summary>
        /// WordprocessingML main namespace; every XName in Transform and its helpers is built as w
        /// plus a local name, so element lookups match by namespace whatever prefix the file uses.
        /// </summary>
        static XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private static string DataFileName { get; set; }
        private static string SelectDocuments { get; set; }
        private static string DocumentGenerationDirectory { get; set; }
        private static string DocumentGenerationFormatString { get; set; }
        private static string SelectDocumentName { get; set; }
        #endregion

        /// <summary>
        /// Returns true when generation and both post-processors finish, and false when an
        /// exception reaches this method. Errors while building the document are logged inside
        /// GenerateDocument and not rethrown. They surface here only indirectly, for example when a
        /// post-processor cannot open an output file that was never written. targetFormatWord2007
        /// decides whether an update-fields-on-open setting is added.
        /// AddNewLineAfterTableRowsContentType adds an empty paragraph after each table copy made
        /// by the raw_table_rows variants.
        /// </summary>
        public static bool Generate(
            string fileTemplateDocument,
            string filePathOutputFile,
            SqliteDatabaseHandler databaseHandler,  
            List<HostVulnerabilityItem> hostVulnerabilityItems,
            bool targetFormatWord2007,
            bool changeSeverityCellColors,
            bool AddNewLineAfterTableRowsContentType
                
            ) 
        {
            try
            {
                // The generated package is written with FileMode.CreateNew, which throws if the
                // file already exists, so any earlier output has to be removed first.
                if (File.Exists(filePathOutputFile))
                {
                    File.Delete(filePathOutputFile);
                }

                // The template is opened read-only here; GenerateDocument reads the template bytes
                // again by path, so the template file itself is never modified.
                using (WordprocessingDocument doc = WordprocessingDocument.Open(fileTemplateDocument, false))
                {
                    GenerateDocument(doc, fileTemplateDocument, databaseHandler,  hostVulnerabilityItems, filePathOutputFile, targetFormatWord2007, AddNewLineAfterTableRowsContentType);
                }
                // The line-break pass is always on; only the severity colouring depends on a
                // parameter.
                bool fixLineBreaks = true;
                // Post-processing works on the file just written to disk, so it must run after
                // GenerateDocument has saved the package; an exception in either pass lands in the
                // catch below and makes the method return false.
                runPostProcessors(filePathOutputFile, fixLineBreaks, changeSeverityCellColors);
                return true;
            } catch (Exception e)
            {
                // The message goes first, for a short log line, and the full exception with stack
                // trace follows.
                Log.log.Error("Error: " + e.Message);
                Log.log.Error(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// The line-break pass runs before the colour pass, and the order matters. A cell text
        /// "High\n" becomes a single Text "High" in the first pass, because empty split entries are
        /// dropped. Only then does its InnerText equal the severity name that the colour pass
        /// compares against.
        /// </summary>
        private static void runPostProcessors(string filePath, bool fixLineBreaks, bool changeSeverityCellColors)
        {
            Log.log.Debug("Running Word post processors.");
            if (fixLineBreaks)
            {
                // Reopens and saves the file on its own, so the colour pass below sees the already
                // rewritten text.
                postProcessorFixLineBreaks(filePath);
            }
            if (changeSeverityCellColors)
            {
                postProcessorChangeSeverityColors(filePath);
            }
            Log.log.Debug("Word post processors done.");
        }

        /// <summary>
        /// Rewrites every Text element containing "\n" into Text and Break siblings inside the same
        /// run. For example, "A\nB" becomes Text("A"), Break, Text("B"), and the original element
        /// is removed. Because empty split entries are dropped, "A\n\nB" also yields a single
        /// Break, and leading or trailing newlines vanish. Where Environment.NewLine is "\r\n", a
        /// separator paragraph added by Transform splits into one "\r" item and gets no Break.
        /// </summary>
        private static void postProcessorFixLineBreaks(string filePath)
        {
            Log.log.Debug("Running Word post processor: FixLineBreaks");

            // The split uses only "\n", so a "\r" in front of it stays in the text.
            string breaker_string = "\n";
            // replace line breaks \n by Text + Break children
            using (WordprocessingDocument proc_doc = WordprocessingDocument.Open(filePath, true))
            {
                // A list, as each matching element is removed from the body while the loop runs.
                foreach (Text text in proc_doc.MainDocumentPart.Document.Body.Descendants<Text>().ToList())
                {
                    // Elements without a newline are left untouched; a Text holding only "\n"
                    // splits into nothing and is simply removed.
                    if (text.Text.Contains(breaker_string))
                    {
                        // split to sub strings array
                        string[] list = text.Text.Split(new string[] { breaker_string }, StringSplitOptions.RemoveEmptyEntries);

                        bool isFirst = true;
                        // Each new element is inserted before the original, so the pieces end up
                        // in their original order while the old element still marks the insertion
                        // point.
                        foreach (string item in list)
                        {
                            // we do not insert break before first item
                            // (assuming that if text element starts with line break, break is already there)
                            if (false == isFirst)
                            {
                                text.InsertBeforeSelf(new Break());
                            }
                            isFirst = false;

                            // create new text element
                            Text textItem = new Text();
                            // The new Text carries only the piece of text and copies no attributes
                            // from the original element.
                            textItem.Text = item;

                            // add text element
                            text.InsertBeforeSelf(textItem);
                        }

                        // remove old text element
                        text.Remove();
                    }
                }

                // save changes to the file
                proc_doc.MainDocumentPart.Document.Save();
            }
        }

        /// <summary>
        /// Shades table cells whose entire text matches one of five configured severity names,
        /// compared case-insensitively. The matching is done after both sides are lowered, so
        /// "HIGH" in a cell matches a setting "High". There is no trimming, so "High " does not
        /// match. The ten colours are read once before the loop, and the file is saved only after
        /// all tables are done.
        /// </summary>
        private static void postProcessorChangeSeverityColors(string filePath)
        {
            Log.log.Debug("Running Word post processor: ChangeSeverityColors");

            // Cell background colours, one per severity level, from the application settings.
            System.Drawing.Color severityCellColorForInformational = Settings.Default.SeverityColorInformational;
            System.Drawing.Color severityCellColorForLow = Settings.Default.SeverityColorLow;
            System.Drawing.Color severityCellColorForMedium = Settings.Default.SeverityColorMedium;
            System.Drawing.Color severityCellColorForHigh = Settings.Default.SeverityColorHigh;
            System.Drawing.Color severityCellColorForCritical = Settings.Default.SeverityColorCritical;

            // Font colours for the same levels; they are applied only when
            // SeverityFontColorAutomatic is false.
            System.Drawing.Color severityFontColorForInformational = Settings.Default.SeverityFontColorInformational;
            System.Drawing.Color severityFontColorForLow = Settings.Default.SeverityFontColorLow;
            System.Drawing.Color severityFontColorForMedium = Settings.Default.SeverityFontColorMedium;
            System.Drawing.Color severityFontColorForHigh = Settings.Default.SeverityFontColorHigh;
            System.Drawing.Color severityFontColorForCritical = Settings.Default.SeverityFontColorCritical;


            // The file is opened writable because shading and colour changes are saved back into
            // the same path.
            using (WordprocessingDocument proc_doc = WordprocessingDocument.Open(filePath, true))
            {
                // Descendants also yields tables nested inside other tables, whose cells are then
                // visited twice; the second visit writes the same values again.
                foreach (Table table in proc_doc.MainDocumentPart.Document.Body.Descendants<Table>())
                {
                    foreach (TableCell tableCell in table.Descendants<TableCell>())
                    {
                        // The checks run in a fixed order from informational to critical, and the
                        // first name that equals the cell text wins.
                        if (tableCell.InnerText.ToLower() == DrateZa.Properties.Settings.Default.SeverityColorInformationName.ToLower())
                        {
                            // Setting Shading replaces any shading the cell had, and it needs the
                            // cell to already have TableCellProperties; without them this line
                            // throws, the rest of the pass is skipped and nothing is saved.
                            tableCell.TableCellProperties.Shading = new Shading() { Fill = colorToHexConverter(severityCellColorForInformational).Replace("#", String.Empty) };
                            // Only the first RunProperties found in the cell gets the font colour,
                            // so text spread over several runs is coloured on its first run only.
                            // A cell with no RunProperties makes First() throw, which ends the
                            // pass before the save.
                            if (false == Settings.Default.SeverityFontColorAutomatic)
                            {
                                // w:color, like w:shd's fill, takes six hex digits, so the
                                // leading '#' from the converter is stripped.
                                tableCell.Descendants<RunProperties>().First().Color = new Color() { Val = colorToHexConverter(severityFontColorForInformational).Replace("#", String.Empty) };
                            }
                        }
                        else if (tableCell.InnerText.ToLower() == DrateZa.Properties.Settings.Default.SeverityColorLowName.ToLower())
                        {
                            tableCell.TableCellProperties.Shading = new Shading() { Fill = colorToHexConverter(severityCellColorForLow).Replace("#", String.Empty) };
                            if (false == Settings.Default.SeverityFontColorAutomatic)
                            {
                                tableCell.Descendants<RunProperties>().First().Color = new Color() { Val = colorToHexConverter(severityFontColorForLow).Replace("#", String.Empty) };
                            }
                        }
                        else if (tableCell.InnerText.ToLower() == DrateZa.Properties.Settings.Default.SeverityColorMediumName.ToLower())
                        {
                            tableCell.TableCellProperties.Shading = new Shading() { Fill = colorToHexConverter(severityCellColorForMedium).Replace("#", String.Empty) };
                            if (false == Settings.Default.SeverityFontColorAutomatic)
                            {
                                tableCell.Descendants<RunProperties>().First().Color = new Color() { Val = colorToHexConverter(severityFontColorForMedium).Replace("#", String.Empty) };
                            }
                        }
                        else if (tableCell.InnerText.ToLower() == DrateZa.Properties.Settings.Default.SeverityColorHighName.ToLower())
                        {
                            tableCell.TableCellProperties.Shading = new Shading() { Fill = colorToHexConverter(severityCellColorForHigh).Replace("#", String.Empty) };
                            if (false == Settings.Default.SeverityFontColorAutomatic)
                            {
                                tableCell.Descendants<RunProperties>().First().Color = new Color() { Val = colorToHexConverter(severityFontColorForHigh).Replace("#", String.Empty) };
                            }
                        }
                        else if (tableCell.InnerText.ToLower() == DrateZa.Properties.Settings.Default.SeverityColorCriticalName.ToLower())
                        {
                            tableCell.TableCellProperties.Shading = new Shading() { Fill = colorToHexConverter(severityCellColorForCritical).Replace("#", String.Empty) };
                            if (false == Settings.Default.SeverityFontColorAutomatic)
                            {
                                tableCell.Descendants<RunProperties>().First().Color = new Color() { Val = colorToHexConverter(severityFontColorForCritical).Replace("#", String.Empty) };
                            }
                        }
                    }
                }

                // save changes to the file
                proc_doc.MainDocumentPart.Document.Save();
            }
        }

        /// <summary>
        /// Builds an RRGGBB string with a leading '#' from the red, green and blue channels, two
        /// uppercase hex digits each, ignoring alpha. For example, R=10, G=200, B=5 gives
        /// "#0AC805", which callers turn into "0AC805".
        /// </summary>
        private static string colorToHexConverter(System.Drawing.Color color)
        {
            return "#" + color.R.ToString("X2")
                       + color.G.ToString("X2")
                       + color.B.ToString("X2");
        }

        /// <summary>
        /// Makes sure the output folder exists, then delegates to the overload that does the actual
        /// work. The opened template document passed in is not read here. Any exception, including
        /// one from creating the folder, is logged and swallowed, so no file is written in that
        /// case.
        /// </summary>
        private static void GenerateDocument(WordprocessingDocument doc, string fileTemplateDocument, SqliteDatabaseHandler databaseHandler, List<HostVulnerabilityItem> hostVulnerabilityItems, string fileOutput, 
            
            bool targetFormatWord2007,

            bool AddNewLineAfterTableRowsContentType
            )
        {
            try
            {
                // Path.GetDirectoryName returns an empty string for a bare file name, and
                // DirectoryInfo rejects an empty path, so the output path needs a directory part.
                DirectoryInfo directoryInfo = new DirectoryInfo(Path.GetDirectoryName(fileOutput));
                if (!directoryInfo.Exists)
                {
                    directoryInfo.Create();
                }
                GenerateDocument(databaseHandler, hostVulnerabilityItems, fileOutput, fileTemplateDocument, targetFormatWord2007, AddNewLineAfterTableRowsContentType);
            }
            catch (Exception ex)
            {
                Log.log.Error( ex.Message);
                Log.log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Builds the output document entirely in memory. The template bytes are loaded into a
        /// growable stream, the main part is transformed and written back, and the stream is then
        /// saved to the given path. Any exception is logged and swallowed, so the caller cannot
        /// tell from here whether a file was written.
        /// </summary>
        private static void GenerateDocument( SqliteDatabaseHandler databaseHandler, List<HostVulnerabilityItem> hostVulnerabilityItems, string name, string fileTemplateDocument,  bool targetFormatWord2007, bool AddNewLineAfterTableRowsContentType)
        {
            try
            {
                // Copying the bytes into a MemoryStream lets the package be opened for writing
                // without touching the template file.
                byte[] templateBytes = File.ReadAllBytes(fileTemplateDocument);
                using (MemoryStream generatedDocument = new MemoryStream())
                {
                    generatedDocument.Write(templateBytes, 0, templateBytes.Length);

                    // Inside this block the body is rebuilt and written back with PutXDocument.
                    // For non-Word-2007 targets, an UpdateFieldsOnOpen setting is also appended so
                    // Word refreshes fields on opening, which requires the template to have a
                    // settings part. Disposing the package at the end of the block flushes all
                    // changes into the stream.
                    using (WordprocessingDocument package = WordprocessingDocument.Open(generatedDocument, true))
                    {
                            XDocument xDoc = package.MainDocumentPart.GetXDocument();
                            // Transform starts from the items returned for "SELECT * FROM
                            // queryTable"; repeat controls narrow this list for their children,
                            // while other controls query within whatever list they receive.
                            XElement newContent = (XElement)Transform(package, package.MainDocumentPart.GetXDocument().Root, databaseHandler.GetHostVulnerabilityItems("SELECT * FROM queryTable", hostVulnerabilityItems), databaseHandler, AddNewLineAfterTableRowsContentType);
                            // Transform builds a new tree instead of editing in place, so the old
                            // root has to be swapped out for the result before PutXDocument saves
                            // it.
                            xDoc.Elements().First().ReplaceWith(newContent);
                            package.MainDocumentPart.PutXDocument();

                            //Note: If we have dynamic var in our tempalte that is in header
                            if (!targetFormatWord2007)
                            {
                                // add the update fields element
                                package.MainDocumentPart.DocumentSettingsPart.Settings.Append(new OpenXmlElement[] { new UpdateFieldsOnOpen() { Val = new DocumentFormat.OpenXml.OnOffValue(true) } });
                            }

                    }

                    // This runs only after the package has been disposed, so the stream already
                    // holds the finished document; CreateNew throws if the file exists, which
                    // Generate prevents by deleting it first.
                    using (FileStream fileStream = new FileStream(name, FileMode.CreateNew))
                    {
                        // WriteTo copies the whole buffer regardless of the stream's current
                        // position.
                        generatedDocument.WriteTo(fileStream);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.log.Error( ex.Message);
                Log.log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Returns whatever should take the node's place. That can be a rebuilt XElement, the
        /// unchanged node, a list of lists from repeats, a lazy sequence from conditionals, a
        /// string message from failed tables, or null to drop the node. All of these are valid
        /// XElement content: sequences are flattened, strings become text and nulls are ignored.
        /// That is why a parent can embed any child's result directly.
        /// </summary>
        private static Object Transform(WordprocessingDocument wordDoc, XNode node, List<HostVulnerabilityItem> hostVulnerabilityItems, SqliteDatabaseHandler databaseHandler, 
            bool AddNewLineAfterTableRowsContentType)
        {

            // Both start as "Error" so that a failure before the alias or selector is read still
            // leaves something to put in the error log.
            string ccText = "Error";
            string contentControlSelector = "Error";

            try
            {
                // Only elements can be content controls; any other node skips straight to the
                // final return of the node itself.
                XElement element = node as XElement;
                /**********************************************************************
                 * CONTENT CONTROL                                                    *
                 **********************************************************************/
                if (element != null)
                {
                    // The Table of Contents check searches the serialized XML of the whole
                    // control, including nested content. It relies on the namespace prefix being
                    // "w". Controls that match are rebuilt like ordinary elements, so their
                    // children are still transformed.
                    if (element.Name == w + "sdt" && !element.ToString().Contains("w:val=\"Table of Contents\""))
                    {
                        // An sdt without an alias makes FirstOrDefault return null and Value
                        // throw; the outer catch then returns null and the control disappears from
                        // the output.
                        string contentType = element.Elements(w + "sdtPr").Elements(w + "alias").Attributes(w + "val").FirstOrDefault().Value;
                        ccText = contentType;
                        //*************************************
                        //* SELECT VALUE                      *
                        //*************************************
                        if (contentType.ToLower() == "selectvalue")
                        {
                            // selectvalue turns the control's text into one value: the text is the
                            // selector and ReadOne evaluates it against the current items.
                            Log.log.Debug("Content type " + contentType.ToLower() + " identified.");

                            // Takes the first run directly inside sdtContent; its non-text
                            // children, such as run properties, are carried over so the value
                            // keeps the template's formatting.
                            XElement selectionRun = element.Element(w + "sdtContent").Element(w + "r");
                            // The selector is the concatenated text of all runs in the control, so
                            // a query split across several runs by Word is still read whole.
                            string selector = GetContentControlContents(element);
                            Log.log.Debug("Value selector " + selector + " identified.");
                            contentControlSelector = selector;

                            String readOneResult = databaseHandler.ReadOne(contentControlSelector, hostVulnerabilityItems);

                            // The entire control is replaced by this single run, so any other runs
                            // or paragraphs inside it are dropped.
                            return new XElement(w + "r",
                                selectionRun.Elements().Where(e => e.Name != w + "t"),
                                new XElement(w + "t", readOneResult));
                        }
                        //*********************
                        //* REPEAT			  *
                        //*********************
                        else if (contentType.ToLower() == "repeat")
                        {
                            // repeat emits the Content control's children once for each distinct
                            // value of a column, each time with the items narrowed to that value.
                            Log.log.Debug("Content type " + contentType.ToLower() + " identified.");

                            // Content and SelectRepeatingData are nested controls found by alias
                            // anywhere inside this control; neither is copied into the output as a
                            // control.
                            XElement selectionRepeatContent = GetContentControlByTag(element, "Content");
                            string selector = GetContentControlContents(GetContentControlByTag(element, "SelectRepeatingData"));
                            Log.log.Debug("Selector " + selector + " identified.");
                            contentControlSelector = selector;
                            string columnName = string.Empty;
                            string columnNameForWhereClause = string.Empty;
                            // Splits the selector into the column to group on and an optional
                            // extra condition, which is appended with AND below when it is not
                            // empty.
                            databaseHandler.GetColumnNameFromQuery(selector, out columnName, out columnNameForWhereClause);
                            // The per-value queries all take the form "SELECT * FROM queryTable
                            // WHERE column=value". For example, with a column named host and a
                            // returned value X, the query is "SELECT * FROM queryTable WHERE
                            // host=X".
                            String repeatSelector = "SELECT * FROM queryTable WHERE " + columnName + "=";

                            Log.log.Debug("Selector used for repating content " + repeatSelector + " identified.");
                            List<Object> repeats = new List<Object>();
                            // Each value returned here is pasted directly after the equals sign,
                            // so it must already be written as a valid SQL literal.
                            foreach (var repeatWhereVar in databaseHandler.GetRepeatingWhereClauseHost(selector, columnName, hostVulnerabilityItems))
                            {
                                string repeatWhereClause = repeatWhereVar;
                                string repeatSelectorTemp = string.Empty;

                                if (columnNameForWhereClause == string.Empty)
                                {
                                    repeatSelectorTemp = repeatSelector + repeatWhereClause;
                                }
                                else
                                {
                                    // With an extra condition C, the query becomes "SELECT * FROM
                                    // queryTable WHERE host=X AND C".
                                    repeatSelectorTemp = repeatSelector + repeatWhereClause + " AND " + columnNameForWhereClause;
                                }

                                Log.log.Debug("Where clause " + repeatSelectorTemp + ".");
                                // The narrowed list becomes the item set for everything inside
                                // this iteration's copy, including nested repeats, which narrow it
                                // further.
                                List<HostVulnerabilityItem> tempHostVulnerabilityItems = databaseHandler.GetHostVulnerabilityItems(repeatSelectorTemp, hostVulnerabilityItems);

                                Log.log.Debug("Query retuned " + tempHostVulnerabilityItems.Count() + " rows.");
                                // ToList forces the transformation now, while
                                // tempHostVulnerabilityItems still holds this iteration's rows,
                                // and each iteration gets its own copy of the Content children.
                                var repeatContent = selectionRepeatContent.Element(w + "sdtContent").Elements().Select(e => Transform(wordDoc, e, tempHostVulnerabilityItems, databaseHandler, AddNewLineAfterTableRowsContentType)).ToList();
                                repeats.Add(repeatContent);
                            }
                            // A list of lists; the parent XElement flattens it, so the copies
                            // appear in the order the values were returned.
                            return repeats;
                        }
                        //*************************************
                        //* REPEAT_2							  *
                        //*************************************
                        else if (contentType.ToLower() == "repeat2")
                        {
                            // Builds the same per-value queries and copies as repeat; the only
                            // difference is that it logs less along the way.
                            Log.log.Debug("Content type " + contentType.ToLower() + " identified.");

                            XElement selectionRepeatContent = GetContentControlByTag(element, "Content");
                            String repeatSelector = string.Empty;
                            string query = GetContentControlContents(GetContentControlByTag(element, "SelectRepeatingData"));
                            contentControlSelector = query;
                            string columnNameRepeatingQuery = string.Empty;
                            string columnNameForTestQuery = string.Empty;
                            databaseHandler.GetColumnNameFromQuery(query, out columnNameRepeatingQuery, out columnNameForTestQuery);
                            String repeatSelectorTemp = "SELECT * FROM queryTable WHERE " + columnNameRepeatingQuery + "=";

                            List<Object> repeats = new List<Object>();
                            foreach (var repeatWhereClause in databaseHandler.GetRepeatingWhereClauseHost(query, columnNameRepeatingQuery, hostVulnerabilityItems))
                            {
                                string repeatSelectorWithWhereClause = string.Empty;
                                if (columnNameForTestQuery == string.Empty)
                                {
                                    repeatSelectorWithWhereClause = repeatSelectorTemp + repeatWhereClause;
                                }
                                else
                                {
                                    repeatSelectorWithWhereClause = repeatSelectorTemp + repeatWhereClause + " AND " + columnNameForTestQuery;
                                }

                                List<HostVulnerabilityItem> tempHostVulnerabilityItems = databaseHandler.GetHostVulnerabilityItems(repeatSelectorWithWhereClause, hostVulnerabilityItems);
                                        var repeatContent = selectionRepeatContent.Element(w + "sdtContent").Elements().Select(e => Transform(wordDoc, e, tempHostVulnerabilityItems, databaseHandler, AddNewLineAfterTableRowsContentType)).ToList();
                                        repeats.Add(repeatContent);
                            }
                            return repeats;
                        }
                        //**************************
                        //* HOST_TABLE				 * UNUSED
                        //**************************
                        else if (contentType.ToLower() == "host_table")
                        {
                            // Shows a blocking WPF dialog every time such a control is met,
                            // including once per iteration when it sits inside a repeat.
                            MessageBox.Show("The content type " + contentType.ToLower() + " is no longer supported. Please use the raw_table content type instead. Contact MeldeVex on support@vendor.example if you need help with converting to the raw_table content type (free of charge).", "Unsupported content type!", MessageBoxButton.OK);
                            Log.log.Warn("The content type " + contentType.ToLower() + " is no longer supported. Please use the raw_table content type instead. Contact MeldeVex on support@vendor.example if you need help with converting to the raw_table content type (free of charge).");

                            // Returning null removes the control from the output.
                            return null;
                        }
                        //*************************
                        //*RAW_TABLE				  *
                        //*************************
                        else if (contentType.ToLower() == "raw_table" || contentType.ToLower() == "raw_table_columns")
                        {
                            // raw_table fills a copy of the template table with query results. The
                            // first template row is kept as a header, the second row serves as the
                            // template for every data row, and any further template rows are
                            // dropped.
                            Log.log.Debug("Content type " + contentType.ToLower() + " identified.");

                            // These counters are captured by the cell lambda below and advance
                            // across all generated rows, because the row index comes from them
                            // rather than from the enumerated data row.
                            int currentRowNumber = 0;
                            int currentCellNumber = 0;
                            try
                            {
                                XElement selectionTable = GetContentControlByTag(element, "Content");
                                string selector = GetContentControlContents(GetContentControlByTag(element, "SelectRows"));
                                Log.log.Debug("Selector " + selector + ".");
                                contentControlSelector = selector;

                                // The query runs against the current items and returns a DataTable
                                // whose columns are matched to template cells by position.
                                DataTable tableData = databaseHandler.GetSqlQueryResults(contentControlSelector, hostVulnerabilityItems);
                                var dataRowCollection = tableData.AsEnumerable().ToList();
                                Log.log.Debug("Query returned " + dataRowCollection.Count + " rows.");

                                XElement protoTable = selectionTable.Descendants(w + "tbl").FirstOrDefault();
                                // The cells per row are counted over the whole table, nested
                                // tables included. For example, a header and a template row with 3
                                // cells each give 6 cells over 2 rows, or 3 per row. All template
                                // rows therefore need the same cell count, or rows switch at the
                                // wrong cell.
                                var numberOfRows = protoTable.Descendants(w + "tr").Count();
                                var totalCells = protoTable.Descendants(w + "tc").Count();
                                int numberOfCellsPerRow = totalCells / numberOfRows;
                                // The second row is the row template. It is needed only when the
                                // query returns rows; with no rows the output is the header alone.
                                var protoRow = protoTable.Elements(w + "tr").Skip(1).FirstOrDefault();
                                // The XElement constructor enumerates the query at once and in
                                // order, which is what lets the shared counters step through the
                                // DataTable cell by cell.
                                XElement newTable = new XElement(w + "tbl",
                                    protoTable.Elements().Where(e => e.Name != w + "tr"),
                                    protoTable.Elements(w + "tr").FirstOrDefault(),
                                    from d in dataRowCollection
                                    select
                                    new XElement(w + "tr",
                                        protoRow.Elements().Where(r => r.Name != w + "tc"),
                                        protoRow.Elements(w + "tc").Select(tc =>
                                        {
                                            // Only the first paragraph and its first run in each
                                            // template cell are used; later paragraphs are
                                            // dropped. A cell without a paragraph or a run throws,
                                            // and the general catch returns the message.
                                            XElement pElement = tc.Elements(w + "p").FirstOrDefault();
                                            XElement runProps = pElement.Elements(w + "r").FirstOrDefault();
                                            string cellText = pElement.Value;
                                            // With 3 cells per row, cells 1 to 3 read row 0,
                                            // columns 0 to 2. At the fourth cell the counter
                                            // equals 3, so the row number moves to 1 and the
                                            // column index restarts at 0.
                                            if (currentCellNumber == numberOfCellsPerRow)
                                            {
                                                currentRowNumber++;
                                                currentCellNumber = 0;
                                            }
                                            // The cell keeps its own properties, and the paragraph
                                            // and run keep theirs, while the text is replaced by
                                            // the DataTable value at the current row and column.
                                            XElement newCell = new XElement(w + "tc",
                                                tc.Elements().Where(z => z.Name != w + "p"),
                                                new XElement(w + "p",
                                                    pElement.Elements().Where(z1 => z1.Name != w + "r"),
                                                    new XElement(w + "r",
                                                        runProps.Elements().Where(z2 => z2.Name != w + "t"),
                                                        new XElement(w + "t",
                                                            tableData.Rows[currentRowNumber].ItemArray[currentCellNumber]))));
                                            // The column counter advances only after the value is
                                            // read, so the reset check above always runs before
                                            // the next read.
                                            currentCellNumber++;
                                            return newCell;
                                        })
                                    ));
                                // The template's table properties and grid come first, then the
                                // header row, then one generated row per query result.
                                return newTable;
                            }
                            catch (IndexOutOfRangeException iexp)
                            {
                                // A template row with more cells than the query has columns
                                // overruns ItemArray; the returned message then appears as text in
                                // place of the table.
                                Log.log.Error("Error: Index out of range. This error is commonly caused by a mismatch between the number of columns in the SELECT clause, and the number of table columns in the Word template.");
                                return "Index out of range. This error is commonly caused by a mismatch between the number of columns in the SELECT clause, and the number of table columns in the Word template.";
                            }
                            catch (Exception e)
                            {
                                Log.log.Error(e.Message);
                                return e.Message;
                            }
                        }
                        //***********************************
                        //* RAW TABLE ROWS					*
                        //***********************************
                        else if (contentType.ToLower() == "raw_table_rows" || contentType.ToLower() == "raw_table_2")
                        {
                            // raw_table_rows lays out each query result vertically. One copy of
                            // the template table is made per result row, and the k-th field of
                            // that row goes into the k-th table row.
                            Log.log.Debug("Content type " + contentType.ToLower() + " identified.");
                            try
                            {
                                XElement selectionTable = GetContentControlByTag(element, "Content");
                                string selector = GetContentControlContents(GetContentControlByTag(element, "SelectRows"));
                                Log.log.Debug("Selector " + selector + ".");
                                contentControlSelector = selector;
                                DataTable tableData = databaseHandler.GetSqlQueryResults(contentControlSelector, hostVulnerabilityItems);
                                var dataRowCollection = tableData.AsEnumerable().ToList();
                                Log.log.Debug("Query returned " + dataRowCollection.Count + " rows.");

                                // Collects one table per result row, each optionally followed by
                                // an empty paragraph; with no results the list is empty and the
                                // control vanishes.
                                List<Object> handles = new List<Object>();
                                foreach (System.Data.DataRow dataRow in dataRowCollection)
                                {
                                    // Field values are taken as strings, in column order, so they
                                    // line up with table rows by position.
                                    List<string> valuesForColumn = new List<string>();
                                    foreach (System.Data.DataColumn column in tableData.Columns)
                                    {
                                        valuesForColumn.Add(dataRow[column].ToString());
                                    }

                                    // The search for the template table repeats for each result
                                    // row, and the same template table is found each time.
                                    XElement protoTable = selectionTable.Descendants(w + "tbl").FirstOrDefault();
                                    int currentRowNumber1 = 0;
                                    XElement protoRow1 = null;
                                    foreach (string columnName in valuesForColumn)
                                    {
                                        // The first field of each result row triggers a fresh deep
                                        // copy of the template table, so every result gets its own
                                        // untouched table.
                                        if (currentRowNumber1 == 0)
                                        {
                                            protoRow1 = new XElement(protoTable);
                                        }
                                        // ElementAt throws ArgumentOutOfRangeException when the
                                        // query has more fields than the table has rows. That is
                                        // handled by the general catch, not the index-out-of-range
                                        // one. Fewer fields simply leave the last rows with their
                                        // template text.
                                        XElement row1 = protoRow1.Elements(w + "tr").ElementAt(currentRowNumber1);
                                        // A one-cell row takes the value in its only cell; in a
                                        // wider row the first cell keeps its template text, such
                                        // as a label, and the second cell receives the value.
                                        if (row1.Descendants(w + "tc").Count() == 1)
                                        {
                                            // Only the first run's first text element is replaced,
                                            // so other runs in that cell keep their template text.
                                            row1.Elements(w + "tc").ElementAt(0).Element(w + "p").Element(w + "r").Element(w + "t").Value = columnName;
                                        }
                                        else
                                        {
                                            XElement cell1 = row1.Elements(w + "tc").ElementAt(0);
                                            XElement cell2 = row1.Elements(w + "tc").ElementAt(1);
                                            XElement pElement1 = cell1.Element(w + "p");
                                            XElement pElement2 = cell2.Element(w + "p");
                                            XElement runProps1 = pElement1.Element(w + "r");
                                            XElement runProps2 = pElement2.Element(w + "r");
                                            XElement t1 = runProps1.Element(w + "t");
                                            XElement t2 = runProps2.Element(w + "t");

                                            // For example, with fields name and ip and a
                                            // two-column table labelled Name and IP, each copy
                                            // keeps the labels and shows that result's name and ip
                                            // in the right-hand cells.
                                            t2.Value = columnName;
                                        }

                                        currentRowNumber1++;
                                    }
                                    handles.Add(protoRow1);
                                    // The extra paragraph keeps consecutive tables from being
                                    // placed directly against each other.
                                    if (AddNewLineAfterTableRowsContentType)
                                    {
                                        handles.Add(new XElement(w + "p", new XElement(w + "r", new XElement(w + "t", Environment.NewLine))));
                                    }
                                }

                                // Returned as a list so the parent XElement flattens the tables,
                                // and their separators, into the place of the control.
                                return handles;
                            }
                            catch (IndexOutOfRangeException iexp)
                            {
                                Log.log.Error("Error: Index out of range. This error is commonly caused by a mismatch between the number of columns in the SELECT clause, and the number of table rows in the Word template.");
                                return "Index out of range. This error is commonly caused by a mismatch between the number of columns in the SELECT clause, and the number of table rows in the Word template.";
                            }
                            catch (Exception e)
                            {
                                Log.log.Error(e.Message);
                                return e.Message;
                            }
                        }
                        //***********************************
                        //* RAW TABLE ROWS V2				*
                        //***********************************
                        else if (contentType.ToLower() == "raw_table_rows_v2")
                        {
                            // Like raw_table_rows, this makes one table copy per result row. Here
                            // the fields fill every cell in reading order, row by row and across
                            // nested cells. Cells whose first paragraph has no run are skipped
                            // without using up a field, which lets merged cells be left empty.
                            Log.log.Debug("Content type " + contentType.ToLower() + " identified.");
                            try
                            {
                                XElement selectionTable = GetContentControlByTag(element, "Content");
                                string selector = GetContentControlContents(GetContentControlByTag(element, "SelectRows"));
                                Log.log.Debug("Selector " + selector + ".");
                                contentControlSelector = selector;
                                DataTable tableData = databaseHandler.GetSqlQueryResults(contentControlSelector, hostVulnerabilityItems);
                                var dataRowCollection = tableData.AsEnumerable().ToList();
                                Log.log.Debug("Query returned " + dataRowCollection.Count + " rows.");

                                List<Object> handles = new List<Object>();
                                foreach (System.Data.DataRow dataRow in dataRowCollection)
                                {
                                    // Field values as strings, consumed in column order by the
                                    // cell walk below.
                                    List<string> valuesForColumn = new List<string>();
                                    foreach (System.Data.DataColumn column in tableData.Columns)
                                    {
                                        valuesForColumn.Add(dataRow[column].ToString());
                                    }

                                    // A deep copy per result row, so filling it never touches the
                                    // template or the copies made earlier.
                                    XElement protoTable = new XElement(selectionTable.Descendants(w + "tbl").FirstOrDefault());

                                    int currentRowNumber1 = 0; //row
                                    int currentCellNumber1 = 0; //cell
                                    int currentColumnNumber = 0;

                                    // For example, with fields a, b, c and d and a 2×2 table, the
                                    // cells are filled a, b in the first row and c, d in the
                                    // second.
                                    foreach (XElement row1 in protoTable.Elements(w + "tr"))
                                    {
                                        int rowCount = protoTable.Elements(w + "tr").Count();
                                        // Descendants includes cells of nested tables, so they
                                        // take part in the same reading-order sequence.
                                        foreach (XElement cell1 in row1.Descendants(w + "tc"))
                                        {
                                            int cellCount1 = row1.Descendants(w + "tc").Count();
                                            // A cell without a paragraph throws here, outside the
                                            // per-cell try, and the whole control is replaced by
                                            // the error message.
                                            XElement runProps1 = cell1.Element(w + "p").Element(w + "r");

                                            try
                                            {
                                                // A missing run marks a cell that takes no value;
                                                // the field counter does not advance, so the next
                                                // cell receives the field instead.
                                                if (runProps1 != null)
                                                {
                                                    runProps1.Element(w + "t").Value = valuesForColumn[currentCellNumber1];
                                                    // The counter advances only after a successful
                                                    // write, so a failed cell does not use up a field.
                                                    currentCellNumber1++;
                                                }
                                                else
                                                {
                                                    Log.log.Info("Probably detected a multirow cell at row: " + currentRowNumber1 + " cell: " + currentColumnNumber);
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                // Per-cell failures are logged and the walk
                                                // continues with the next cell. One example is
                                                // running out of fields, which throws
                                                // ArgumentOutOfRangeException from the list indexer.
                                                Log.log.Error("Can't add text to row: " + currentRowNumber1 + " cell: " + currentColumnNumber);
                                                Log.log.Error(e.ToString());
                                            }
                                            currentColumnNumber++;
                                        }

                                        currentRowNumber1++;
                                    }

                                    // A failed write does not advance the count. So this check
                                    // fires only when the table has fewer fillable cells than the
                                    // query has fields; surplus cells show up in the per-cell
                                    // error log instead.
                                    if (valuesForColumn.Count != currentCellNumber1)
                                    {
                                        Log.log.Error("There is a mismatch between the number of cells in the table, and the number of fields returned from your SQL query. The table has " + currentCellNumber1 + " cells while the SQL query returned + " + valuesForColumn.Count() + " fields");
                                    }

                                    // The table is added even after a mismatch, with unfilled
                                    // cells keeping their template text.
                                    handles.Add(protoTable);
                                    if (AddNewLineAfterTableRowsContentType)
                                    {
                                        handles.Add(new XElement(w + "p", new XElement(w + "r", new XElement(w + "t", Environment.NewLine))));
                                    }
                                }

                                return handles;
                            }
                            catch (IndexOutOfRangeException iexp)
                            {
                                Log.log.Error("Error: Index out of range. This error is commonly caused by a mismatch between the number of columns in the SELECT clause, and the number of table rows in the Word template.");
                                return "Index out of range. This error is commonly caused by a mismatch between the number of columns in the SELECT clause, and the number of table rows in the Word template.";
                            }
                            catch (Exception e)
                            {
                                Log.log.Error(e.Message);
                                return e.Message;
                            }
                        }
                        //*************************
                        //*VULNERABILITY TABLE    *
                        //*************************
                        else if (contentType.ToLower() == "vulnerability_table")
                        {
                            // vulnerability_table builds one table row per item returned by the
                            // selector. Each template cell's text is itself a selector, evaluated
                            // by ReadOne against the items of that row's own query.
                            try
                            {
                                Log.log.Debug("Content type " + contentType.ToLower() + " identified.");

                                XElement selectionTable = GetContentControlByTag(element,"Content");
                                string selector = GetContentControlContents(GetContentControlByTag(element,"SelectRows"));
                                contentControlSelector = selector;
                                // Only the number of items matters here: it decides how many rows
                                // are generated. The cells read from the per-row queries below.
                                List<HostVulnerabilityItem> vulnerabilityList = databaseHandler.GetHostVulnerabilityItems(contentControlSelector, hostVulnerabilityItems);

                                string columnNameRepeatingQuery = string.Empty;
                                string columnNameForTestQuery = string.Empty;
                                databaseHandler.GetColumnNameFromQuery(selector, out columnNameRepeatingQuery, out columnNameForTestQuery);
                                // One where value per output row; row n uses entry n, so there
                                // must be at least as many entries as items, or the list indexer
                                // throws and the message replaces the table.
                                List<String> repeatWhereClauses = databaseHandler.GetRepeatingWhereClauseVulnerability(selector, columnNameRepeatingQuery, hostVulnerabilityItems);

                                string repeatSelector = string.Empty;
                                string repeatTail = string.Empty;

                                // The tail is whatever the handler extracts after the selector's
                                // condition, and it is appended to every per-row query.
                                databaseHandler.GetSqlQueryTail(selector, out repeatTail);

                                    // Per-row queries take the form "SELECT * FROM queryTable
                                    // WHERE id =" + value + " " + tail, so the where values must
                                    // be id literals.
                                    repeatSelector = "SELECT * FROM queryTable WHERE id =";

                                XElement protoTable = selectionTable.Descendants(w + "tbl").FirstOrDefault();
                                var numberOfRows = protoTable.Descendants(w + "tr").Count();
                                var totalCells = protoTable.Descendants(w + "tc").Count();
                                // The cells per row are derived as in raw_table, so header and
                                // template row need equal cell counts.
                                int numberOfCellsPerRow = totalCells / numberOfRows;
                                var protoRow = protoTable.Elements(w + "tr").Skip(1).FirstOrDefault();

                                // These counters are captured by the lambda and advance across all
                                // rows while the constructor enumerates them in order.
                                int currentRowNumber = 0;
                                int currentCellNumber = 0;

                                return new XElement(w + "tbl",
                                    protoTable.Elements().Where(e => e.Name != w + "tr"),
                                    protoTable.Elements(w + "tr").FirstOrDefault(),
                                    from d in vulnerabilityList
                                    select
                                    new XElement(w + "tr",
                                        protoRow.Elements().Where(r => r.Name != w + "tc"),
                                        protoRow.Elements(w + "tc").Select(tc =>
                                        {
                                            XElement pElement = tc.Elements(w + "p").FirstOrDefault();
                                            XElement runProps = pElement.Elements(w + "r").FirstOrDefault();
                                            // The template cell's text is read before the cell is
                                            // rebuilt; it becomes the selector passed to ReadOne.
                                            string cellText = pElement.Value;
                                            // Unlike raw_table, the counter is incremented before
                                            // use. With 3 cells per row it reads 1, 2, 3 on row 0,
                                            // then at the fourth cell it resets to 0 and the row
                                            // moves to 1.
                                            if (currentCellNumber == numberOfCellsPerRow)
                                            {
                                                currentRowNumber++;
                                                currentCellNumber = 0;
                                            }
                                            currentCellNumber++;
                                            // The query is rebuilt and run once per cell, so a row
                                            // with n cells runs the same query n times.
                                            String currentRepeatSelector = repeatSelector + repeatWhereClauses[currentRowNumber] + " " + repeatTail;
                                            Log.log.Debug("Current row selector " + currentRepeatSelector + ".");
                                            List<HostVulnerabilityItem> vulnerabilityItemsTemp = databaseHandler.GetHostVulnerabilityItems(currentRepeatSelector, hostVulnerabilityItems);
                                            Log.log.Debug("Query returned " + vulnerabilityItemsTemp.Count() + " rows.");
                                            // ReadOne evaluates the cell's own text against that
                                            // row's items, so each cell shows a different field of
                                            // the same record.
                                            string readOneResult = databaseHandler.ReadOne(cellText, vulnerabilityItemsTemp);
                                            // The cell keeps its properties and the run its
                                            // formatting, while the text becomes the ReadOne
                                            // result.
                                            return new XElement(w + "tc",
                                                tc.Elements().Where(z => z.Name != w + "p"),
                                                new XElement(w + "p",
                                                    pElement.Elements().Where(z1 => z1.Name != w + "r"),
                                                    new XElement(w + "r",
                                                        runProps.Elements().Where(z2 => z2.Name != w + "t"),
                                                        new XElement(w + "t", readOneResult))));
                                        })
                                        ));
                            }
                            catch (Exception e)
                            {
                                Log.log.Error(e.Message);
                                Log.log.Error(e.ToString());
                                return e.Message;
                            }
                        }
                        //*************************
                        //* CONDITIONAL				*
                        //*************************
                        else if (contentType.ToLower() == "conditional")
                        {
                            // conditional keeps its Content only when a test value is non-empty;
                            // the test selector, the match rule and the content are three nested
                            // controls found by alias.
                            Log.log.Debug("Content type " + contentType.ToLower() + " identified.");

                            contentControlSelector = GetContentControlContents(GetContentControlByTag(element, "SelectTestValue"));
                            Log.log.Debug("Current selector " + contentControlSelector + ".");

                            // The match rule is compared exactly, case included, against
                            // NOT_EMPTY; any other value removes the whole control.
                            String match = GetContentControlContents(GetContentControlByTag(element, "Match"));

                            XElement content = GetContentControlByTag(element, "Content");

                            // ReadOne evaluates the test selector against the current items; a
                            // null result does not equal the empty string, so it counts as not
                            // empty.
                            string query = databaseHandler.ReadOne(contentControlSelector, hostVulnerabilityItems);
                            if (match == "NOT_EMPTY")
                            {
                                if (query != string.Empty)
                                {
                                    // The children are transformed with the same items as the
                                    // conditional itself. Select is lazy, so the work happens when
                                    // the parent XElement enumerates the sequence.
                                    return content.Element(w + "sdtContent").Elements().Select(e => Transform(wordDoc, e, hostVulnerabilityItems, databaseHandler, AddNewLineAfterTableRowsContentType));
                                }
                                else
                                {
                                    return null;
                                }
                            }
                            else
                            {
                                // Returning null drops the control and its content from the
                                // output.
                                return null;
                            }
                        }
                        /************
                        * PIE CHART *
                        ************/
                        else if (contentType.ToLower() == "pie_chart")
                        {
                            // pie_chart updates the embedded chart inside Content with query
                            // results and puts that chart's drawing in place of the whole control.
                            Log.log.Debug("Content type " + contentType.ToLower() + " identified.");

                            XElement contentChart = GetContentControlByTag(element, "Content");
                            contentControlSelector = GetContentControlContents(GetContentControlByTag(element,"SelectRows"));
                            Log.log.Debug("Current selector " + contentControlSelector + ".");

                            // The Title control's text becomes the single series name.
                            String title = GetContentControlContents(GetContentControlByTag(element,"Title"));

                            DataTable tableData = databaseHandler.GetSqlQueryResults(contentControlSelector, hostVulnerabilityItems);
                            var dataRowCollection = tableData.AsEnumerable().ToList();
                            Log.log.Debug("Query returned " + dataRowCollection.Count + " rows.");
                            List<string> columnNames = new List<string>();
                            // The column names become the category names, so the query's column
                            // aliases are the labels shown in the chart.
                            foreach (System.Data.DataColumn column in tableData.Columns)
                            {
                                columnNames.Add(column.ColumnName);
                            }

                            Log.log.Debug("Table columns identified: " + string.Join(",", columnNames));

                            var seriesNames = columnNames.ToArray();
                            // One array per result row. For example, columns High and Low with one
                            // row holding 3 and 5 give categories High and Low and values [[3,
                            // 5]].
                            List<double[]> chartValues = new List<double[]>();

                            foreach (System.Data.DataRow item in dataRowCollection)
                            {
                                List<double> valuesForColumn = new List<double>();
                                foreach (System.Data.DataColumn column in tableData.Columns)
                                {
                                    // Every value must parse as a double using the current
                                    // culture; a non-numeric value throws, the outer catch logs it
                                    // and the control disappears.
                                    valuesForColumn.Add(Convert.ToDouble(item[column].ToString()));
                                }
                                chartValues.Add(valuesForColumn.ToArray());
                            }

                            OpenXmlPowerTools.ChartData chartData = new OpenXmlPowerTools.ChartData()
                            {
                                SeriesNames = new string[] { title },
                                CategoryNames = seriesNames,
                                Values = chartValues.ToArray()
                            };

                            // The relationship id on the c:chart element links the drawing to its
                            // ChartPart in the main document part.
                            string chartRid = (string)contentChart.Descendants(OpenXmlPowerTools.C.chart).Attributes(OpenXmlPowerTools.R.id).FirstOrDefault();

                            if (null != chartRid)
                            {
                                // The chart part is changed in place in the package, so the
                                // drawing returned below shows the new data.
                                DrateZa.Helpers.ChartUpdater.UpdateChart((ChartPart)wordDoc.MainDocumentPart.GetPartById(chartRid), chartData);
                            }

                            // Only the drawing element is returned; the rest of the Content
                            // control, and the control itself, are not kept.
                            return contentChart.Descendants(w + "drawing").FirstOrDefault();
                        }
                        /************
                        * BAR CHART *
                        ************/
                        else if (contentType.ToLower() == "bar_chart")
                        {
                            // bar_chart works like pie_chart, but each query column becomes its
                            // own series and the title becomes the single category.
                            Log.log.Debug("Content type " + contentType.ToLower() + " identified.");

                            XElement content = GetContentControlByTag(element, "Content");
                            contentControlSelector = GetContentControlContents(GetContentControlByTag(element,"SelectRows"));
                            Log.log.Debug("Current selector " + contentControlSelector + ".");

                            String title = GetContentControlContents(GetContentControlByTag(element,"Title"));

                            DataTable tableData = databaseHandler.GetSqlQueryResults(contentControlSelector, hostVulnerabilityItems);
                            var dataRowCollection = tableData.AsEnumerable().ToList();
                            Log.log.Debug("Query returned " + dataRowCollection.Count + " rows.");
                            List<string> columnNames = new List<string>();
                            foreach (System.Data.DataColumn column in tableData.Columns)
                            {
                                columnNames.Add(column.ColumnName);
                            }

                            Log.log.Debug("Table columns identified: " + string.Join(",", columnNames));

                            var seriesNames = columnNames.ToArray();
                            // One slot per column, so exactly one result row fills the array. For
                            // example, columns High and Low with values 3 and 5 give [[3], [5]].
                            double[][] chartValues = new double[tableData.Columns.Count][];
                            int i = 0;
                            foreach (System.Data.DataRow item in dataRowCollection)
                            {
                                List<double> valuesForColumn = new List<double>();
                                foreach (System.Data.DataColumn column in tableData.Columns)
                                {
                                    valuesForColumn.Add(Convert.ToDouble(item[column].ToString()));
                                    // The index keeps running across rows, so a second result row
                                    // overruns the array; the outer catch then logs the error and
                                    // drops the control.
                                    chartValues[i++] = new double[] { Convert.ToDouble(item[column].ToString()) };
                                }
                            }


                            // Series names come from the column names and pair up by position with
                            // the single-value arrays above.
                            OpenXmlPowerTools.ChartData chartData = new OpenXmlPowerTools.ChartData()
                            {
                                SeriesNames = seriesNames,
                                CategoryNames = new string[] { title },
                                Values = chartValues
                            };

                            // Same chart lookup as pie_chart: the c:chart relationship id selects
                            // the ChartPart to update.
                            string chartRid = (string)content.Descendants(OpenXmlPowerTools.C.chart).Attributes(OpenXmlPowerTools.R.id).FirstOrDefault();

                            if (null != chartRid)
                            {
                                DrateZa.Helpers.ChartUpdater.UpdateChart((ChartPart)wordDoc.MainDocumentPart.GetPartById(chartRid), chartData);
                            }

                            // As with the pie chart, only the first drawing in Content replaces
                            // the control.
                            return content.Descendants(w + "drawing").FirstOrDefault();

                        }
                        //*************************
                        //* TEMPLATEINFO			  *
                        //*************************
                        else if (contentType.ToLower() == "templateinfo")
                        {
                            // templateinfo controls are recognised but produce no output;
                            // returning null removes them.
                            Log.log.Debug("Content type " + contentType.ToLower() + " identified.");
                            return null;
                        }
                        //*****************************************************
                        //* CONTENT CONTROL NOT VALID							*
                        //*****************************************************
                        else
                        {
                            // Unrecognised aliases are logged with their name and removed from the
                            // output.
                            Log.log.Error("The Content Control: " + ccText + " is not recognized.");
                            return null;
                        }

                    }
                    /**********************************************************************
                    * ELEMENT                                                            *
                    **********************************************************************/
                    return new XElement(element.Name,
                        element.Attributes(),
                        element.Nodes().Select(n => Transform(wordDoc, n, hostVulnerabilityItems, databaseHandler, AddNewLineAfterTableRowsContentType))
                        );
                    }

                // Text, comments and other non-element nodes are returned as they are; adding a
                // node that already has a parent to a new XElement makes LINQ to XML copy it.
                return node;
            }
            catch (Exception e)
            {
                // Any exception while handling a node is logged here, and the method falls through
                // to return null, so only that node vanishes while its siblings are still
                // transformed.
                Log.log.Error(e.Message);
                Log.log.Error(e.ToString());

            }
            return null;
        }

        /// <summary>
        /// Reads a content control's text by joining, in document order, every w:t under its
        /// sdtContent. For example, runs "SELECT * FROM " and "queryTable" give "SELECT * FROM
        /// queryTable". A null control or one without sdtContent throws, the error is logged and
        /// null is returned.
        /// </summary>
        private static string GetContentControlContents(XElement contentControl)
        {
            try
            {
                return contentControl.Element(w + "sdtContent")
                            .Descendants(w + "t")
                            .Select(t => (string)t)
                            .StringConcatenate();
            }
            catch (Exception ex)
            {
                Log.log.Error(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Finds the first w:sdt below ancestor, excluding ancestor itself, whose alias equals tag
        /// in any letter case. In document order an outer control comes before the controls nested
        /// in it. The method returns null when nothing matches.
        /// </summary>
        private static XElement GetContentControlByTag(XContainer ancestor, string tag)
        {
            try
            {
                // An sdt without an alias makes Value throw and the search returns null. Because
                // FirstOrDefault stops at the first match, that happens only when such a control
                // comes before the one being searched for.
                return ancestor.Descendants(w + "sdt").Where(e => e.Elements(w + "sdtPr").Elements(w + "alias").Attributes(w + "val").FirstOrDefault().Value.ToLower() == tag.ToLower()).FirstOrDefault();
            }
            catch (Exception e)
            {
                Log.log.Error(e.Message);
                Log.log.Error(e.ToString());
                return null;
            }
        }
    }
}
