/*
 * Reads an XML scan export from disk and turns each issue element into a Vulnerability grouped
 * under a Host. ImportFile loads the document and calls RemoveNamespaces so that plain local names
 * such as "issue" match. It then reads each issue's optional children into strings, passing HTML
 * fields through HtmlToText and decoding the request and response with convertFromBase64. Issues
 * on the same IP share one Host in the growing result list. Any exception ends the whole import:
 * it is logged, errorMessage is set and null is returned instead of a partial list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using DrateZa.Helpers;

namespace DrateZa.Parsers
{
    /// <summary>
    /// Holds no fields, so all work happens inside ImportFile and one instance can import several
    /// files in turn.
    /// </summary>
    public class BurpParser
    {
        public BurpParser()
        {

        }

        //Strips namespace declarations and prefixes, e.g. xmlns:x="https://portswigger.net/burp/extender/api/ns/2019_3"
        static void RemoveNamespaces(XDocument document)
        {
            // Descendants of the document includes the root element, so the root's declarations
            // and name are handled too.
            IEnumerable<XElement> elements = document.Descendants();
            // Removing the xmlns attributes alone leaves element names in their namespace; the
            // rename loop below is what lets Element("issue") style lookups match.
            elements.Attributes().Where(a => a.IsNamespaceDeclaration).Remove();
            foreach (var e in elements)
            {
                // The string converts to an XName with no namespace, e.g. {ns}issue becomes issue;
                // attribute names are not touched.
                e.Name = e.Name.LocalName;
            }
        }

        private static string convertFromBase64(string base64)
        {
            // Invalid base64 throws FormatException here, which aborts the entire import through
            // ImportFile's catch rather than skipping one issue.
            byte[] decbuff = Convert.FromBase64String(base64);
            return System.Text.Encoding.UTF8.GetString(decbuff);
        }

        /// <summary>
        /// Import a file
        /// </summary>
        /// <param name="filePathToLoad">File path as a string</param>
        /// <returns>The hosts with their vulnerabilities, or null on error</returns>
        public List<Host> ImportFile(string filePathToLoad, out string errorMessage)
        {
            // Assigned before the try so the out parameter is set on every path; it stays empty
            // unless the catch runs.
            errorMessage = string.Empty;
            List<Host> hosts = new List<Host>();

            try
            {

                // A missing file or malformed XML throws here and lands in the catch.
                var xdoc = XDocument.Load(filePathToLoad);
                RemoveNamespaces(xdoc);

                // Matches issue elements at any depth, not only direct children of the root;
                // ToList takes a snapshot before the loop starts.
                foreach (var issue in xdoc.Descendants("issue").ToList())
                {
                    //Find the main properties within the issue
                    string xserialNumber = string.Empty;
                    string xtype = string.Empty;
                    string xname = string.Empty;
                    string xhost = string.Empty;
                    string targetIp = string.Empty;
                    string xpath = string.Empty;
                    string xlocation = string.Empty;
                    string xseverity = string.Empty;
                    string xconfidence = string.Empty;
                    string xissueBackground = string.Empty;
                    string xremediationBackground = string.Empty;
                    string xreferences = string.Empty;
                    string xissueDetail = string.Empty;
                    string xremediationDetail = string.Empty;
                    string xrequest = string.Empty;
                    string xresponse = string.Empty;

                    // Each field falls back to the empty string when its child is absent; Element
                    // returns only the first matching child.
                    if (issue.Element("serialNumber") != null)
                    {
                        xserialNumber = issue.Element("serialNumber").Value;
                    }

                    if (issue.Element("type") != null)
                    {
                        xtype = issue.Element("type").Value;
                    }

                    if (issue.Element("name") != null)
                    {
                        xname = issue.Element("name").Value;
                    }

                    if (issue.Element("host") != null)
                    {
                        xhost = issue.Element("host").Value;
                    }

                    // The ip attribute of the host element becomes the grouping key used below.
                    if (issue.Element("host") != null)
                    {
                        if (issue.Element("host").Attribute("ip") != null)
                        {
                            targetIp = issue.Element("host").Attribute("ip").Value;
                        }
                    }

                    if (issue.Element("path") != null)
                    {
                        // Path and location are URL-decoded, so %2F becomes / and + becomes a
                        // space.
                        xpath = WebUtility.UrlDecode(issue.Element("path").Value);
                    }

                    if (issue.Element("location") != null)
                    {
                        xlocation = WebUtility.UrlDecode(issue.Element("location").Value);
                    }

                    if (issue.Element("severity") != null)
                    {
                        xseverity = issue.Element("severity").Value;
                    }

                    if (issue.Element("confidence") != null)
                    {
                        xconfidence = issue.Element("confidence").Value;
                    }

                    if (issue.Element("issueBackground") != null)
                    {
                        xissueBackground = HtmlToText.ConvertHtml(issue.Element("issueBackground").Value);
                    }

                    if (issue.Element("remediationBackground") != null)
                    {
                        xremediationBackground = HtmlToText.ConvertHtml(issue.Element("remediationBackground").Value);
                    }

                    if (issue.Element("references") != null)
                    {
                        xreferences = issue.Element("references").Value;
                    }

                    if (issue.Element("issueDetail") != null)
                    {
                        xissueDetail = HtmlToText.ConvertHtml(issue.Element("issueDetail").Value);
                    }

                    if (issue.Element("remediationDetail") != null)
                    {
                        xremediationDetail = HtmlToText.ConvertHtml(issue.Element("remediationDetail").Value);
                    }

                    //Decode data
                    if (issue.Element("requestresponse") != null)
                    {
                        // A missing requestresponse element or missing child leaves the request or
                        // response empty instead of failing.
                        if (issue.Element("requestresponse").Element("request") != null)
                        {
                            xrequest = convertFromBase64(issue.Element("requestresponse").Element("request").Value);
                        }
                    }

                    if (issue.Element("requestresponse") != null)
                    {
                        if (issue.Element("requestresponse").Element("response") != null)
                        {
                            xresponse = convertFromBase64(issue.Element("requestresponse").Element("response").Value);
                        }
                    }

                    // A new Host is only added to the list after its first vulnerability is
                    // attached.
                    bool newHostAdded = false;
                    Host foundHost = hosts.FirstOrDefault(x => x.Host_ip == targetIp);
                    if (foundHost == null)
                    {
                        foundHost = new Host();
                        foundHost.Host_ip = targetIp;
                        foundHost.Host_name = xhost;
                        newHostAdded = true;
                    }

                    Vulnerability vulnerability = new Vulnerability();
                    // Taken from the matched Host, so it can differ from this issue's own host
                    // text.
                    vulnerability.Host_name = foundHost.Host_name;
                    vulnerability.Source_tool = "Burp";
                    vulnerability.Source_path = filePathToLoad;

                    // Severity is compared after lowercasing and ranked 1 for High up to 4 for
                    // Informational; any other value, empty included, leaves Severity and
                    // Severity_number as Vulnerability initialises them.
                    if (xseverity.ToLower() == "information")
                    {
                        vulnerability.Severity = "Informational";
                        vulnerability.Severity_number = 4;
                    }else if (xseverity.ToLower() == "low")
                    {
                        vulnerability.Severity = "Low";
                        vulnerability.Severity_number = 3;
                    }else if (xseverity.ToLower() == "medium")
                    {
                        vulnerability.Severity = "Medium";
                        vulnerability.Severity_number = 2;
                    }
                    else if (xseverity.ToLower() == "high")
                    {
                        vulnerability.Severity = "High";
                        vulnerability.Severity_number = 1;
                    }

                    vulnerability.IssueBackground = xissueBackground;
                    vulnerability.IssueDetail = xissueDetail;
                    vulnerability.Response = SanitizeXmlString.SanitizeWord(xresponse);
                    vulnerability.Request = SanitizeXmlString.SanitizeWord(xrequest);
                    vulnerability.RemediationBackground = xremediationBackground;
                    vulnerability.RemediationDetail = xremediationDetail;
                    vulnerability.See_also = xreferences;
                    vulnerability.Location = xlocation;
                    vulnerability.Path = xpath;
                    // Plugin_id and Type both receive the issue type, and Plugin_name and Name
                    // both receive the name.
                    vulnerability.Plugin_id = xtype;
                    vulnerability.Plugin_name = xname;
                    // Solution gets the remediation background, not the remediation detail.
                    vulnerability.Solution = xremediationBackground;
                    vulnerability.Confidence = xconfidence;
                    vulnerability.SerialNumber = xserialNumber;
                    vulnerability.Type = xtype;
                    vulnerability.Name = xname;

                    foundHost.Vulnerabilities.Add(vulnerability);

                    if (newHostAdded) { hosts.Add(foundHost); }

                }

                // Hosts appear in the order their first issue was met in the document.
                return hosts;

            }
            catch (Exception exc)
            {
                // The log gets the full exception text, while errorMessage carries only the
                // message after an "Error:" prefix.
                Log.log.Error(exc.ToString());
                Log.log.Error(exc.Message + Environment.NewLine + exc.ToString());
                errorMessage = "Error:" + exc.Message;

                // Null, not an empty list, signals failure; an empty list means the file loaded
                // but held no issue elements.
                return null;
            }
           


        }
    }
}
