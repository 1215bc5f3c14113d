/*
 * Imports two hosts with dated findings and checks the figures DashboarAverageAgePageViewModel
 * derives when Hosts is set. These are each finding's age in days, counted from its plugin
 * publication date to the scan end, the count in each age band, and each severity's average,
 * newest and oldest age. Unreadable or missing dates give age 0 and add error text. Setting
 * SelectedVulnerability lists the hosts that have its plugin.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DrateZa;
using DrateZa.Pages.Dashboard;
using DrateZa.Parsers;
using Xunit;

namespace JalvaTor.Tests
{
    public class DashboardAverageAgeTests
    {
        private static string published(string date)
        {
            return "<plugin_publication_date>" + date + "</plugin_publication_date>";
        }

        /// <summary>
        /// Two hosts whose scan ended 2017-01-19; the findings' ages in days are in their names.
        /// </summary>
        private static ObservableCollection<Host> importHosts()
        {
            // The ages in the names count back from the scan end; soon cannot be parsed and the
            // last finding has no date element.
            string file = TestFiles.WriteNessus(TestFiles.NewFolder(),
                TestFiles.ReportHost("127.0.0.1", "web01",
                    TestFiles.ReportItem("1001", 4, 443, "Critical 10", published("2017/01/09")),
                    TestFiles.ReportItem("1002", 3, 443, "High 50", published("2016/11/30")),
                    TestFiles.ReportItem("1003", 2, 443, "Medium 70", published("2016/11/10"))),
                TestFiles.ReportHost("127.0.0.2", "db01",
                    TestFiles.ReportItem("1001", 4, 443, "Critical 749", published("2015/01/01")),
                    TestFiles.ReportItem("1004", 1, 22, "Low 140", published("2016/09/01")),
                    TestFiles.ReportItem("1005", 0, 0, "Info 324", published("2016/03/01")),
                    TestFiles.ReportItem("1006", 2, 80, "Medium unreadable", published("soon")),
                    TestFiles.ReportItem("1007", 1, 25, "Low undated")));
            string errorMessage;
            return new ObservableCollection<Host>(new NessusParser().ImportFile(file, out errorMessage));
        }

        [Fact]
        public void HostsGiveAgeBandsAveragesNewestAndOldest()
        {
            DashboarAverageAgePageViewModel viewModel = new DashboarAverageAgePageViewModel();
            // Setting Hosts is what fills Vulnerabilities and every figure checked below.
            viewModel.Hosts = importHosts();

            // There is one entry per finding, not per plugin, since plugin 1001 appears on both
            // hosts.
            Assert.Equal(new[] { 10, 50, 70, 749, 140, 324, 0, 0 }, viewModel.Vulnerabilities.Select(v => v.Plugin_publication_date_days_old));
            // Assigning the hosts again recomputes the counts rather than adding to them.
            viewModel.Hosts = viewModel.Hosts;
            // The under-30-days band holds 10, 0 and 0; 50, 70, 140, 324 and 749 fall in one band
            // each.
            Assert.Equal(new[] { 3, 1, 1, 1, 1, 1 }, new[] { viewModel.NumberOfVulnerabilitiesNewerThan30Days,
                viewModel.NumberOfVulnerabilitiesBetween30And60Days, viewModel.NumberOfVulnerabilitiesBetween60And90Days,
                viewModel.NumberOfVulnerabilitiesBetween90And180Days, viewModel.NumberOfVulnerabilitiesBetween180And1Year,
                viewModel.NumberOfVulnerabilitiesOlderThan1Year });

            // Zero ages count in the averages: Critical (10+749)/2 = 379.5, Medium (70+0)/2 = 35,
            // Low (140+0)/2 = 70, and all eight give 1343/8 = 167.875, shown as 167.9.
            Assert.Equal(new[] { 379.5, 50, 35, 70, 324, 167.9 }, new[] { viewModel.AverageAgeCritical, viewModel.AverageAgeHigh,
                viewModel.AverageAgeMedium, viewModel.AverageAgeLow, viewModel.AverageAgeInformational, viewModel.AverageAgeAllSeverities });
            // Newest and oldest ages are strings, and the zero of an unreadable or undated finding
            // makes the Medium, Low and overall newest "0".
            Assert.Equal(new[] { "10", "50", "0", "0", "324", "0" }, new[] { viewModel.NewestAgeCritical, viewModel.NewestAgeHigh,
                viewModel.NewestAgeMedium, viewModel.NewestAgeLow, viewModel.NewestAgeInformational, viewModel.NewestAgeAllSeverities });
            Assert.Equal(new[] { "749", "50", "70", "140", "324", "749" }, new[] { viewModel.OldestAgeCritical, viewModel.OldestAgeHigh,
                viewModel.OldestAgeMedium, viewModel.OldestAgeLow, viewModel.OldestAgeInformational, viewModel.OldestAgeAllSeverities });

            // Bad dates do not stop the import; each one adds a line holding its raw text after
            // Data:.
            Assert.True(viewModel.ErrorOccurred);
            Assert.Contains("Vulnerability plugin publication date is not recognized as a valid date. Data: soon", viewModel.ErrorMessage);
            // A finding without a publication date element takes the same branch.
            Assert.Contains("Vulnerability plugin publication date is not recognized as a valid date. Data: " + Environment.NewLine, viewModel.ErrorMessage);

            // With no findings the averages are 0, not NaN.
            viewModel.Hosts = new ObservableCollection<Host>();
            Assert.Equal(new[] { 0.0, 0.0 }, new[] { viewModel.AverageAgeCritical, viewModel.AverageAgeAllSeverities });
        }

        [Fact]
        public void SelectedFindingListsEachAffectedHostOnce()
        {
            DashboarAverageAgePageViewModel viewModel = new DashboarAverageAgePageViewModel();
            viewModel.Hosts = importHosts();

            viewModel.SelectedVulnerability = viewModel.Vulnerabilities.First(v => v.Plugin_id == "1001");
            // Each affected host appears once, in import order.
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, viewModel.SelectedVulnerabilitysAffectedHosts.Select(h => h.Host_ip));

            viewModel.SelectedVulnerability = viewModel.Vulnerabilities.First(v => v.Plugin_id == "1004");
            Assert.Equal(new[] { "127.0.0.2" }, viewModel.SelectedVulnerabilitysAffectedHosts.Select(h => h.Host_ip));
        }
    }
}
