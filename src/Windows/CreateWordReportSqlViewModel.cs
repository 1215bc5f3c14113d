/*
 * Produces a Word report from the selected SQL template for the bound hosts, and lets plugins
 * rewrite the host list before and after. CreateReportFromSqlTemplate copies Hosts into a list and
 * threads it through the active pre-hook plugins via runPlugins. It turns the resulting hosts into
 * host and finding items for WordDocumentGeneratorSql, then passes the same hosts to the post-hook
 * plugins. Any exception along the way is logged and yields false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrateZa.Database;
using DrateZa.Helpers;
using DrateZa.Output;
using DrateZa.Parsers;
using DrateZa.Plugins;

namespace DrateZa.Windows
{
    /// <summary>
    /// Creates a Word report from a SQL template, with the active pre-hook plugins run on the hosts
    /// before and the active post-hook plugins after.
    /// </summary>
    public class CreateWordReportSqlViewModel : ObservableObject
    {
        private ObservableCollection<Host> _hosts = new ObservableCollection<Host>();
        private string _targetFilePath = string.Empty;
        private TemplateFile _selectedTemplate;

        public ObservableCollection<Host> Hosts
        {
            get { return _hosts; }
            set { _hosts = value; RaisePropertyChanged("Hosts"); }
        }

        public string TargetFilePath
        {
            get { return _targetFilePath; }
            set { _targetFilePath = value; RaisePropertyChanged("TargetFilePath"); }
        }

        public TemplateFile SelectedTemplate
        {
            get { return _selectedTemplate; }
            set { _selectedTemplate = value; RaisePropertyChanged("SelectedTemplate"); }
        }

        /// <summary>
        /// SelectedTemplate must be set first; a null template throws inside the try, and the
        /// method returns false.
        /// </summary>
        public bool CreateReportFromSqlTemplate(string targetFile)
        {
            try
            {
                PluginHandler pluginHandler = new PluginHandler();
                // ToList hands the plugins a separate list, so adding, removing or reordering
                // entries leaves the bound collection as it is; the Host objects themselves are
                // shared.
                List<Host> hosts = runPlugins(pluginHandler, pluginHandler.LoadCreateWordReportActivePreHooksPlugins(), Hosts.ToList());

                TemplateFile templateInfo = new TemplateInfoParser().ReadTemplateInfo(SelectedTemplate.FilePath);
                SqliteDatabaseHandler databaseHandler = new SqliteDatabaseHandler();
                bool result = WordDocumentGeneratorSql.Generate(SelectedTemplate.FilePath, targetFile, databaseHandler, databaseHandler.CreateHostVulnerabilityItems(hosts), false, true, templateInfo.AddNewLineAfterTableRowsContentType);

                // Hosts returned by post-hook plugins are discarded and the generator's result is
                // returned, so a post-hook exception after generation still ends in false through
                // the catch.
                runPlugins(pluginHandler, pluginHandler.LoadCreateWordReportActivePostHooksPlugins(), hosts);
                return result;
            }
            catch (Exception ex)
            {
                Log.log.Error(ex.Message);
                Log.log.Error(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Runs the plugins in turn; a plugin that returns hosts replaces the hosts the next one gets.
        /// </summary>
        private List<Host> runPlugins(PluginHandler pluginHandler, List<PluginFile> plugins, List<Host> hosts)
        {
            // Example: with plugins A, B and C, if A returns null and B returns list X, then C
            // receives X and X is returned; with no plugins the input list comes back unchanged.
            foreach (PluginFile plugin in plugins)
            {
                string message = string.Empty;
                List<Host> returnedHosts = pluginHandler.CompileAndRunCode(plugin, out message, hosts);
                Log.log.Info("Plugin " + plugin.Name + ": " + message);
                if (returnedHosts != null)
                {
                    hosts = returnedHosts;
                }
            }
            return hosts;
        }
    }
}
