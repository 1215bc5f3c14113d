/*
 * Turns the first worksheet of an .xlsx workbook into a list of Host objects, each holding the
 * Vulnerability objects built from its rows. readAsDataTable reads the sheet through the Open XML
 * SDK into a DataTable whose column names come from row 1, and it uses GetValue to turn each cell
 * into trimmed text. ImportFile then walks each data row, matches every column name against names
 * held in the application settings, and copies the cell into one of the instance fields.
 * createHost and createVulnerability build objects from those fields, so the fields are shared
 * scratch state that must be filled for a row before either is called. Rows are grouped into hosts
 * by IP address, in the order each IP first appears.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DrateZa.Parsers
{
    /// <summary>
    /// Parsing state lives in instance fields that each ImportFile call overwrites row by row, so
    /// one instance should run only one import at a time.
    /// </summary>
    public class ExcelResultParser
    {
		#region Properties

		/// <summary>
		/// Host-level values of the row being parsed; createHost copies them, and only the first
		/// row seen for an IP decides what its Host keeps.
		/// </summary>
		string host_ip = string.Empty;
		string host_name = string.Empty;
		string system_type = string.Empty;
		string mac_address = string.Empty;
		string fqdn = string.Empty;
		string netbios = string.Empty;
		string operating_system = string.Empty;
		string host_scan_started = string.Empty;
		string host_scan_started_iso = string.Empty;
		string host_scan_ended = string.Empty;
		string host_scan_ended_iso = string.Empty;
		string report_name = string.Empty;
		/// <summary>
		/// Numeric vulnerability values; a cell that fails to parse sets them to 0 rather than
		/// keeping an earlier row's value.
		/// </summary>
		int vSeverity_number = 0;
		int vPort = 0;
		decimal vCvss_base_score = 0;
		decimal vCvss_temporal_score = 0;
		decimal vCvss3_base_score = 0;
		decimal vCvss3_temporal_score = 0;

		/// <summary>
		/// Text vulnerability values, copied one to one into each Vulnerability by
		/// createVulnerability.
		/// </summary>
		string vSeverity = string.Empty;
		string vProtocol = string.Empty;
		string vService_name = string.Empty;
		string vSynopsis = string.Empty;
		string vDescription = string.Empty;
		string vSolution = string.Empty;
		string vCve_numbers = string.Empty;
		string vBid_numbers = string.Empty;
		string vOsvdb_numbers = string.Empty;
		string vRisk_factor = string.Empty;
		string vStig_severity = string.Empty;
		string vCvss_vector = string.Empty;
		string vCvss3_vector = string.Empty;
		string vVulnerability_publication_date = string.Empty;
		string vPatch_publication_date = string.Empty;
		string vLocation = string.Empty;
		string vPath = string.Empty;
		string vResponse = string.Empty;
		string vRequest = string.Empty;
		string vIssueBackground = string.Empty;
		string vIssueDetail = string.Empty;
		string vRemediationBackground = string.Empty;
		string vRemediationDetail = string.Empty;
		string vConfidence = string.Empty;
		string vSerialNumber = string.Empty;
		string vType = string.Empty;
		string vName = string.Empty;
		string vSee_also = string.Empty;
		string vPlugin_output = string.Empty;
		string vPlugin_id = string.Empty;
		string vPlugin_name = string.Empty;
		string vPlugin_family = string.Empty;
		string vPlugin_type = string.Empty;
		string vPlugin_version = string.Empty;
		string vPlugin_publication_date = string.Empty;
		string vPlugin_modification_date = string.Empty;
		string vCompliance_info = string.Empty;
		string vCompliance_result = string.Empty;
		string vCompliance_actual_value = string.Empty;
		string vCompliance_check_name = string.Empty;
		string vCompliance_check_id = string.Empty;
		string vCompliance_audit_file = string.Empty;
		string vCompliance_policy_value = string.Empty;
		string vExploit_available = string.Empty;
		string vExploitability_ease = string.Empty;
		string vExploit_framework_metasploit = string.Empty;
		string vMetasploit_name = string.Empty;
		string vExploit_framework_canvas = string.Empty;
		string vCanvas_package = string.Empty;
		string vVulnerability_fixed = string.Empty;
		string vVulnerability_fixed_date = string.Empty;
		string vSource_tool = string.Empty;

		#endregion Properties

		/// <summary>
		/// Imports the excel sheet into a list of hosts with their vulnerabilities
		/// </summary>
		/// <param name="filePathToLoad"></param>
		/// <param name="errorMessage"></param>
		/// <returns></returns>
		public List<Host> ImportFile(String filePathToLoad, out String errorMessage)
        {
			// Assigned first because an out parameter must be set on every path; readAsDataTable
			// then overwrites it, leaving it empty on success and holding the exception message on
			// failure.
			errorMessage = String.Empty;
			DataTable dtRawData = readAsDataTable(filePathToLoad, out errorMessage);
			// A null table means the workbook could not be read, so the caller gets an empty list
			// and learns why only through errorMessage. A readable sheet with only a header row
			// also yields an empty list, but with no message.
			if (dtRawData == null)
			{
				return new List<Host>();
			}
            var AllVulns = dtRawData.AsEnumerable().ToList<DataRow>();

			List<Host> vulnHosts = new List<Host>();
			
			// Each DataTable row becomes exactly one Vulnerability, so an IP that appears on three
			// rows ends up as one Host with three vulnerabilities.
			foreach (DataRow dr in AllVulns)
			{

				// Every row has the same columns, so a field named by a present column is
				// overwritten on each row, while a field with no matching column keeps the value
				// it already held.
				foreach (DataColumn dc in dtRawData.Columns)
				{
						
					// A cell that was absent from the sheet is DBNull here, and its ToString gives
					// an empty string, so it reads the same as a blank cell.
					string columnValue = dr[dc].ToString();

					//Parse to see what Column Name we have
					//Host related
					if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameHost_ip)
					{
						// Column names are compared with ==, an exact case-sensitive match against
						// the configured name, and the first matching branch wins if two settings
						// hold the same name. The IP is also the grouping key used after this
						// loop, so all rows with the same IP text, including all rows with a blank
						// IP cell, end up under one Host.
						host_ip = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameHost_name)
					{
						host_name = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameSystem_type)
					{
						system_type = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameMac_address)
					{
						mac_address = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameFqdn)
					{
						fqdn = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameNetbios)
					{
						netbios = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameOperating_system)
					{
						operating_system = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameHost_scan_started)
					{
						host_scan_started = columnValue;
					}
					else if(dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameHost_scan_started_iso)
					{
						host_scan_started_iso = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameHost_scan_ended)
					{
						host_scan_ended = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameHost_scan_ended_iso)
					{
						host_scan_ended_iso = columnValue;
					}
					else if (dc.ColumnName == "Report_name")
					{
						// Unlike its neighbours, this column is matched against a fixed name
						// rather than a setting, still case-sensitively.
						report_name = columnValue;
					}
					//Vulnerability related
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameSeverity)
					{
						vSeverity = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameSeverity_number)
					{
						// TryParse uses the current culture and leaves 0 in the out variable when
						// it fails, so "4" gives 4 while a blank cell gives 0 plus a logged error.
						int vSeverityNumber = 0;
						if (int.TryParse(columnValue, out vSeverityNumber))
						{
							vSeverity_number = vSeverityNumber;
						}
						else
						{
							Log.log.Error("Error parsing severityNumber. The text: " + columnValue + " can not be converted to an integer");
						}
						// Runs on both branches, so a bad cell resets the field to 0 instead of
						// keeping the previous row's value.
						vSeverity_number = vSeverityNumber;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNamePort)
					{
						// Same pattern as the severity number: "443" gives 443, while "443.0" or a
						// blank cell gives 0 and an error in the log.
						int vPortNumber = 0;
						if (int.TryParse(columnValue, out vPortNumber))
						{
							vPort = vPortNumber;
						}
						else
						{
							Log.log.Error("Error parsing Port. The text: " + columnValue + " can not be converted to an integer");
						}
						vPort = vPortNumber;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameProtocol)
					{
						vProtocol = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameService_name)
					{
						vService_name = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameSynopsis)
					{
						vSynopsis = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameDescription)
					{
						vDescription = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameSolution)
					{
						vSolution = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameCve_numbers)
					{
						vCve_numbers = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameBid_numbers)
					{
						vBid_numbers = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameOsvdb_numbers)
					{
						vOsvdb_numbers = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameRisk_factor)
					{
						vRisk_factor = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameStig_severity)
					{
						vStig_severity = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameCvss_vector)
					{
						vCvss_vector = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameCvss_base_score)
					{
						decimal vCvssBaseScore = 0;
						// The invariant culture makes the dot the decimal separator, so "7.5"
						// gives 7.5 whatever the machine's regional settings; on failure the field
						// ends up 0, as with the integer columns.
						if (decimal.TryParse(columnValue, NumberStyles.Any, CultureInfo.InvariantCulture, out vCvssBaseScore))
						{
							vCvss_base_score = vCvssBaseScore;
						}
						else
						{
							Log.log.Error("Error parsing CVSS Base Score. The text: " + columnValue + " can not be converted to a decimal value");
						}
						vCvss_base_score = vCvssBaseScore;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameCvss_temporal_score)
					{
						decimal vCvssTemporalScore = 0;
						if (decimal.TryParse(columnValue, NumberStyles.Any, CultureInfo.InvariantCulture, out vCvssTemporalScore))
						{
							vCvss_temporal_score = vCvssTemporalScore;
						}
						else
						{
							Log.log.Error("Error parsing CVSS Temporal Score. The text: " + columnValue + " can not be converted to a decimal value");
						}
						vCvss_temporal_score = vCvssTemporalScore;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameCvss3_vector)
					{
						vCvss3_vector = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameCvss3_base_score)
					{
						decimal vCvss3BaseScore = 0;
						// The CVSS3 scores follow the same parse, log and fall-back-to-0 pattern
						// as the CVSS2 scores above.
						if (decimal.TryParse(columnValue, NumberStyles.Any, CultureInfo.InvariantCulture, out vCvss3BaseScore))
						{
							vCvss3_base_score = vCvss3BaseScore;
						}
						else
						{
							Log.log.Error("Error parsing CVSS3 Base Score. The text: " + columnValue + " can not be converted to a decimal value");
						}
						vCvss3_base_score = vCvss3BaseScore;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameCvss3_temporal_score)
					{
						decimal vCvss3TemporalScore = 0;
						if (decimal.TryParse(columnValue, NumberStyles.Any, CultureInfo.InvariantCulture, out vCvss3TemporalScore))
						{
							vCvss3_temporal_score = vCvss3TemporalScore;
						}
						else
						{
							Log.log.Error("Error parsing CVSS3 Temporal Score. The text: " + columnValue + " can not be converted to a decimal value");
						}
						vCvss3_temporal_score = vCvss3TemporalScore;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameVulnerability_publication_date)
					{
						// Dates stay as the text GetValue produced; no date parsing happens in
						// this chain.
						vVulnerability_publication_date = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNamePatch_publication_date)
					{
						vPatch_publication_date = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameLocation)
					{
						vLocation = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNamePath)
					{
						vPath = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameResponse)
					{
						vResponse = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameRequest)
					{
						vRequest = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameIssueBackground)
					{
						vIssueBackground = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameIssueDetail)
					{
						vIssueDetail = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameRemediationBackground)
					{
						vRemediationBackground = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameRemediationDetail)
					{
						vRemediationDetail = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameConfidence)
					{
						vConfidence = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameSerialNumber)
					{
						vSerialNumber = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameType)
					{
						vType = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameName)
					{
						vName = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameSee_also)
					{
						vSee_also = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNamePlugin_output)
					{
						vPlugin_output = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNamePlugin_id)
					{
						vPlugin_id = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNamePlugin_name)
					{
						vPlugin_name = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNamePlugin_family)
					{
						vPlugin_family = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNamePlugin_type)
					{
						vPlugin_type = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNamePlugin_version)
					{
						vPlugin_version = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNamePlugin_publication_date)
					{
						vPlugin_publication_date = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNamePlugin_modification_date)
					{
						vPlugin_modification_date = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameCompliance_info)
					{
						vCompliance_info = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameCompliance_result)
					{
						vCompliance_result = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameCompliance_actual_value)
					{
						vCompliance_actual_value = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameCompliance_check_name)
					{
						vCompliance_check_name = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameCompliance_check_id)
					{
						vCompliance_check_id = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameCompliance_audit_file)
					{
						vCompliance_audit_file = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameCompliance_policy_value)
					{
						vCompliance_policy_value = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameExploit_available)
					{
						vExploit_available = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameExploitability_ease)
					{
						vExploitability_ease = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameExploit_framework_metasploit)
					{
						vExploit_framework_metasploit = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameMetasploit_name)
					{
						vMetasploit_name = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameExploit_framework_canvas)
					{
						vExploit_framework_canvas = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameCanvas_package)
					{
						vCanvas_package = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameVulnerability_fixed)
					{
						vVulnerability_fixed = columnValue;
					}
					else if (dc.ColumnName == Properties.Settings.Default.ExportToExcelColumnNameVulnerability_fixed_date)
					{
						vVulnerability_fixed_date = columnValue;
					}
					else if (dc.ColumnName.ToLower() == "source_tool")
					{
						vSource_tool = columnValue;
					}
					else
					{
						//Ignore column
					}


					}

				//Firstly check is host is existing in the collection
				bool hostExists = true;
				// Find compares IPs as exact strings and scans the list from the start, so lookup
				// cost grows with the number of hosts found so far.
				Host host = vulnHosts.Find(x => x.Host_ip == host_ip);

				if (host == null)
				{
					// Only the first row for an IP builds the Host, so host name, operating system
					// and the other host columns from later rows with that IP are not stored on
					// the Host.
					host = createHost();
					hostExists = false;
				}

				// Built for every row, whether the host is new or not, from the field values this
				// row just set.
				Vulnerability vuln = createVulnerability();

				host.AddVulnerability(vuln);


				if (hostExists == false)
				{
					// Added only after its first vulnerability is attached, so every Host in the
					// result holds at least one.
					vulnHosts.Add(host);
				}



			}

			// Hosts come back in the order their IP first appeared in the sheet, each with
			// vulnerabilities in row order.
			return vulnHosts;
        }

		private static DocumentFormat.OpenXml.Spreadsheet.SharedStringTable sst = new DocumentFormat.OpenXml.Spreadsheet.SharedStringTable();

		/// <summary>
		/// Reads the Excel file into a datatable
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="errorMessage"></param>
		/// <returns></returns>
		private static DataTable readAsDataTable(string fileName,  out String errorMessage)
		{
			// Any exception while opening or reading the workbook, including malformed cells, ends
			// in the catch below and fails the whole import.
			try
			{
				DataTable dtexcel = new DataTable();
				errorMessage = String.Empty;

				// FileShare.ReadWrite lets the file be opened while another process holds it open
				// for writing; the using blocks close the package and the stream on return or on
				// exception.
				using (FileStream stream = new FileStream(fileName, FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
				{
					// Passing false opens the package read-only.
					using (var spreadSheetDocument = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(stream, false))
					{

						// Only the first sheet listed in the workbook is read; any further sheets
						// are ignored.
						DocumentFormat.OpenXml.Spreadsheet.Sheet sheet = spreadSheetDocument.WorkbookPart.Workbook.Sheets.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.Sheet>();

						// The sheet's relationship id leads to its part; if that part is not a
						// worksheet, the cast yields null, the next member access throws, and the
						// catch turns it into a failed import.
						IEnumerable<DocumentFormat.OpenXml.Spreadsheet.Row> rows = (spreadSheetDocument.WorkbookPart.GetPartById(sheet.Id.Value) as DocumentFormat.OpenXml.Packaging.WorksheetPart).Worksheet.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.SheetData>().Descendants<DocumentFormat.OpenXml.Spreadsheet.Row>();


						//Table headers
						var headers = rows.Where(row => row.RowIndex.Value == 1);
						// Header cells become columns in the order they appear, without reading
						// their references, so the letter-based placement below lines up only when
						// row 1 has no gaps. A repeated header name makes Columns.Add throw a
						// DuplicateNameException, which fails the import.
						foreach (DocumentFormat.OpenXml.Spreadsheet.Cell c in headers.SelectMany(row => row.Descendants<DocumentFormat.OpenXml.Spreadsheet.Cell>()))
						{
							dtexcel.Columns.Add(GetValue(spreadSheetDocument, c));
						}

						//Content
						foreach (DocumentFormat.OpenXml.Spreadsheet.Row r in rows.Where(row => row.RowIndex.Value != 1))
						{
							// Rows.Add() with no arguments appends a row whose cells start as
							// DBNull, which ImportFile reads as empty text.
							dtexcel.Rows.Add();
							int cellIndex = 0;
							// A cell with a reference such as "C7" goes to its own column, so a
							// cell left out of the file leaves that column empty. A cell without
							// one follows the previous cell. A cell past the last header throws,
							// which fails the import.
							foreach (DocumentFormat.OpenXml.Spreadsheet.Cell c in r.Descendants<DocumentFormat.OpenXml.Spreadsheet.Cell>())
							{
								if (c.CellReference != null)
								{
									// Letters before the digits are read as a base-26 number with
									// A as 1, then reduced to a zero-based index: "C7" gives 3 - 1
									// = 2, and "AB12" gives 1*26 + 2 = 28, minus 1 = 27.
									cellIndex = c.CellReference.Value.TakeWhile(char.IsLetter).Aggregate(0, (index, letter) => index * 26 + char.ToUpperInvariant(letter) - 'A' + 1) - 1;
								}
								dtexcel.Rows[dtexcel.Rows.Count - 1][cellIndex] = GetValue(spreadSheetDocument, c);
								cellIndex++;
							}
						}

						// Returned inside the using blocks, which dispose the package and stream
						// once the table is fully built; the table holds only strings, so nothing
						// in it depends on the closed file.
						return dtexcel;
					}
				}
			}
			catch (Exception e)
			{
				// The message, the inner exception and the full text with stack trace are logged
				// separately; only the message is handed back through errorMessage.
				Log.log.Error(e.Message);
				Log.log.Error(e.InnerException);
				Log.log.Error(e.ToString());
				errorMessage = e.Message;

				// Null is the failure signal ImportFile checks for, so no partly built table ever
				// reaches the caller.
				return null;
			}
		}

		/// <summary>
		/// Gets the cell value from the Cell
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="cell"></param>
		/// <returns></returns>
		private static string GetValue(DocumentFormat.OpenXml.Packaging.SpreadsheetDocument doc, DocumentFormat.OpenXml.Spreadsheet.Cell cell)
		{
			// A cell with a CellValue yields its stored text, and one without falls back to
			// InnerText. No number format is applied, so a formatted number or date comes back as
			// the raw stored text.
			string value = cell.CellValue == null ? cell.InnerText : cell.CellValue.Text;
			// For a shared string the stored text is a zero-based index into the workbook's shared
			// string table, so "5" fetches the sixth item; the items are enumerated from the start
			// on each call.
			if (cell.DataType != null && cell.DataType == DocumentFormat.OpenXml.Spreadsheet.CellValues.SharedString)
			{
				value = doc.WorkbookPart.SharedStringTablePart.SharedStringTable.Elements<DocumentFormat.OpenXml.Spreadsheet.SharedStringItem>().ElementAt(Convert.ToInt32(cell.CellValue.Text)).InnerText;
			}
			// Null becomes an empty string and surrounding whitespace is removed, so a cell of
			// only spaces reads as empty and header names match the settings without stray spaces.
			return (value ?? string.Empty).Trim();
		}

		/// <summary>
		/// Creates and populates a vuln host
		/// </summary>
		/// <returns></returns>
		private Host createHost()
		{
			// Copies the host fields as they stand after the current row's columns were read, so
			// it must be called only after that loop has finished.
			Host host = new Host() {
				Host_ip = host_ip,
				Host_name = host_name,
				System_type = system_type,
				Mac_address = mac_address,
				Fqdn = fqdn,
				Netbios = netbios,
				Operating_system = operating_system,
				Host_scan_started = host_scan_started,
				Host_scan_started_iso = host_scan_started_iso,
				Host_scan_ended = host_scan_ended,
				Host_scan_ended_iso = host_scan_ended_iso,
				Report_name = report_name,
				};

			return host;
		}

		/// <summary>
		/// Creates and populates a vuln
		/// </summary>
		/// <returns></returns>
		private Vulnerability createVulnerability()
		{
			// Every field is copied as it stands after the current row was read. Host_name here is
			// the row's own host name, which can differ from the name kept on the Host it is added
			// to when rows with the same IP disagree.
			Vulnerability vuln = new Vulnerability() {

				Host_name = host_name,
				Severity = vSeverity,
				Severity_number = vSeverity_number,
				Port = vPort,
				Protocol = vProtocol,
				Service_name = vService_name,
				Synopsis = vSynopsis,
				Description = vDescription,
				Solution = vSolution,
				Cve_numbers = vCve_numbers,
				Bid_numbers = vBid_numbers,
				Osvdb_numbers = vOsvdb_numbers,
				Risk_factor = vRisk_factor,
				Stig_severity = vStig_severity,
				Cvss_vector = vCvss_vector,
				Cvss_base_score = vCvss_base_score,
				Cvss_temporal_score = vCvss_temporal_score,
				Cvss3_vector = vCvss3_vector,
				Cvss3_base_score = vCvss3_base_score,
				Cvss3_temporal_score = vCvss3_temporal_score,
				Vulnerability_publication_date = vVulnerability_publication_date,
				Patch_publication_date = vPatch_publication_date,
				Location = vLocation,
				Path = vPath,
				Response = vResponse,
				Request = vRequest,
				IssueBackground = vIssueBackground,
				IssueDetail = vIssueDetail,
				RemediationBackground = vRemediationBackground,
				RemediationDetail = vRemediationDetail,
				Confidence = vConfidence,
				SerialNumber = vSerialNumber,
				Type = vType,
				Name = vName,
				See_also = vSee_also,
				Plugin_output = vPlugin_output,
				Plugin_id = vPlugin_id,
				Plugin_name = vPlugin_name,
				Plugin_family = vPlugin_family,
				Plugin_type = vPlugin_type,
				Plugin_version = vPlugin_version,
				Plugin_publication_date = vPlugin_publication_date,
				Plugin_modification_date = vPlugin_modification_date,
				Compliance_info = vCompliance_info,
				Compliance_result = vCompliance_result,
				Compliance_actual_value = vCompliance_actual_value,
				Compliance_check_name = vCompliance_check_name,
				Compliance_check_id = vCompliance_check_id,
				Compliance_audit_file = vCompliance_audit_file,
				Compliance_policy_value = vCompliance_policy_value,
				Exploit_available = vExploit_available,
				Exploitability_ease = vExploitability_ease,
				Exploit_framework_metasploit = vExploit_framework_metasploit,
				Metasploit_name = vMetasploit_name,
				Exploit_framework_canvas = vExploit_framework_canvas,
				Canvas_package = vCanvas_package,
				Vulnerability_fixed = vVulnerability_fixed,
				Vulnerability_fixed_date = vVulnerability_fixed_date,
				Source_tool = vSource_tool

		};


			return vuln;
		}

	}
}
