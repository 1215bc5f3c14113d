using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using DrateZa;
using DrateZa.Cons;
using Xunit;

// The tests share Settings.Default and the user's data folder, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalvaTor.Tests
{
    /// <summary>
    /// Builds the scan files the tests read, and reads back what ConsoleHandler loaded.
    /// </summary>
    public static class TestFiles
    {
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "jalvator-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A ReportItem; extra holds child elements such as &lt;cve&gt;.</summary>
        public static string ReportItem(string pluginId, int severity, int port, string pluginName, string extra = "")
        {
            return "<ReportItem port=\"" + port + "\" svc_name=\"www\" protocol=\"tcp\" severity=\"" + severity + "\" pluginID=\"" + pluginId +
                "\" pluginName=\"" + pluginName + "\" pluginFamily=\"General\">" +
                "<synopsis>Synopsis of " + pluginName + "</synopsis><description>Description of " + pluginName + "</description>" + extra + "</ReportItem>";
        }

        /// <summary>A ReportHost with the usual host tags, ended on Thu Jan 19 10:10:40 2017.</summary>
        public static string ReportHost(string ip, string hostName, params string[] reportItems)
        {
            return "<ReportHost name=\"" + ip + "\"><HostProperties>" +
                "<tag name=\"HOST_END\">Thu Jan 19 10:10:40 2017</tag>" +
                "<tag name=\"operating-system\">Linux Kernel 4.4</tag>" +
                "<tag name=\"host-ip\">" + ip + "</tag>" +
                "<tag name=\"hostname\">" + hostName + "</tag>" +
                "<tag name=\"HOST_START\">Thu Jan 19 10:00:01 2017</tag>" +
                "</HostProperties>" + string.Concat(reportItems) + "</ReportHost>";
        }

        /// <summary>Writes a Nessus v2 file holding the hosts and returns its path.</summary>
        public static string WriteNessus(string folder, params string[] reportHosts)
        {
            string path = Path.Combine(folder, "scan" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".nessus");
            File.WriteAllText(path, "<?xml version=\"1.0\" ?>\n<NessusClientData_v2><Report name=\"Weekly scan\">" +
                string.Concat(reportHosts) + "</Report></NessusClientData_v2>");
            return path;
        }

        /// <summary>A scan of hosts 10.0.0.1 .. 10.0.0.count, each with a medium and an info finding.</summary>
        public static string WriteHosts(string folder, int count)
        {
            return WriteNessus(folder, Enumerable.Range(1, count).Select(i => ReportHost("10.0.0." + i, "host" + i,
                ReportItem("1000" + i, 2, 443, "Medium finding " + i, "<cvss_base_score>5.0</cvss_base_score><plugin_publication_date>2016/01/01</plugin_publication_date>"),
                ReportItem("19506", 0, 0, "Scan Information"))).ToArray());
        }

        /// <summary>
        /// Reads the files as console mode does: licence check first (it refuses, demo mode),
        /// then ConsoleReadNessusReport.
        /// </summary>
        public static ConsoleHandler ReadAsConsole(string ipFilter, params string[] files)
        {
            ConsoleHandler handler = new ConsoleHandler();
            string message;
            bool validLicense = handler.ConsoleCheckLicense(out message);
            handler.ConsoleReadNessusReport(files.ToList(), validLicense, ipFilter);
            return handler;
        }

        /// <summary>The hosts a ConsoleHandler holds for its exports.</summary>
        public static ObservableCollection<Host> HostsOf(ConsoleHandler handler)
        {
            return (ObservableCollection<Host>)typeof(ConsoleHandler).GetField("_hosts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(handler);
        }
    }
}
