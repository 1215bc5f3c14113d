using System;
using System.Collections.Generic;
using System.Windows.Input;
using DrateZa.Helpers;
using DrateZa.Plugins;

namespace DrateZa.Model
{
    /// <summary>
    /// View model behind AddPluginWindow: the plugin being added or edited, the demo hosts it can be
    /// tried on, and the message of the last try.
    /// </summary>
    public class AddPluginViewModel : ObservableObject
    {
        private PluginFile _selectedPlugin = new PluginFile();
        private List<Host> _hosts = new List<Host>();
        private string _statusMessage = string.Empty;

        public PluginFile SelectedPlugin
        {
            get
            {
                return _selectedPlugin;
            }

            set
            {
                _selectedPlugin = value;
                RaisePropertyChanged("SelectedPlugin");
            }
        }

        public List<Host> Hosts
        {
            get
            {
                return _hosts;
            }

            set
            {
                _hosts = value;
                RaisePropertyChanged("Hosts");
            }
        }

        public string StatusMessage
        {
            get
            {
                return _statusMessage;
            }

            set
            {
                _statusMessage = value;
                RaisePropertyChanged("StatusMessage");
            }
        }

        public ICommand TryPluginCommand
        {
            get
            {
                return new RelayCommand(tryPluginCommandExecute);
            }
        }

        /// <summary>
        /// Runs the plugin's code on Hosts and shows PluginHandler's message; the returned hosts are
        /// not kept.
        /// </summary>
        private void tryPluginCommandExecute()
        {
            PluginHandler pluginHandler = new PluginHandler();
            string message = string.Empty;
            pluginHandler.CompileAndRunCode(SelectedPlugin, out message, Hosts);
            StatusMessage = message;
        }
    }
}
