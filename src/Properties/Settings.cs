/*
 * Declares per-user settings on top of ApplicationSettingsBase. Each property reads and writes the
 * base class's string-keyed store under its own name, and until the user has a saved value it
 * returns its DefaultSettingValue text converted to the property's type. One shared instance,
 * reached through Default, serves all callers; PluginHandler reads PluginPathCustomPath,
 * PluginPath and the two hook-id strings through it and calls Save after writing. Setters change
 * only the in-memory value, and nothing is persisted until Save runs.
 */
using System.Configuration;
using System.Drawing;

namespace DrateZa.Properties
{
    /// <summary>
    /// The user's settings: column names for the Excel export, severity colours and names, custom
    /// paths, the plugin folder and the active report hooks.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized marks the instance so that access to its values is locked and hands back
        /// the same object, which is why the cast to Settings succeeds. The static readonly field
        /// makes this one instance for the whole process, built when the class is first used.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Every caller shares this instance, so a value set through it is seen by all readers at
        /// once, and Save on it persists all changed settings together.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// UserScopedSetting makes the value per user and writable at run time. DefaultSettingValue
        /// gives the text returned until the user has a saved value, so with nothing saved this
        /// getter returns "Bid_numbers".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Bid_numbers")]
        public string ExportToExcelColumnNameBid_numbers
        {
            // The indexer key must spell the property name exactly, because the base class builds
            // its list of settings from the attributed properties. A mismatched key throws
            // SettingsPropertyNotFoundException on first access, not at compile time.
            get { return (string)this["ExportToExcelColumnNameBid_numbers"]; }
            // Assigning marks the setting as changed in memory only; it is written out when Save
            // runs.
            set { this["ExportToExcelColumnNameBid_numbers"] = value; }
        }

        /// <summary>
        /// Each column-name default is the text after ExportToExcelColumnName in the property name,
        /// so this one starts as "Canvas_package".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Canvas_package")]
        public string ExportToExcelColumnNameCanvas_package
        {
            // The indexer returns object, so the value is cast back to string; a stored value of
            // another type would throw InvalidCastException here.
            get { return (string)this["ExportToExcelColumnNameCanvas_package"]; }
            set { this["ExportToExcelColumnNameCanvas_package"] = value; }
        }

        /// <summary>
        /// Compliance_actual_value and Compliance_policy_value are separate keys, so changing one
        /// column name leaves the other at its own value.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Compliance_actual_value")]
        public string ExportToExcelColumnNameCompliance_actual_value
        {
            get { return (string)this["ExportToExcelColumnNameCompliance_actual_value"]; }
            set { this["ExportToExcelColumnNameCompliance_actual_value"] = value; }
        }

        /// <summary>
        /// Like the other column names, this is a plain string with no checks, so an empty or
        /// repeated column name is stored as given.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Compliance_audit_file")]
        public string ExportToExcelColumnNameCompliance_audit_file
        {
            get { return (string)this["ExportToExcelColumnNameCompliance_audit_file"]; }
            set { this["ExportToExcelColumnNameCompliance_audit_file"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Compliance_check_id")]
        public string ExportToExcelColumnNameCompliance_check_id
        {
            get { return (string)this["ExportToExcelColumnNameCompliance_check_id"]; }
            set { this["ExportToExcelColumnNameCompliance_check_id"] = value; }
        }

        /// <summary>
        /// Compliance_check_id and Compliance_check_name are independent settings; nothing here
        /// compares column names, so both may be set to the same text.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Compliance_check_name")]
        public string ExportToExcelColumnNameCompliance_check_name
        {
            get { return (string)this["ExportToExcelColumnNameCompliance_check_name"]; }
            set { this["ExportToExcelColumnNameCompliance_check_name"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Compliance_info")]
        public string ExportToExcelColumnNameCompliance_info
        {
            get { return (string)this["ExportToExcelColumnNameCompliance_info"]; }
            set { this["ExportToExcelColumnNameCompliance_info"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Compliance_policy_value")]
        public string ExportToExcelColumnNameCompliance_policy_value
        {
            get { return (string)this["ExportToExcelColumnNameCompliance_policy_value"]; }
            set { this["ExportToExcelColumnNameCompliance_policy_value"] = value; }
        }

        /// <summary>
        /// The default keeps the underscore form, "Compliance_result", exactly as the key suffix is
        /// spelled.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Compliance_result")]
        public string ExportToExcelColumnNameCompliance_result
        {
            get { return (string)this["ExportToExcelColumnNameCompliance_result"]; }
            set { this["ExportToExcelColumnNameCompliance_result"] = value; }
        }

        /// <summary>
        /// With no saved value this returns "Confidence"; a saved value replaces it until the
        /// settings are reset to their defaults.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Confidence")]
        public string ExportToExcelColumnNameConfidence
        {
            get { return (string)this["ExportToExcelColumnNameConfidence"]; }
            set { this["ExportToExcelColumnNameConfidence"] = value; }
        }

        /// <summary>
        /// ApplicationSettingsBase.Reset would return this setting to "Cve_numbers" along with
        /// every other setting, since defaults come only from these attributes.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Cve_numbers")]
        public string ExportToExcelColumnNameCve_numbers
        {
            get { return (string)this["ExportToExcelColumnNameCve_numbers"]; }
            set { this["ExportToExcelColumnNameCve_numbers"] = value; }
        }

        /// <summary>
        /// Cvss3_base_score and Cvss_base_score differ only by the 3, so each getter must use its
        /// own key string; swapping the two keys would read the other column's name.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Cvss3_base_score")]
        public string ExportToExcelColumnNameCvss3_base_score
        {
            get { return (string)this["ExportToExcelColumnNameCvss3_base_score"]; }
            set { this["ExportToExcelColumnNameCvss3_base_score"] = value; }
        }

        /// <summary>
        /// The CVSS3 temporal score column defaults to "Cvss3_temporal_score", separate from the
        /// CVSS2-style "Cvss_temporal_score" further down.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Cvss3_temporal_score")]
        public string ExportToExcelColumnNameCvss3_temporal_score
        {
            get { return (string)this["ExportToExcelColumnNameCvss3_temporal_score"]; }
            set { this["ExportToExcelColumnNameCvss3_temporal_score"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Cvss3_vector")]
        public string ExportToExcelColumnNameCvss3_vector
        {
            get { return (string)this["ExportToExcelColumnNameCvss3_vector"]; }
            set { this["ExportToExcelColumnNameCvss3_vector"] = value; }
        }

        /// <summary>
        /// The Cvss_* settings are the unnumbered counterparts of the Cvss3_* ones above, and each
        /// defaults to its own suffix, here "Cvss_base_score".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Cvss_base_score")]
        public string ExportToExcelColumnNameCvss_base_score
        {
            get { return (string)this["ExportToExcelColumnNameCvss_base_score"]; }
            set { this["ExportToExcelColumnNameCvss_base_score"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Cvss_temporal_score")]
        public string ExportToExcelColumnNameCvss_temporal_score
        {
            get { return (string)this["ExportToExcelColumnNameCvss_temporal_score"]; }
            set { this["ExportToExcelColumnNameCvss_temporal_score"] = value; }
        }

        /// <summary>
        /// The getter and setter use the same key, "ExportToExcelColumnNameCvss_vector"; the two
        /// must stay in step, or a value written could not be read back.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Cvss_vector")]
        public string ExportToExcelColumnNameCvss_vector
        {
            get { return (string)this["ExportToExcelColumnNameCvss_vector"]; }
            set { this["ExportToExcelColumnNameCvss_vector"] = value; }
        }

        /// <summary>
        /// The default "Description" is a single word, and the key suffix and the default are
        /// spelled identically.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Description")]
        public string ExportToExcelColumnNameDescription
        {
            get { return (string)this["ExportToExcelColumnNameDescription"]; }
            set { this["ExportToExcelColumnNameDescription"] = value; }
        }

        /// <summary>
        /// Exploit_available is independent of the two Exploit_framework_* columns below; each
        /// keeps its own name.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Exploit_available")]
        public string ExportToExcelColumnNameExploit_available
        {
            get { return (string)this["ExportToExcelColumnNameExploit_available"]; }
            set { this["ExportToExcelColumnNameExploit_available"] = value; }
        }

        /// <summary>
        /// The canvas and metasploit framework columns default to "Exploit_framework_canvas" and
        /// "Exploit_framework_metasploit" respectively.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Exploit_framework_canvas")]
        public string ExportToExcelColumnNameExploit_framework_canvas
        {
            get { return (string)this["ExportToExcelColumnNameExploit_framework_canvas"]; }
            set { this["ExportToExcelColumnNameExploit_framework_canvas"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Exploit_framework_metasploit")]
        public string ExportToExcelColumnNameExploit_framework_metasploit
        {
            get { return (string)this["ExportToExcelColumnNameExploit_framework_metasploit"]; }
            set { this["ExportToExcelColumnNameExploit_framework_metasploit"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Exploitability_ease")]
        public string ExportToExcelColumnNameExploitability_ease
        {
            get { return (string)this["ExportToExcelColumnNameExploitability_ease"]; }
            set { this["ExportToExcelColumnNameExploitability_ease"] = value; }
        }

        /// <summary>
        /// The Fqdn column keeps the mixed-case default "Fqdn" as written; nothing here changes the
        /// case of column names.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Fqdn")]
        public string ExportToExcelColumnNameFqdn
        {
            get { return (string)this["ExportToExcelColumnNameFqdn"]; }
            set { this["ExportToExcelColumnNameFqdn"] = value; }
        }

        /// <summary>
        /// Host_ip and Host_name are separate keys with defaults "Host_ip" and "Host_name".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Host_ip")]
        public string ExportToExcelColumnNameHost_ip
        {
            get { return (string)this["ExportToExcelColumnNameHost_ip"]; }
            set { this["ExportToExcelColumnNameHost_ip"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Host_name")]
        public string ExportToExcelColumnNameHost_name
        {
            get { return (string)this["ExportToExcelColumnNameHost_name"]; }
            set { this["ExportToExcelColumnNameHost_name"] = value; }
        }

        /// <summary>
        /// Host_scan_ended and Host_scan_ended_iso are stored separately, each defaulting to its
        /// own suffix, so renaming one does not rename the other.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Host_scan_ended")]
        public string ExportToExcelColumnNameHost_scan_ended
        {
            get { return (string)this["ExportToExcelColumnNameHost_scan_ended"]; }
            set { this["ExportToExcelColumnNameHost_scan_ended"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Host_scan_ended_iso")]
        public string ExportToExcelColumnNameHost_scan_ended_iso
        {
            get { return (string)this["ExportToExcelColumnNameHost_scan_ended_iso"]; }
            set { this["ExportToExcelColumnNameHost_scan_ended_iso"] = value; }
        }

        /// <summary>
        /// The started pair mirrors the ended pair above: "Host_scan_started" here and
        /// "Host_scan_started_iso" next.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Host_scan_started")]
        public string ExportToExcelColumnNameHost_scan_started
        {
            get { return (string)this["ExportToExcelColumnNameHost_scan_started"]; }
            set { this["ExportToExcelColumnNameHost_scan_started"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Host_scan_started_iso")]
        public string ExportToExcelColumnNameHost_scan_started_iso
        {
            get { return (string)this["ExportToExcelColumnNameHost_scan_started_iso"]; }
            set { this["ExportToExcelColumnNameHost_scan_started_iso"] = value; }
        }

        /// <summary>
        /// This default is in PascalCase, "IssueBackground", unlike the underscore-style defaults,
        /// but it still equals its key suffix.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("IssueBackground")]
        public string ExportToExcelColumnNameIssueBackground
        {
            get { return (string)this["ExportToExcelColumnNameIssueBackground"]; }
            set { this["ExportToExcelColumnNameIssueBackground"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("IssueDetail")]
        public string ExportToExcelColumnNameIssueDetail
        {
            get { return (string)this["ExportToExcelColumnNameIssueDetail"]; }
            set { this["ExportToExcelColumnNameIssueDetail"] = value; }
        }

        /// <summary>
        /// The default "Location" follows the same rule as the other column names.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Location")]
        public string ExportToExcelColumnNameLocation
        {
            get { return (string)this["ExportToExcelColumnNameLocation"]; }
            set { this["ExportToExcelColumnNameLocation"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Mac_address")]
        public string ExportToExcelColumnNameMac_address
        {
            get { return (string)this["ExportToExcelColumnNameMac_address"]; }
            set { this["ExportToExcelColumnNameMac_address"] = value; }
        }

        /// <summary>
        /// Metasploit_name is a column name of its own, apart from Exploit_framework_metasploit
        /// above.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Metasploit_name")]
        public string ExportToExcelColumnNameMetasploit_name
        {
            get { return (string)this["ExportToExcelColumnNameMetasploit_name"]; }
            set { this["ExportToExcelColumnNameMetasploit_name"] = value; }
        }

        /// <summary>
        /// The key is ExportToExcelColumnNameName, with Name twice, and its default is just "Name".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Name")]
        public string ExportToExcelColumnNameName
        {
            get { return (string)this["ExportToExcelColumnNameName"]; }
            set { this["ExportToExcelColumnNameName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Netbios")]
        public string ExportToExcelColumnNameNetbios
        {
            get { return (string)this["ExportToExcelColumnNameNetbios"]; }
            set { this["ExportToExcelColumnNameNetbios"] = value; }
        }

        /// <summary>
        /// With nothing saved, this returns "Operating_system".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Operating_system")]
        public string ExportToExcelColumnNameOperating_system
        {
            get { return (string)this["ExportToExcelColumnNameOperating_system"]; }
            set { this["ExportToExcelColumnNameOperating_system"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Osvdb_numbers")]
        public string ExportToExcelColumnNameOsvdb_numbers
        {
            get { return (string)this["ExportToExcelColumnNameOsvdb_numbers"]; }
            set { this["ExportToExcelColumnNameOsvdb_numbers"] = value; }
        }

        /// <summary>
        /// Each of the date-style columns (this one, Plugin_modification_date,
        /// Plugin_publication_date and the Vulnerability_* dates) is a separate string key.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Patch_publication_date")]
        public string ExportToExcelColumnNamePatch_publication_date
        {
            get { return (string)this["ExportToExcelColumnNamePatch_publication_date"]; }
            set { this["ExportToExcelColumnNamePatch_publication_date"] = value; }
        }

        /// <summary>
        /// The default "Path" is a column name stored like the others; it has no link to
        /// PluginPath, which GetPluginPath uses as a folder.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Path")]
        public string ExportToExcelColumnNamePath
        {
            get { return (string)this["ExportToExcelColumnNamePath"]; }
            set { this["ExportToExcelColumnNamePath"] = value; }
        }

        /// <summary>
        /// The Plugin_* column names are export column texts only; none of them is read by
        /// PluginHandler's plugin code.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Plugin_family")]
        public string ExportToExcelColumnNamePlugin_family
        {
            get { return (string)this["ExportToExcelColumnNamePlugin_family"]; }
            set { this["ExportToExcelColumnNamePlugin_family"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Plugin_id")]
        public string ExportToExcelColumnNamePlugin_id
        {
            get { return (string)this["ExportToExcelColumnNamePlugin_id"]; }
            set { this["ExportToExcelColumnNamePlugin_id"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Plugin_modification_date")]
        public string ExportToExcelColumnNamePlugin_modification_date
        {
            get { return (string)this["ExportToExcelColumnNamePlugin_modification_date"]; }
            set { this["ExportToExcelColumnNamePlugin_modification_date"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Plugin_name")]
        public string ExportToExcelColumnNamePlugin_name
        {
            get { return (string)this["ExportToExcelColumnNamePlugin_name"]; }
            set { this["ExportToExcelColumnNamePlugin_name"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Plugin_output")]
        public string ExportToExcelColumnNamePlugin_output
        {
            get { return (string)this["ExportToExcelColumnNamePlugin_output"]; }
            set { this["ExportToExcelColumnNamePlugin_output"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Plugin_publication_date")]
        public string ExportToExcelColumnNamePlugin_publication_date
        {
            get { return (string)this["ExportToExcelColumnNamePlugin_publication_date"]; }
            set { this["ExportToExcelColumnNamePlugin_publication_date"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Plugin_type")]
        public string ExportToExcelColumnNamePlugin_type
        {
            get { return (string)this["ExportToExcelColumnNamePlugin_type"]; }
            set { this["ExportToExcelColumnNamePlugin_type"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Plugin_version")]
        public string ExportToExcelColumnNamePlugin_version
        {
            get { return (string)this["ExportToExcelColumnNamePlugin_version"]; }
            set { this["ExportToExcelColumnNamePlugin_version"] = value; }
        }

        /// <summary>
        /// Port and Protocol are independent settings, defaulting to "Port" and "Protocol".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Port")]
        public string ExportToExcelColumnNamePort
        {
            get { return (string)this["ExportToExcelColumnNamePort"]; }
            set { this["ExportToExcelColumnNamePort"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Protocol")]
        public string ExportToExcelColumnNameProtocol
        {
            get { return (string)this["ExportToExcelColumnNameProtocol"]; }
            set { this["ExportToExcelColumnNameProtocol"] = value; }
        }

        /// <summary>
        /// The default "RemediationBackground" is PascalCase, like IssueBackground, and
        /// RemediationDetail follows the same form.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("RemediationBackground")]
        public string ExportToExcelColumnNameRemediationBackground
        {
            get { return (string)this["ExportToExcelColumnNameRemediationBackground"]; }
            set { this["ExportToExcelColumnNameRemediationBackground"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("RemediationDetail")]
        public string ExportToExcelColumnNameRemediationDetail
        {
            get { return (string)this["ExportToExcelColumnNameRemediationDetail"]; }
            set { this["ExportToExcelColumnNameRemediationDetail"] = value; }
        }

        /// <summary>
        /// Request and Response are separate keys with the defaults "Request" and "Response".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Request")]
        public string ExportToExcelColumnNameRequest
        {
            get { return (string)this["ExportToExcelColumnNameRequest"]; }
            set { this["ExportToExcelColumnNameRequest"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Response")]
        public string ExportToExcelColumnNameResponse
        {
            get { return (string)this["ExportToExcelColumnNameResponse"]; }
            set { this["ExportToExcelColumnNameResponse"] = value; }
        }

        /// <summary>
        /// With no saved value this returns "Risk_factor".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Risk_factor")]
        public string ExportToExcelColumnNameRisk_factor
        {
            get { return (string)this["ExportToExcelColumnNameRisk_factor"]; }
            set { this["ExportToExcelColumnNameRisk_factor"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("See_also")]
        public string ExportToExcelColumnNameSee_also
        {
            get { return (string)this["ExportToExcelColumnNameSee_also"]; }
            set { this["ExportToExcelColumnNameSee_also"] = value; }
        }

        /// <summary>
        /// The default "SerialNumber" is PascalCase without an underscore, matching its key suffix.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("SerialNumber")]
        public string ExportToExcelColumnNameSerialNumber
        {
            get { return (string)this["ExportToExcelColumnNameSerialNumber"]; }
            set { this["ExportToExcelColumnNameSerialNumber"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Service_name")]
        public string ExportToExcelColumnNameService_name
        {
            get { return (string)this["ExportToExcelColumnNameService_name"]; }
            set { this["ExportToExcelColumnNameService_name"] = value; }
        }

        /// <summary>
        /// Severity and Severity_number are distinct keys; the column names are unrelated to the
        /// SeverityColor* settings further down.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Severity")]
        public string ExportToExcelColumnNameSeverity
        {
            get { return (string)this["ExportToExcelColumnNameSeverity"]; }
            set { this["ExportToExcelColumnNameSeverity"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Severity_number")]
        public string ExportToExcelColumnNameSeverity_number
        {
            get { return (string)this["ExportToExcelColumnNameSeverity_number"]; }
            set { this["ExportToExcelColumnNameSeverity_number"] = value; }
        }

        /// <summary>
        /// The default "Solution" equals its key suffix.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Solution")]
        public string ExportToExcelColumnNameSolution
        {
            get { return (string)this["ExportToExcelColumnNameSolution"]; }
            set { this["ExportToExcelColumnNameSolution"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Stig_severity")]
        public string ExportToExcelColumnNameStig_severity
        {
            get { return (string)this["ExportToExcelColumnNameStig_severity"]; }
            set { this["ExportToExcelColumnNameStig_severity"] = value; }
        }

        /// <summary>
        /// The default "Synopsis" equals its key suffix.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Synopsis")]
        public string ExportToExcelColumnNameSynopsis
        {
            get { return (string)this["ExportToExcelColumnNameSynopsis"]; }
            set { this["ExportToExcelColumnNameSynopsis"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("System_type")]
        public string ExportToExcelColumnNameSystem_type
        {
            get { return (string)this["ExportToExcelColumnNameSystem_type"]; }
            set { this["ExportToExcelColumnNameSystem_type"] = value; }
        }

        /// <summary>
        /// ExportToExcelColumnNameType defaults to the word "Type", which is only a string value
        /// here.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Type")]
        public string ExportToExcelColumnNameType
        {
            get { return (string)this["ExportToExcelColumnNameType"]; }
            set { this["ExportToExcelColumnNameType"] = value; }
        }

        /// <summary>
        /// Vulnerability_fixed and Vulnerability_fixed_date are stored separately, each with its
        /// own default.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Vulnerability_fixed")]
        public string ExportToExcelColumnNameVulnerability_fixed
        {
            get { return (string)this["ExportToExcelColumnNameVulnerability_fixed"]; }
            set { this["ExportToExcelColumnNameVulnerability_fixed"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Vulnerability_fixed_date")]
        public string ExportToExcelColumnNameVulnerability_fixed_date
        {
            get { return (string)this["ExportToExcelColumnNameVulnerability_fixed_date"]; }
            set { this["ExportToExcelColumnNameVulnerability_fixed_date"] = value; }
        }

        /// <summary>
        /// This is the last column-name setting, and its default, "Vulnerability_publication_date",
        /// follows the same suffix rule.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Vulnerability_publication_date")]
        public string ExportToExcelColumnNameVulnerability_publication_date
        {
            get { return (string)this["ExportToExcelColumnNameVulnerability_publication_date"]; }
            set { this["ExportToExcelColumnNameVulnerability_publication_date"] = value; }
        }

        /// <summary>
        /// GetPluginPath reads this flag; while it is false, the default, PluginPath is ignored and
        /// the LocalAppData folder is used. The text "False" is converted to the bool false.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool PluginPathCustomPath
        {
            // The cast to bool works because the default text is converted to the property's
            // declared type before it is stored.
            get { return (bool)this["PluginPathCustomPath"]; }
            set { this["PluginPathCustomPath"] = value; }
        }

        /// <summary>
        /// Defaults to false, like the other custom-path flags.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ReportOutputCustomPath
        {
            get { return (bool)this["ReportOutputCustomPath"]; }
            set { this["ReportOutputCustomPath"] = value; }
        }

        /// <summary>
        /// The path defaults to an empty string, not to null.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ReportOutputPath
        {
            get { return (string)this["ReportOutputPath"]; }
            set { this["ReportOutputPath"] = value; }
        }

        /// <summary>
        /// The default text "Purple" is converted to a Color by the type's converter, which gives
        /// the known colour Purple.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Purple")]
        public Color SeverityColorCritical
        {
            // Color is a struct, so the cast yields a copy; changing the colour means assigning a
            // new value through the setter.
            get { return (Color)this["SeverityColorCritical"]; }
            set { this["SeverityColorCritical"] = value; }
        }

        /// <summary>
        /// The display name for the critical level is kept apart from its colour, so renaming
        /// "Critical" leaves the colour Purple as it is.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Critical")]
        public string SeverityColorCriticalName
        {
            get { return (string)this["SeverityColorCriticalName"]; }
            set { this["SeverityColorCriticalName"] = value; }
        }

        /// <summary>
        /// The high level defaults to the known colour Red, and its name to "High" just below.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Red")]
        public Color SeverityColorHigh
        {
            get { return (Color)this["SeverityColorHigh"]; }
            set { this["SeverityColorHigh"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("High")]
        public string SeverityColorHighName
        {
            get { return (string)this["SeverityColorHighName"]; }
            set { this["SeverityColorHighName"] = value; }
        }

        /// <summary>
        /// The key is SeverityColorInformationName, without the "al" of SeverityColorInformational
        /// below; code that pairs the two must use these exact spellings.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Informational")]
        public string SeverityColorInformationName
        {
            get { return (string)this["SeverityColorInformationName"]; }
            set { this["SeverityColorInformationName"] = value; }
        }

        /// <summary>
        /// The informational level defaults to Gray, and its name above to "Informational".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Gray")]
        public Color SeverityColorInformational
        {
            get { return (Color)this["SeverityColorInformational"]; }
            set { this["SeverityColorInformational"] = value; }
        }

        /// <summary>
        /// The low level defaults to Green, and its name below to "Low".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Green")]
        public Color SeverityColorLow
        {
            get { return (Color)this["SeverityColorLow"]; }
            set { this["SeverityColorLow"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Low")]
        public string SeverityColorLowName
        {
            get { return (string)this["SeverityColorLowName"]; }
            set { this["SeverityColorLowName"] = value; }
        }

        /// <summary>
        /// The medium level defaults to Yellow, and its name below to "Medium".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Yellow")]
        public Color SeverityColorMedium
        {
            get { return (Color)this["SeverityColorMedium"]; }
            set { this["SeverityColorMedium"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Medium")]
        public string SeverityColorMediumName
        {
            get { return (string)this["SeverityColorMediumName"]; }
            set { this["SeverityColorMediumName"] = value; }
        }

        /// <summary>
        /// Defaults to true, unlike the custom-path flags, which default to false.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool SeverityFontColorAutomatic
        {
            get { return (bool)this["SeverityFontColorAutomatic"]; }
            set { this["SeverityFontColorAutomatic"] = value; }
        }

        /// <summary>
        /// All five severity font colours default to Black, so with nothing saved the levels differ
        /// only in their SeverityColor* values.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Black")]
        public Color SeverityFontColorCritical
        {
            get { return (Color)this["SeverityFontColorCritical"]; }
            set { this["SeverityFontColorCritical"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Black")]
        public Color SeverityFontColorHigh
        {
            get { return (Color)this["SeverityFontColorHigh"]; }
            set { this["SeverityFontColorHigh"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Black")]
        public Color SeverityFontColorInformational
        {
            get { return (Color)this["SeverityFontColorInformational"]; }
            set { this["SeverityFontColorInformational"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Black")]
        public Color SeverityFontColorLow
        {
            get { return (Color)this["SeverityFontColorLow"]; }
            set { this["SeverityFontColorLow"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Black")]
        public Color SeverityFontColorMedium
        {
            get { return (Color)this["SeverityFontColorMedium"]; }
            set { this["SeverityFontColorMedium"] = value; }
        }

        /// <summary>
        /// Defaults to false, like the other custom-path flags.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SqlTemplateCustomPath
        {
            get { return (bool)this["SqlTemplateCustomPath"]; }
            set { this["SqlTemplateCustomPath"] = value; }
        }

        /// <summary>
        /// SqlTemplatePath also defaults to an empty string.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SqlTemplatePath
        {
            get { return (string)this["SqlTemplatePath"]; }
            set { this["SqlTemplatePath"] = value; }
        }

        /// <summary>
        /// XmlTemplateFileCustomPath and XmlTemplateFilePath are separate settings with defaults
        /// false and an empty string.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool XmlTemplateFileCustomPath
        {
            get { return (bool)this["XmlTemplateFileCustomPath"]; }
            set { this["XmlTemplateFileCustomPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string XmlTemplateFilePath
        {
            get { return (string)this["XmlTemplateFilePath"]; }
            set { this["XmlTemplateFilePath"] = value; }
        }

        /// <summary>
        /// GetPluginPath uses this value only when PluginPathCustomPath is true and returns it as
        /// stored, with no check that the folder exists; LoadPluginsInUsersChooseSettingsPath then
        /// treats a missing folder as holding no plugins.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PluginPath
        {
            get { return (string)this["PluginPath"]; }
            set { this["PluginPath"] = value; }
        }

        /// <summary>
        /// Holds plugin ids joined by commas, as written by
        /// SaveUserDefaultCreateWordReportActivePreHookIds. The order of the ids is the order in
        /// which LoadCreateWordReportActivePreHooksPlugins returns the plugins, so "b,a" yields
        /// plugin b, then a.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CreateWordReportActivePreHookIds
        {
            get { return (string)this["CreateWordReportActivePreHookIds"]; }
            set { this["CreateWordReportActivePreHookIds"] = value; }
        }

        /// <summary>
        /// Kept apart from the pre-hook list, so the same plugin id may be saved in both and is
        /// then returned by both active-hook loaders.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CreateWordReportActivePostHookIds
        {
            get { return (string)this["CreateWordReportActivePostHookIds"]; }
            set { this["CreateWordReportActivePostHookIds"] = value; }
        }
    }
}
