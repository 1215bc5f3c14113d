/*
 * Checks BurpParser.ImportFile against hand-built Burp XML written to a fresh test folder. One
 * test feeds four issues for two IPs and checks grouping, severity mapping, and the decoding of
 * URLs, HTML and base64 request and response bodies. The other feeds truncated XML and expects
 * null with an error message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DrateZa;
using DrateZa.Parsers;
using Xunit;

namespace JalvaTor.Tests
{
    public class BurpParserTests
    {
        private static string issue(string ip, string type, string name, string severity, string extra = "")
        {
            return "<issue><serialNumber>" + type + "1</serialNumber><type>" + type + "</type><name>" + name + "</name><host ip=\"" + ip + "\">http://" + ip + "</host>" +
                "<path>/a%2Fb</path><location>/a%2Fb [q]</location><severity>" + severity + "</severity><confidence>Certain</confidence>" + extra + "</issue>";
        }

        private static string base64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void ImportFile_GroupsIssuesByIpAndDecodesThem()
        {
            string path = Path.Combine(TestFiles.NewFolder(), "burp.xml");
            // The root carries a default namespace, so the parser has to find the issue elements
            // inside it.
            File.WriteAllText(path, "<?xml version=\"1.0\"?><issues xmlns=\"urn:burp\" burpVersion=\"2020.1\">" +
                issue("127.0.0.1", "1049088", "SQL injection", "High",
                    "<issueBackground><![CDATA[<p>Use &lt;b&gt; &amp; more</p><p>Line<br/>two</p>]]></issueBackground>" +
                    "<remediationBackground><![CDATA[<b>Fix</b> it]]></remediationBackground><issueDetail>Detail</issueDetail><references>http://localhost/ref</references>" +
                    "<requestresponse><request method=\"GET\" base64=\"true\">" + base64("GET /a?q=1%202+3 HTTP/1.1") + "</request>" +
                    "<response base64=\"true\">" + base64("HTTP/1.1 200 OK\r\n\r\n<b>\u0001ok</b>") + "</response></requestresponse>") +
                issue("127.0.0.2", "5245344", "Clickjacking", "Medium") +
                issue("127.0.0.1", "5244416", "Cookie", "Information") +
                issue("127.0.0.1", "3", "Low one", "Low") +
                "</issues>");

            string message;
            List<Host> hosts = new BurpParser().ImportFile(path, out message);

            Assert.Equal(string.Empty, message);
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, hosts.Select(h => h.Host_ip));
            Assert.Equal("http://127.0.0.1", hosts[0].Host_name);
            // Findings keep file order rather than severity order; Information is renamed
            // Informational and numbered 4, alongside High 1, Medium 2 and Low 3.
            Assert.Equal(new[] { "High 1", "Informational 4", "Low 3" }, hosts[0].Vulnerabilities.Select(v => v.Severity + " " + v.Severity_number));
            Assert.Equal("Medium 2", hosts[1].Vulnerabilities[0].Severity + " " + hosts[1].Vulnerabilities[0].Severity_number);
            Vulnerability sql = hosts[0].Vulnerabilities[0];
            Assert.Equal(new[] { "1049088", "SQL injection", "Burp", "http://127.0.0.1", "/a/b", "/a/b [q]", "Certain", "1049088" + "1", "http://localhost/ref", "Detail" },
                new[] { sql.Plugin_id, sql.Plugin_name, sql.Source_tool, sql.Host_name, sql.Path, sql.Location, sql.Confidence, sql.SerialNumber, sql.See_also, sql.IssueDetail });
            // The CDATA HTML is reduced to text: entities are decoded, paragraphs and br become
            // Environment.NewLine, and tags are dropped.
            Assert.Equal("Use <b> & more" + Environment.NewLine + "Line" + Environment.NewLine + "two", sql.IssueBackground);
            Assert.Equal("Fix it", sql.RemediationBackground);
            Assert.Equal("Fix it", sql.Solution);
            // The request is kept as sent, escapes and plus signs included.
            Assert.Equal("GET /a?q=1%202+3 HTTP/1.1", sql.Request);
            Assert.Equal("HTTP/1.1 200 OK\r\n\r\n<b>ok</b>", sql.Response);
        }

        [Fact]
        public void ImportFile_BrokenFile_GivesNullAndMessage()
        {
            string path = Path.Combine(TestFiles.NewFolder(), "broken.xml");
            File.WriteAllText(path, "<issues><issue><name>cut");

            string message;
            Assert.Null(new BurpParser().ImportFile(path, out message));
            Assert.StartsWith("Error:", message);
        }
    }
}
