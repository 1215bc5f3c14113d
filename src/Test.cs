using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DrateZa
{
    public class Test
    {
        // Test codes for your plugins
        public class Mymethod
        {
            // Here as an example
            private string targetPath = "myCsv.csv";

            /// <summary>
            /// Edits go only into the returned list built from host.Copy(). The input list is read
            /// but never added to.
            /// </summary>
            public List<Host> MainMethod(List<Host> hosts)
            {
                DrateZa.Plugins.StatusWindow.WriteLine("My plugin is started. For Alex Sample");
                // Make a copy of original host
                List<Host> CopyOfHosts = new List<Host>();
                foreach (var host in hosts)
                {
                    CopyOfHosts.Add(host.Copy());
                }


                // Here is a logic that will find shares and permission and add/replace plugin output of copied hosts
                // Steps:
                // loop through all hosts
                // loop through all vulnerabilities
                // find vulnerability with plugin_id "42411"
                // parse output of that plugin and get list in string list
                foreach (var host in hosts)
                {
                    foreach (Vulnerability vuln in host.Vulnerabilities)
                    {
                        if (vuln.Plugin_id == "42411")
                        {
                            // The host's own copy, at the same index, so hosts that share an IP
                            // each keep their own findings.
                            Host hostCopy = CopyOfHosts[hosts.IndexOf(host)];
                            DrateZa.Plugins.StatusWindow.WriteLine("Found SMB vulnerability on host " + host.Host_name);

                            List<Tuple<string, string>> sharesAndPermissions = getSharesAndPermissions(vuln.Plugin_output);
                            for (int i = 0; i < sharesAndPermissions.Count(); i++)
                            {
                                DrateZa.Plugins.StatusWindow.WriteLine(host.Host_name + ": Found share: " + sharesAndPermissions[i].Item1 + " with permissions " + sharesAndPermissions[i].Item2);
                                // The first share rewrites the copied finding in place. Every
                                // later share becomes an extra finding, so each share gets its own
                                // CSV row.
                                if (i == 0)
                                {
                                    // First time. Replace original vulnerability output and actual value with share and permissions
                                    hostCopy.Vulnerabilities[host.Vulnerabilities.IndexOf(vuln)].Compliance_actual_value = sharesAndPermissions[i].Item1;
                                    hostCopy.Vulnerabilities[host.Vulnerabilities.IndexOf(vuln)].Compliance_audit_file = sharesAndPermissions[i].Item2;
                                    hostCopy.Vulnerabilities[host.Vulnerabilities.IndexOf(vuln)].Plugin_output = sharesAndPermissions[i].Item1 + " " + sharesAndPermissions[i].Item2;
                                    DrateZa.Plugins.StatusWindow.WriteLine(host.Host_name + ": Changing plugin output to display share and permissions only");
                                }
                                else
                                {
                                    // Add new vulnerability-object with share and permissions
                                    var vulnNew = vuln.Copy();
                                    vulnNew.Compliance_actual_value = sharesAndPermissions[i].Item1;
                                    vulnNew.Compliance_audit_file = sharesAndPermissions[i].Item2;
                                    vulnNew.Plugin_output = sharesAndPermissions[i].Item1 + " " + sharesAndPermissions[i].Item2;
                                    hostCopy.Vulnerabilities.Add(vulnNew);
                                    DrateZa.Plugins.StatusWindow.WriteLine(host.Host_name + ": Adding share as new vulnerbility");                                    
                                }
                            }
                        }
                    }
                }
                

                // The path is relative, so the file is written to the current working directory. A
                // failed save is reported inside saveToCsv, and the copies are still returned.
                if (saveToCsv(this.targetPath, CopyOfHosts))
                {
                    DrateZa.Plugins.StatusWindow.WriteLine("Result successfully saved to: " + this.targetPath);
                }
                DrateZa.Plugins.StatusWindow.WriteLine("My plugin is finished");
                return CopyOfHosts; 
            }
            private bool saveToCsv(string targetPath, List<Host> hosts)
            {                    
                try
                {
                    // Create csv output 
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                    string delimiter = ";";                    
                    // Fields are joined with ';' and never quoted. A value holding ';' or a line
                    // break shifts the columns.
                    stringBuilder.AppendLine("Host name" + delimiter + "Host IP" + delimiter + "Operating system" + delimiter + "Share" + delimiter + "Permissions");
                    foreach (Host host in hosts)
                    {
                        foreach (Vulnerability vuln in host.Vulnerabilities)
                        {

                            if (vuln.Plugin_id == "42411")
                            {
                                // The "Host name" column is filled from Netbios, not Host_name.
                                stringBuilder.AppendLine((host.Netbios + delimiter + host.Host_ip + delimiter + host.Operating_system + delimiter + vuln.Compliance_actual_value + delimiter + vuln.Compliance_audit_file));
                            }
                        }
                    }
                    // WriteAllText replaces an existing file.
                    System.IO.File.WriteAllText(targetPath, stringBuilder.ToString());
                    return true;
                }
                catch (Exception e)
                {
                    // Any exception is only reported to the status window. The method returns
                    // false and does not rethrow.
                    DrateZa.Plugins.StatusWindow.WriteLine("Error, " + e.Message);
                    DrateZa.Plugins.StatusWindow.WriteLine(e.ToString());
                    return false;
                }
            }
            private List<Tuple<string, string>> getSharesAndPermissions(string pluginOutput)
            {
                
                // All three line-break styles are split on, so output from any platform yields one
                // entry per line.
                string[] result = pluginOutput.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                List<Tuple<string, string>> sharesAndPermissions = new List<Tuple<string, string>>();

                // result [1] is "The following shares can be accessed as <username>:"
                for (int i = 0; i < result.Length; i++)
                {
                    // Only lines containing " - (" count as share lines, so headers and blank
                    // lines are skipped. Output with no such line gives an empty list, and that
                    // host is left as it is.
                    if (result[i].Contains(" - ("))
                    {
                        string share = getShareName(result[i]);
                        string permission = getSharePermission(result[i]);
                        sharesAndPermissions.Add(new Tuple<string, string>(share, permission));
                    }
                }                
                return sharesAndPermissions;
            }
            private string getShareName(string line)
            {
                // The name stands between the leading "- " and the last " - (", so a name with
                // hyphens or spaces keeps them: "- IT-Dept Files - (read)" gives "IT-Dept Files".
                int pFrom = line.LastIndexOf(" - (");
                return line.Substring(0, pFrom).Trim().TrimStart('-').Trim();
            }
            private string getSharePermission(string line)
            {
                int pFrom = line.LastIndexOf(" - (");                                
                // From "- ADMIN$ - (read,write)" the tail " - (read,write)" becomes "read,write". All
                // hyphens, brackets and spaces are removed, including any inside the permission
                // text.
                return (line.Substring(pFrom)).Replace("-", "").Replace("(","").Replace(")","").Replace(" ", "");
            }
        }
    }
}
