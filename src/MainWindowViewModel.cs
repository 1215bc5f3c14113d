/*
 * Holds the main window's state as change-notifying collections: all imported hosts, the selected
 * hosts, their findings and two lists split from those findings by source tool. Import reads a
 * chosen file with the parser its filter picks and appends the hosts to Hosts. It then raises a
 * Hosts change so listeners hear of it, even though the collection object stays the same. Edit
 * opens a modal editor bound straight to the first finding marked IsSelected.
 */
using DrateZa.Parsers;
using DrateZa.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace DrateZa
{
    /// <summary>
    /// View model of the main window: the imported hosts, the selected hosts and their findings,
    /// split by the tool that found them.
    /// </summary>
    public class MainWindowViewModel : ObservableObject
    {
        private ObservableCollection<Host> _hosts = new ObservableCollection<Host>();
        public ObservableCollection<Host> Hosts
        {
            get { return _hosts; }
            // Assigning a new collection raises Hosts, which the window uses to refresh the
            // dashboard.
            set
            {
                _hosts = value;
                RaisePropertyChanged("Hosts");
            }
        }

        private ObservableCollection<Host> _selectedHosts = new ObservableCollection<Host>();
        public ObservableCollection<Host> SelectedHosts
        {
            get { return _selectedHosts; }
            set
            {
                _selectedHosts = value;
                RaisePropertyChanged("SelectedHosts");
            }
        }

        private ObservableCollection<Vulnerability> _selectedHostsVulnerabilities = new ObservableCollection<Vulnerability>();
        /// <summary>
        /// Setting the findings of the selected hosts also fills the Nessus-only and Burp-only
        /// lists, by Source_tool.
        /// </summary>
        public ObservableCollection<Vulnerability> SelectedHostsVulnerabilities
        {
            get { return _selectedHostsVulnerabilities; }
            set
            {
                // The value must not be null, since both split lists are filtered from it.
                _selectedHostsVulnerabilities = value;
                RaisePropertyChanged("SelectedHostsVulnerabilities");
                // The split lists are snapshots made on assignment, so later additions to the
                // assigned collection do not reach them. Source_tool must equal "Nessus" or "Burp"
                // exactly for a finding to land in either list.
                SelectedHostsNessusVulnerabilities = new ObservableCollection<Vulnerability>(value.Where(v => v.Source_tool == "Nessus"));
                SelectedHostsBurpVulnerabilities = new ObservableCollection<Vulnerability>(value.Where(v => v.Source_tool == "Burp"));
            }
        }

        private ObservableCollection<Vulnerability> _selectedHostsNessusVulnerabilities = new ObservableCollection<Vulnerability>();
        public ObservableCollection<Vulnerability> SelectedHostsNessusVulnerabilities
        {
            get { return _selectedHostsNessusVulnerabilities; }
            set
            {
                _selectedHostsNessusVulnerabilities = value;
                RaisePropertyChanged("SelectedHostsNessusVulnerabilities");
            }
        }

        private ObservableCollection<Vulnerability> _selectedHostsBurpVulnerabilities = new ObservableCollection<Vulnerability>();
        public ObservableCollection<Vulnerability> SelectedHostsBurpVulnerabilities
        {
            get { return _selectedHostsBurpVulnerabilities; }
            set
            {
                _selectedHostsBurpVulnerabilities = value;
                RaisePropertyChanged("SelectedHostsBurpVulnerabilities");
            }
        }

        /// <summary>
        /// Opens the finding editor on the first selected finding; nothing happens without one.
        /// </summary>
        public ICommand EditVulnerabilityCommand
        {
            get
            {
                return new RelayCommand(editVulnerabilityCommandExecute);
            }
        }

        private void editVulnerabilityCommandExecute()
        {
            // Only the full list of the selected hosts' findings is searched, and the first
            // finding marked IsSelected is taken.
            Vulnerability vulnerability = SelectedHostsVulnerabilities.FirstOrDefault(v => v.IsSelected);
            if (vulnerability != null)
            {
                EditVulnerabilityWindow editVulnerabilityWindow = new EditVulnerabilityWindow();
                editVulnerabilityWindow.DataContext = vulnerability;
                // The dialog is bound straight to the finding, so edits change it in place. This
                // call blocks until the window closes.
                editVulnerabilityWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Asks for a scan file; the chosen filter picks the parser. The hosts read are added to Hosts.
        /// </summary>
        public ICommand ImportCommand
        {
            get
            {
                return new RelayCommand(importCommandExecute);
            }
        }

        private void importCommandExecute()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            // FilterIndex counts these entries from 1, so their order decides the parser below: 1
            // for Nessus, 2 for Burp and anything else for Excel.
            openFileDialog.Filter = "Nessus file (v2) | *.nessus|Burp file | *.xml|Excel file | *.xlsx";

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string errorMessage = string.Empty;
                List<Host> hosts;
                if (openFileDialog.FilterIndex == 1)
                {
                    hosts = new NessusParser().ImportFile(openFileDialog.FileName, out errorMessage);
                }
                else if (openFileDialog.FilterIndex == 2)
                {
                    hosts = new BurpParser().ImportFile(openFileDialog.FileName, out errorMessage);
                }
                else
                {
                    hosts = new ExcelResultParser().ImportFile(openFileDialog.FileName, out errorMessage);
                }

                // A message and hosts can both come back, in which case the error is shown and the
                // hosts are still added.
                if (errorMessage != string.Empty)
                {
                    System.Windows.MessageBox.Show(errorMessage, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
                if (hosts != null)
                {
                    foreach (Host host in hosts)
                    {
                        // Adding to the existing collection raises only collection changes, not a
                        // change of Hosts itself.
                        Hosts.Add(host);
                    }
                    // Tells the window to hand the hosts to the dashboard, which recomputes only
                    // when its Hosts are assigned.
                    RaisePropertyChanged("Hosts");
                }
            }
        }
    }
}
