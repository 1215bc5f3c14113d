/*
 * Turns Nessus v2 files written by TestFiles into Host and Vulnerability objects, both through a
 * console read that takes an address filter (empty for none) and through NessusParser.ImportFile,
 * and checks the results. Later tests reuse such hosts to check Host.Copy and a workspace round
 * trip through XmlSerializer and WorkspaceHelpers.LoadWorkspace. IpAddressHelper is checked on its
 * own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DrateZa;
using DrateZa.Helpers;
using DrateZa.Parsers;
using Xunit;

namespace JalvaTor.Tests
{
    public class ConsoleReadTests
    {
        [Fact]
        public void ConsoleReadsEachFindingOnceWithItsValues()
        {
            string folder = TestFiles.NewFolder();
            string file = TestFiles.WriteNessus(folder,
                TestFiles.ReportHost("10.0.0.7", "web01",
                    TestFiles.ReportItem("12345", 3, 8443, "Weak TLS",
                        "<cve>CVE-2016-0001</cve><cve>CVE-2016-0002</cve><solution>Upgrade OpenSSL.</solution>"),
                    TestFiles.ReportItem("19506", 0, 0, "Scan Information")));

            Host host = Assert.Single(TestFiles.HostsOf(TestFiles.ReadAsConsole("", file)));

            Assert.Equal("10.0.0.7", host.Host_ip);
            Assert.Equal("web01", host.Host_name);
            // Operating system, report name and scan times are not ReportHost arguments; they come
            // from the written file, and the ISO fields give the same times reformatted.
            Assert.Equal("Linux Kernel 4.4", host.Operating_system);
            Assert.Equal("Weekly scan", host.Report_name);
            Assert.Equal("Thu Jan 19 10:10:40 2017", host.Host_scan_ended);
            Assert.Equal("2017-01-19 10:10:40", host.Host_scan_ended_iso);
            Assert.Equal("2017-01-19 10:00:01", host.Host_scan_started_iso);
            // The severity-0 Scan Information item is kept too, so this read drops no
            // informational finding.
            Assert.Equal(2, host.Vulnerabilities.Count);
            Vulnerability tls = host.Vulnerabilities.Single(v => v.Plugin_id == "12345");
            Assert.Equal("High", tls.Severity);
            // Severity_number runs opposite to the Nessus severity: 3 becomes 1 here and 0 becomes
            // 4 below, so a smaller number means more severe.
            Assert.Equal(1, tls.Severity_number);
            Assert.Equal(8443, tls.Port);
            // Each cve element becomes one line.
            Assert.Equal("CVE-2016-0001" + Environment.NewLine + "CVE-2016-0002", tls.Cve_numbers);
            Assert.Equal("Upgrade OpenSSL.", tls.Solution);
            Assert.Equal("web01", tls.Host_name);
            Assert.Equal("Nessus", tls.Source_tool);
            Assert.Equal(4, host.Vulnerabilities.Single(v => v.Plugin_id == "19506").Severity_number);
        }

        [Fact]
        public void DemoModeKeepsFiveHosts()
        {
            // Seven hosts are written, but this read is expected to keep only the first five, in
            // file order.
            string file = TestFiles.WriteHosts(TestFiles.NewFolder(), 7);

            ObservableCollection<Host> hosts = TestFiles.HostsOf(TestFiles.ReadAsConsole("", file));

            Assert.Equal(new[] { "10.0.0.1", "10.0.0.2", "10.0.0.3", "10.0.0.4", "10.0.0.5" }, hosts.Select(h => h.Host_ip));
        }

        /// <summary>
        /// A filter is one address, a comma list, or a colon range that includes both ends; an
        /// address absent from the file leaves no hosts, so the joined string is empty.
        /// </summary>
        [Theory]
        [InlineData("10.0.0.3", "10.0.0.3")]
        [InlineData("10.0.0.1,10.0.0.4", "10.0.0.1 10.0.0.4")]
        [InlineData("10.0.0.2:10.0.0.4", "10.0.0.2 10.0.0.3 10.0.0.4")]
        [InlineData("192.0.2.1", "")]
        public void IpFilterKeepsTheChosenHosts(string filter, string expected)
        {
            string file = TestFiles.WriteHosts(TestFiles.NewFolder(), 5);

            ObservableCollection<Host> hosts = TestFiles.HostsOf(TestFiles.ReadAsConsole(filter, file));

            Assert.Equal(expected, string.Join(" ", hosts.Select(h => h.Host_ip)));
        }

        [Fact]
        public void ImportFileFiltersSeveritiesAndRefusesOtherFiles()
        {
            string folder = TestFiles.NewFolder();
            string file = TestFiles.WriteHosts(folder, 2);
            string message;

            // Dropping informational findings leaves the one Medium finding each written host is
            // expected to have.
            List<Host> hosts = new NessusParser().ImportFile(file, out message, includeFilterInformational: false);

            Assert.Equal(string.Empty, message);
            Assert.Equal(2, hosts.Count);
            Assert.All(hosts, h => Assert.Equal("Medium", Assert.Single(h.Vulnerabilities).Severity));

            string other = Path.Combine(folder, "other.xml");
            File.WriteAllText(other, "<issues><issue/></issues>");
            // Well-formed XML that is not a Nessus report gives null rather than an empty list,
            // plus a message.
            Assert.Null(new NessusParser().ImportFile(other, out message));
            Assert.Contains("not a Nessus v2 file", message);
        }

        [Fact]
        public void HostCopyIsDeep()
        {
            Host host = TestFiles.HostsOf(TestFiles.ReadAsConsole("", TestFiles.WriteHosts(TestFiles.NewFolder(), 1)))[0];

            // The copy must hold its own list and its own findings: the edit and the removal below
            // must leave the original's two findings as they were.
            Host copy = host.Copy();
            copy.Vulnerabilities[0].Plugin_output = "edited";
            copy.Vulnerabilities.RemoveAt(1);

            Assert.Equal(2, host.Vulnerabilities.Count);
            Assert.Equal(string.Empty, host.Vulnerabilities[0].Plugin_output);
            Assert.Equal(host.Vulnerabilities[0].Severity_number, copy.Vulnerabilities[0].Severity_number);
            Assert.Equal(host.Host_scan_ended_iso, copy.Host_scan_ended_iso);
        }

        [Fact]
        public void IpAddressHelperConvertsAndSorts()
        {
            // Worked value: 192*16777216 + 168*65536 + 1*256 + 1 = 3232235777; text that is not an
            // address gives 0.
            Assert.Equal(3232235777L, IpAddressHelper.StringToInteger("192.168.1.1"));
            Assert.Equal(0L, IpAddressHelper.StringToInteger("not an address"));
            Assert.Equal("192.168.1.1", IpAddressHelper.IntegerToString(3232235777L));

            List<string> sorted = IpAddressHelper.SortIps(new List<string> { "zeta", "10.0.0.10", "alpha", "10.0.0.9", "9.1.1.1" });

            Assert.Equal(new[] { "9.1.1.1", "10.0.0.9", "10.0.0.10", "alpha", "zeta" }, sorted);
        }

        [Fact]
        public void LoadWorkspaceReadsASavedWorkspaceAndReportsABrokenOne()
        {
            string folder = TestFiles.NewFolder();
            Host host = TestFiles.HostsOf(TestFiles.ReadAsConsole("", TestFiles.WriteHosts(folder, 1)))[0];
            string file = Path.Combine(folder, "workspace.xml");
            // The using block closes the file before LoadWorkspace opens it.
            using (StreamWriter writer = new StreamWriter(file))
            {
                new XmlSerializer(typeof(Workspace)).Serialize(writer, new Workspace { Hosts = new ObservableCollection<Host> { host } });
            }
            string message;

            Workspace workspace = WorkspaceHelpers.LoadWorkspace(file, out message);

            Assert.Equal(string.Empty, message);
            Host loaded = Assert.Single(workspace.Hosts);
            Assert.Equal("10.0.0.1", loaded.Host_ip);
            Assert.Equal(host.Vulnerabilities.Select(v => v.Plugin_name + v.Severity_number + v.Port), loaded.Vulnerabilities.Select(v => v.Plugin_name + v.Severity_number + v.Port));

            // Truncated XML makes LoadWorkspace return null with a message instead of throwing.
            File.WriteAllText(file, "<Workspace><Hosts>");
            Assert.Null(WorkspaceHelpers.LoadWorkspace(file, out message));
            Assert.NotEqual(string.Empty, message);
        }
    }
}
