/*
 * Each test writes .nplugin files, a header comment followed by C# code, into its own folder and
 * reads them through a fresh view model. Runs work either on demo hosts from a demo scan copied
 * into the local data folder or on WorkspaceHosts. A Hosts plugin that compiles and runs replaces
 * WorkspaceHosts, while a failed compile or a Void plugin leaves it alone. Other tests move
 * plugins between the active and inactive report pre- and post-hook lists, which are saved as id
 * lists in the settings, and check how PluginParser reads headers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrateZa;
using DrateZa.Helpers;
using DrateZa.Parsers;
using DrateZa.Plugins;
using DrateZa.Properties;
using DrateZa.Windows;
using Xunit;

namespace JalvaTor.Tests
{
    /// <summary>
    /// PluginsViewModel and PluginHandler behind it, on a temporary plugin folder set through the settings.
    /// </summary>
    public class PluginTests : IDisposable
    {
        /// <summary>
        /// Each test gets a new folder, because xUnit creates a new instance of the class for each
        /// test and these initializers run with it.
        /// </summary>
        private readonly string folder = TestFiles.NewFolder();
        /// <summary>
        /// These hold the settings from before the test, and Dispose puts them back.
        /// </summary>
        private readonly bool oldCustomPath = Settings.Default.PluginPathCustomPath;
        private readonly string oldPath = Settings.Default.PluginPath;
        private readonly string oldPreIds = Settings.Default.CreateWordReportActivePreHookIds;
        private readonly string oldPostIds = Settings.Default.CreateWordReportActivePostHookIds;
        private readonly string jalvaTorFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MeldeVex", "JalvaTor");

        public PluginTests()
        {
            Settings.Default.PluginPathCustomPath = true;
            Settings.Default.PluginPath = folder;
            // Clearing both saved hook lists makes every plugin start inactive, which
            // HookListsAreSavedAndReadBack relies on.
            Settings.Default.CreateWordReportActivePreHookIds = string.Empty;
            Settings.Default.CreateWordReportActivePostHookIds = string.Empty;
            // The demo scan where demo runs read it.
            Directory.CreateDirectory(Path.Combine(jalvaTorFolder, "data"));
            // Overwriting any earlier copy means each test reads the demo scan that ships with the
            // tests.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "Meldevex_demo.nessus"), Path.Combine(jalvaTorFolder, "data", "Meldevex_demo.nessus"), true);
        }

        public void Dispose()
        {
            Settings.Default.PluginPathCustomPath = oldCustomPath;
            Settings.Default.PluginPath = oldPath;
            Settings.Default.CreateWordReportActivePreHookIds = oldPreIds;
            Settings.Default.CreateWordReportActivePostHookIds = oldPostIds;
            // Saving stores the restored values, so anything a test saved is replaced by the
            // earlier settings.
            Settings.Default.Save();
        }

        private void writePlugin(string name, string id, string returnType, string code)
        {
            // The file is named after the id, and the header comes before the code in the same
            // text.
            File.WriteAllText(Path.Combine(folder, id + ".nplugin"), header(name, id, "Test plugin", "Lab", "1.0", returnType) + code);
        }

        /// <summary>A plugin header in a comment, its lines ended as PluginParser splits them.</summary>
        private static string header(string name, string id, string description, string author, string version, string returnType)
        {
            return string.Join(Environment.NewLine, "/*", "Name: " + name, "ID: " + id, "Description: " + description, "Author: " + author,
                "Version: " + version, "Return type: " + returnType, "*/", string.Empty);
        }

        /// <summary>src/Test.cs, a real plugin's code, from the source tree.</summary>
        private static string shareCsvPluginCode()
        {
            // Walks up from the test output folder until it finds a folder that holds src/Test.cs.
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "src", "Test.cs")))
            {
                dir = dir.Parent;
            }
            return File.ReadAllText(Path.Combine(dir.FullName, "src", "Test.cs"));
        }

        private PluginsViewModel newViewModel()
        {
            PluginsViewModel vm = new PluginsViewModel();
            // Points the view model at the same local data folder the constructor copied the demo
            // scan into.
            vm.FolderAppDataLocalJalvaTor = jalvaTorFolder;
            return vm;
        }

        /// <summary>Runs the selected plugin with the plugin folder as working directory, where src/Test.cs writes its CSV.</summary>
        private void runInPluginFolder(PluginsViewModel vm)
        {
            string workingDirectory = Directory.GetCurrentDirectory();
            // The current directory is shared by the whole process, so it is restored in finally
            // even if the command throws.
            Directory.SetCurrentDirectory(folder);
            try
            {
                vm.CompileAndRunCodeCommand.Execute(null);
            }
            finally
            {
                Directory.SetCurrentDirectory(workingDirectory);
            }
        }

        private List<Host> demoHosts()
        {
            string message;
            // Reads the same copied demo scan that demo runs use, giving hosts to pass in as
            // workspace hosts.
            return new NessusParser(Path.Combine(jalvaTorFolder, "data", "Meldevex_demo.nessus")).parseNessusFile(out message);
        }

        [Fact]
        public void DemoRunOfShareCsvPluginWritesCsvAndPluginLog()
        {
            writePlugin("Share CSV", "share-csv", "Hosts", shareCsvPluginCode());
            PluginsViewModel vm = newViewModel();
            // The folder's only plugin is selected when the view model is created.
            Assert.Equal("Share CSV", vm.SelectedPlugin.Name);
            // Deleting the log first leaves only this run's lines in it.
            StatusWindow.DeleteLog();
            runInPluginFolder(vm);

            Assert.Equal("Plugin Share CSV ran.", vm.StatusMessage);
            // There is one semicolon-separated row per share found in the demo scan, under a
            // header row.
            Assert.Equal(new[] { "Host name;Host IP;Operating system;Share;Permissions",
                "LABFILES01;192.0.2.10;Microsoft Windows Server 2016 Standard;ADMIN$;readable,writable",
                "LABFILES01;192.0.2.10;Microsoft Windows Server 2016 Standard;C$;readable,writable",
                "LABFILES01;192.0.2.10;Microsoft Windows Server 2016 Standard;PUBLIC;readable" },
                File.ReadAllLines(Path.Combine(folder, "myCsv.csv")));
            string log = StatusWindow.ReadLog();
            Assert.Contains("Found SMB vulnerability on host labfiles01", log);
            Assert.Contains("labfiles01: Found share: PUBLIC with permissions readable", log);
            Assert.Contains("Result successfully saved to: myCsv.csv", log);
            Assert.Contains("My plugin is finished", log);
        }

        [Fact]
        public void WorkspaceRunReplacesWorkspaceHostsWithPluginHosts()
        {
            writePlugin("Share CSV", "share-csv", "Hosts", shareCsvPluginCode());
            PluginsViewModel vm = newViewModel();
            List<Host> hosts = demoHosts();
            // A share whose name holds a hyphen and a space.
            hosts[0].Vulnerabilities.Single(v => v.Plugin_id == "42411").Plugin_output += "\n- IT-Dept Files - (readable)\n";
            // With demo data off, the plugin runs on WorkspaceHosts.
            vm.UseDemoData = false;
            vm.WorkspaceHosts = hosts;
            runInPluginFolder(vm);

            Assert.Equal("Plugin Share CSV ran.", vm.StatusMessage);
            // A successful Hosts run puts a new list in WorkspaceHosts rather than changing the
            // old one.
            Assert.NotSame(hosts, vm.WorkspaceHosts);
            Assert.Equal(3, vm.WorkspaceHosts.Count);
            // The host's single share finding becomes one finding per share, each holding a share
            // name, in output order.
            Assert.Equal(new[] { "ADMIN$", "C$", "PUBLIC", "IT-Dept Files" }, vm.WorkspaceHosts[0].Vulnerabilities.Where(v => v.Plugin_id == "42411").Select(v => v.Compliance_actual_value));
            // The plugin edits copies: the workspace's hosts before the run keep their one finding.
            Assert.Single(hosts[0].Vulnerabilities, v => v.Plugin_id == "42411");
            Assert.StartsWith("The following shares", hosts[0].Vulnerabilities.Single(v => v.Plugin_id == "42411").Plugin_output);
        }

        [Theory]
        // Does not compile: the compiler's error is shown.
        [InlineData("Hosts", "return hosts }", "error CS1002")]
        // Compiles and runs, but a Void plugin's hosts are not taken.
        [InlineData("Void", "return new List<Host>(); }", "Plugin Broken ran.")]
        public void RunThatGivesNoHostsLeavesWorkspaceHostsUntouched(string returnType, string body, string status)
        {
            // body supplies the method's last statement and its closing brace, so return hosts }
            // lacks its semicolon and fails with CS1002.
            writePlugin("Broken", "broken", returnType, "using System.Collections.Generic;\nnamespace DrateZa\n{\npublic class Broken\n{\npublic List<Host> MainMethod(List<Host> hosts)\n{\n" + body + "\n}\n}\n");
            PluginsViewModel vm = newViewModel();
            List<Host> hosts = demoHosts();
            vm.UseDemoData = false;
            vm.WorkspaceHosts = hosts;

            // The working directory needs no change here, since these plugins write no files.
            vm.CompileAndRunCodeCommand.Execute(null);

            Assert.Contains(status, vm.StatusMessage);
            // Neither the failed compile nor the Void result replaces the list, so the same
            // reference remains.
            Assert.Same(hosts, vm.WorkspaceHosts);
            Assert.Equal(3, hosts.Count);
        }

        [Fact]
        public void HookListsAreSavedAndReadBack()
        {
            writePlugin("A", "a", "Void", string.Empty);
            writePlugin("B", "b", "Void", string.Empty);
            writePlugin("C", "c", "Void", string.Empty);
            PluginsViewModel vm = newViewModel();
            // With both saved id lists empty, every plugin starts inactive, in id order, and there
            // is nothing to save.
            Assert.Empty(vm.CreateWordReportActivePreHooks);
            Assert.Equal(new[] { "a", "b", "c" }, vm.CreateWordReportNotActivePreHooks.Select(p => p.Id));
            Assert.False(vm.SaveChangesToCreateWordActiveHookPluginsCommand.CanExecute(null));

            // Only the post list differs from what is saved.
            vm.SelectedCreateWordReportPostHookNotActivePlugin = vm.CreateWordReportNotActivePostHooks[1];
            vm.MakeSelectedCreateWordReportPostHookActiveCommand.Execute(null);
            // Any difference from the saved ids enables saving, here post list b.
            Assert.True(vm.SaveChangesToCreateWordActiveHookPluginsCommand.CanExecute(null));

            // Always taking index 0 moves a, b and c in turn, giving active pre hooks a, b, c.
            for (int i = 0; i < 3; i++)
            {
                vm.SelectedCreateWordReportPreHookNotActivePlugin = vm.CreateWordReportNotActivePreHooks[0];
                vm.MakeSelectedCreateWordReportPreHookActiveCommand.Execute(null);
            }
            vm.SelectedCreateWordReportPreHookActivePlugin = vm.CreateWordReportActivePreHooks[2];
            // Move down is disabled for the last entry, and move up for the first.
            Assert.False(vm.CreateWordReportActivePreHookSelectedPluginMoveDownCommand.CanExecute(null));
            // c moves up to give a, c, b; then a moves down to give c, a, b; making b inactive
            // leaves c, a.
            vm.CreateWordReportActivePreHookSelectedPluginMoveUpCommand.Execute(null);
            vm.SelectedCreateWordReportPreHookActivePlugin = vm.CreateWordReportActivePreHooks[0];
            Assert.False(vm.CreateWordReportActivePreHookSelectedPluginMoveUpCommand.CanExecute(null));
            vm.CreateWordReportActivePreHookSelectedPluginMoveDownCommand.Execute(null);
            vm.SelectedCreateWordReportPreHookActivePlugin = vm.CreateWordReportActivePreHooks[2];
            vm.MakeSelectedCreateWordReportPreHookNotActiveCommand.Execute(null);
            Assert.Equal(new[] { "c", "a" }, vm.CreateWordReportActivePreHooks.Select(p => p.Id));

            vm.SaveChangesToCreateWordActiveHookPluginsCommand.Execute(null);
            Assert.False(vm.SaveChangesToCreateWordActiveHookPluginsCommand.CanExecute(null));
            // The active pre list is saved as its ids in order, joined with commas.
            Assert.Equal("c,a", Settings.Default.CreateWordReportActivePreHookIds);

            // A new view model rebuilds the lists from the saved ids: active ones in saved order,
            // inactive ones in id order.
            PluginsViewModel reread = newViewModel();
            Assert.Equal(new[] { "c", "a" }, reread.CreateWordReportActivePreHooks.Select(p => p.Id));
            Assert.Equal(new[] { "b" }, reread.CreateWordReportNotActivePreHooks.Select(p => p.Id));
            Assert.Equal(new[] { "b" }, reread.CreateWordReportActivePostHooks.Select(p => p.Id));
            Assert.Equal(new[] { "a", "c" }, reread.CreateWordReportNotActivePostHooks.Select(p => p.Id));
            Assert.False(reread.SaveChangesToCreateWordActiveHookPluginsCommand.CanExecute(null));
            reread.SelectedCreateWordReportPreHookActivePlugin = reread.CreateWordReportActivePreHooks[1];
            // Moving a above c differs from the saved order, which is enough to enable saving
            // again.
            reread.CreateWordReportActivePreHookSelectedPluginMoveUpCommand.Execute(null);
            Assert.True(reread.SaveChangesToCreateWordActiveHookPluginsCommand.CanExecute(null));
        }

        [Fact]
        public void PluginParserReadsEveryHeaderAndRefusesUnknownReturnType()
        {
            string message;
            // Header keys are read line by line, and the path is kept as given.
            PluginFile plugin = PluginParser.ReadPluginFromText(header("Share CSV", "share-csv", "Lists shares", "Lab", "1.2", "Hosts") + "class X { }", "/plugins/file.nplugin", out message);
            Assert.Equal(string.Empty, message);
            Assert.Equal(new[] { "Share CSV", "share-csv", "Lists shares", "Lab", "1.2", "/plugins/file.nplugin" },
                new[] { plugin.Name, plugin.Id, plugin.Description, plugin.Author, plugin.Version, plugin.Path });
            Assert.Equal(ReturnType.Hosts, plugin.ReturnType);
            // Only the end of Code is checked, so the body must be kept as written.
            Assert.EndsWith("class X { }", plugin.Code);
            // A key after a comment mark, and a key that ends its line.
            plugin = PluginParser.ReadPluginFromText("// Name: Share CSV\nAuthor:\n", string.Empty, out message);
            Assert.Equal(new[] { "Share CSV", string.Empty }, new[] { plugin.Name, plugin.Author });

            // A return type other than the known ones gives null and a message naming it.
            Assert.Null(PluginParser.ReadPluginFromText(header("X", "x", "d", "a", "1", "Table"), string.Empty, out message));
            Assert.Contains("Table", message);
        }
    }
}
