/*
 * Reads a Nessus v2 XML scan export and builds a list of Host objects, each carrying one
 * Vulnerability per ReportItem, with flags that drop items of chosen severity levels. ImportFile
 * takes the path on each call, checks for the NessusClientData_v2 tag, stores the path in
 * _filePathToLoad and hands the ReportHost elements to parseXmlHostElements, which reads that
 * field as each item's source path. parseNessusFile instead loads the path given to the
 * constructor and does the same mapping inline, requiring more attributes and returning the hosts
 * gathered so far when it fails. Both strip XML namespaces first so plain element names match.
 */
using DrateZa.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrateZa.Parsers
{
    /// <summary>
    /// The two entry points share no parsed data, only the instance fields. ImportFile works with
    /// the parameterless constructor, and parseNessusFile needs the one-argument constructor. An
    /// instance used for several imports keeps the last imported path in _filePathToLoad until the
    /// next ImportFile call overwrites it.
    /// </summary>
    public class NessusParser
    {
        /// <summary>
        /// Set only by the one-argument constructor and read only by parseNessusFile. With the
        /// parameterless constructor it stays null, XDocument.Load then throws, and parseNessusFile
        /// returns an empty list with errorMessage set.
        /// </summary>
        private string xmlFileName;
        /// <summary>
        /// Written by ImportFile after the v2 marker check and read by parseXmlHostElements as
        /// every Vulnerability's Source_path, so it must be assigned before that method runs.
        /// </summary>
        private string _filePathToLoad;

        /// <summary>
        /// Stores the file that parseNessusFile will load. Nothing is read or checked here, so a
        /// bad path only shows up when parseNessusFile runs.
        /// </summary>
        public NessusParser(string xmlFileName)
        {
            this.xmlFileName = xmlFileName;
        }

        /// <summary>
        /// Leaves xmlFileName null. Use this constructor with ImportFile, which takes its path per
        /// call.
        /// </summary>
        public NessusParser()
        {
        }

        /// <summary>
        /// Returns null in two cases: when the file lacks the v2 marker, with errorMessage
        /// explaining why, and when any exception occurs, with the message only logged. Each
        /// include flag defaults to true, and setting one to false drops every ReportItem of that
        /// severity level.
        /// </summary>
        public List<Host> ImportFile(string filePathToLoad, out string errorMessage, bool includeFilterInformational = true, bool includeFilterLow = true, bool includeFilterMedium = true,
                bool includeFilterHigh = true, bool includeFilterCritical = true)
        {
            // An out parameter must be assigned on every path. It stays empty on success and on
            // the exception path, so callers can only tell a failure from a success by the null
            // result.
            errorMessage = string.Empty;

            try
            {
                List<Host> hosts = new List<Host>();

                // The whole file is read as text only for the marker test, and XDocument.Load
                // reads it again below. The test is a literal substring match: the opening tag
                // must appear exactly as written, with no attributes, and it may appear anywhere
                // in the text.
                string fileContents = System.IO.File.ReadAllText(filePathToLoad);

                if (!fileContents.Contains("<NessusClientData_v2>"))
                {
                    // Not a Nessus v2 file
                    errorMessage = "Error, the file is not a Nessus v2 file (element: NessusClientData_v2, is missing from file";
                    // Null, not an empty list, signals a rejected file.
                    return null;
                }

                // Must be set before parseXmlHostElements runs, because that method stamps this
                // value on every Vulnerability it builds.
                _filePathToLoad = filePathToLoad;

                XDocument nessusXml = XDocument.Load(filePathToLoad);

                // The lookups below use names with no namespace, such as "Report" and
                // "ReportHost", so namespaces have to be stripped before those lookups run.
                removeNamespaces(nessusXml);

                string reportName = string.Empty;

                // Each pass overwrites reportName, so the last Report element's name wins. It is
                // null if that element has no name attribute, and it stays empty when there is no
                // Report element. Every host gets this one name, whichever Report it sits under.
                foreach (XElement report in nessusXml.Descendants("Report"))
                {
                    reportName = report.Attribute("name")?.Value;
                }

                // Collects ReportHost elements at any depth, across all Report elements, in
                // document order.
                List<XElement> hostResults = nessusXml.Descendants("ReportHost").ToList();

                // The bool result is not checked. On failure the out list is null, and that null
                // is what ImportFile returns. The list created at the top of the try block is
                // replaced here in either case.
                parseXmlHostElements(hostResults, out hosts, reportName, includeFilterInformational, includeFilterLow,
                            includeFilterMedium, includeFilterHigh, includeFilterCritical);

                return hosts;
            }
            catch (Exception ex)
            {
                // Reached on I/O or XML load errors. Errors inside host parsing are caught by
                // parseXmlHostElements and never get here.
                Log.log.Error(ex.Message);
                Log.log.Error(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Fills hosts and returns true. If any exception occurs while reading any host, it sets
        /// hosts to null and returns false, so one malformed item discards every host parsed so
        /// far. Reads _filePathToLoad, so ImportFile must have set it first.
        /// </summary>
        private bool parseXmlHostElements(List<XElement> xmlHostElements, out List<Host> hosts, string reportName, bool includeFilterInformational = true, bool includeFilterLow = true,
                    bool includeFilterMedium = true, bool includeFilterHigh = true, bool includeFilterCritical = true)
        {
            try
            {
                // The out list is assigned first. The catch block replaces it with null.
                hosts = new List<Host>();

                foreach (XElement host in xmlHostElements)
                {
                    Host hostTemp = new Host();

                    // Null when the ReportHost has no HostProperties child. The check further down
                    // relies on this null.
                    IEnumerable<XElement> hostProperties = host.Element("HostProperties")?.Elements("tag");

                    hostTemp.Report_name = reportName;
                    // The name attribute is only the starting value. A hostname tag below replaces
                    // it, and that final value is the one copied onto each vulnerability.
                    hostTemp.Host_name = host.Attribute("name")?.Value;
                    // The tag loop, the whole ReportItem loop and hosts.Add are all inside this
                    // block. A ReportHost with no HostProperties element therefore adds neither
                    // the host nor any of its items.
                    if (hostProperties != null)
                    {
                        // Tag names are compared after ToLower, so "HOST-IP" and "host-ip" both
                        // match. A tag with no name attribute makes the whole ?. chain null and
                        // matches nothing. If a tag name repeats, the later tag's value wins.
                        foreach (var tag in hostProperties)
                        {
                            if (tag.Attribute("name")?.Value.ToLower() == "hostname")
                            {
                                hostTemp.Host_name = tag.Value;
                            }

                            if (tag.Attribute("name")?.Value.ToLower() == "host_end")
                            {
                                hostTemp.Host_scan_ended = tag.Value;
                            }

                            if (tag.Attribute("name")?.Value.ToLower() == "host_start")
                            {
                                hostTemp.Host_scan_started = tag.Value;
                            }

                            if (tag.Attribute("name")?.Value.ToLower() == "system-type")
                            {
                                hostTemp.System_type = tag.Value;
                            }

                            if (tag.Attribute("name")?.Value.ToLower() == "operating-system")
                            {
                                hostTemp.Operating_system = tag.Value;
                            }

                            if (tag.Attribute("name")?.Value.ToLower() == "netbios-name")
                            {
                                hostTemp.Netbios = tag.Value;
                            }

                            if (tag.Attribute("name")?.Value.ToLower() == "host-ip")
                            {
                                hostTemp.Host_ip = tag.Value;
                            }

                            if (tag.Attribute("name")?.Value.ToLower() == "mac-address")
                            {
                                hostTemp.Mac_address = tag.Value;
                            }

                            if (tag.Attribute("name")?.Value.ToLower() == "host-fqdn")
                            {
                                hostTemp.Fqdn = tag.Value;
                            }

                        }
                            // Runs after the tag loop, so hostTemp.Host_name is already final when
                            // each item copies it.
                            foreach (var reportItem in host.Elements("ReportItem"))
                            {
                                Vulnerability vuln = new Vulnerability();

                                // Null when the attribute is absent.
                                vuln.Severity = reportItem.Attribute("severity")?.Value;

                                // Only the exact strings "0" to "4" can be filtered out. A null or
                                // any other value passes every filter and is kept.
                                if (vuln.Severity == "0" && !includeFilterInformational)
                                {
                                    continue;
                                }
                                if (vuln.Severity == "1" && !includeFilterLow)
                                {
                                    continue;
                                }
                                if (vuln.Severity == "2" && !includeFilterMedium)
                                {
                                    continue;
                                }
                                if (vuln.Severity == "3" && !includeFilterHigh)
                                {
                                    continue;
                                }
                                if (vuln.Severity == "4" && !includeFilterCritical)
                                {
                                    continue;
                                }

                                // The tool name is fixed, and the path comes from the field set by
                                // ImportFile.
                                vuln.Source_tool = "Nessus";
                                vuln.Source_path = _filePathToLoad;

                                // Convert.ToInt32 of a null string returns 0, so an item without a
                                // port attribute gets port 0. Non-numeric text throws, which ends
                                // the whole parse through the catch below.
                                vuln.Port = Convert.ToInt32(reportItem.Attribute("port")?.Value);
                                vuln.Service_name = reportItem.Attribute("svc_name")?.Value;
                                vuln.Protocol = reportItem.Attribute("protocol")?.Value;
                                // Converts the numeric level to a label and reverses the order:
                                // Critical becomes 0, High 1, Medium 2, Low 3 and Informational 4.
                                // An ascending sort on Severity_number therefore lists Critical
                                // first. An unmatched severity keeps its raw text, and
                                // Severity_number is not set.
                                if (vuln.Severity == "0")
                                {
                                    vuln.Severity = "Informational";
                                    vuln.Severity_number = 4;
                                }
                                else if (vuln.Severity == "1")
                                {
                                    vuln.Severity = "Low";
                                    vuln.Severity_number = 3;
                                }
                                else if (vuln.Severity == "2")
                                {
                                    vuln.Severity = "Medium";
                                    vuln.Severity_number = 2;
                                }
                                else if (vuln.Severity == "3")
                                {
                                    vuln.Severity = "High";
                                    vuln.Severity_number = 1;
                                }
                                else if (vuln.Severity == "4")
                                {
                                    vuln.Severity = "Critical";
                                    vuln.Severity_number = 0;
                                }

                                // Absent attributes and elements give null here, because this
                                // method uses ?.Value throughout.
                                vuln.Plugin_id = reportItem.Attribute("pluginID")?.Value;
                                vuln.Plugin_name = reportItem.Attribute("pluginName")?.Value;
                                vuln.Plugin_family = reportItem.Attribute("pluginFamily")?.Value;
                                vuln.Vulnerability_publication_date = reportItem.Element("vuln_publication_date")?.Value;

                                // The solution text may contain nested markup. The steps below
                                // flatten it into a list of elements and join their converted text
                                // line by line.
                                if(reportItem.Element("solution") != null)
                                {
                                    string solutionText = string.Empty;

                                    // A pre-order list of every element nested under solution, at
                                    // any depth. The list stays valid after the elements are
                                    // moved.
                                    List<XElement> descendants = reportItem.Element("solution").Descendants().ToList();
                                    // Detaches every element that is a child of another listed
                                    // element, so each element keeps only its attributes and text,
                                    // with no child elements. For example, in <p>Update
                                    // <b>now</b></p>, b is removed from p.
                                    foreach (XElement element in descendants.Elements().ToList())
                                    {
                                        element.Remove();
                                    }

                                    // The list still holds the detached elements, so this is true
                                    // whenever solution had any child element at all.
                                    if(descendants.Any())
                                    {
                                        // Makes the flattened elements the only children of
                                        // solution, in document order. Text that sat directly in
                                        // solution, outside any child element, is replaced along
                                        // with the old children. In the earlier example solution
                                        // now holds <p>Update </p> followed by <b>now</b>.
                                        reportItem.Element("solution").ReplaceNodes(descendants);
                                        // Each element's markup is passed through
                                        // HtmlToText.ConvertHtml, and the results are joined with
                                        // Environment.NewLine. The first result starts the string,
                                        // so no newline comes before it.
                                        foreach (XElement element in reportItem.Element("solution").Elements())
                                        {
                                            if (solutionText == string.Empty)
                                            {
                                                solutionText = HtmlToText.ConvertHtml(element.ToString());
                                            }
                                            else
                                            {
                                                solutionText = solutionText + Environment.NewLine + HtmlToText.ConvertHtml(element.ToString());
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no child elements, the plain text content is used
                                        // as it stands.
                                        solutionText = reportItem.Element("solution").Value;
                                    }                                    
                                    vuln.Solution = solutionText;
                                }

                                vuln.Risk_factor = reportItem.Element("risk_factor")?.Value;
                                vuln.Description = reportItem.Element("description")?.Value;
                                vuln.In_the_news = reportItem.Element("in_the_news")?.Value;
                                vuln.Cpe = reportItem.Element("cpe")?.Value;
                                vuln.Plugin_publication_date = reportItem.Element("plugin_publication_date")?.Value;
                                vuln.Cvss_vector = reportItem.Element("cvss_vector")?.Value;
                                vuln.Cvss3_vector = reportItem.Element("cvss3_vector")?.Value;
                                vuln.Synopsis = reportItem.Element("synopsis")?.Value;
                                vuln.Plugin_type = reportItem.Element("plugin_type")?.Value;
                                vuln.Patch_publication_date = reportItem.Element("patch_publication_date")?.Value;
                                vuln.Plugin_modification_date = reportItem.Element("plugin_modification_date")?.Value;
                                vuln.Stig_severity = reportItem.Element("stig_severity")?.Value;
                                // Convert.ToDecimal returns 0 for a null string, so an absent
                                // score becomes 0. Invariant culture makes "7.5" parse with a dot
                                // on any machine locale. An element that is present but empty or
                                // non-numeric throws and aborts the whole parse.
                                vuln.Cvss_base_score = Convert.ToDecimal(reportItem.Element("cvss_base_score")?.Value, System.Globalization.CultureInfo.InvariantCulture);
                                vuln.Cvss3_base_score = Convert.ToDecimal(reportItem.Element("cvss3_base_score")?.Value, System.Globalization.CultureInfo.InvariantCulture);
                                vuln.Cvss_temporal_score = Convert.ToDecimal(reportItem.Element("cvss_temporal_score")?.Value, System.Globalization.CultureInfo.InvariantCulture);
                                vuln.Cvss3_temporal_score = Convert.ToDecimal(reportItem.Element("cvss3_temporal_score")?.Value, System.Globalization.CultureInfo.InvariantCulture);

                                // Joins all cve values with Environment.NewLine. For example, "A"
                                // and "B" give "A" newline "B". The null check makes the join
                                // start from an empty string. An empty first value leaves the
                                // string empty, so the next value is then treated as the first.
                                if (reportItem.Element("cve") != null)
                                {
                                    if (vuln.Cve_numbers == null)
                                    {
                                        vuln.Cve_numbers = string.Empty;
                                    }
                                    foreach (XElement element in reportItem.Elements("cve"))
                                    {
                                        if (vuln.Cve_numbers == string.Empty)
                                        {
                                            vuln.Cve_numbers = element.Value;
                                        }
                                        else
                                        {
                                            vuln.Cve_numbers = vuln.Cve_numbers + Environment.NewLine + element.Value;
                                        }
                                    }
                                }

                                // Same join as the cve list, applied to the osvdb elements.
                                if (reportItem.Element("osvdb") != null)
                                {
                                    if (vuln.Osvdb_numbers == null)
                                    {
                                        vuln.Osvdb_numbers = string.Empty;
                                    }
                                    foreach (XElement element in reportItem.Elements("osvdb"))
                                    {
                                        if (vuln.Osvdb_numbers == string.Empty)
                                        {
                                            vuln.Osvdb_numbers = element.Value;
                                        }
                                        else
                                        {
                                            vuln.Osvdb_numbers = vuln.Osvdb_numbers + Environment.NewLine + element.Value;
                                        }
                                    }
                                }

                                // Same join as the cve list, applied to the bid elements.
                                if (reportItem.Element("bid") != null)
                                {
                                    if (vuln.Bid_numbers == null)
                                    {
                                        vuln.Bid_numbers = string.Empty;
                                    }
                                    foreach (XElement element in reportItem.Elements("bid"))
                                    {
                                        if (vuln.Bid_numbers == string.Empty)
                                        {
                                            vuln.Bid_numbers = element.Value;
                                        }
                                        else
                                        {
                                            vuln.Bid_numbers = vuln.Bid_numbers + Environment.NewLine + element.Value;
                                        }
                                    }
                                }

                                vuln.Plugin_version = reportItem.Element("plugin_version")?.Value;
                                vuln.Exploit_available = reportItem.Element("exploit_available")?.Value;
                                vuln.Exploited_by_nessus = reportItem.Element("exploited_by_nessus")?.Value;
                                vuln.Exploit_framework_metasploit = reportItem.Element("exploit_framework_metasploit")?.Value;
                                vuln.Exploitability_ease = reportItem.Element("exploitability_ease")?.Value;
                                vuln.Metasploit_name = reportItem.Element("metasploit_name")?.Value;
                                // The ?. short-circuits Trim as well, so an absent element gives
                                // null instead of throwing. Only plugin_output and compliance-info
                                // are trimmed.
                                vuln.Plugin_output = reportItem.Element("plugin_output")?.Value.Trim();
                                vuln.See_also = reportItem.Element("see_also")?.Value;
                                vuln.Exploit_framework_canvas = reportItem.Element("exploit_framework_canvas")?.Value;
                                vuln.Canvas_package = reportItem.Element("canvas_package")?.Value;
                                vuln.Compliance_info = reportItem.Element("compliance-info")?.Value.Trim();
                                vuln.Compliance_result = reportItem.Element("compliance-result")?.Value;
                                vuln.Compliance_actual_value = reportItem.Element("compliance-actual-value")?.Value;
                                vuln.Compliance_check_id = reportItem.Element("compliance-check-id")?.Value;
                                vuln.Compliance_audit_file = reportItem.Element("compliance-audit-file")?.Value;
                                vuln.Compliance_check_name = reportItem.Element("compliance-check-name")?.Value;
                                vuln.Compliance_policy_value = reportItem.Element("compliance-policy-value")?.Value;

                                // Copied after the tag loop, so it is the hostname tag value when
                                // one exists and the ReportHost name attribute otherwise.
                                vuln.Host_name = hostTemp.Host_name;
                                hostTemp.AddVulnerability(vuln);
                            }

                        // The host is added even if filtering removed every one of its items.
                        hosts.Add(hostTemp);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Logs the message and the full exception with its stack trace.
                Log.log.Error(ex.Message);
                Log.log.Error(ex.ToString());
                // Any host built before the failure is dropped, and callers get null.
                hosts = null;
                return false;
            }
        }

        /// <summary>
        /// Used by both entry points right after loading, before any name-based lookup. It changes
        /// the loaded document in place.
        /// </summary>
        private static void removeNamespaces(XDocument document)
        {
            // XDocument.Descendants includes the root element. The query is lazy and is enumerated
            // once for the attributes and again for the renaming.
            var elements = document.Descendants();
            // Deletes xmlns declaration attributes only. Other attributes, including prefixed
            // ones, keep their names.
            elements.Attributes().Where(a => a.IsNamespaceDeclaration).Remove();
            // Renames each element to its local name, so calls such as Element("solution") with no
            // namespace find it.
            foreach (var element in elements)
                element.Name = element.Name.LocalName;
        }



        /// <summary>
        /// Parses the file given to the constructor, with no v2 marker check. Unlike ImportFile, it
        /// reads many attributes without null checks, and on any exception it sets errorMessage and
        /// still returns a list. That list holds the hosts finished before the failure, and is
        /// empty if the load itself failed.
        /// </summary>
        public List<Host> parseNessusFile(out string errorMessage, bool includeFilterInformational = true, bool includeFilterLow = true, bool includeFilterMedium = true,
                bool includeFilterHigh = true, bool includeFilterCritical = true)
        {
            errorMessage = string.Empty;
            // Created before the try block so the catch block can return whatever has been
            // collected.
            List<Host> hosts = new List<Host>();

            try
            {
                XDocument nessusXml = XDocument.Load(xmlFileName);

                removeNamespaces(nessusXml);

                string reportName = string.Empty;

                foreach (XElement report in nessusXml.Descendants("Report"))
                {
                    // There is no null check here. A Report element without a name attribute
                    // throws, and the result is an empty list.
                    reportName = report.Attribute("name").Value;
                }

                List<XElement> hostResults = nessusXml.Descendants("ReportHost").ToList();

                foreach (XElement host in hostResults)
                {
                    Host hostTemp = new Host();
                    // HostProperties is required. A ReportHost without it throws and ends the
                    // parse, and only the hosts already added are returned.
                    var tags = host.Element("HostProperties").Elements("tag");

                    hostTemp.Report_name = reportName;
                    // The name attribute is required, and a hostname tag below can replace it.
                    hostTemp.Host_name = host.Attribute("name").Value;
                    foreach (var tag in tags)
                    {
                        // Each tag must have a name attribute, or this comparison throws.
                        if (tag.Attribute("name").Value.ToLower() == "hostname")
                        {
                            hostTemp.Host_name = tag.Value;
                        }

                        if (tag.Attribute("name").Value.ToLower() == "host_end")
                        {
                            hostTemp.Host_scan_ended = tag.Value;
                        }

                        if (tag.Attribute("name").Value.ToLower() == "host_start")
                        {
                            hostTemp.Host_scan_started = tag.Value;
                        }

                        if (tag.Attribute("name").Value.ToLower() == "system-type")
                        {
                            hostTemp.System_type = tag.Value;
                        }

                        if (tag.Attribute("name").Value.ToLower() == "operating-system")
                        {
                            hostTemp.Operating_system = tag.Value;
                        }

                        if (tag.Attribute("name").Value.ToLower() == "netbios-name")
                        {
                            hostTemp.Netbios = tag.Value;
                        }

                        if (tag.Attribute("name").Value.ToLower() == "host-ip")
                        {
                            hostTemp.Host_ip = tag.Value;
                        }

                        if (tag.Attribute("name").Value.ToLower() == "mac-address")
                        {
                            hostTemp.Mac_address = tag.Value;
                        }

                        if (tag.Attribute("name").Value.ToLower() == "host-fqdn")
                        {
                            hostTemp.Fqdn = tag.Value;
                        }

                    }
                        // Unlike parseXmlHostElements, this loop runs for every host that gets
                        // this far, because a missing HostProperties has already thrown.
                        foreach (var reportItem in host.Elements("ReportItem"))
                        {
                            Vulnerability vuln = new Vulnerability();

                            // A missing severity defaults to "0", so the item is treated as
                            // Informational and the Informational flag decides whether it is kept.
                            if (reportItem.Attribute("severity") != null)
                            {
                                vuln.Severity = reportItem.Attribute("severity").Value;
                            }
                            else
                            {
                                vuln.Severity = "0";
                            }

                            if (vuln.Severity == "0" && !includeFilterInformational)
                            {
                                continue;
                            }
                            if (vuln.Severity == "1" && !includeFilterLow)
                            {
                                continue;
                            }
                            if (vuln.Severity == "2" && !includeFilterMedium)
                            {
                                continue;
                            }
                            if (vuln.Severity == "3" && !includeFilterHigh)
                            {
                                continue;
                            }
                            if (vuln.Severity == "4" && !includeFilterCritical)
                            {
                                continue;
                            }

                            vuln.Source_tool = "Nessus";
                            // Uses the constructor path, not _filePathToLoad.
                            vuln.Source_path = xmlFileName;

                            // port, svc_name and protocol are required here. A missing one throws
                            // NullReferenceException, and a non-numeric port throws
                            // FormatException. Either one ends the parse through the catch below.
                            vuln.Port = Convert.ToInt32(reportItem.Attribute("port").Value);
                            vuln.Service_name = reportItem.Attribute("svc_name").Value;
                            vuln.Protocol = reportItem.Attribute("protocol").Value;
                            // Same mapping as in parseXmlHostElements: Critical 0 through
                            // Informational 4, lower meaning more severe.
                            if (vuln.Severity == "0")
                            {
                                vuln.Severity = "Informational";
                                vuln.Severity_number = 4;
                            }
                            else if (vuln.Severity == "1")
                            {
                                vuln.Severity = "Low";
                                vuln.Severity_number = 3;
                            }
                            else if (vuln.Severity == "2")
                            {
                                vuln.Severity = "Medium";
                                vuln.Severity_number = 2;
                            }
                            else if (vuln.Severity == "3")
                            {
                                vuln.Severity = "High";
                                vuln.Severity_number = 1;
                            }
                            else if (vuln.Severity == "4")
                            {
                                vuln.Severity = "Critical";
                                vuln.Severity_number = 0;
                            }

                            // pluginID and pluginName are required, while pluginFamily is
                            // optional.
                            vuln.Plugin_id = reportItem.Attribute("pluginID").Value;
                            vuln.Plugin_name = reportItem.Attribute("pluginName").Value;
                            if (reportItem.Attribute("pluginFamily") != null)
                            {
                                vuln.Plugin_family = reportItem.Attribute("pluginFamily").Value;
                            }
                            // Optional elements are assigned only when present. An absent element
                            // leaves the property at the Vulnerability's initial value, whereas
                            // parseXmlHostElements writes null, or 0 for the scores.
                            if (reportItem.Element("vuln_publication_date") != null)
                            {
                                vuln.Vulnerability_publication_date = reportItem.Element("vuln_publication_date").Value;
                            }
                            // Same flattening as in parseXmlHostElements: nested elements become a
                            // flat list of siblings, and their converted text is joined with
                            // newlines.
                            if (reportItem.Element("solution") != null)
                            {
                                string solutionText = string.Empty;

                                List<XElement> descendants = reportItem.Element("solution").Descendants().ToList();
                                foreach (XElement element in descendants.Elements().ToList())
                                {
                                    element.Remove();
                                }

                                if (descendants.Count() > 0)
                                {
                                    reportItem.Element("solution").ReplaceNodes(descendants);
                                    foreach (XElement element in reportItem.Element("solution").Elements())
                                    {
                                        if (solutionText == string.Empty)
                                        {
                                            solutionText = HtmlToText.ConvertHtml(element.ToString());
                                        }
                                        else
                                        {
                                            solutionText = solutionText + Environment.NewLine + HtmlToText.ConvertHtml(element.ToString());
                                        }
                                    }
                                }
                                else
                                {
                                    solutionText = reportItem.Element("solution").Value;
                                }
                                vuln.Solution = solutionText;
                            }
                            if (reportItem.Element("risk_factor") != null)
                            {
                                vuln.Risk_factor = reportItem.Element("risk_factor").Value;
                            }
                            if (reportItem.Element("description") != null)
                            {
                                vuln.Description = reportItem.Element("description").Value;
                            }
                            if (reportItem.Element("in_the_news") != null)
                            {
                                vuln.In_the_news = reportItem.Element("in_the_news").Value;
                            }

                            if (reportItem.Element("cpe") != null)
                            {
                                vuln.Cpe = reportItem.Element("cpe").Value;
                            }

                            if (reportItem.Element("plugin_publication_date") != null)
                            {
                                vuln.Plugin_publication_date = reportItem.Element("plugin_publication_date").Value;
                            }

                            if (reportItem.Element("cvss_vector") != null)
                            {
                                vuln.Cvss_vector = reportItem.Element("cvss_vector").Value;
                            }

                            if (reportItem.Element("cvss3_vector") != null)
                            {
                                vuln.Cvss3_vector = reportItem.Element("cvss3_vector").Value;
                            }

                            if (reportItem.Element("synopsis") != null)
                            {
                                vuln.Synopsis = reportItem.Element("synopsis").Value;
                            }

                            if (reportItem.Element("plugin_type") != null)
                            {
                                vuln.Plugin_type = reportItem.Element("plugin_type").Value;
                            }

                            if (reportItem.Element("patch_publication_date") != null)
                            {
                                vuln.Patch_publication_date = reportItem.Element("patch_publication_date").Value;
                            }

                            if (reportItem.Element("plugin_modification_date") != null)
                            {
                                vuln.Plugin_modification_date = reportItem.Element("plugin_modification_date").Value;
                            }

                            if (reportItem.Element("stig_severity") != null)
                            {
                                vuln.Stig_severity = reportItem.Element("stig_severity").Value;
                            }

                            // An element that is present must hold a number. Empty or non-numeric
                            // text throws and stops the parse.
                            if (reportItem.Element("cvss_base_score") != null)
                            {
                                vuln.Cvss_base_score = Convert.ToDecimal(reportItem.Element("cvss_base_score").Value, System.Globalization.CultureInfo.InvariantCulture);
                            }

                            if (reportItem.Element("cvss3_base_score") != null)
                            {
                                vuln.Cvss3_base_score = Convert.ToDecimal(reportItem.Element("cvss3_base_score").Value, System.Globalization.CultureInfo.InvariantCulture);
                            }

                            if (reportItem.Element("cvss_temporal_score") != null)
                            {
                                vuln.Cvss_temporal_score = Convert.ToDecimal(reportItem.Element("cvss_temporal_score").Value, System.Globalization.CultureInfo.InvariantCulture);
                            }

                            if (reportItem.Element("cvss3_temporal_score") != null)
                            {
                                vuln.Cvss3_temporal_score = Convert.ToDecimal(reportItem.Element("cvss3_temporal_score").Value, System.Globalization.CultureInfo.InvariantCulture);
                            }

                            // Joins the cve values with Environment.NewLine in document order, as
                            // in parseXmlHostElements.
                            if (reportItem.Element("cve") != null)
                            {
                                if (vuln.Cve_numbers == null)
                                {
                                    vuln.Cve_numbers = string.Empty;
                                }
                                foreach (XElement element in reportItem.Elements("cve"))
                                {
                                    if (vuln.Cve_numbers == string.Empty)
                                    {
                                        vuln.Cve_numbers = element.Value;
                                    }
                                    else
                                    {
                                        vuln.Cve_numbers = vuln.Cve_numbers + Environment.NewLine + element.Value;
                                    }
                                }
                            }

                            // Joins the osvdb values with Environment.NewLine.
                            if (reportItem.Element("osvdb") != null)
                            {
                                if (vuln.Osvdb_numbers == null)
                                {
                                    vuln.Osvdb_numbers = string.Empty;
                                }
                                foreach (XElement element in reportItem.Elements("osvdb"))
                                {
                                    if (vuln.Osvdb_numbers == string.Empty)
                                    {
                                        vuln.Osvdb_numbers = element.Value;
                                    }
                                    else
                                    {
                                        vuln.Osvdb_numbers = vuln.Osvdb_numbers + Environment.NewLine + element.Value;
                                    }
                                }
                            }

                            // Joins the bid values with Environment.NewLine.
                            if (reportItem.Element("bid") != null)
                            {
                                if (vuln.Bid_numbers == null)
                                {
                                    vuln.Bid_numbers = string.Empty;
                                }
                                foreach (XElement element in reportItem.Elements("bid"))
                                {
                                    if (vuln.Bid_numbers == string.Empty)
                                    {
                                        vuln.Bid_numbers = element.Value;
                                    }
                                    else
                                    {
                                        vuln.Bid_numbers = vuln.Bid_numbers + Environment.NewLine + element.Value;
                                    }
                                }
                            }

                            if (reportItem.Element("plugin_version") != null)
                            {
                                vuln.Plugin_version = reportItem.Element("plugin_version").Value;
                            }

                            if (reportItem.Element("exploit_available") != null)
                            {
                                vuln.Exploit_available = reportItem.Element("exploit_available").Value;
                            }

                            if (reportItem.Element("exploited_by_nessus") != null)
                            {
                                vuln.Exploited_by_nessus = reportItem.Element("exploited_by_nessus").Value;
                            }

                            if (reportItem.Element("exploit_framework_metasploit") != null)
                            {
                                vuln.Exploit_framework_metasploit = reportItem.Element("exploit_framework_metasploit").Value;
                            }

                            if (reportItem.Element("exploitability_ease") != null)
                            {
                                vuln.Exploitability_ease = reportItem.Element("exploitability_ease").Value;
                            }

                            if (reportItem.Element("metasploit_name") != null)
                            {
                                vuln.Metasploit_name = reportItem.Element("metasploit_name").Value;
                            }

                            // Trimmed like compliance-info, while the other text fields are kept
                            // as they are.
                            if (reportItem.Element("plugin_output") != null)
                            {
                                vuln.Plugin_output = reportItem.Element("plugin_output").Value.Trim();
                            }

                            if (reportItem.Element("see_also") != null)
                            {
                                vuln.See_also = reportItem.Element("see_also").Value;
                            }

                            if (reportItem.Element("exploit_framework_canvas") != null)
                            {
                                vuln.Exploit_framework_canvas = reportItem.Element("exploit_framework_canvas").Value;
                            }

                            if (reportItem.Element("canvas_package") != null)
                            {
                                vuln.Canvas_package = reportItem.Element("canvas_package").Value;
                            }

                            if (reportItem.Element("compliance-info") != null)
                            {
                                vuln.Compliance_info = reportItem.Element("compliance-info").Value.Trim();
                            }

                            if (reportItem.Element("compliance-result") != null)
                            {
                                vuln.Compliance_result = reportItem.Element("compliance-result").Value;
                            }

                            if (reportItem.Element("compliance-actual-value") != null)
                            {
                                vuln.Compliance_actual_value = reportItem.Element("compliance-actual-value").Value;
                            }

                            if (reportItem.Element("compliance-check-id") != null)
                            {
                                vuln.Compliance_check_id = reportItem.Element("compliance-check-id").Value;
                            }

                            if (reportItem.Element("compliance-audit-file") != null)
                            {
                                vuln.Compliance_audit_file = reportItem.Element("compliance-audit-file").Value;
                            }

                            if (reportItem.Element("compliance-check-name") != null)
                            {
                                vuln.Compliance_check_name = reportItem.Element("compliance-check-name").Value;
                            }

                            if (reportItem.Element("compliance-policy-value") != null)
                            {
                                vuln.Compliance_policy_value = reportItem.Element("compliance-policy-value").Value;
                            }

                            // Applies when a synopsis element exists but has no text. A null
                            // Synopsis does not match this test and stays null.
                            if (vuln.Synopsis == string.Empty)
                            {
                                vuln.Synopsis = vuln.Plugin_name;
                            }

                            // Copied after all tags have been read, so a hostname tag takes
                            // precedence.
                            vuln.Host_name = hostTemp.Host_name;
                            hostTemp.AddVulnerability(vuln);
                        }

                    // Added only after all of its items are built. A host whose items throw is
                    // never added.
                    hosts.Add(hostTemp);
                }

                return hosts;
            }
            catch (Exception ex)
            {
                // Unlike ImportFile, the error message goes back to the caller as well as to the
                // log.
                errorMessage = ex.Message;
                Log.log.Error(ex.Message);
                Log.log.Error(ex.ToString());
                // Returns the partial list. For example, if the third host's fields throw, the
                // result holds the first two hosts, not null.
                return hosts;
            }
        }
    }
}
