/*
 * Holds one scanned host's fields as change-notifying properties and its findings in an observable
 * collection. Setting either scan time also tries to parse it in the fixed Nessus form. On success
 * it writes the ISO form into the matching _iso property, which raises a second change; on failure
 * the _iso value stays as it was. Copy builds a new Host with copied findings and assigns the _iso
 * fields explicitly after the scan times.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace DrateZa
{
    /// <summary>
    /// A scanned host and its findings. Setting a scan time in Nessus's form (ddd MMM d HH:mm:ss
    /// yyyy) also sets its _iso twin (yyyy-MM-dd HH:mm:ss).
    /// </summary>
    public class Host : ObservableObject
    {
        private string _host_ip = string.Empty;
        public string Host_ip
        {
            get { return _host_ip; }
            // Each setter stores the value, then raises a change under a string, which must match
            // the property's name for bound views to see it.
            set { _host_ip = value; this.RaisePropertyChanged("Host_ip"); }
        }
        private string _host_name = string.Empty;
        public string Host_name
        {
            get { return _host_name; }
            set { _host_name = value; this.RaisePropertyChanged("Host_name"); }
        }
        private string _system_type = string.Empty;
        public string System_type
        {
            get { return _system_type; }
            set { _system_type = value; this.RaisePropertyChanged("System_type"); }
        }
        private string _mac_address = string.Empty;
        public string Mac_address
        {
            get { return _mac_address; }
            set { _mac_address = value; this.RaisePropertyChanged("Mac_address"); }
        }
        private string _fqdn = string.Empty;
        public string Fqdn
        {
            get { return _fqdn; }
            set { _fqdn = value; this.RaisePropertyChanged("Fqdn"); }
        }
        private string _netbios = string.Empty;
        public string Netbios
        {
            get { return _netbios; }
            set { _netbios = value; this.RaisePropertyChanged("Netbios"); }
        }
        private string _operating_system = string.Empty;
        public string Operating_system
        {
            get { return _operating_system; }
            set { _operating_system = value; this.RaisePropertyChanged("Operating_system"); }
        }
        private string _host_scan_started = string.Empty;
        public string Host_scan_started
        {
            get { return _host_scan_started; }
            // The previous _iso value is passed in, so text that does not parse leaves it
            // unchanged rather than clearing it.
            set { _host_scan_started = value; this.RaisePropertyChanged("Host_scan_started"); Host_scan_started_iso = toIso(value, Host_scan_started_iso); }
        }
        private string _host_scan_started_iso = string.Empty;
        public string Host_scan_started_iso
        {
            get { return _host_scan_started_iso; }
            set { _host_scan_started_iso = value; this.RaisePropertyChanged("Host_scan_started_iso"); }
        }
        private string _host_scan_ended = string.Empty;
        public string Host_scan_ended
        {
            get { return _host_scan_ended; }
            set { _host_scan_ended = value; this.RaisePropertyChanged("Host_scan_ended"); Host_scan_ended_iso = toIso(value, Host_scan_ended_iso); }
        }
        private string _host_scan_ended_iso = string.Empty;
        public string Host_scan_ended_iso
        {
            get { return _host_scan_ended_iso; }
            set { _host_scan_ended_iso = value; this.RaisePropertyChanged("Host_scan_ended_iso"); }
        }
        private string _report_name = string.Empty;
        public string Report_name
        {
            get { return _report_name; }
            set { _report_name = value; this.RaisePropertyChanged("Report_name"); }
        }
        private ObservableCollection<Vulnerability> _vulnerabilities = new ObservableCollection<Vulnerability>();
        public ObservableCollection<Vulnerability> Vulnerabilities
        {
            get { return _vulnerabilities; }
            // Replacing the collection raises a change. AddVulnerability adds to the current
            // collection, which raises only the collection's own change notification.
            set { _vulnerabilities = value; this.RaisePropertyChanged("Vulnerabilities"); }
        }

        public void AddVulnerability(Vulnerability vulnerability)
        {
            Vulnerabilities.Add(vulnerability);
        }

        /// <summary>
        /// A deep copy: the copy's findings are copies too.
        /// </summary>
        public Host Copy()
        {
            // The _iso properties are assigned after the scan times, so the copy keeps the
            // source's ISO values even where parsing would have derived or kept others. The
            // findings go into a new collection, so adding to the copy leaves the source's list
            // untouched.
            return new Host() { Host_ip = this.Host_ip, Host_name = this.Host_name, System_type = this.System_type, Mac_address = this.Mac_address, Fqdn = this.Fqdn, Netbios = this.Netbios, Operating_system = this.Operating_system, Host_scan_started = this.Host_scan_started, Host_scan_ended = this.Host_scan_ended, Report_name = this.Report_name, Host_scan_started_iso = this.Host_scan_started_iso, Host_scan_ended_iso = this.Host_scan_ended_iso, Vulnerabilities = new ObservableCollection<Vulnerability>(Vulnerabilities.Select(v => v.Copy())) };
        }

        private static string toIso(string nessusTime, string current)
        {
            DateTime time;
            // The invariant culture fixes English day and month abbreviations and a 24-hour clock.
            // AllowWhiteSpaces lets extra spaces around and between the parts through.
            if (DateTime.TryParseExact(nessusTime, "ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out time))
            {
                // Fixed-width, zero-padded output, so ISO values sort correctly as plain strings.
                return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return current;
        }
    }
}
