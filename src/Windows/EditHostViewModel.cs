/*
 * View model for editing one or several Host records at once: each editable field is a string
 * property paired with a "checked" flag, and both raise property-change notifications when set.
 * Assigning Hosts decides between single and multiple edit mode, and PopulateHosts then either
 * clears every checked flag (multiple) or copies the first host's values into the fields (single).
 * SaveResultsCommand writes each checked field onto every host in Hosts. Hosts must therefore be
 * assigned before PopulateHosts is called and before the save command runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace DrateZa.Windows
{
    /// <summary>
    /// Every field follows the same pattern: a backing field, a setter that stores the value and
    /// then raises RaisePropertyChanged with the property's own name, and a matching *_checked flag
    /// that decides whether saving copies that field to the hosts.
    /// </summary>
    public class EditHostViewModel : ObservableObject
    {
        /// <summary>
        /// Starts as an empty collection, so reading Hosts before assignment gives zero hosts
        /// rather than null; PopulateHosts in single mode reads index 0 and needs at least one
        /// host.
        /// </summary>
        private ObservableCollection<Host> _hosts = new ObservableCollection<Host>();

        public ObservableCollection<Host> Hosts
        {
            get { return _hosts; }
            set
            {
                _hosts = value;
                // The mode comes from the count at assignment time: 2 or more hosts set
                // IsEditofMultipleHosts to true, while 1 or 0 hosts set it to false.
                if (_hosts.Count() > 1)
                {
                    IsEditofMultipleHosts = true;
                }
                else
                {
                    IsEditofMultipleHosts = false;
                }
                // Raised after IsEditofMultipleHosts has been updated, so a listener reacting to
                // Hosts already sees the matching mode.
                RaisePropertyChanged("Hosts");
            }
        }
        private bool _isEditofMultipleHosts;
        public bool IsEditofMultipleHosts
        {
            get { return _isEditofMultipleHosts; }
            set
            {
                _isEditofMultipleHosts = value;
                RaisePropertyChanged("IsEditofMultipleHosts");
            }
        }

        private string _host_ip;
        public string Host_ip
        {
            get { return _host_ip; }
            set
            {
                _host_ip = value;
                RaisePropertyChanged("Host_ip");
            }
        }
        /// <summary>
        /// Every checked flag defaults to true, so in single-host mode each field is written back
        /// on save unless it is unchecked first.
        /// </summary>
        private bool _host_ip_Checked = true;
        public bool Host_ip_checked
        {
            get { return _host_ip_Checked; }
            set
            {
                _host_ip_Checked = value;
                RaisePropertyChanged("Host_ip_checked");
            }
        }

        private string _host_name;

        public string Host_name
        {
            get { return _host_name; }
            set
            {
                _host_name = value;
                RaisePropertyChanged("Host_name");
            }
        }

        private bool _host_name_Checked = true;
        public bool Host_name_checked
        {
            get { return _host_name_Checked; }
            set
            {
                _host_name_Checked = value;
                RaisePropertyChanged("Host_name_checked");
            }
        }

        private string _operating_system;
        public string Operating_system
        {
            get { return _operating_system; }
            set
            {
                _operating_system = value;
                RaisePropertyChanged("Operating_system");
            }
        }
        private bool _operating_system_Checked = true;
        public bool Operating_system_checked
        {
            get { return _operating_system_Checked; }
            set
            {
                _operating_system_Checked = value;
                RaisePropertyChanged("Operating_system_checked");
            }
        }

        private string _system_type;
        public string System_type
        {
            get { return _system_type; }
            set
            {
                _system_type = value;
                RaisePropertyChanged("System_type");
            }
        }
        private bool _system_type_Checked = true;
        public bool System_type_checked
        {
            get { return _system_type_Checked; }
            set
            {
                _system_type_Checked = value;
                RaisePropertyChanged("System_type_checked");
            }
        }
        private string _mac_address;
        public string Mac_address
        {
            get { return _mac_address; }
            set
            {
                _mac_address = value;
                RaisePropertyChanged("Mac_address");
            }
        }
        private bool _mac_address_Checked = true;
        public bool Mac_address_checked
        {
            get { return _mac_address_Checked; }
            set
            {
                _mac_address_Checked = value;
                RaisePropertyChanged("Mac_address_checked");
            }
        }

        private string _fqdn;
        public string Fqdn
        {
            get { return _fqdn; }
            set
            {
                _fqdn = value;
                RaisePropertyChanged("Fqdn");
            }
        }
        private bool _fqdn_Checked = true;
        public bool Fqdn_checked
        {
            get { return _fqdn_Checked; }
            set
            {
                _fqdn_Checked = value;
                RaisePropertyChanged("Fqdn_checked");
            }
        }

        private string _netbios;
        public string Netbios
        {
            get { return _netbios; }
            set
            {
                _netbios = value;
                RaisePropertyChanged("Netbios");
            }
        }
        private bool _netbios_Checked = true;
        public bool Netbios_checked
        {
            get { return _netbios_Checked; }
            set
            {
                _netbios_Checked = value;
                RaisePropertyChanged("Netbios_checked");
            }
        }


        private string _report_name;
        public string Report_name
        {
            get { return _report_name; }
            set
            {
                _report_name = value;
                RaisePropertyChanged("Report_name");
            }
        }
        private bool _report_name_Checked = true;
        public bool Report_name_checked
        {
            get { return _report_name_Checked; }
            set
            {
                _report_name_Checked = value;
                RaisePropertyChanged("Report_name_checked");
            }
        }

        private string _scan_started;
        public string Scan_started
        {
            get { return _scan_started; }
            set
            {
                _scan_started = value;
                RaisePropertyChanged("Scan_started");
            }
        }
        private bool _scan_started_Checked = true;
        public bool Scan_started_checked
        {
            get { return _scan_started_Checked; }
            set
            {
                _scan_started_Checked = value;
                RaisePropertyChanged("Scan_started_checked");
            }
        }

        private string _scan_ended;
        public string Scan_ended
        {
            get { return _scan_ended; }
            set
            {
                _scan_ended = value;
                RaisePropertyChanged("Scan_ended");
            }
        }
        private bool _scan_ended_Checked = true;
        public bool Scan_ended_checked
        {
            get { return _scan_ended_Checked; }
            set
            {
                _scan_ended_Checked = value;
                RaisePropertyChanged("Scan_ended_checked");
            }
        }

        /// <summary>
        /// Prepares the fields for the current mode; it reads IsEditofMultipleHosts, so it must run
        /// after Hosts has been assigned.
        /// </summary>
        public void PopulateHosts()
        {
            if (IsEditofMultipleHosts)
            {
                // With several hosts no single value can be shown, so every flag is cleared and
                // saving changes nothing until a field is checked; the string fields keep whatever
                // values they already had.
                Host_ip_checked = false;
                Host_name_checked = false;
                Operating_system_checked = false;
                System_type_checked = false;
                Mac_address_checked = false;
                Fqdn_checked = false;
                Netbios_checked = false;
                Report_name_checked = false;
                Scan_started_checked = false;
                Scan_ended_checked = false;
            }
            else
            {
                // Single mode copies the first host's values into the fields and leaves the
                // checked flags as they are, so with the default flags saving writes all ten
                // fields back to that host.
                Host_ip = _hosts[0].Host_ip;
                Host_name = _hosts[0].Host_name;
                Operating_system = _hosts[0].Operating_system;
                System_type = _hosts[0].System_type;
                Mac_address = _hosts[0].Mac_address;
                Fqdn = _hosts[0].Fqdn;
                Netbios = _hosts[0].Netbios;
                Report_name = _hosts[0].Report_name;
                // The view model's Scan_started and Scan_ended map to the host's Host_scan_started
                // and Host_scan_ended.
                Scan_started = _hosts[0].Host_scan_started;
                Scan_ended = _hosts[0].Host_scan_ended;
            }
        }

        /// <summary>
        /// Applies the edit to every host in Hosts, one field at a time and only where the matching
        /// flag is true. For example, with three hosts and only Fqdn_checked set, all three receive
        /// the same Fqdn and every other field on them is left unchanged.
        /// </summary>
        private void saveResultsCommandExecute()
        {
            foreach(Host host in Hosts)
            {
                if(Host_ip_checked == true)
                {
                    host.Host_ip = Host_ip;
                }
                if (Host_name_checked == true)
                {
                    host.Host_name = Host_name;
                    // The new host name is also written to each of the host's vulnerabilities, so
                    // their Host_name values match the host after the save.
                    foreach (Vulnerability v in host.Vulnerabilities)
                    {
                        v.Host_name = Host_name;
                    }

                }
                if (Operating_system_checked == true)
                {
                    host.Operating_system = Operating_system;
                }
                if (System_type_checked == true)
                {
                    host.System_type = System_type;
                }
                if (Mac_address_checked == true)
                {
                    host.Mac_address = Mac_address;
                }
                if (Fqdn_checked == true)
                {
                    host.Fqdn = Fqdn;
                }
                if (Netbios_checked == true)
                {
                    host.Netbios = Netbios;
                }
                if (Report_name_checked == true)
                {
                    host.Report_name = Report_name;
                }
                if (Scan_started_checked == true)
                {
                    host.Host_scan_started = Scan_started;
                }
                if (Scan_ended_checked == true)
                {
                    host.Host_scan_ended = Scan_ended;
                }
            }
        }
        /// <summary>
        /// Each read of this property builds a new RelayCommand around saveResultsCommandExecute.
        /// </summary>
        public ICommand SaveResultsCommand
        {
            get
            {
                return new RelayCommand(saveResultsCommandExecute);
            }
        }

        /// <summary>
        /// The constructor does no setup: Hosts keeps its empty default until the caller assigns
        /// the hosts to edit.
        /// </summary>
        public EditHostViewModel()
        {

        }
    }
}
