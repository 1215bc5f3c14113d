/*
 * Locates plugin files in a per-user folder, turns the comma-joined hook id strings kept in
 * Settings into ordered plugin lists for the Word report, and writes plugin source back to disk.
 * Each load call rereads and parses the whole folder, so the lists reflect the files present at
 * that moment. Running a plugin compiles its source in memory with Roslyn against this program's
 * assembly and the runtime's platform assemblies, loads the result and invokes a MainMethod that
 * takes List<Host>. Failures in saving and running are caught and come back as a message with
 * false or null instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DrateZa.Helpers;
using DrateZa.Parsers;
using DrateZa.Properties;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;

namespace DrateZa.Plugins
{
    /// <summary>
    /// Finds the plugin files, keeps the active Word report hooks in the settings, saves plugins and
    /// compiles and runs a plugin's code on a list of hosts.
    /// </summary>
    public class PluginHandler
    {
        /// <summary>
        /// The user's plugin folder when a custom path is set, else LocalAppData\MeldeVex\JalvaTor\plugins.
        /// </summary>
        public static string GetPluginPath()
        {
            // When the flag is false, the stored PluginPath is ignored even if it holds a value.
            if (Settings.Default.PluginPathCustomPath == true)
            {
                return Settings.Default.PluginPath;
            }
            // The folder is only computed here, never created; a missing folder is handled by the
            // callers.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MeldeVex", "JalvaTor", "plugins");
        }

        /// <summary>
        /// Every *.nplugin file in the plugin folder, by file name. Files that do not parse are left out.
        /// A missing folder gives an empty list.
        /// </summary>
        public List<PluginFile> LoadPluginsInUsersChooseSettingsPath()
        {
            List<PluginFile> plugins = new List<PluginFile>();
            string pluginPath = GetPluginPath();
            // A missing folder is not an error: callers get an empty list, and nothing is created.
            if (!Directory.Exists(pluginPath))
            {
                return plugins;
            }
            // Directory.GetFiles gives no fixed order, so the paths are sorted. Since all of them
            // share one folder, this is in effect a sort by file name, and it decides which file
            // wins when two plugins share an id.
            foreach (string file in Directory.GetFiles(pluginPath, "*.nplugin").OrderBy(x => x))
            {
                PluginFile plugin = PluginParser.ReadPluginFromFile(file);
                // A null from ReadPluginFromFile marks a file that did not parse; it is skipped so
                // that one bad file does not hide the rest.
                if (plugin != null)
                {
                    plugins.Add(plugin);
                }
            }
            return plugins;
        }

        /// <summary>
        /// The folder is read again on every call, so files added or removed since the ids were
        /// saved show up at once.
        /// </summary>
        public List<PluginFile> LoadCreateWordReportActivePreHooksPlugins()
        {
            return activePlugins(GetUserDefaultCreateWordReportActivePreHookIds());
        }

        /// <summary>
        /// Gives the complement of the active list: every parsed plugin whose id is not among the
        /// saved pre-hook ids, in file-name order.
        /// </summary>
        public List<PluginFile> LoadCreateWordReportNotActivePreHookPlugins()
        {
            return notActivePlugins(GetUserDefaultCreateWordReportActivePreHookIds());
        }

        public List<PluginFile> LoadCreateWordReportActivePostHooksPlugins()
        {
            return activePlugins(GetUserDefaultCreateWordReportActivePostHookIds());
        }

        public List<PluginFile> LoadCreateWordReportNotActivePostHookPlugins()
        {
            return notActivePlugins(GetUserDefaultCreateWordReportActivePostHookIds());
        }

        public void SaveUserDefaultCreateWordReportActivePreHookIds(List<PluginFile> plugins)
        {
            // List order is kept in the joined string, and activePlugins later returns the plugins
            // in that same order.
            Settings.Default.CreateWordReportActivePreHookIds = string.Join(",", plugins.Select(x => x.Id));
            // Save persists every changed setting on the shared instance, not only this one.
            Settings.Default.Save();
        }

        public void SaveUserDefaultCreateWordReportActivePostHookIds(List<PluginFile> plugins)
        {
            Settings.Default.CreateWordReportActivePostHookIds = string.Join(",", plugins.Select(x => x.Id));
            Settings.Default.Save();
        }

        public List<string> GetUserDefaultCreateWordReportActivePreHookIds()
        {
            return splitIds(Settings.Default.CreateWordReportActivePreHookIds);
        }

        public List<string> GetUserDefaultCreateWordReportActivePostHookIds()
        {
            return splitIds(Settings.Default.CreateWordReportActivePostHookIds);
        }

        /// <summary>
        /// Writes the plugin's code, which holds its header, to the path.
        /// </summary>
        public bool SavePluginToPath(string path, PluginFile plugin, out string message)
        {
            try
            {
                // WriteAllText creates or overwrites the file in one call; any I/O or permission
                // error lands in the catch below.
                File.WriteAllText(path, plugin.Code);
                message = "Plugin saved to " + path;
                Log.log.Info(message);
                return true;
            }
            catch (Exception ex)
            {
                Log.log.Error(ex.Message);
                Log.log.Error(ex.ToString());
                // Only ex.Message goes to the caller; the full exception with its stack trace goes
                // to the log.
                message = "Error, the plugin could not be saved to " + path + ": " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Compiles the plugin's code against this program and the runtime, and calls MainMethod(List&lt;Host&gt;)
        /// on the type that has it. Returns its hosts when the plugin's return type is Hosts, else null.
        /// Compile errors and exceptions come back in the message.
        /// </summary>
        public List<Host> CompileAndRunCode(PluginFile plugin, out string message, List<Host> hosts)
        {
            try
            {
                Log.log.Info("Compiling plugin " + plugin.Name);
                // Referencing this program's own assembly lets plugin code use Host and the other
                // types in it. The path is kept so that the loop below can skip the same file.
                string programAssembly = typeof(Host).Assembly.Location;
                List<MetadataReference> references = new List<MetadataReference>();
                references.Add(MetadataReference.CreateFromFile(programAssembly));
                // On .NET Core and later, this runtime value lists the platform assembly paths
                // joined by the OS path separator. Referencing all of them lets a plugin use
                // framework types without naming references itself.
                foreach (string assembly in ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(Path.PathSeparator))
                {
                    // Empty entries, such as one left by a trailing separator, are skipped, and
                    // the program assembly is not added a second time.
                    if (assembly != string.Empty && assembly != programAssembly)
                    {
                        references.Add(MetadataReference.CreateFromFile(assembly));
                    }
                }

                // Each compilation gets a fresh name from a Guid in "N" format (32 hex digits, no
                // dashes), so repeated runs load assemblies whose names do not clash.
                CSharpCompilation compilation = CSharpCompilation.Create("Plugin" + Guid.NewGuid().ToString("N"),
                    new[] { CSharpSyntaxTree.ParseText(plugin.Code) }, references,
                    new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

                using (MemoryStream stream = new MemoryStream())
                {
                    // Emitting to memory keeps the compiled plugin off disk; the bytes are loaded
                    // from this stream further down.
                    EmitResult result = compilation.Emit(stream);
                    if (!result.Success)
                    {
                        message = "Error, the plugin " + plugin.Name + " does not compile:";
                        // Only errors are listed, one per line after the header; warnings neither
                        // stop the run nor appear in the message.
                        foreach (Diagnostic diagnostic in result.Diagnostics.Where(x => x.Severity == DiagnosticSeverity.Error))
                        {
                            message = message + Environment.NewLine + diagnostic.ToString();
                        }
                        Log.log.Error(message);
                        return null;
                    }

                    // Each successful run loads one more assembly into the process, and nothing
                    // here unloads it.
                    Assembly pluginAssembly = Assembly.Load(stream.ToArray());
                    // GetMethod finds a public method, static or instance, whose single parameter
                    // is exactly List<Host>. First throws when no type has one, and the catch then
                    // reports the run as failed.
                    Type type = pluginAssembly.GetTypes().First(x => x.GetMethod("MainMethod", new[] { typeof(List<Host>) }) != null);
                    // Activator.CreateInstance needs a public parameterless constructor and runs
                    // even when MainMethod is static. An exception inside MainMethod arrives
                    // wrapped in a TargetInvocationException, and its ToString in the catch shows
                    // the inner exception as well.
                    object returned = type.GetMethod("MainMethod", new[] { typeof(List<Host>) }).Invoke(Activator.CreateInstance(type), new object[] { hosts });
                    message = "Plugin " + plugin.Name + " ran.";
                    Log.log.Info(message);
                    // The return value is used only for plugins declared to return hosts. A
                    // returned value that is not a List<Host> makes the cast throw, and the run is
                    // then reported as failed.
                    if (plugin.ReturnType == ReturnType.Hosts)
                    {
                        return (List<Host>)returned;
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.log.Error(ex.Message);
                Log.log.Error(ex.ToString());
                // Unlike the save path, the caller's message carries the full ToString, stack
                // trace included, and it replaces the earlier "ran." message.
                message = "Error, the plugin " + plugin.Name + " failed: " + ex.ToString();
                return null;
            }
        }

        /// <summary>
        /// The plugins with the saved ids, in saved order.
        /// </summary>
        private List<PluginFile> activePlugins(List<string> ids)
        {
            // Each id is looked up in file-name order, so when two files share an id the first one
            // wins. Saved ids with no matching file are dropped, and an id saved twice adds its
            // plugin twice. For example, saved ids "b,a" with files for a and b give [b, a].
            List<PluginFile> plugins = LoadPluginsInUsersChooseSettingsPath();
            List<PluginFile> active = new List<PluginFile>();
            foreach (string id in ids)
            {
                PluginFile plugin = plugins.FirstOrDefault(x => x.Id == id);
                if (plugin != null)
                {
                    active.Add(plugin);
                }
            }
            return active;
        }

        private List<PluginFile> notActivePlugins(List<string> ids)
        {
            // Matching is exact and case-sensitive; saved ids that match no file have no effect on
            // the result.
            return LoadPluginsInUsersChooseSettingsPath().Where(x => !ids.Contains(x.Id)).ToList();
        }

        private List<string> splitIds(string ids)
        {
            // RemoveEmptyEntries drops the gaps left by doubled or trailing commas, so "x,,y,"
            // gives ["x", "y"]. Spaces are not trimmed, so " y" stays distinct from "y".
            return ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
