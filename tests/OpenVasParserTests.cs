/*
 * Writes small OpenVAS XML reports built from result fragments and checks what
 * OpenVasParser.ParseFile makes of them: hosts gathered from results, fields taken from the nvt
 * element and its tags, and the message returned when parsing fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrateZa;
using DrateZa.Parsers;
using Xunit;

namespace JalvaTor.Tests
{
    public class OpenVasParserTests
    {
        /// <summary>
        /// port is a whole port element or an empty string, so a result can be written without one;
        /// oid serves as the result id and ends the nvt oid.
        /// </summary>
        private static string result(string ip, string port, string oid, string name, string cvss, string cve, string extra = "")
        {
            return "<result id=\"" + oid + "\"><name>" + name + "</name><host>" + ip + "</host>" + port +
                "<nvt oid=\"1.3.6.1.4.1.25623.1.0." + oid + "\"><family>General</family><cvss_base>" + cvss + "</cvss_base><cve>" + cve + "</cve><bid>NOBID</bid><xref>NOXREF</xref>" + extra + "</nvt>" +
                "<description>Description of " + name + "</description><creation_time>2020-01-02T03:04:05Z</creation_time><modification_time>2020-01-02T04:05:06Z</modification_time></result>";
        }

        private static List<Host> parse(string results, out string message)
        {
            string path = Path.Combine(TestFiles.NewFolder(), "openvas.xml");
            File.WriteAllText(path, "<report id=\"r1\"><report id=\"r1\"><results>" + results + "</results>" +
                "<host><ip>127.0.0.1</ip><detail><name>hostname</name><value>alpha.local</value></detail></host></report></report>");
            return new OpenVasParser(path).ParseFile(out message);
        }

        [Fact]
        public void ParseFile_KeepsEveryFindingOnItsHost()
        {
            string message;
            List<Host> hosts = parse(
                result("127.0.0.1", "<port>443/tcp</port>", "1", "Weak TLS", "7.5", "CVE-2016-1, CVE-2016-2", "<tags>cvss_base_vector=AV:N/AC:L|summary=Weak ciphers|solution=Disable them</tags>") +
                result("127.0.0.2", "<port>80/tcp</port>", "2", "Banner", "5.0", "NOCVE") +
                result("127.0.0.1", "<port>general/tcp</port>", "3", "OS detection", "0.0", "NOCVE") +
                result("127.0.0.1", "<port>22/tcp</port>", "4", "Old ssh", "9.3", "NOCVE"), out message);

            Assert.Equal(string.Empty, message);
            // Results for one address are gathered on one host, in the order each address first
            // appears.
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, hosts.Select(h => h.Host_ip));
            // Without a hostname detail, the host name falls back to the address.
            Assert.Equal(new[] { "alpha.local", "127.0.0.2" }, hosts.Select(h => h.Host_name));
            // Scan start and end come from the results' creation and modification times.
            Assert.Equal("2020-01-02 03:04:05", hosts[0].Host_scan_started_iso);
            Assert.Equal("2020-01-02 04:05:06", hosts[0].Host_scan_ended_iso);
            // Severity follows the cvss_base score: 9.3 gives Critical 0, 7.5 High 1, 5.0 Medium 2
            // and 0.0 Informational 4; general/tcp gives port 0 with protocol tcp.
            Assert.Equal(new[] { "Weak TLS 443 tcp High 1", "OS detection 0 tcp Informational 4", "Old ssh 22 tcp Critical 0" },
                hosts[0].Vulnerabilities.Select(v => v.Plugin_name + " " + v.Port + " " + v.Protocol + " " + v.Severity + " " + v.Severity_number));
            Assert.Equal("Banner 80 Medium 2", hosts[1].Vulnerabilities.Single().Plugin_name + " " + hosts[1].Vulnerabilities.Single().Port + " " + hosts[1].Vulnerabilities.Single().Severity + " " + hosts[1].Vulnerabilities.Single().Severity_number);
            Vulnerability tls = hosts[0].Vulnerabilities[0];
            // A comma-separated cve element becomes one CVE per line.
            Assert.Equal("CVE-2016-1" + Environment.NewLine + "CVE-2016-2", tls.Cve_numbers);
            // Tags are split on | into key=value pairs: cvss_base_vector, summary and solution
            // fill the vector, synopsis and solution. The plugin id is the full nvt oid.
            Assert.Equal(new object[] { 7.5m, "AV:N/AC:L", "Weak ciphers", "Disable them", "1.3.6.1.4.1.25623.1.0.1", "OpenVAS", "Description of Weak TLS" },
                new object[] { tls.Cvss_base_score, tls.Cvss_vector, tls.Synopsis, tls.Solution, tls.Plugin_id, tls.Source_tool, tls.Description });
        }

        [Fact]
        public void ParseFile_ResultWithoutPort_GivesNullAndMessage()
        {
            string message;
            // A result without a port element gives null, and the message carries the exception
            // type.
            Assert.Null(parse(result("127.0.0.1", "", "1", "No port", "5.0", "NOCVE"), out message));
            Assert.Contains("NullReferenceException", message);
        }
    }
}
