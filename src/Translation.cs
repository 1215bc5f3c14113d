/*
 * Holds one finding as string, decimal, int and bool properties that can be bound to a view. Each
 * property keeps its value in a private backing field that starts as string.Empty, 0.0M, 0 or
 * false. A fresh instance therefore returns no null until a setter is given null. Every setter
 * except Severity_number's calls RaisePropertyChanged, inherited from ObservableObject, with its
 * own property name. Copy builds a new instance by assigning properties through an object
 * initializer.
 */
using System;
using System.ComponentModel;


namespace DrateZa
{
    /// <summary>
    /// Values are stored exactly as given. No setter trims, parses, range-checks or compares with
    /// the old value, so assigning the same value again still calls RaisePropertyChanged.
    /// </summary>
    public class Translation : ObservableObject
    {
        #region formatted property                     
        /// <summary>
        /// The field starts empty rather than null, so code that concatenates or compares Severity
        /// on a new object gets empty text.
        /// </summary>
        private string _severity = string.Empty;
        public string Severity
        {
            get { return _severity; }
            // The field is written before the notification, so a handler that reads Severity
            // during PropertyChanged sees the value just set.
            set { _severity = value; this.RaisePropertyChanged("Severity"); }
        }
        /// <summary>
        /// The number is stored apart from the Severity text, and nothing here keeps the two in
        /// step. Setting one leaves the other unchanged.
        /// </summary>
        private int _severity_number;
        public int Severity_number
        {
            get { return _severity_number; }
            // This setter only stores the value and calls no RaisePropertyChanged, so a change to
            // it is not announced by name.
            set { _severity_number = value;  }
        }
        /// <summary>
        /// All CVE identifiers are held in one string rather than a list. Any separator between
        /// them is whatever the caller stored.
        /// </summary>
        private string _cve_numbers = string.Empty;
        public string Cve_numbers
        {
            get { return _cve_numbers; }
            set { _cve_numbers = value; this.RaisePropertyChanged("Cve_numbers"); }
        }
        /// <summary>
        /// Bid_numbers and Osvdb_numbers follow the same single-string pattern as Cve_numbers.
        /// </summary>
        private string _bid_numbers = string.Empty;
        public string Bid_numbers
        {
            get { return _bid_numbers; }
            set { _bid_numbers = value; this.RaisePropertyChanged("Bid_numbers"); }
        }
        private string _osvdb_numbers = string.Empty;
        public string Osvdb_numbers
        {
            get { return _osvdb_numbers; }
            set { _osvdb_numbers = value; this.RaisePropertyChanged("Osvdb_numbers"); }
        }
        /// <summary>
        /// Protocol and Service_name are free text, and no set of allowed values is enforced.
        /// </summary>
        private string _protocol = string.Empty;
        public string Protocol
        {
            get { return _protocol; }
            set { _protocol = value; this.RaisePropertyChanged("Protocol"); }
        }
        private string _service_name = string.Empty;
        public string Service_name
        {
            get { return _service_name; }
            set { _service_name = value; this.RaisePropertyChanged("Service_name"); }
        }
        /// <summary>
        /// Synopsis, Description and Solution can hold multi-line text, which the setters store
        /// unchanged.
        /// </summary>
        private string _synopsis = string.Empty;
        public string Synopsis
        {
            get { return _synopsis; }
            set { _synopsis = value; this.RaisePropertyChanged("Synopsis"); }
        }
        private string _description = string.Empty;
        public string Description
        {
            get { return _description; }
            set { _description = value; this.RaisePropertyChanged("Description"); }
        }
        private string _in_the_news = string.Empty;
        public string In_the_news
        {
            get { return _in_the_news; }
            set { _in_the_news = value; this.RaisePropertyChanged("In_the_news"); }
        }
        /// <summary>
        /// Cpe is kept as one string and is not split or checked.
        /// </summary>
        private string _cpe = string.Empty;
        public string Cpe
        {
            get { return _cpe; }
            set { _cpe = value; this.RaisePropertyChanged("Cpe"); }
        }
        private string _solution = string.Empty;
        public string Solution
        {
            get { return _solution; }
            set { _solution = value; this.RaisePropertyChanged("Solution"); }
        }
        /// <summary>
        /// Risk_factor is text that stands apart from Severity and the numeric scores. Nothing here
        /// derives one from another.
        /// </summary>
        private string _risk_factor = string.Empty;
        public string Risk_factor
        {
            get { return _risk_factor; }
            set { _risk_factor = value; this.RaisePropertyChanged("Risk_factor"); }
        }
        /// <summary>
        /// The vector is kept as raw text and is never parsed, so the score properties below must
        /// be set on their own.
        /// </summary>
        private string _cvss_vector = string.Empty;
        public string Cvss_vector
        {
            get { return _cvss_vector; }
            set { _cvss_vector = value; this.RaisePropertyChanged("Cvss_vector"); }
        }
        /// <summary>
        /// Scores are decimal, so a value such as 7.5 keeps its exact digits. The 0.0M default
        /// carries one decimal place, so an untouched score formats as "0.0" rather than "0".
        /// </summary>
        private decimal _cvss_base_score = 0.0M;
        public decimal Cvss_base_score
        {
            get { return _cvss_base_score; }
            set { _cvss_base_score = value; this.RaisePropertyChanged("Cvss_base_score"); }
        }
        /// <summary>
        /// This score also defaults to 0.0M, so a score that was never set reads the same as a real
        /// score of zero.
        /// </summary>
        private decimal _cvss_temporal_score = 0.0M;
        public decimal Cvss_temporal_score
        {
            get { return _cvss_temporal_score; }
            set { _cvss_temporal_score = value; this.RaisePropertyChanged("Cvss_temporal_score"); }
        }
        /// <summary>
        /// Version 3 vector and scores sit beside the earlier ones, so a finding can hold both.
        /// Each value defaults on its own.
        /// </summary>
        private string _cvss3_vector = string.Empty;
        public string Cvss3_vector
        {
            get { return _cvss3_vector; }
            set { _cvss3_vector = value; this.RaisePropertyChanged("Cvss3_vector"); }
        }
        private decimal _cvss3_base_score = 0.0M;
        public decimal Cvss3_base_score
        {
            get { return _cvss3_base_score; }
            set { _cvss3_base_score = value; this.RaisePropertyChanged("Cvss3_base_score"); }
        }
        private decimal _cvss3_temporal_score = 0.0M;
        public decimal Cvss3_temporal_score
        {
            get { return _cvss3_temporal_score; }
            set { _cvss3_temporal_score = value; this.RaisePropertyChanged("Cvss3_temporal_score"); }
        }
        /// <summary>
        /// Stig_severity is text kept apart from Severity.
        /// </summary>
        private string _stig_severity = string.Empty;
        public string Stig_severity
        {
            get { return _stig_severity; }
            set { _stig_severity = value; this.RaisePropertyChanged("Stig_severity"); }
        }
        /// <summary>
        /// Dates are held as strings without parsing, so any format stored comes back unchanged,
        /// and comparing two dates compares text.
        /// </summary>
        private string _vulnerability_publication_date = string.Empty;
        public string Vulnerability_publication_date
        {
            get { return _vulnerability_publication_date; }
            set { _vulnerability_publication_date = value; this.RaisePropertyChanged("Vulnerability_publication_date"); }
        }
        private string _patch_publication_date = string.Empty;
        public string Patch_publication_date
        {
            get { return _patch_publication_date; }
            set { _patch_publication_date = value; this.RaisePropertyChanged("Patch_publication_date"); }
        }
        /// <summary>
        /// See_also is a single string. Several references, if present, stay in whatever layout the
        /// caller used.
        /// </summary>
        private string _see_also = string.Empty;
        public string See_also
        {
            get { return _see_also; }
            set { _see_also = value; this.RaisePropertyChanged("See_also"); }
        }
        /// <summary>
        /// Plugin_output keeps the full raw text, line breaks included.
        /// </summary>
        private string _plugin_output = string.Empty;
        public string Plugin_output
        {
            get { return _plugin_output; }
            set { _plugin_output = value; this.RaisePropertyChanged("Plugin_output"); }
        }
        /// <summary>
        /// The id is text, not a number, so leading zeros or spaces are kept as given.
        /// </summary>
        private string _plugin_id = string.Empty;
        public string Plugin_id
        {
            get { return _plugin_id; }
            set { _plugin_id = value; this.RaisePropertyChanged("Plugin_id"); }
        }
        private string _plugin_name = string.Empty;
        public string Plugin_name
        {
            get { return _plugin_name; }
            set { _plugin_name = value; this.RaisePropertyChanged("Plugin_name"); }
        }
        private string _plugin_family = string.Empty;
        public string Plugin_family
        {
            get { return _plugin_family; }
            set { _plugin_family = value; this.RaisePropertyChanged("Plugin_family"); }
        }
        private string _plugin_type = string.Empty;
        public string Plugin_type
        {
            get { return _plugin_type; }
            set { _plugin_type = value; this.RaisePropertyChanged("Plugin_type"); }
        }
        /// <summary>
        /// Plugin_version is text, so versions are never compared numerically here.
        /// </summary>
        private string _plugin_version = string.Empty;
        public string Plugin_version
        {
            get { return _plugin_version; }
            set { _plugin_version = value; this.RaisePropertyChanged("Plugin_version"); }
        }
        private string _plugin_publication_date = string.Empty;
        public string Plugin_publication_date
        {
            get { return _plugin_publication_date; }
            set { _plugin_publication_date = value; this.RaisePropertyChanged("Plugin_publication_date"); }
        }
        private string _plugin_modification_date = string.Empty;
        public string Plugin_modification_date
        {
            get { return _plugin_modification_date; }
            set { _plugin_modification_date = value; this.RaisePropertyChanged("Plugin_modification_date"); }
        }
        /// <summary>
        /// The compliance properties are independent strings, and none is filled from another here.
        /// </summary>
        private string _compliance_info = string.Empty;
        public string Compliance_info
        {
            get { return _compliance_info; }
            set { _compliance_info = value; this.RaisePropertyChanged("Compliance_info"); }
        }
        private string _compliance_result = string.Empty;
        public string Compliance_result
        {
            get { return _compliance_result; }
            set { _compliance_result = value; this.RaisePropertyChanged("Compliance_result"); }
        }
        private string _compliance_actual_value = string.Empty;
        public string Compliance_actual_value
        {
            get { return _compliance_actual_value; }
            set { _compliance_actual_value = value; this.RaisePropertyChanged("Compliance_actual_value"); }
        }
        private string _compliance_check_name = string.Empty;
        public string Compliance_check_name
        {
            get { return _compliance_check_name; }
            set { _compliance_check_name = value; this.RaisePropertyChanged("Compliance_check_name"); }
        }
        private string _compliance_check_id = string.Empty;
        public string Compliance_check_id
        {
            get { return _compliance_check_id; }
            set { _compliance_check_id = value; this.RaisePropertyChanged("Compliance_check_id"); }
        }
        /// <summary>
        /// Compliance_audit_file is a plain string like the others, and nothing checks that it
        /// names an existing file.
        /// </summary>
        private string _compliance_audit_file = string.Empty;
        public string Compliance_audit_file
        {
            get { return _compliance_audit_file; }
            set { _compliance_audit_file = value; this.RaisePropertyChanged("Compliance_audit_file"); }
        }
        private string _compliance_policy_value = string.Empty;
        public string Compliance_policy_value
        {
            get { return _compliance_policy_value; }
            set { _compliance_policy_value = value; this.RaisePropertyChanged("Compliance_policy_value"); }
        }
        /// <summary>
        /// The exploit flags are strings rather than bools, so text such as "true" or "false" is
        /// stored as given along with any other text.
        /// </summary>
        private string _exploit_available = string.Empty;
        public string Exploit_available
        {
            get { return _exploit_available; }
            set { _exploit_available = value; this.RaisePropertyChanged("Exploit_available"); }
        }
        private string _exploited_by_nessus = string.Empty;
        public string Exploited_by_nessus
        {
            get { return _exploited_by_nessus; }
            set { _exploited_by_nessus = value; this.RaisePropertyChanged("Exploited_by_nessus"); }
        }
        private string _exploitability_ease = string.Empty;
        public string Exploitability_ease
        {
            get { return _exploitability_ease; }
            set { _exploitability_ease = value; this.RaisePropertyChanged("Exploitability_ease"); }
        }
        /// <summary>
        /// Each framework flag and its matching name or package are separate properties, and
        /// setting one never fills in the other.
        /// </summary>
        private string _exploit_framework_metasploit = string.Empty;
        public string Exploit_framework_metasploit
        {
            get { return _exploit_framework_metasploit; }
            set { _exploit_framework_metasploit = value; this.RaisePropertyChanged("Exploit_framework_metasploit"); }
        }
        private string _metasploit_name = string.Empty;
        public string Metasploit_name
        {
            get { return _metasploit_name; }
            set { _metasploit_name = value; this.RaisePropertyChanged("Metasploit_name"); }
        }
        private string _exploit_framework_canvas = string.Empty;
        public string Exploit_framework_canvas
        {
            get { return _exploit_framework_canvas; }
            set { _exploit_framework_canvas = value; this.RaisePropertyChanged("Exploit_framework_canvas"); }
        }
        private string _canvas_package = string.Empty;
        public string Canvas_package
        {
            get { return _canvas_package; }
            set { _canvas_package = value; this.RaisePropertyChanged("Canvas_package"); }
        }
        /// <summary>
        /// Fix status and fix date are separate strings, so a status can be set without a date and
        /// the reverse.
        /// </summary>
        private string _vulnerability_fixed = string.Empty;
        public string Vulnerability_fixed
        {
            get { return _vulnerability_fixed; }
            set { _vulnerability_fixed = value; this.RaisePropertyChanged("Vulnerability_fixed"); }
        }
        private string _vulnerability_fixed_date = string.Empty;
        public string Vulnerability_fixed_date
        {
            get { return _vulnerability_fixed_date; }
            set { _vulnerability_fixed_date = value; this.RaisePropertyChanged("Vulnerability_fixed_date"); }
        }
        /// <summary>
        /// The audit history is one string and is never appended to here. Each assignment replaces
        /// the whole text.
        /// </summary>
        private string _vulnerability_audit_history = string.Empty;
        public string Vulnerability_audit_history
        {
            get { return _vulnerability_audit_history; }
            set { _vulnerability_audit_history = value; this.RaisePropertyChanged("Vulnerability_audit_history"); }
        }
        /// <summary>
        /// Path, Location, Request and Response are free text properties. Request and Response can
        /// hold whole messages unchanged.
        /// </summary>
        private string _path = string.Empty;
        public string Path
        {
            get { return _path; }
            set { _path = value; this.RaisePropertyChanged("Path"); }
        }
        private string _location = string.Empty;
        public string Location
        {
            get { return _location; }
            set { _location = value; this.RaisePropertyChanged("Location"); }
        }
        private string _response = string.Empty;
        public string Response
        {
            get { return _response; }
            set { _response = value; this.RaisePropertyChanged("Response"); }
        }
        private string _request = string.Empty;
        public string Request
        {
            get { return _request; }
            set { _request = value; this.RaisePropertyChanged("Request"); }
        }
        /// <summary>
        /// The remediation and issue texts come in background and detail pairs, each stored on its
        /// own.
        /// </summary>
        private string _remediationBackground = string.Empty;
        public string RemediationBackground
        {
            get { return _remediationBackground; }
            set { _remediationBackground = value; this.RaisePropertyChanged("RemediationBackground"); }
        }
        private string _remediationDetail = string.Empty;
        public string RemediationDetail
        {
            get { return _remediationDetail; }
            set { _remediationDetail = value; this.RaisePropertyChanged("RemediationDetail"); }
        }
        private string _issueBackground = string.Empty;
        public string IssueBackground
        {
            get { return _issueBackground; }
            set { _issueBackground = value; this.RaisePropertyChanged("IssueBackground"); }
        }
        private string _issueDetail = string.Empty;
        public string IssueDetail
        {
            get { return _issueDetail; }
            set { _issueDetail = value; this.RaisePropertyChanged("IssueDetail"); }
        }
        /// <summary>
        /// Confidence is text and is not tied to any of the score properties.
        /// </summary>
        private string _confidence = string.Empty;
        public string Confidence
        {
            get { return _confidence; }
            set { _confidence = value; this.RaisePropertyChanged("Confidence"); }
        }
        /// <summary>
        /// SerialNumber is not checked for uniqueness across instances.
        /// </summary>
        private string _serialNumber = string.Empty;
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; this.RaisePropertyChanged("SerialNumber"); }
        }
        /// <summary>
        /// Type and Name are plain strings with the same empty default as the rest.
        /// </summary>
        private string _type = string.Empty;
        public string Type
        {
            get { return _type; }
            set { _type = value; this.RaisePropertyChanged("Type"); }
        }
        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set { _name = value; this.RaisePropertyChanged("Name"); }
        }
        /// <summary>
        /// Selection state lives on the data object and starts false. Changes are announced like
        /// the other properties.
        /// </summary>
        private bool _isSelected = false;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; this.RaisePropertyChanged("IsSelected"); }
        }
        /// <summary>
        /// Each initializer assignment runs the new object's setter, so the copy calls
        /// RaisePropertyChanged once per assigned property. No handler can be attached yet at that
        /// point. Severity_number and IsSelected are not assigned, so a copy starts with 0 and
        /// false for them.
        /// </summary>
        public Translation Copy()
        {
            // Strings are immutable and decimals are values, so a later change to a property of
            // either object never shows up in the other.
            return new Translation() { Severity = this.Severity, Cve_numbers = this.Cve_numbers, Bid_numbers = this.Bid_numbers, Osvdb_numbers = this.Osvdb_numbers, Protocol = this.Protocol, Service_name = this.Service_name, Synopsis = this.Synopsis, Description = this.Description, In_the_news = this.In_the_news, Cpe = this.Cpe, Solution = this.Solution, Risk_factor = this.Risk_factor, Cvss_vector = this.Cvss_vector, Cvss_base_score = this.Cvss_base_score, Cvss_temporal_score = this.Cvss_temporal_score, Cvss3_vector = this.Cvss3_vector, Cvss3_base_score = this.Cvss3_base_score, Cvss3_temporal_score = this.Cvss3_temporal_score, Stig_severity = this.Stig_severity, Vulnerability_publication_date = this.Vulnerability_publication_date, Patch_publication_date = this.Patch_publication_date, See_also = this.See_also, Plugin_output = this.Plugin_output, Plugin_id = this.Plugin_id, Plugin_name = this.Plugin_name, Plugin_family = this.Plugin_family, Plugin_type = this.Plugin_type, Plugin_version = this.Plugin_version, Plugin_publication_date = this.Plugin_publication_date, Plugin_modification_date = this.Plugin_modification_date, Compliance_info = this.Compliance_info, Compliance_result = this.Compliance_result, Compliance_actual_value = this.Compliance_actual_value, Compliance_check_name = this.Compliance_check_name, Compliance_audit_file = this.Compliance_audit_file, Compliance_check_id = this.Compliance_check_id, Compliance_policy_value = this.Compliance_policy_value, Exploit_available = this.Exploit_available, Exploited_by_nessus = this.Exploited_by_nessus, Exploitability_ease = this.Exploitability_ease, Exploit_framework_metasploit = this.Exploit_framework_metasploit, Metasploit_name = this.Metasploit_name, Exploit_framework_canvas = this.Exploit_framework_canvas, Canvas_package = this.Canvas_package, Vulnerability_fixed = this.Vulnerability_fixed, Vulnerability_fixed_date = this.Vulnerability_fixed_date, Vulnerability_audit_history = this.Vulnerability_audit_history, Location = this.Location, Path = this.Path, Response = this.Response, Request = this.Request, IssueBackground = this.IssueBackground, IssueDetail = this.IssueDetail, RemediationBackground = this.RemediationBackground, RemediationDetail = this.RemediationDetail, Confidence = this.Confidence, SerialNumber = this.SerialNumber, Type = this.Type, Name = this.Name };
        }
        #endregion
    }    
}
