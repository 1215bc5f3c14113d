/*
 * Drives the command-line workflow: hosts parsed from one or more report files are gathered into a
 * shared collection, which the export and Word report methods then hand to their view models.
 * ConsoleCheckLicense yields the flag that ConsoleReadNessusReport uses to cap the import at five
 * hosts, and the IP filter is applied after that cap. ConsoleReadNessusReport is the only method
 * here that fills the collection, so it must run before any export for the output to contain
 * hosts, and repeated calls append to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DrateZa.Helpers;
using DrateZa.Parsers;
using DrateZa.Windows;

namespace DrateZa.Cons
{
    public class ConsoleHandler
    {
        /// <summary>
        /// Shared host store read by every export and report method; only ConsoleReadNessusReport
        /// adds to it.
        /// </summary>
        ObservableCollection<Host> _hosts = new ObservableCollection<Host>();
        License _license = new License();
        /// <summary>
        /// Kept as a field once ConsoleCreateWordReport has run; each call to that method replaces
        /// it with a new view model.
        /// </summary>
        private CreateWordReportSqlViewModel createWordReportSqlViewModel;

        /// <summary>
        /// Returns true only when the license file is read and accepted; any exception is logged
        /// and its message is returned through statusMessage with a false result.
        /// </summary>
        public bool ConsoleCheckLicense(out string statusMessage)
        {
            // Get the license, stored in user data.
            string licensePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MeldeVex", "JalvaTor");

            try
            {
                // Validate the license and read the license key.
                if (!_license.ReadLicenseFile(licensePath + "\\data\\license.nlic", out _license, true))
                {
                    statusMessage = "No valid license found. Running in demo mode which is limited to handle a maximum of 5 hosts.";
                    return false;
                }
                else
                {
                    statusMessage = "Valid license identified, running in full mode without limitations. ";
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.log.Error(e.ToString());
                statusMessage = e.Message;
                return false;
            }
        }

        /// <summary>Reads all input files and adds the hosts constructed based on the content of the file to the _hosts list.</summary>
        /// <param name="filesToRead">List of paths to input files (*.nessus or *.fortireport). Use for single or multiple files.</param>
        /// <param name="validLicense">Indicates if the program should run in un-licensed mode which limits the number of imported hosts to 5.</param>
        /// <param name="ipFilter">Specifies (optional) IP addresses to import. Single, list, or range is allowed. I.E.: 1.1.1.1 | 1.1.1.1,1.1.1.2,1.1.1.3 | 1.1.1.1:1.1.1.3.</param>
        public void ConsoleReadNessusReport(List<string> filesToRead, bool validLicense, string ipFilter = "")
        {
            // Hosts from all files are pooled here first, so the demo cap and the IP filter act on
            // the combined list rather than on each file.
            List<Host> tempHosts = new List<Host>();
            string status = string.Empty;

            foreach (string fileName in filesToRead)
            {
                NessusParser np = new NessusParser(fileName);

                List<Host> fileHosts = np.parseNessusFile(out status, true, true, true, true, true);
                // An empty status is the success signal; otherwise the status text is printed
                // instead of the count, but the file's hosts are still added below.
                if (status == string.Empty)
                {
                    Console.WriteLine("File: " + fileName + " read. Identified " + fileHosts.Count() + " hosts.");
                }
                else
                {
                    Console.WriteLine(status);
                }

                tempHosts.AddRange(fileHosts);
            }


            // If the license is not valid, truncate the list to 5 hosts matching the number of hosts in demo version of the program.
            if (!validLicense)
            {
                List<Host> tempHosts3 = new List<Host>();
                int i = tempHosts.Count();
                Console.WriteLine("Total number of identified hosts " + i);
                // Keeps the first five hosts in file order; for example, 12 pooled hosts become
                // hosts 0 to 4, while 3 hosts are all kept.
                if (i > 5)
                {
                    i = 5;
                    Console.WriteLine("Running in demo mode which is limited to 5 hosts. ");
                }
                for (int j = 0; j < i; j++)
                {
                    tempHosts3.Add(tempHosts[j]);
                }

                tempHosts = tempHosts3;
            }

            // Filtering happens after the demo cap, so in demo mode only those first five hosts
            // can match the filter.
            if (ipFilter != "")
            {
                tempHosts = performIpFilter(tempHosts, ipFilter);
            }

            // Appends rather than replaces, so hosts from earlier calls stay in the shared
            // collection.
            foreach (Host host in tempHosts)
            {
                _hosts.Add(host);
            }

            return;
        }

        public void ConsoleExportToSqlite(string targetFile)
        {
            ExportToSqlDatabaseViewModel vm = new ExportToSqlDatabaseViewModel();
            vm.Hosts = _hosts;
            vm.TargetFile = targetFile;
            // Execute is passed null as its parameter, and the outcome is read from Status
            // afterwards.
            vm.ExportToDatabaseCommand.Execute(null);

            // Output status
            Console.WriteLine(vm.Status);
        }

        public void ConsoleExportToExcel(string targetFile)
        {
            ExportToExcelViewModel vm = new ExportToExcelViewModel();
            vm.DestinationFile = targetFile;
            vm.Hosts = _hosts;

            vm.ExportToExcelCommand.Execute(null);

            // Output status
            Console.WriteLine(vm.Status);
        }


        public void ConsoleCreateWordReport(string templateFile, string targetFile)
        {
            createWordReportSqlViewModel = new CreateWordReportSqlViewModel();

            createWordReportSqlViewModel.Hosts = _hosts;
            createWordReportSqlViewModel.TargetFilePath = targetFile;
            createWordReportSqlViewModel.SelectedTemplate = new TemplateFile() { FilePath = templateFile };

            Console.WriteLine("Please wait for the program to finish (this window will freeze while report is being generated.)");
            Console.WriteLine("Note that this can be a lengthy process depending on your Nessus results and the template file.");
            // The target path is given both as the property and as the argument; only the boolean
            // result picks the message printed.
            if (createWordReportSqlViewModel.CreateReportFromSqlTemplate(targetFile))
            {
                Console.WriteLine("Word document created successfully.");
            }
            else
            {
                Console.WriteLine("Creation of Word document failed.");
            }
        }

        /// <summary>
        /// Builds a list of allowed address strings from ipFilter, then keeps the hosts whose
        /// Host_ip matches one exactly, in their original order.
        /// </summary>
        private List<Host> performIpFilter(List<Host> tempHosts, string ipFilter)
        {
            List<Host> hosts = new List<Host>();
            List<string> ipFilterList = new List<string>();

            if (ipFilter.Contains(","))
            {
                ipFilterList = new List<string>(ipFilter.Split(','));
            }
            else if (ipFilter.Contains(":"))
            {
                string[] ipSplit = ipFilter.Split(':');
                string startIp = ipSplit[0];
                string endIp = ipSplit[1];

                long startIpVal = IpAddressHelper.StringToInteger(startIp);
                long endIpVal = IpAddressHelper.StringToInteger(endIp);

                for (long i = startIpVal; i <= endIpVal; i++)
                {
                    ipFilterList.Add(IpAddressHelper.IntegerToString(i));
                }
            }
            else
            {
                // A value with neither separator is treated as a single address.
                ipFilterList.Add(ipFilter);
            }

            foreach (Host h in tempHosts)
            {
                if (ipFilterList.Contains(h.Host_ip))
                {
                    hosts.Add(h);
                }
            }

            return hosts;
        }
    }
}
