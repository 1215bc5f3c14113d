/*
 * Checks that setting MainWindowViewModel.SelectedHostsVulnerabilities splits the selection by
 * source. One Nessus file and one Burp file are parsed into one host each, and their findings are
 * assigned together. The Nessus list and the Burp list must then each hold only their own
 * findings, in their original order, and a later assignment must replace both lists.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DrateZa;
using DrateZa.Parsers;
using Xunit;

namespace JalvaTor.Tests
{
    public class WindowViewModelTests
    {
        [Fact]
        public void SelectedFindingsAreSplitIntoNessusAndBurpLists()
        {
            string folder = TestFiles.NewFolder();
            string nessusFile = TestFiles.WriteNessus(folder, TestFiles.ReportHost("127.0.0.1", "localhost",
                TestFiles.ReportItem("1001", 2, 443, "Weak TLS"), TestFiles.ReportItem("19506", 0, 0, "Scan Information")));
            string burpFile = Path.Combine(folder, "burp.xml");
            // The smallest Burp issue list that yields one host with one finding.
            File.WriteAllText(burpFile, "<issues><issue><serialNumber>7</serialNumber><type>5245344</type><name>Cleartext password</name>" +
                "<host ip=\"127.0.0.1\">http://localhost</host><path>/login</path><severity>High</severity></issue></issues>");
            string errorMessage;
            // Single also asserts that each parser returns exactly one host.
            Host nessusHost = new NessusParser().ImportFile(nessusFile, out errorMessage).Single();
            Host burpHost = new BurpParser().ImportFile(burpFile, out errorMessage).Single();

            MainWindowViewModel viewModel = new MainWindowViewModel();
            viewModel.SelectedHostsVulnerabilities = new ObservableCollection<Vulnerability>(nessusHost.Vulnerabilities.Concat(burpHost.Vulnerabilities));

            // The order is kept, and the informational finding is not filtered out.
            Assert.Equal(new[] { "Weak TLS", "Scan Information" }, viewModel.SelectedHostsNessusVulnerabilities.Select(v => v.Plugin_name));
            Assert.Equal(new[] { "Cleartext password" }, viewModel.SelectedHostsBurpVulnerabilities.Select(v => v.Plugin_name));

            // A new selection replaces both lists.
            viewModel.SelectedHostsVulnerabilities = new ObservableCollection<Vulnerability>(burpHost.Vulnerabilities);
            // The Nessus list is emptied rather than left with the earlier findings.
            Assert.Empty(viewModel.SelectedHostsNessusVulnerabilities);
            Assert.Single(viewModel.SelectedHostsBurpVulnerabilities);
        }
    }
}
