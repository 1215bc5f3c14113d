/*
 * Finds each host's vulnerabilities whose plugin id is "42411" and turns their output into share
 * and permission pairs. The first pair overwrites fields of the matching vulnerability in the
 * host's copy, and each further pair is appended to the copy as a new vulnerability. All edits go
 * to copies made up front. Finally every "42411" vulnerability of the copies becomes one row of a
 * semicolon-separated file before the copies are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DrateZa
{
    class TestClass
    {
        public class Mymethod
        {
            // Here as an example
            private string targetPath = "myCsv.csv";

            /// <summary>
            /// Returns the copies in the same order as the input, whether or not the CSV could be
            /// written.
            /// </summary>
            public List<Host> MainMethod(List<Host> hosts)
            {
                DrateZa.Plugins.StatusWindow.WriteLine("My plugin is started. For Alex Sample");
                // Make a copy of original host
                List<Host> CopyOfHosts = new List<Host>();
                // All copies are made before any edit, so CopyOfHosts[k] is always the copy of
                // hosts[k] and the index lookups below line up.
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
                    // The loop walks the original host's list. New entries are added only to the
                    // copy's list.
                    foreach (Vulnerability vuln in host.Vulnerabilities)
                    {
                        // An exact text match is required, so an id with extra spaces or another
                        // spelling is skipped.
                        if (vuln.Plugin_id == "42411")
                        {
                            // Each host's copy stands at the same index, so hosts that share an
                            // IP keep their own findings.
                            Host hostCopy = CopyOfHosts[hosts.IndexOf(host)];
                            DrateZa.Plugins.StatusWindow.WriteLine("Found SMB vulnerability on host " + host.Host_name);

                            // If the output has no share lines, the list is empty and the copy
                            // keeps its original values.
                            List<Tuple<string, string>> sharesAndPermissions = getSharesAndPermissions(vuln.Plugin_output);
                            for (int i = 0; i < sharesAndPermissions.Count(); i++)
                            {
                                DrateZa.Plugins.StatusWindow.WriteLine(host.Host_name + ": Found share: " + sharesAndPermissions[i].Item1 + " with permissions " + sharesAndPermissions[i].Item2);
                                // With three pairs, the matching vulnerability in the copy is
                                // rewritten once and two new vulnerabilities are appended.
                                if (i == 0)
                                {
                                    // First time. Replace original vulnerability output and actual value with share and permissions
                                    hostCopy.Vulnerabilities[host.Vulnerabilities.IndexOf(vuln)].Compliance_actual_value = sharesAndPermissions[i].Item1;
                                    // The share name and permission are kept in
                                    // Compliance_actual_value and Compliance_audit_file, and
                                    // saveToCsv reads them back from those fields. The index found
                                    // in the original list is valid in the copy because additions
                                    // only go at the end.
                                    hostCopy.Vulnerabilities[host.Vulnerabilities.IndexOf(vuln)].Compliance_audit_file = sharesAndPermissions[i].Item2;
                                    // For example, the output becomes "ADMIN$ read,write".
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
                                    // Appending at the end keeps the positions of the existing
                                    // entries, so a later "42411" vulnerability on the same host
                                    // still maps to the same index.
                                    hostCopy.Vulnerabilities.Add(vulnNew);
                                    DrateZa.Plugins.StatusWindow.WriteLine(host.Host_name + ": Adding share as new vulnerbility");                                    
                                }
                            }
                        }
                    }
                }
                

                // A write failure is only reported in the status window. The method still goes on
                // and returns the copies.
                if (saveToCsv(this.targetPath, CopyOfHosts))
                {
                    DrateZa.Plugins.StatusWindow.WriteLine("Result successfully saved to: " + this.targetPath);
                }
                DrateZa.Plugins.StatusWindow.WriteLine("My plugin is finished");
                return CopyOfHosts; 
            }
            /// <summary>
            /// Returns true after the file is written. Any exception is reported as its message and
            /// its full text, and false is returned.
            /// </summary>
            private bool saveToCsv(string targetPath, List<Host> hosts)
            {                    
                try
                {
                    // Create csv output 
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                    string delimiter = ";";                    
                    stringBuilder.AppendLine("Host name" + delimiter + "Host IP" + delimiter + "Operating system" + delimiter + "Share" + delimiter + "Permissions");
                    foreach (Host host in hosts)
                    {
                        foreach (Vulnerability vuln in host.Vulnerabilities)
                        {

                            // Appended vulnerabilities carry the same plugin id, so each share
                            // gets its own row. A "42411" entry that yielded no shares still gets
                            // a row with its original compliance values.
                            if (vuln.Plugin_id == "42411")
                            {
                                stringBuilder.AppendLine((host.Netbios + delimiter + host.Host_ip + delimiter + host.Operating_system + delimiter + vuln.Compliance_actual_value + delimiter + vuln.Compliance_audit_file));
                            }
                        }
                    }
                    // The relative path is resolved against the current working directory, and an
                    // existing file there is overwritten.
                    System.IO.File.WriteAllText(targetPath, stringBuilder.ToString());
                    return true;
                }
                catch (Exception e)
                {
                    DrateZa.Plugins.StatusWindow.WriteLine("Error, " + e.Message);
                    DrateZa.Plugins.StatusWindow.WriteLine(e.ToString());
                    return false;
                }
            }
            private List<Tuple<string, string>> getSharesAndPermissions(string pluginOutput)
            {
                
                // Because "\r\n" is listed first, a Windows line ending counts as one break. Empty
                // lines are kept, but they never contain the marker.
                string[] result = pluginOutput.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                List<Tuple<string, string>> sharesAndPermissions = new List<Tuple<string, string>>();

                // result [1] is "The following shares can be accessed as <username>:"
                for (int i = 0; i < result.Length; i++)
                {
                    // Only lines containing " - (" count as share lines, so the heading and blank
                    // lines are skipped.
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
                // Callers pass only lines containing " - (", so pFrom is never -1. LastIndexOf
                // splits at the final marker, so a name that contains the marker itself stays
                // whole.
                int pFrom = line.LastIndexOf(" - (");
                // For "  - ADMIN$ - (read)", the text before the marker is trimmed, its leading
                // hyphens are removed and it is trimmed again, giving "ADMIN$".
                return line.Substring(0, pFrom).Trim().TrimStart('-').Trim();
            }
            private string getSharePermission(string line)
            {
                // This relies on the same precondition as getShareName. Without the marker,
                // Substring(-1) would throw.
                int pFrom = line.LastIndexOf(" - (");
                
                // The tail from the last " - (" loses all hyphens, brackets and spaces. For example
                // "- (read,write)" becomes "read,write".
                return (line.Substring(pFrom)).Replace("-", "").Replace("(","").Replace(")","").Replace(" ", "");
            }
        }
    }
}
