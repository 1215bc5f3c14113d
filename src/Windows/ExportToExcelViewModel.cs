/*
 * Saves the bound hosts as an xlsx workbook when ExportToExcelCommand runs. The command builds one
 * workbook part with a single worksheet and writes the header from settings. It then fills each
 * cell of a finding row by reflection on Host or Vulnerability, using the names in columns.
 * Strings become inline-string cells and other values numeric cells, and success or failure lands
 * in Status.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace DrateZa.Windows
{
    /// <summary>
    /// Writes the hosts into one sheet: a header row of the ExportToExcelColumnName settings plus
    /// Report_name and Source_tool, then a row per finding, every cell written, as
    /// ExcelResultParser reads it back.
    /// </summary>
    public class ExportToExcelViewModel : ObservableObject
    {
        // The properties of Host, then of Vulnerability, whose ExportToExcelColumnName setting
        // names the column.
        private static readonly string[] columns = { "Host_ip", "Host_name", "System_type", "Mac_address", "Fqdn", "Netbios", "Operating_system", "Host_scan_started", "Host_scan_started_iso", "Host_scan_ended", "Host_scan_ended_iso", "Severity", "Severity_number", "Port", "Protocol", "Service_name", "Synopsis", "Description", "Solution", "Cve_numbers", "Bid_numbers", "Osvdb_numbers", "Risk_factor", "Stig_severity", "Cvss_vector", "Cvss_base_score", "Cvss_temporal_score", "Cvss3_vector", "Cvss3_base_score", "Cvss3_temporal_score", "Vulnerability_publication_date", "Patch_publication_date", "Location", "Path", "Response", "Request", "IssueBackground", "IssueDetail", "RemediationBackground", "RemediationDetail", "Confidence", "SerialNumber", "Type", "Name", "See_also", "Plugin_output", "Plugin_id", "Plugin_name", "Plugin_family", "Plugin_type", "Plugin_version", "Plugin_publication_date", "Plugin_modification_date", "Compliance_info", "Compliance_result", "Compliance_actual_value", "Compliance_check_name", "Compliance_check_id", "Compliance_audit_file", "Compliance_policy_value", "Exploit_available", "Exploitability_ease", "Exploit_framework_metasploit", "Metasploit_name", "Exploit_framework_canvas", "Canvas_package", "Vulnerability_fixed", "Vulnerability_fixed_date" };

        private ObservableCollection<Host> _hosts = new ObservableCollection<Host>();
        public ObservableCollection<Host> Hosts
        {
            get { return _hosts; }
            set { _hosts = value; this.RaisePropertyChanged("Hosts"); }
        }
        private string _destinationFile = string.Empty;
        public string DestinationFile
        {
            get { return _destinationFile; }
            set { _destinationFile = value; this.RaisePropertyChanged("DestinationFile"); }
        }
        private string _status = string.Empty;
        public string Status
        {
            get { return _status; }
            set { _status = value; this.RaisePropertyChanged("Status"); }
        }

        public ICommand ExportToExcelCommand
        {
            get
            {
                // A new RelayCommand is built on each read and has no predicate, so the command is
                // always enabled, even with an empty DestinationFile, whose failure then shows in
                // Status.
                return new RelayCommand(exportToExcelCommandExecute);
            }
        }

        private void exportToExcelCommandExecute()
        {
            try
            {
                // Disposing the document at the end of the using block saves the package, so
                // Status reports success only after the file has been written.
                using (SpreadsheetDocument document = SpreadsheetDocument.Create(DestinationFile, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
                {
                    WorkbookPart workbookPart = document.AddWorkbookPart();
                    workbookPart.Workbook = new Workbook();
                    WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                    SheetData sheetData = new SheetData();
                    worksheetPart.Worksheet = new Worksheet(sheetData);
                    // The Sheet entry links the workbook to the worksheet part through its
                    // relationship id.
                    workbookPart.Workbook.AppendChild(new Sheets(new Sheet() { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Results" }));

                    Row header = new Row() { RowIndex = 1 };
                    foreach (string column in columns)
                    {
                        // The settings indexer is read by key; a column without a matching
                        // ExportToExcelColumnName setting throws, which ends the export in the
                        // error status.
                        header.AppendChild(textCell((string)Properties.Settings.Default["ExportToExcelColumnName" + column]));
                    }
                    header.AppendChild(textCell("Report_name"));
                    header.AppendChild(textCell("Source_tool"));
                    sheetData.AppendChild(header);

                    // Row 1 is the header and the index is pre-incremented, so findings start at
                    // row 2: hosts with 3 and 0 findings give rows 2 to 4, and a host without
                    // findings writes nothing.
                    uint rowIndex = 1;
                    foreach (Host host in Hosts)
                    {
                        foreach (Vulnerability vulnerability in host.Vulnerabilities)
                        {
                            Row row = new Row() { RowIndex = ++rowIndex };
                            foreach (string column in columns)
                            {
                                // Host fields come from the host, the rest from the finding.
                                object value = (typeof(Host).GetProperty(column) != null ? typeof(Host).GetProperty(column).GetValue(host) : typeof(Vulnerability).GetProperty(column).GetValue(vulnerability));
                                // Non-string values, including nulls of non-string properties, go
                                // through Convert.ToString with the invariant culture, so 7.5 is
                                // written as 7.5 in any locale and null as an empty number cell.
                                row.AppendChild(value is string ? textCell((string)value) : new Cell() { DataType = CellValues.Number, CellValue = new CellValue(Convert.ToString(value, CultureInfo.InvariantCulture)) });
                            }
                            row.AppendChild(textCell(host.Report_name));
                            row.AppendChild(textCell(vulnerability.Source_tool));
                            sheetData.AppendChild(row);
                        }
                    }
                }
                // The counts are taken from Hosts after the file is closed: hosts holding 3 and 0
                // findings report 3 findings on 2 hosts.
                Status = "Excel file created: " + DestinationFile + " (" + Hosts.Sum(h => h.Vulnerabilities.Count) + " findings on " + Hosts.Count + " hosts).";
            }
            catch (Exception ex)
            {
                Log.log.Error(ex.Message);
                Log.log.Error(ex.ToString());
                Status = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Inline strings keep each cell's text in the sheet itself, so no shared string table part
        /// is needed; null is written as empty text.
        /// </summary>
        private static Cell textCell(string text)
        {
            return new Cell() { DataType = CellValues.InlineString, InlineString = new InlineString(new Text(text ?? string.Empty)) };
        }
    }
}
