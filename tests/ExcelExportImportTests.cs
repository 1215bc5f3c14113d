/*
 * Round-trips a two-host Nessus import through ConsoleHandler.ConsoleExportToExcel and
 * ExcelResultParser.ImportFile, and expects every exported property of hosts and findings to come
 * back equal. Before the import, the test rewrites the data rows the way spreadsheet programs
 * store them, so the parser is checked against that layout and not only against the exporter's
 * own. A shared setting and Console.Out are changed for the run and put back in finally, because
 * both outlive the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrateZa;
using DrateZa.Cons;
using DrateZa.Parsers;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

namespace JalvaTor.Tests
{
    public class ExcelExportImportTests
    {
        // Not exported: they are not among the ExportToExcelColumnName columns.
        private static readonly string[] notExported = { "In_the_news", "Cpe", "Exploited_by_nessus", "Vulnerability_audit_history", "Source_path", "Plugin_publication_date_days_old", "IsSelected" };

        /// <summary>
        /// Compares by reflection every public property except finding collections and the names
        /// not exported. Expected strings are trimmed and a null one counts as empty, matching what
        /// the import gives, and the property name is the failure message.
        /// </summary>
        private static void assertSameValues(object expected, object actual)
        {
            foreach (var property in expected.GetType().GetProperties().Where(p => p.PropertyType != typeof(System.Collections.ObjectModel.ObservableCollection<Vulnerability>) && !notExported.Contains(p.Name)))
            {
                object value = property.GetValue(expected);
                // The import trims every cell.
                Assert.True(Equals(value is string || value == null ? ((string)value ?? string.Empty).Trim() : value, property.GetValue(actual)), property.Name);
            }
        }

        [Fact]
        public void ConsoleExportToExcel_IsReadBackByExcelResultParser()
        {
            string folder = TestFiles.NewFolder();
            // The first finding's plugin output has a leading newline, surrounding spaces and XML
            // escapes, which must come back decoded and trimmed.
            string nessus = TestFiles.WriteNessus(folder,
                TestFiles.ReportHost("10.0.0.1", "alpha",
                    TestFiles.ReportItem("10001", 3, 443, "High finding", "<cvss_base_score>7.5</cvss_base_score><cvss3_base_score>8.1</cvss3_base_score><cve>CVE-2017-0001</cve><plugin_output>\n  Found &amp; &lt;kept&gt;\nline two  </plugin_output>"),
                    TestFiles.ReportItem("19506", 0, 0, "Scan Information")),
                TestFiles.ReportHost("10.0.0.2", "beta", TestFiles.ReportItem("10002", 2, 80, "Medium finding", "<cvss_base_score>5.0</cvss_base_score>")));
            string xlsx = Path.Combine(folder, "out.xlsx");
            string portColumn = DrateZa.Properties.Settings.Default.ExportToExcelColumnNamePort;
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                // The header takes its names from the settings, and the import matches them.
                DrateZa.Properties.Settings.Default.ExportToExcelColumnNamePort = "Port number";
                ConsoleHandler handler = TestFiles.ReadAsConsole("", nessus);
                // Console output is captured so the test can check that the export names the file
                // it wrote.
                Console.SetOut(output);
                handler.ConsoleExportToExcel(xlsx);
                Console.SetOut(console);
                // As spreadsheet programs write a row: each cell with its reference, empty cells left out.
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(xlsx, true))
                {
                    // Row 1, the header, is left as the exporter wrote it.
                    foreach (Row row in document.WorkbookPart.WorksheetParts.First().Worksheet.Descendants<Row>().Where(r => r.RowIndex.Value != 1))
                    {
                        Cell[] cells = row.Elements<Cell>().ToArray();
                        for (int i = 0; i < cells.Length; i++)
                        {
                            // The reference comes from the cell's position: i from 0 to 25 gives A
                            // to Z, then 26 gives AA and 27 gives AB. Once the empty cells are
                            // removed, only these references tell the parser which column each
                            // remaining value belongs to.
                            cells[i].CellReference = (i < 26 ? string.Empty : ((char)('A' + i / 26 - 1)).ToString()) + (char)('A' + i % 26) + row.RowIndex;
                            if (cells[i].InnerText == string.Empty)
                            {
                                cells[i].Remove();
                            }
                        }
                    }
                }

                string message;
                List<Host> back = new ExcelResultParser().ImportFile(xlsx, out message);
                List<Host> hosts = TestFiles.HostsOf(handler).ToList();

                Assert.Contains(xlsx, output.ToString());
                Assert.Equal(string.Empty, message);
                // Hosts come back in export order.
                Assert.Equal(hosts.Select(h => h.Host_ip), back.Select(h => h.Host_ip));
                for (int i = 0; i < hosts.Count; i++)
                {
                    assertSameValues(hosts[i], back[i]);
                    Assert.Equal(hosts[i].Vulnerabilities.Count, back[i].Vulnerabilities.Count);
                    for (int j = 0; j < hosts[i].Vulnerabilities.Count; j++)
                    {
                        assertSameValues(hosts[i].Vulnerabilities[j], back[i].Vulnerabilities[j]);
                    }
                }
                Vulnerability high = back[0].Vulnerabilities.First(v => v.Plugin_id == "10001");
                // These spot checks cover values the import converts: port and severity number as
                // int, and the CVSS scores as decimal.
                Assert.Equal(new object[] { "alpha", "Weekly scan", 443, 1, 7.5m, 8.1m, "CVE-2017-0001", "Found & <kept>\nline two", "Nessus" },
                    new object[] { back[0].Host_name, back[0].Report_name, high.Port, high.Severity_number, high.Cvss_base_score, high.Cvss3_base_score, high.Cve_numbers, high.Plugin_output, high.Source_tool });
            }
            finally
            {
                Console.SetOut(console);
                // Restored even when an assertion fails, since Settings.Default is shared by every
                // test in the process.
                DrateZa.Properties.Settings.Default.ExportToExcelColumnNamePort = portColumn;
            }
        }

        [Fact]
        public void ImportFile_MissingFile_GivesEmptyListAndMessage()
        {
            string message;
            // A missing file gives an empty list, not null, and a message naming the file.
            List<Host> hosts = new ExcelResultParser().ImportFile(Path.Combine(TestFiles.NewFolder(), "missing.xlsx"), out message);

            Assert.Empty(hosts);
            Assert.Contains("missing.xlsx", message);
        }
    }
}
