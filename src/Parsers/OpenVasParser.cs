/*
 * Reads an OpenVAS XML report into a list of Host objects, each holding the Vulnerability entries
 * found for it. ParseFile walks every result element without a details child, builds a
 * Vulnerability from its name, host, port, NVT data and timestamps, and passes it to
 * addVulnerabilityToHost, which groups results by host name. parsePort, parseTags and
 * getSeverityFromCvssBaseScore turn single fields into values. Once all results are grouped, a
 * second pass over host elements copies any detail named hostname onto the matching host through
 * addHostNameToHost. Any exception aborts the whole parse and yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace DrateZa.Parsers
{
    public class OpenVasParser
    {
        /// <summary>
        /// Path of the report; it is loaded on each ParseFile call and also stored on every
        /// Vulnerability as its source path.
        /// </summary>
        private string _xmlFileName;
        public OpenVasParser(string xmlFileName)
        {
            _xmlFileName = xmlFileName;
        }
        /// <summary>
        /// Returns the hosts found, or null with errorMessage set to the full exception text if
        /// anything throws; on success errorMessage is empty. Partial results are dropped on
        /// failure, so a single result missing its host, port or nvt element fails the whole file.
        /// </summary>
        public List<Host> ParseFile(out string errorMessage)
        {
            List<Host> oHostsResult = new List<Host>();
            errorMessage = string.Empty;
            try
            {
                XDocument oOpenVasXMLDoc = XDocument.Load(this._xmlFileName);
                // Descendants finds result elements at any depth, so nested results are collected
                // along with top-level ones.
                List<XElement> issues = oOpenVasXMLDoc.Descendants("result").ToList();
                foreach (XElement issue in issues)
                {
                    string id = issue.Attribute("id").Value;
                    Vulnerability tempVulnerability = new Vulnerability();

                    tempVulnerability.Source_tool = "OpenVAS";
                    tempVulnerability.Source_path = this._xmlFileName;
                    if (issue.Element("name") != null)
                    {
                        tempVulnerability.Plugin_name = issue.Element("name").Value;
                    }
                    // Only results without a details child become vulnerabilities; the others add
                    // nothing.
                    if (issue.Element("details") == null)
                    {
                        tempVulnerability.Host_name = issue.Element("host").Value;
                        
                        if (issue.Element("description") != null)
                        {
                            tempVulnerability.Description = issue.Element("description").Value;
                        }
                        int tempPort = 0;
                        string tempProtocol = string.Empty;
                        // The port text is split by parsePort, e.g. "443/tcp" gives port 443 and
                        // protocol "tcp".
                        parsePort(issue.Element("port").Value, out tempPort, out tempProtocol);
                        tempVulnerability.Port = tempPort;
                        tempVulnerability.Protocol = tempProtocol;
                        tempVulnerability.Plugin_id = issue.Element("nvt").Attribute("oid").Value;
                        // Both strings keep this fallback text when the timestamp element is
                        // absent or does not match the exact pattern, so the host's scan time
                        // fields receive this message instead of a time.
                        string tempDateIso = "Timestamp could not be converted to ISO - 8601 format";
                        string hostScanEnded = "Timestamp could not be converted to ISO - 8601 format";
                        if (issue.Element("creation_time") != null)
                        {
                            // The pattern must match exactly, with a literal T, a trailing Z and
                            // no fractional seconds; on success the value is rewritten with a
                            // space in place of the T and without the Z.
                            if (DateTime.TryParseExact(issue.Element("creation_time").Value, "yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime creation_time))
                            {
                                tempDateIso = creation_time.ToString("yyyy-MM-dd HH:mm:ss");
                            }
                            else
                            {
                                Log.log.Error(@"Timestamp could not be converted to ISO - 8601 format");
                            }
                        }
                        // modification_time feeds both the host's scan end and the plugin
                        // publication date, the latter in yyyy/MM/dd form.
                        if (issue.Element("modification_time") != null)
                        {
                            if (DateTime.TryParseExact(issue.Element("modification_time").Value, "yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime modification_time))
                            {
                                hostScanEnded = modification_time.ToString("yyyy-MM-dd HH:mm:ss");
                                tempVulnerability.Plugin_publication_date = modification_time.ToString("yyyy/MM/dd");
                            }
                            else
                            {
                                Log.log.Error(@"Timestamp could not be converted to ISO - 8601 format");
                            }
                        }
                        // With several nvt elements, family, scores, severity and tag fields take
                        // the last one's values, while the CVE, BID and xref lists are appended
                        // across all of them.
                        foreach (XElement nvt in issue.Descendants("nvt").ToList())
                        {
                            tempVulnerability.Plugin_family = nvt.Element("family").Value;
                            if (tempVulnerability.Cve_numbers == null)
                            {
                                tempVulnerability.Cve_numbers = string.Empty;
                            }
                            // The comma list is split, each entry trimmed and the entries joined
                            // with Environment.NewLine, so "CVE-A, CVE-B" becomes "CVE-A" and
                            // "CVE-B" on two lines.
                            string[] cves = nvt.Element("cve").Value.Split(',');
                            foreach (var cve in cves)
                            {
                                string currentCves = tempVulnerability.Cve_numbers;
                                if (currentCves == string.Empty)
                                {
                                    tempVulnerability.Cve_numbers = cve.Trim();
                                }
                                else
                                {
                                    tempVulnerability.Cve_numbers = currentCves + Environment.NewLine + cve.Trim();
                                }
                            }
                            if (tempVulnerability.Bid_numbers == null)
                            {
                                tempVulnerability.Bid_numbers = string.Empty;
                            }
                            string[] bids = nvt.Element("bid").Value.Split(',');
                            foreach (var bid in bids)
                            {
                                string currentBids = tempVulnerability.Bid_numbers;
                                if (currentBids == string.Empty)
                                {
                                    tempVulnerability.Bid_numbers = bid.Trim();
                                }
                                else
                                {
                                    tempVulnerability.Bid_numbers = currentBids + Environment.NewLine + bid.Trim();
                                }
                            }
                            // xref entries are joined onto See_also the same way as CVEs and BIDs,
                            // starting from whatever See_also already holds.
                            string[] xrefs = nvt.Element("xref").Value.Split(',');
                            foreach (var xref in xrefs)
                            {
                                string currentSeeAlso = tempVulnerability.See_also;
                                if (currentSeeAlso == string.Empty)
                                {
                                    tempVulnerability.See_also = xref.Trim();
                                }
                                else
                                {
                                    tempVulnerability.See_also = currentSeeAlso + Environment.NewLine + xref.Trim();
                                }
                            }
                            // Parsed with the invariant culture so a dot is the decimal separator
                            // whatever the machine locale; a non-numeric value throws and fails
                            // the whole parse.
                            tempVulnerability.Cvss_base_score = Convert.ToDecimal(nvt.Element("cvss_base").Value, System.Globalization.CultureInfo.InvariantCulture);
                            tempVulnerability.Cvss3_base_score = Convert.ToDecimal(nvt.Element("cvss_base").Value, System.Globalization.CultureInfo.InvariantCulture);
                            int tempSeverity = 4;
                            string tempSeverityString = "Informational";

                            // The severity pair comes from the CVSS base score alone, e.g. 5.0
                            // gives Medium with number 2.
                            getSeverityFromCvssBaseScore(tempVulnerability.Cvss_base_score, out tempSeverity, out tempSeverityString);
                            tempVulnerability.Severity_number = tempSeverity;
                            tempVulnerability.Severity = tempSeverityString;
                            // Without a tags element, Plugin_output, Solution, both vectors and
                            // Synopsis are not set here.
                            if (nvt.Element("tags") != null)
                            {
                                // The raw tag string is kept whole as plugin output before
                                // parseTags extracts three keys from it; the one vector string
                                // fills both CVSS vector fields.
                                tempVulnerability.Plugin_output = nvt.Element("tags").Value;
                                string cvssVector = string.Empty;
                                string summary = string.Empty;
                                string solution = string.Empty;
                                parseTags(nvt.Element("tags").Value, out cvssVector, out summary, out solution);
                                tempVulnerability.Solution = solution;
                                tempVulnerability.Cvss_vector = cvssVector;
                                tempVulnerability.Cvss3_vector = cvssVector;
                                tempVulnerability.Synopsis = summary;
                            }
                        }
                        // Called once per result, after all nvt data is gathered, so the host
                        // receives the finished Vulnerability.
                        addVulnerabilityToHost(oHostsResult, tempVulnerability, tempDateIso, hostScanEnded);
                    }
                }
                // Runs only after all results are grouped, because addHostNameToHost can only
                // rename hosts already in the list.
                foreach (XElement host in oOpenVasXMLDoc.Descendants("host").ToList())
                {
                    foreach (XElement detail in host.Elements("detail"))
                    {
                        if (detail.Element("name") != null)
                        {
                            if (detail.Element("name").Value == "hostname")
                            {
                                // The ip child's text is matched against Host_ip, which
                                // addVulnerabilityToHost set from the result's host text.
                                string hostName = detail.Element("value").Value;
                                string hostIp = host.Element("ip").Value;
                                addHostNameToHost(oHostsResult, hostIp, hostName);
                            }
                        }
                    }
                }
            }
            catch (Exception oException)
            {
                Log.log.Error(oException.ToString());
                errorMessage = oException.ToString();
                return null;
            }

            return oHostsResult;
        }
        /// <summary>
        /// Sets the name on every host whose Host_ip equals hostIp; with no match the list is
        /// unchanged and no host is added.
        /// </summary>
        private void addHostNameToHost(List<Host> hosts, string hostIp, string hostName)
        {
            foreach (Host h in hosts)
            {
                if (h.Host_ip == hostIp)
                {
                    h.Host_name = hostName;
                }
            }
        }
        /// <summary>
        /// Groups by exact Host_name: the first matching host receives the vulnerability and the
        /// loop stops; otherwise a new host is created with both name and IP set to the result's
        /// host text and this result's timestamps.
        /// </summary>
        private void addVulnerabilityToHost(List<Host> hosts, Vulnerability vuln, string hostScanStarted, string hostScanEnded)
        {
            bool foundHost = false;
            foreach (Host h in hosts)
            {
                if (h.Host_name == vuln.Host_name)
                {
                    foundHost = true;

                    // On an existing host the scan times are filled only while they equal the
                    // empty string, so the first result that supplies them wins.
                    if (h.Host_scan_started == "")
                    {
                        h.Host_scan_started = hostScanStarted;
                        h.Host_scan_started_iso = hostScanStarted;
                    }
                    if (h.Host_scan_ended == "")
                    {
                        h.Host_scan_ended = hostScanEnded;
                        h.Host_scan_ended_iso = hostScanEnded;
                    }

                    h.AddVulnerability(vuln);
                    break;
                }
            }

            if (!foundHost)
            {
                Host host = new Host();
                host.Host_name = vuln.Host_name;
                host.Host_ip = vuln.Host_name;
                host.Host_scan_started = hostScanStarted;
                host.Host_scan_started_iso = hostScanStarted;
                host.Host_scan_ended = hostScanEnded;
                host.Host_scan_ended_iso = hostScanEnded;
                host.AddVulnerability(vuln);

                hosts.Add(host);
            }
        }
        /// <summary>
        /// Tags are "key=value" pairs separated by '|', and keys are matched case-insensitively.
        /// The value is all the text after the first '=', so a value may itself contain '='.
        /// </summary>
        private void parseTags(string tags, out string cvss_base_vector, out string summary, out string solution)
        {
            cvss_base_vector = string.Empty;
            summary = string.Empty;
            solution = string.Empty;
            string[] splits = tags.Split('|');
            // Later pairs with the same key overwrite earlier ones, unknown keys are ignored, and
            // an absent key leaves its output empty.
            foreach (var tag in splits)
            {
                if (tag.ToLower().StartsWith("cvss_base_vector="))
                {
                    string[] splitTag = tag.Split('=', 2);
                    cvss_base_vector = splitTag[1];
                }
                else if (tag.ToLower().StartsWith("summary="))
                {
                    string[] splitTag = tag.Split('=', 2);
                    summary = splitTag[1];
                }
                else if (tag.ToLower().StartsWith("solution="))
                {
                    string[] splitTag = tag.Split('=', 2);
                    solution = splitTag[1];
                }
            }
        }

        /// <summary>
        /// Text starting with "general" maps to port 0, as in "general/tcp"; otherwise the part
        /// before '/' must be a number. Text with no '/' throws on splitPort[1], as does a
        /// non-numeric port, and either exception ends ParseFile.
        /// </summary>
        private void parsePort(string openVasPortText, out int tempPort, out string tempProtocol)
        {
            string[] splitPort = openVasPortText.Split('/');
            if (splitPort[0] == "general")
            {
                tempPort = 0;
            }
            else
            {
                tempPort = Convert.ToInt32(splitPort[0]);
            }
            tempProtocol = splitPort[1];
        }
        /// <summary>
        /// Maps a CVSS base score to a label and a number where lower means more severe: 0 gives
        /// Informational/4, below 4 Low/3, below 7 Medium/2, below 9 High/1, and 9 or more
        /// Critical/0. Each band's lower bound is inclusive, so 7.0 is High.
        /// </summary>
        private void getSeverityFromCvssBaseScore(decimal cvssBaseScore, out int severityNumber, out string severity)
        {
            severityNumber = 0;
            severity = "Informational";
            if (cvssBaseScore == 0)
            {
                severityNumber = 4;
                severity = "Informational";
                return;
            }
            if (0 < cvssBaseScore && cvssBaseScore < 4)
            {
                severity = "Low";
                severityNumber = 3;
                return;
            }
            if (4 <= cvssBaseScore && cvssBaseScore < 7)
            {
                severity = "Medium";
                severityNumber = 2;
                return;
            }
            if (7 <= cvssBaseScore && cvssBaseScore < 9)
            {
                severity = "High";
                severityNumber = 1;
                return;
            }
            if (9 <= cvssBaseScore)
            {
                severity = "Critical";
                severityNumber = 0;
                return;
            }
        }
    }
}
