/*
 * Drives EditHostViewModel over hosts imported from a generated Nessus file. Hosts must be set and
 * PopulateHosts called before the fields hold values. SaveResultsCommand then writes the edits
 * back into the same Host objects. With one host the edited fields are saved; with several, only
 * fields whose _checked flag is set are written.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DrateZa;
using DrateZa.Parsers;
using DrateZa.Windows;
using Xunit;

namespace JalvaTor.Tests
{
    public class EditHostViewModelTests
    {
        private static ObservableCollection<Host> importHosts(int count)
        {
            string errorMessage;
            // Host i gets address 127.0.0.i and name host i, with one Medium finding and one
            // informational finding.
            string file = TestFiles.WriteNessus(TestFiles.NewFolder(), Enumerable.Range(1, count).Select(i => TestFiles.ReportHost("127.0.0." + i, "host" + i,
                TestFiles.ReportItem("1000" + i, 2, 443, "Finding " + i), TestFiles.ReportItem("19506", 0, 0, "Scan Information"))).ToArray());
            return new ObservableCollection<Host>(new NessusParser().ImportFile(file, out errorMessage));
        }

        private static EditHostViewModel populated(ObservableCollection<Host> hosts)
        {
            EditHostViewModel viewModel = new EditHostViewModel();
            viewModel.Hosts = hosts;
            viewModel.PopulateHosts();
            return viewModel;
        }

        [Fact]
        public void OneHostIsLoadedAndSavedBack()
        {
            ObservableCollection<Host> hosts = importHosts(1);
            EditHostViewModel viewModel = populated(hosts);

            Assert.False(viewModel.IsEditofMultipleHosts);
            Assert.Equal(new[] { "127.0.0.1", "host1", "Linux Kernel 4.4", "Weekly scan", "Thu Jan 19 10:00:01 2017", "Thu Jan 19 10:10:40 2017" },
                new[] { viewModel.Host_ip, viewModel.Host_name, viewModel.Operating_system, viewModel.Report_name, viewModel.Scan_started, viewModel.Scan_ended });

            viewModel.Operating_system = "Windows Server 2016";
            viewModel.Scan_ended = "Fri Jan 20 08:00:00 2017";
            viewModel.SaveResultsCommand.Execute(null);

            Host host = hosts[0];
            Assert.Equal("Windows Server 2016", host.Operating_system);
            // Saving a new end time also refreshes the derived ISO field, while fields left alone
            // keep their imported values.
            Assert.Equal("2017-01-20 08:00:00", host.Host_scan_ended_iso);
            Assert.Equal("127.0.0.1", host.Host_ip);
            Assert.Equal("Thu Jan 19 10:00:01 2017", host.Host_scan_started);
        }

        [Fact]
        public void SeveralHostsGetOnlyTheCheckedFields()
        {
            ObservableCollection<Host> hosts = importHosts(3);
            EditHostViewModel viewModel = populated(hosts);

            Assert.True(viewModel.IsEditofMultipleHosts);
            // Host_ip is changed without any checked flag and is expected to stay as imported on
            // every host.
            viewModel.Host_ip = "127.0.0.9";
            viewModel.Fqdn = "lab.localhost";
            viewModel.Fqdn_checked = true;
            viewModel.Host_name = "renamed";
            viewModel.Host_name_checked = true;
            viewModel.SaveResultsCommand.Execute(null);

            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2", "127.0.0.3" }, hosts.Select(h => h.Host_ip));
            Assert.All(hosts, h => Assert.Equal("lab.localhost", h.Fqdn));
            Assert.All(hosts, h => Assert.Equal("Linux Kernel 4.4", h.Operating_system));
            // A checked host name is written to each host and to every one of its findings.
            Assert.All(hosts.SelectMany(h => h.Vulnerabilities.Select(v => v.Host_name)).Concat(hosts.Select(h => h.Host_name)), n => Assert.Equal("renamed", n));
        }
    }
}
