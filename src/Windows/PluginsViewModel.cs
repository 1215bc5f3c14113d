/*
 * Drives the plugin management window. It lists the plugin files in the plugin folder, shows the
 * selected plugin's code in an editor document, and lets the user add, edit, delete and test-run
 * plugins. It also keeps the Word-report pre-hooks and post-hooks in four observable lists, split
 * into active and not active, with commands to move plugins between those lists, reorder them and
 * save the active order through PluginHandler. windowLoaded is the central refresh: the
 * constructor and the add, edit and delete commands all call it to reset the selection and reload
 * every list. Each command pairs an execute method with a can-execute method, and most failures
 * are logged and appended to StatusMessage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

using System.IO;
using DrateZa.Helpers;
using DrateZa.Model;
using DrateZa.Parsers;
using DrateZa.Plugins;
using DrateZa.Properties;
using DrateZa.Views;
using ICSharpCode.AvalonEdit.Document;
using System.Diagnostics;


namespace DrateZa.Windows
{
    /// <summary>
    /// View model for the plugin window. Every list and selection property except WorkspaceHosts
    /// calls RaisePropertyChanged with its own name when set, so bound controls follow
    /// reassignments.
    /// </summary>
    public class PluginsViewModel : ObservableObject
    {
        /// <summary>
        /// The plugin whose code is shown in Document and which the edit, delete and compile
        /// commands act on.
        /// </summary>
        private PluginFile _selectedPlugin;
        /// <summary>
        /// One selection field for each of the four hook lists. The move-up, move-down and activate
        /// or deactivate commands read these to find the plugin they act on.
        /// </summary>
        private PluginFile _selectedCreateWordReportPreHookActivePlugin;
        private PluginFile _selectedCreateWordReportPreHookNotActivePlugin;
        private PluginFile _selectedCreateWordReportPostHookActivePlugin;
        private PluginFile _selectedCreateWordReportPostHookNotActivePlugin;
        private string _selectedPluginCode = string.Empty;
        /// <summary>
        /// Holds whatever loadPluginsInCurrentPath last read from the plugin folder. The whole list
        /// is replaced on each reload, never edited in place.
        /// </summary>
        private List<PluginFile> _pluginsInCurrentPath = new List<PluginFile>();
        private string _currentPath = string.Empty;
        /// <summary>
        /// Backing field for UseDemoDataNegate. It is separate from _useDemoData, and no code in
        /// this class keeps the two in step.
        /// </summary>
        private bool _useDemoDataNegate;
        /// <summary>
        /// Stays null until a caller assigns it. compileAndRunCodeCommandExecute passes it to the
        /// compiler when demo data is off.
        /// </summary>
        private List<Host> _workspaceHosts;
        private string _statusMessage = string.Empty;
        /// <summary>
        /// True by default, so a test run uses the demo .nessus hosts unless the user turns it off.
        /// </summary>
        private bool _useDemoData = true;
        private string _availablePluginsToolTipText = string.Empty;
        private ObservableCollection<PluginFile> _createWordReportActivePreHooks =
        new ObservableCollection<PluginFile>();
        private ObservableCollection<PluginFile> _createWordReportNotActivePreHooks =
        new ObservableCollection<PluginFile>();
        private ObservableCollection<PluginFile> _createWordReportActivePostHooks =
        new ObservableCollection<PluginFile>();
        private ObservableCollection<PluginFile> _createWordReportNotActivePostHooks =
        new ObservableCollection<PluginFile>();
        /// <summary>
        /// The single editor document. The SelectedPlugin setter overwrites its Text instead of
        /// replacing the instance.
        /// </summary>
        private ICSharpCode.AvalonEdit.Document.TextDocument _document = new ICSharpCode.AvalonEdit.Document.TextDocument();

        public PluginsViewModel()
        {
            // Loads plugins and hooks during construction. FolderAppDataLocalJalvaTor is still
            // null at this point. It must be assigned before the add, edit or demo run commands
            // combine it into a path, or Path.Combine throws ArgumentNullException.
            this.windowLoaded();
        }

        /// <summary>
        /// Base folder under which the add, edit and compile commands look for
        /// data\Meldevex_demo.nessus.
        /// </summary>
        public string FolderAppDataLocalJalvaTor { get; set; }

        /// <summary>
        /// Read-only. windowLoaded writes the text straight into the backing field with the current
        /// plugin path.
        /// </summary>
        public string AvailablePluginsToolTipText
        {
            get
            {
                return _availablePluginsToolTipText;
            }
        }

        /// <summary>
        /// Stored and announced on its own; setting it does not change UseDemoData.
        /// </summary>
        public bool UseDemoDataNegate
        {
            get
            {
                return _useDemoDataNegate;
            }

            set
            {
                _useDemoDataNegate = value;
                RaisePropertyChanged("UseDemoDataNegate");
            }
        }

        public bool UseDemoData
        {
            get
            {
                return this._useDemoData;
            }

            set
            {
                this._useDemoData = value;
                this.RaisePropertyChanged("UseDemoData");
            }
        }

        /// <summary>
        /// Callers often build on the current value by appending a new line plus text, so messages
        /// pile up until something assigns a fresh value.
        /// </summary>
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
        public string CurrentPath
        {
            get
            {
                return _currentPath;
            }

            set
            {
                _currentPath = value;
                RaisePropertyChanged("CurrentPath");
            }
        }

        /// <summary>
        /// A plain List, so bindings only see changes when the whole list is reassigned through
        /// this setter.
        /// </summary>
        public List<PluginFile> PluginsInCurrentPath
        {
            get
            {
                return _pluginsInCurrentPath;
            }

            set
            {
                _pluginsInCurrentPath = value;
                RaisePropertyChanged("PluginsInCurrentPath");
            }
        }

        public PluginFile SelectedPlugin
        {
            get
            {
                return this._selectedPlugin;
            }

            set
            {
                this._selectedPlugin = value;
                RaisePropertyChanged("SelectedPlugin");
                // Copies the plugin code into the shared editor document, or clears the editor
                // when the value is null. The change notification is raised before the text is
                // updated.
                this.Document.Text = SelectedPlugin != null ? SelectedPlugin.Code : string.Empty;
            }
        }

        public PluginFile SelectedCreateWordReportPreHookActivePlugin
        {
            get
            {
                return this._selectedCreateWordReportPreHookActivePlugin;
            }

            set
            {
                this._selectedCreateWordReportPreHookActivePlugin = value;
                this.RaisePropertyChanged("SelectedCreateWordReportPreHookActivePlugin");
            }
        }

        public PluginFile SelectedCreateWordReportPreHookNotActivePlugin
        {
            get
            {
                return this._selectedCreateWordReportPreHookNotActivePlugin;
            }

            set
            {
                this._selectedCreateWordReportPreHookNotActivePlugin = value;
                this.RaisePropertyChanged("SelectedCreateWordReportPreHookNotActivePlugin");
            }
        }

        public PluginFile SelectedCreateWordReportPostHookActivePlugin
        {
            get
            {
                return this._selectedCreateWordReportPostHookActivePlugin;
            }

            set
            {
                this._selectedCreateWordReportPostHookActivePlugin = value;
                this.RaisePropertyChanged("SelectedCreateWordReportPostHookActivePlugin");
            }
        }

        public PluginFile SelectedCreateWordReportPostHookNotActivePlugin
        {
            get
            {
                return this._selectedCreateWordReportPostHookNotActivePlugin;
            }

            set
            {
                this._selectedCreateWordReportPostHookNotActivePlugin = value;
                this.RaisePropertyChanged("SelectedCreateWordReportPostHookNotActivePlugin");
            }
        }

        /// <summary>
        /// Has no change notification. compileAndRunCodeCommandExecute writes it back after a
        /// non-demo run.
        /// </summary>
        public List<Host> WorkspaceHosts
        {
            get
            {
                return _workspaceHosts;
            }

            set
            {
                _workspaceHosts = value;
            }
        }

        /// <summary>
        /// The four hook lists are ObservableCollections, so Add, Remove and Move from the commands
        /// update the bound lists in place. The loaders swap in whole new instances through these
        /// setters.
        /// </summary>
        public ObservableCollection<PluginFile> CreateWordReportActivePreHooks
        {
            get
            {
                return _createWordReportActivePreHooks;
            }

            set
            {
                _createWordReportActivePreHooks = value;
                RaisePropertyChanged("CreateWordReportActivePreHooks");
            }
        }

        public ObservableCollection<PluginFile> CreateWordReportNotActivePreHooks
        {
            get
            {
                return _createWordReportNotActivePreHooks;
            }

            set
            {
                _createWordReportNotActivePreHooks = value;
                RaisePropertyChanged("CreateWordReportNotActivePreHooks");
            }
        }

        public ObservableCollection<PluginFile> CreateWordReportActivePostHooks
        {
            get
            {
                return _createWordReportActivePostHooks;
            }

            set
            {
                _createWordReportActivePostHooks = value;
                RaisePropertyChanged("CreateWordReportActivePostHooks");
            }
        }

        public ObservableCollection<PluginFile> CreateWordReportNotActivePostHooks
        {
            get { return _createWordReportNotActivePostHooks; }
            set
            {
                _createWordReportNotActivePostHooks = value;
                RaisePropertyChanged("CreateWordReportNotActivePostHooks");
            }
        }

        /// <summary>
        /// Bound to the code editor. SelectedPlugin changes the Text of this instance rather than
        /// assigning a new document.
        /// </summary>
        public TextDocument Document {
            get {
                return _document;
            }
            set {
                _document = value;
                RaisePropertyChanged("Document");
            }
        }

        /// <summary>
        /// Every get builds a new RelayCommand from an execute method and a can-execute method. The
        /// same pattern is used by every command property below.
        /// </summary>
        public ICommand MakeSelectedCreateWordReportPreHookActiveCommand
        {
            get
            {
                return new RelayCommand(makeSelectedCreateWordReportPreHookActiveCommandExecute,
                makeSelectedCreateWordReportPreHookActiveCommandCanExecute);
            }
        }

        public ICommand MakeSelectedCreateWordReportPreHookNotActiveCommand
        {
            get
            {
                return new RelayCommand(makeSelectedCreateWordReportPreHookNotActiveCommandExecute,
                makeSelectedCreateWordReportPreHookNotActiveCommandCanExecute);
            }
        }

        public ICommand MakeSelectedCreateWordReportPostHookActiveCommand
        {
            get
            {
                return new RelayCommand(makeSelectedCreateWordReportPostHookActiveCommandExecute,
                makeSelectedCreateWordReportPostHookActiveCommandCanExecute);
            }
        }

        public ICommand MakeSelectedCreateWordReportPostHookNotActiveCommand
        {
            get
            {
                return new RelayCommand(makeSelectedCreateWordReportPostHookNotActiveCommandExecute,
                makeSelectedCreateWordReportPostHookNotActiveCommandCanExecute);
            }
        }

        /// <summary>
        /// Runs the selected plugin against either the demo hosts or the workspace hosts; see
        /// compileAndRunCodeCommandExecute.
        /// </summary>
        public ICommand CompileAndRunCodeCommand
        {
            get
            {
                return new RelayCommand(compileAndRunCodeCommandExecute,
                    compileAndRunCodeCommandCanExecute);


            }


        }

        public ICommand AddPluginCommand
        {
            get
            {
                return new RelayCommand(addPluginCommandExecute, addPluginCommandCanExecute);
            }
        }

        public ICommand EditPluginCommand
        {
            get
            {
                return new RelayCommand(editPluginCommandExecute, editPluginCommandCanExecute);
            }
        }

        public ICommand DeletePluginCommand
        {
            get
            {
                return new RelayCommand(deletePluginCommandExecute, deletePluginCommandCanExecute);
            }
        }

        /// <summary>
        /// Saves the order of the active pre-hook and post-hook lists. It is only enabled when that
        /// order differs from the stored defaults.
        /// </summary>
        public ICommand SaveChangesToCreateWordActiveHookPluginsCommand
        {
            get
            {
                return new RelayCommand(
                    saveChangesToCreateWordActiveHookPluginsCommandExecute,
                    saveChangesToCreateWordActiveHookPluginsCommandCanExecute);
            }
        }

        /// <summary>
        /// The eight move commands come in up and down pairs, one pair for each of the four hook
        /// lists. Each shifts the selected plugin by one position.
        /// </summary>
        public ICommand
        CreateWordReportActivePreHookSelectedPluginMoveUpCommand
        {
            get
            {
                return new RelayCommand(
                createWordReportActivePreHookSelectedPluginMoveUpCommandExecute,
                createWordReportActivePreHookSelectedPluginMoveUpCommandCanExecute);
            }
        }

        public ICommand
        CreateWordReportActivePreHookSelectedPluginMoveDownCommand
        {
            get
            {
                return new RelayCommand(
                createWordReportActivePreHookSelectedPluginMoveDownCommandExecute,
                createWordReportActivePreHookSelectedPluginMoveDownCommandCanExecute);
            }
        }

        public ICommand
CreateWordReportNotActivePreHookSelectedPluginMoveUpCommand
        {
            get
            {
                return new RelayCommand(
createWordReportNotActivePreHookSelectedPluginMoveUpCommandExecute,
createWordReportNotActivePreHookSelectedPluginMoveUpCommandCanExecute);
            }
        }

        public ICommand
        CreateWordReportNotActivePreHookSelectedPluginMoveDownCommand
        {
            get
            {
                return new RelayCommand(
                createWordReportNotActivePreHookSelectedPluginMoveDownCommandExecute,
                createWordReportNotActivePreHookSelectedPluginMoveDownCommandCanExecute);
            }
        }

        public ICommand
        CreateWordReportActivePostHookSelectedPluginMoveUpCommand
        {
            get
            {
                return new RelayCommand(
                createWordReportActivePostHookSelectedPluginMoveUpCommandExecute,
                createWordReportActivePostHookSelectedPluginMoveUpCommandCanExecute);
            }
        }

        public ICommand
        CreateWordReportActivePostHookSelectedPluginMoveDownCommand
        {
            get
            {
                return new RelayCommand(
                createWordReportActivePostHookSelectedPluginMoveDownCommandExecute,
                createWordReportActivePostHookSelectedPluginMoveDownCommandCanExecute);
            }
        }

        public ICommand
        CreateWordReportNotActivePostHookSelectedPluginMoveUpCommand
        {
            get
            {
                return new RelayCommand(
                createWordReportNotActivePostHookSelectedPluginMoveUpCommandExecute,
                createWordReportNotActivePostHookSelectedPluginMoveUpCommandCanExecute);
            }
        }

        public ICommand
        CreateWordReportNotActivePostHookSelectedPluginMoveDownCommand
        {
            get
            {
                return new RelayCommand(
                createWordReportNotActivePostHookSelectedPluginMoveDownCommandExecute,
                createWordReportNotActivePostHookSelectedPluginMoveDownCommandCanExecute);
            }
        }

        /// <summary>
        /// Asks for confirmation, deletes the selected plugin's file, then reloads everything
        /// through windowLoaded.
        /// </summary>
        private void deletePluginCommandExecute()
        {
            try
            {
                // SelectedPlugin.Name is read inside the try, so a null selection here would end
                // in the catch rather than escape.
                MessageBoxResult result = System.Windows.MessageBox.Show("Are you sure that you want to delete the plugin " + SelectedPlugin.Name + "?" + Environment.NewLine + Environment.NewLine + "This action can not be reverted.", "Confirm delete plugin", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {

                    // File.Delete does not throw when the file is already gone. Other IO errors go
                    // to the catch, which logs them and shows them in StatusMessage.
                    File.Delete(SelectedPlugin.Path);
                    // Reloads the lists so the deleted file drops out. It also resets the
                    // selection, which may move it to the first remaining plugin.
                    windowLoaded();

                }

            }
            catch (Exception e)
            {
                Log.log.Error(e.ToString());
                StatusMessage = StatusMessage + Environment.NewLine + e.ToString();
            }
        }

        /// <summary>
        /// Enabled only while a plugin is selected.
        /// </summary>
        private bool deletePluginCommandCanExecute()
        {
            if (SelectedPlugin != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the add-plugin dialog in edit mode for the selected plugin, writes the result back
        /// to its file through a temporary file, and then reloads.
        /// </summary>
        private void editPluginCommandExecute()
        {
            AddPluginWindow addPluginWindow = new AddPluginWindow();
            addPluginWindow.Title = "MeldeVex - Edit plugin";
            // Snapshot taken before the dialog opens, because the dialog edits the selected
            // instance directly. It is restored if the user cancels.
            PluginFile temp = SelectedPlugin.Copy();
            AddPluginViewModel vm = (AddPluginViewModel)addPluginWindow.DataContext;
            // Hands over the selected instance itself, not a copy, so changes made in the dialog
            // land on SelectedPlugin right away.
            vm.SelectedPlugin = SelectedPlugin;
            string message = string.Empty;
            // The dialog gets hosts parsed from the demo .nessus file under
            // FolderAppDataLocalJalvaTor\data, so a plugin can be tried there. This parse runs
            // outside any try block.
            NessusParser nessusParser = new DrateZa.Parsers.NessusParser(Path.Combine(FolderAppDataLocalJalvaTor, "data", "Meldevex_demo.nessus"));
            // The five true flags are passed to parseNessusFile as they stand. The message it
            // returns is not used here.
            List<Host> hosts = nessusParser.parseNessusFile(out message, true, true, true, true, true);
            vm.Hosts = hosts;
            addPluginWindow.ShowDialog();
            // Only an explicit OK saves. Both false and null fall to the else branch, which
            // restores the snapshot.
            if (addPluginWindow.DialogResult == true)
            {
                try
                {
                    PluginHandler pluginHandler = new PluginHandler();
                    // Builds a sibling file name with a _temp suffix before the extension. For
                    // example, C:\plugins\foo.nplugin becomes C:\plugins\foo_temp.nplugin.
                    string tempFileName = Path.Combine(Path.GetDirectoryName(SelectedPlugin.Path), Path.GetFileNameWithoutExtension(SelectedPlugin.Path) + "_temp" + Path.GetExtension(SelectedPlugin.Path));
                    // The plugin is written to the temporary path first. The original is only
                    // deleted and replaced once SavePluginToPath reports success; otherwise the
                    // original file stays as it was.
                    if (pluginHandler.SavePluginToPath(tempFileName, SelectedPlugin, out message))
                    {
                        Log.log.Debug("Deleting plugin " + SelectedPlugin.Path);
                        // The path is captured before the delete so the move target does not
                        // depend on SelectedPlugin after the file is gone.
                        string destinationPath = SelectedPlugin.Path;
                        File.Delete(SelectedPlugin.Path);
                        Log.log.Debug("Moving plugin from " + tempFileName + " to " + destinationPath);
                        // Moves the temporary file into the original's place. File.Move needs the
                        // destination to be free, which is why the delete comes first.
                        File.Move(tempFileName, destinationPath);
                    }
                }
                catch (Exception e)
                {
                    Log.log.Error(e.ToString());
                    StatusMessage = StatusMessage + Environment.NewLine + e.ToString();
                }
            }
            else
            {
                // Assigning through the setter also puts the old code back in the editor document.
                SelectedPlugin = temp;
            }

            // Runs after both OK and cancel, so the lists show what is on disk and the selection
            // is reset.
            windowLoaded();
        }

        private bool editPluginCommandCanExecute()
        {
            if (SelectedPlugin != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the add-plugin dialog with demo hosts, then asks where to save the new plugin. The
        /// lists are reloaded only after the dialog returns OK.
        /// </summary>
        private void addPluginCommandExecute()
        {
            AddPluginWindow addPluginWindow = new AddPluginWindow();
            addPluginWindow.Title = "MeldeVex - Add plugin";
            string message = string.Empty;
            NessusParser nessusParser = new DrateZa.Parsers.NessusParser(Path.Combine(FolderAppDataLocalJalvaTor, "data", "Meldevex_demo.nessus"));
            List<Host> hosts = nessusParser.parseNessusFile(out message, true, true, true, true, true);
            AddPluginViewModel vm = (AddPluginViewModel)addPluginWindow.DataContext;
            vm.Hosts = hosts;
            addPluginWindow.ShowDialog();
            // DialogResult is a nullable bool. Closing the window without a result gives null and
            // skips everything.
            if (addPluginWindow.DialogResult != null)
            {
                if (addPluginWindow.DialogResult == true)
                {
                    PluginHandler pluginHandler = new PluginHandler();
                    // This is the Windows Forms SaveFileDialog, so its result is compared with
                    // System.Windows.Forms.DialogResult.OK.
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    // Shows only .nplugin files. AddExtension with DefaultExt appends .nplugin
                    // when the typed name has no extension.
                    saveFileDialog.Filter = "MeldeVex plugin|*.nplugin";
                    saveFileDialog.Title = "Save Plugin...";
                    saveFileDialog.DefaultExt = ".nplugin";
                    saveFileDialog.AddExtension = true;

                    // The plugin folder becomes the starting directory only when the custom plugin
                    // path setting is true; otherwise the dialog picks its own start folder.
                    if (Settings.Default.PluginPathCustomPath == true)
                    {
                        saveFileDialog.InitialDirectory = PluginHandler.GetPluginPath();
                    }
                    if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        PluginFile plugin = vm.SelectedPlugin;
                        // The boolean result is ignored. Whatever message SavePluginToPath
                        // produces replaces StatusMessage rather than being appended.
                        pluginHandler.SavePluginToPath(saveFileDialog.FileName, plugin, out message);
                        StatusMessage = message;
                    }
                    // Reloads even if the save dialog was cancelled, as long as the add dialog
                    // returned OK.
                    windowLoaded();
                }
            }
        }

        /// <summary>
        /// Adding is always allowed, even with no plugin selected.
        /// </summary>
        private bool addPluginCommandCanExecute()
        {
            return true;
        }
        /// <summary>
        /// Swaps the selected pre-hook with the one above it. With [A, B, C] and B selected, index
        /// is 1 and Move(1, 0) gives [B, A, C].
        /// </summary>
        private void
        createWordReportActivePreHookSelectedPluginMoveUpCommandExecute()
        {
            int index = CreateWordReportActivePreHooks.IndexOf(SelectedCreateWordReportPreHookActivePlugin);
            CreateWordReportActivePreHooks.Move(index, index - 1);
        }

        /// <summary>
        /// IndexOf returns 0 for the first item and -1 for no selection or an item not in the list.
        /// The check &lt;= 0 disables the command in all three cases.
        /// </summary>
        private bool
        createWordReportActivePreHookSelectedPluginMoveUpCommandCanExecute()
        {
            if (CreateWordReportActivePreHooks.IndexOf(
                        SelectedCreateWordReportPreHookActivePlugin) <= 0)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Moves the selected active pre-hook one place down. With [A, B, C] and A selected,
        /// Move(0, 1) gives [B, A, C].
        /// </summary>
        private void
createWordReportActivePreHookSelectedPluginMoveDownCommandExecute()
        {
            int index = CreateWordReportActivePreHooks.IndexOf(SelectedCreateWordReportPreHookActivePlugin);
            CreateWordReportActivePreHooks.Move(index, index + 1);
        }

        /// <summary>
        /// Disabled with no selection, or when the selection is last. For [A, B, C] with C
        /// selected, IndexOf is 2 and 2 + 1 equals Count 3.
        /// </summary>
        private bool
createWordReportActivePreHookSelectedPluginMoveDownCommandCanExecute()
        {
            if (SelectedCreateWordReportPreHookActivePlugin != null)
            {
                if (CreateWordReportActivePreHooks.IndexOf(
                    SelectedCreateWordReportPreHookActivePlugin) + 1 == CreateWordReportActivePreHooks.
                    Count())
                {
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same move-up logic as the active pre-hook list, applied to the not-active pre-hook list.
        /// </summary>
        private void
        createWordReportNotActivePreHookSelectedPluginMoveUpCommandExecute()
        {
            int index = CreateWordReportNotActivePreHooks.IndexOf(SelectedCreateWordReportPreHookNotActivePlugin);
            CreateWordReportNotActivePreHooks.Move(index, index - 1);
        }

        /// <summary>
        /// A result of &lt;= 0 covers the first item, a null selection and an item that is not
        /// found.
        /// </summary>
        private bool
        createWordReportNotActivePreHookSelectedPluginMoveUpCommandCanExecute()
        {
            if (CreateWordReportNotActivePreHooks.IndexOf(
                        SelectedCreateWordReportPreHookNotActivePlugin) <= 0)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Moves the selected not-active pre-hook one position down.
        /// </summary>
        private void
        createWordReportNotActivePreHookSelectedPluginMoveDownCommandExecute()
        {
            int index = CreateWordReportNotActivePreHooks.IndexOf(SelectedCreateWordReportPreHookNotActivePlugin);
            CreateWordReportNotActivePreHooks.Move(index, index + 1);
        }

        /// <summary>
        /// Returns false with no selection or when the selected item is already at the last index.
        /// </summary>
        private bool
        createWordReportNotActivePreHookSelectedPluginMoveDownCommandCanExecute()
        {
            if (SelectedCreateWordReportPreHookNotActivePlugin != null)
            {
                if (CreateWordReportNotActivePreHooks.IndexOf(
                    SelectedCreateWordReportPreHookNotActivePlugin) + 1 == CreateWordReportNotActivePreHooks.
                    Count())
                {
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Move-up for the active post-hook list; this order is what saveChanges stores.
        /// </summary>
        private void
createWordReportActivePostHookSelectedPluginMoveUpCommandExecute()
        {

            int index = CreateWordReportActivePostHooks.IndexOf(SelectedCreateWordReportPostHookActivePlugin);
            CreateWordReportActivePostHooks.Move(index, index - 1);
        }

        /// <summary>
        /// First item, null selection or item not found all give an index of 0 or less, which
        /// disables the command.
        /// </summary>
        private bool
createWordReportActivePostHookSelectedPluginMoveUpCommandCanExecute()
        {
            if (CreateWordReportActivePostHooks.IndexOf(
                        SelectedCreateWordReportPostHookActivePlugin) <= 0)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Moves the selected active post-hook one place toward the end.
        /// </summary>
        private void
createWordReportActivePostHookSelectedPluginMoveDownCommandExecute()
        {
            int index = CreateWordReportActivePostHooks.IndexOf(SelectedCreateWordReportPostHookActivePlugin);
            CreateWordReportActivePostHooks.Move(index, index + 1);
        }

        /// <summary>
        /// Disabled with no selection or when the selected post-hook is last, that is when index +
        /// 1 equals Count.
        /// </summary>
        private bool
createWordReportActivePostHookSelectedPluginMoveDownCommandCanExecute()
        {
            if (SelectedCreateWordReportPostHookActivePlugin != null)
            {
                if (CreateWordReportActivePostHooks.IndexOf(
                    SelectedCreateWordReportPostHookActivePlugin) + 1 == CreateWordReportActivePostHooks.
                    Count())
                {
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Move-up for the not-active post-hook list.
        /// </summary>
        private void
        createWordReportNotActivePostHookSelectedPluginMoveUpCommandExecute()
        {
            int index = CreateWordReportNotActivePostHooks.IndexOf(SelectedCreateWordReportPostHookNotActivePlugin);
            CreateWordReportNotActivePostHooks.Move(index, index - 1);
        }

        /// <summary>
        /// An IndexOf result of 0 or -1 disables the command.
        /// </summary>
        private bool
        createWordReportNotActivePostHookSelectedPluginMoveUpCommandCanExecute()
        {
            if (CreateWordReportNotActivePostHooks.IndexOf(
                        SelectedCreateWordReportPostHookNotActivePlugin) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Moves the selected not-active post-hook one position down.
        /// </summary>
        private void
        createWordReportNotActivePostHookSelectedPluginMoveDownCommandExecute()
        {
            int index = CreateWordReportNotActivePostHooks.IndexOf(SelectedCreateWordReportPostHookNotActivePlugin);
            CreateWordReportNotActivePostHooks.Move(index, index + 1);
        }

        /// <summary>
        /// Disabled with no selection or when the selection is last in the list.
        /// </summary>
        private bool
createWordReportNotActivePostHookSelectedPluginMoveDownCommandCanExecute()
        {
            if (SelectedCreateWordReportPostHookNotActivePlugin != null)
            {
                if (CreateWordReportNotActivePostHooks.IndexOf(
                    SelectedCreateWordReportPostHookNotActivePlugin) + 1 == CreateWordReportNotActivePostHooks.
                    Count())
                {
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the current order of both active lists as user defaults. ToList passes a snapshot
        /// rather than the bound collections. The not-active lists are not saved here.
        /// </summary>
        private void saveChangesToCreateWordActiveHookPluginsCommandExecute()
        {
            PluginHandler pluginHandler = new PluginHandler();
            pluginHandler.SaveUserDefaultCreateWordReportActivePreHookIds(CreateWordReportActivePreHooks.ToList());
            pluginHandler.SaveUserDefaultCreateWordReportActivePostHookIds(CreateWordReportActivePostHooks.ToList());
        }

        /// <summary>
        /// Compares the ids of the active lists, in order, with the stored defaults. Pre-hooks are
        /// checked first and decide the result as soon as they differ. This builds a new
        /// PluginHandler and reads the stored ids each time it is evaluated.
        /// </summary>
        private bool saveChangesToCreateWordActiveHookPluginsCommandCanExecute()
        {
            List<string> preHookActivePluginIds = new List<string>();
            foreach (PluginFile activePreHook in CreateWordReportActivePreHooks)
            {
                preHookActivePluginIds.Add(activePreHook.Id);
            }

            PluginHandler pluginHandler = new PluginHandler();
            List<string> existingCreateWordReportActivePreHookIds =
                pluginHandler.GetUserDefaultCreateWordReportActivePreHookIds();

            // Order matters: stored ids a,b against current b,a join to "a,b" and "b,a", which
            // differ, so a pure reorder also enables saving.
            if (string.Join(",", existingCreateWordReportActivePreHookIds.ToArray()) !=
                string.Join(",", preHookActivePluginIds.ToArray()))
            {
                return true;
            }

            // Reached only when the pre-hook ids match. The post-hooks then decide the result the
            // same way.
            List<string> postHookActivePluginIds = new List<string>();
            foreach (PluginFile activePostHook in CreateWordReportActivePostHooks)
            {
                postHookActivePluginIds.Add(activePostHook.Id);
            }

            List<string> existingCreateWordReportActivePostHookIds =
                pluginHandler.GetUserDefaultCreateWordReportActivePostHookIds();

            if (string.Join(",", existingCreateWordReportActivePostHookIds.ToArray()) !=
                string.Join(",", postHookActivePluginIds.ToArray()))
            {
                return true;
            }

            return false;
        }
      
        /// <summary>
        /// Moves the selected active pre-hook to the end of the not-active list.
        /// </summary>
        private void makeSelectedCreateWordReportPreHookNotActiveCommandExecute()
        {
            // Adding before removing reads the selection while it still points at the plugin. If a
            // binding cleared the selection when the item left the active list, removing first
            // could add a null instead.
            CreateWordReportNotActivePreHooks.Add(SelectedCreateWordReportPreHookActivePlugin);
            CreateWordReportActivePreHooks.Remove(SelectedCreateWordReportPreHookActivePlugin);
        }

        /// <summary>
        /// Enabled whenever an active pre-hook is selected.
        /// </summary>
        public bool makeSelectedCreateWordReportPreHookNotActiveCommandCanExecute()
        {
            if (SelectedCreateWordReportPreHookActivePlugin != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the selected not-active pre-hook to the end of the active list, so it runs last
        /// until it is reordered.
        /// </summary>
        private void makeSelectedCreateWordReportPreHookActiveCommandExecute()
        {
            CreateWordReportActivePreHooks.Add(SelectedCreateWordReportPreHookNotActivePlugin);
            CreateWordReportNotActivePreHooks.Remove(SelectedCreateWordReportPreHookNotActivePlugin);
        }

        /// <summary>
        /// Enabled whenever a not-active pre-hook is selected.
        /// </summary>
        public bool makeSelectedCreateWordReportPreHookActiveCommandCanExecute()
        {
            if (SelectedCreateWordReportPreHookNotActivePlugin != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the selected active post-hook to the end of the not-active list, adding before
        /// removing.
        /// </summary>
        private void makeSelectedCreateWordReportPostHookNotActiveCommandExecute()
        {
            CreateWordReportNotActivePostHooks.Add(SelectedCreateWordReportPostHookActivePlugin);
            CreateWordReportActivePostHooks.Remove(SelectedCreateWordReportPostHookActivePlugin);
        }

        /// <summary>
        /// Enabled whenever an active post-hook is selected.
        /// </summary>
        public bool makeSelectedCreateWordReportPostHookNotActiveCommandCanExecute()
        {
            if (SelectedCreateWordReportPostHookActivePlugin != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the selected not-active post-hook to the end of the active post-hook list.
        /// </summary>
        private void makeSelectedCreateWordReportPostHookActiveCommandExecute()
        {
            CreateWordReportActivePostHooks.Add(SelectedCreateWordReportPostHookNotActivePlugin);
            CreateWordReportNotActivePostHooks.Remove(SelectedCreateWordReportPostHookNotActivePlugin);
        }

        /// <summary>
        /// Enabled whenever a not-active post-hook is selected.
        /// </summary>
        public bool makeSelectedCreateWordReportPostHookActiveCommandCanExecute()
        {
            if (SelectedCreateWordReportPostHookNotActivePlugin != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Re-parses the selected plugin's code and writes that code back to its file. Success or
        /// the exception text is appended to StatusMessage.
        /// </summary>
        private void saveChangesToSelectedPluginCommandExecute()
        {
            Log.log.Debug("Saving plugin " + SelectedPlugin.Name + " to file " + SelectedPlugin.Path);
            string initMessage = string.Empty;
            // Rebuilds the PluginFile from its own code text so its other fields match the code.
            // This runs outside the try, and its init message is not used.
            SelectedPlugin = PluginParser.ReadPluginFromText(SelectedPlugin.Code, SelectedPlugin.Path, out initMessage);
            try
            {
                // File.WriteAllText creates the file or overwrites it completely with the code.
                File.WriteAllText(SelectedPlugin.Path, SelectedPlugin.Code);
                StatusMessage = StatusMessage + Environment.NewLine + "Changes saved!";
                Log.log.Info("Plugin saved!");
            }
            catch (Exception e)
            {
                Log.log.Error(e.ToString());
                StatusMessage = StatusMessage + Environment.NewLine + e.ToString();
            }
        }

        /// <summary>
        /// Enabled only when the in-memory code differs from the file on disk, which means reading
        /// the file on every evaluation.
        /// </summary>
        private bool saveChangesToSelectedPluginCommandCanExecute()
        {
            string currPluginCode = string.Empty;
            try
            {
                currPluginCode = File.ReadAllText(SelectedPlugin.Path);
                if (SelectedPlugin.Code != currPluginCode)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Log.log.Error(e.ToString());
                StatusMessage = StatusMessage + Environment.NewLine + e.ToString();
                return false;
            }
        }

        /// <summary>
        /// Compiles and runs the selected plugin through PluginHandler against a host list, then
        /// shows the scan action text it reports.
        /// </summary>
        public void compileAndRunCodeCommandExecute()
        {
            PluginHandler pluginHandler = new PluginHandler();
            string scanActionTypeString = string.Empty;
            string message = string.Empty;
            List<Host> testHosts = new List<Host>();
            // The demo path parses a fresh host list from the demo .nessus file. If parsing fails,
            // testHosts stays the empty list created above.
            if (UseDemoData)
            {
                try
                {
                    NessusParser nessusParser = new DrateZa.Parsers.NessusParser(Path.Combine(FolderAppDataLocalJalvaTor, "data", "Meldevex_demo.nessus"));
                    testHosts = nessusParser.parseNessusFile(out message, true, true, true, true, true);
                }
                catch (Exception e)
                {
                    
                    Log.log.Error(message);
                    Log.log.Error(e.ToString());
                    // When the status is empty the text is assigned directly, so it does not start
                    // with a blank line.
                    if (StatusMessage == string.Empty)
                    {
                        StatusMessage = e.ToString();
                    }
                    else
                    {
                        StatusMessage = StatusMessage + Environment.NewLine + e.ToString();
                    }

                }
            }
            else
            {
                // Uses the workspace hosts as they are; this can be null if no caller has set
                // WorkspaceHosts.
                testHosts = WorkspaceHosts;
            }

            List<Host> updatedHosts = pluginHandler.CompileAndRunCode(SelectedPlugin, out scanActionTypeString, testHosts);
            // Workspace hosts are only replaced after a non-demo run with a non-null result, so
            // demo runs never touch the workspace.
            if (updatedHosts != null && !UseDemoData)
            {
                WorkspaceHosts = updatedHosts;
            }
            // Replaces the whole status, including any parse error text written earlier in this
            // method.
            StatusMessage = scanActionTypeString;
        }

        /// <summary>
        /// Enabled whenever any plugin is selected, including the placeholder that windowLoaded
        /// sets.
        /// </summary>
        public bool compileAndRunCodeCommandCanExecute()
        {
            if (SelectedPlugin == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Resets the selection, reads the plugin path, and reloads the plugin list and the four
        /// hook lists in turn. Each loader catches its own exceptions, so one failure does not stop
        /// the others.
        /// </summary>
        private void windowLoaded()
        {
            // A new placeholder replaces the old selection and clears the editor.
            // loadPluginsInCurrentPath swaps it for the first plugin only when its Name equals
            // string.Empty.
            SelectedPlugin = new DrateZa.Helpers.PluginFile();
            CurrentPath = PluginHandler.GetPluginPath();
            // Written to the field directly; AvailablePluginsToolTipText has no setter.
            _availablePluginsToolTipText = "Plugins are available in the folder: " + PluginHandler.GetPluginPath();
            Log.log.Debug("Loading plugins in default directory: " + CurrentPath);
            loadPluginsInCurrentPath();
            loadCreateWordReportPreHooks();
            loadCreateWordReportNotActivePreHooks();
            loadCreateWordReportPostHooks();
            loadCreateWordReportNotActivePostHooks();
        }

        /// <summary>
        /// Loads the plugins from the user's chosen plugin path and picks a default selection. Any
        /// exception is logged and the previous list is kept.
        /// </summary>
        private void loadPluginsInCurrentPath()
        {
            PluginHandler pluginHandler = new PluginHandler();
            Log.log.Debug("Loading plugins in current path");
            try
            {
                // If the folder is missing, the error is only logged, and PluginsInCurrentPath and
                // the selection stay as they were.
                if (Directory.Exists(CurrentPath))
                {
                    PluginsInCurrentPath = pluginHandler.LoadPluginsInUsersChooseSettingsPath();
                    // The first plugin is chosen when nothing is selected or the selection has an
                    // empty Name. For example, after windowLoaded with three plugins found, the
                    // selection becomes the first one. Any other selection is kept.
                    if (SelectedPlugin == null && PluginsInCurrentPath.Count() > 0)
                    {
                        SelectedPlugin = PluginsInCurrentPath[0];
                    }
                    else if (SelectedPlugin != null && SelectedPlugin.Name == string.Empty && PluginsInCurrentPath.Count() > 0)
                    {
                        SelectedPlugin = PluginsInCurrentPath[0];
                    }
                }
                else
                {
                    Log.log.Error("Directory " + CurrentPath + " does not exist");
                }
            }
            catch (Exception e)
            {
                Log.log.Error(e.Message);
                Log.log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Replaces the active pre-hook list with a new collection from PluginHandler. On failure
        /// the old collection is kept and the error is logged.
        /// </summary>
        private void loadCreateWordReportPreHooks()
        {
            Log.log.Debug("Loading active pre-hook plugins for Create Word report");
            try
            {
                PluginHandler pluginHandler = new PluginHandler();

                // Wrapping the result in a new ObservableCollection means the Add, Remove and Move
                // commands edit this copy, not PluginHandler's list.
                CreateWordReportActivePreHooks =
                new ObservableCollection<PluginFile>(pluginHandler.
                LoadCreateWordReportActivePreHooksPlugins());
            }
            catch (Exception e)
            {
                Log.log.Error(e.ToString());
            }
        }
        /// <summary>
        /// Replaces the not-active pre-hook list. Errors are logged and leave the previous
        /// collection in place.
        /// </summary>
        private void loadCreateWordReportNotActivePreHooks()
        {
            Log.log.Debug("Loading NOT active pre-hook plugins for Create Word report");
            try
            {
                PluginHandler pluginHandler = new PluginHandler();

                CreateWordReportNotActivePreHooks =
                    new ObservableCollection<PluginFile>(pluginHandler.
                    LoadCreateWordReportNotActivePreHookPlugins());
            }
            catch (Exception e)
            {
                Log.log.Error(e.ToString());
            }
        }
        /// <summary>
        /// Replaces the active post-hook list from PluginHandler; a failure only logs and keeps the
        /// old list.
        /// </summary>
        private void loadCreateWordReportPostHooks()
        {
            Log.log.Debug("Loading active post-hook plugins for Create Word report");
            try
            {
                PluginHandler pluginHandler = new PluginHandler();

                CreateWordReportActivePostHooks =
                    new ObservableCollection<PluginFile>(pluginHandler.
                    LoadCreateWordReportActivePostHooksPlugins());
            }
            catch (Exception e)
            {
                Log.log.Error(e.ToString());
            }
        }
        /// <summary>
        /// Replaces the not-active post-hook list. It is the last loader that windowLoaded calls.
        /// </summary>
        private void loadCreateWordReportNotActivePostHooks()
        {
            Log.log.Debug(
                "Loading NOT active post-hook plugins for Create Word report");
            try
            {
                PluginHandler pluginHandler = new PluginHandler();

                CreateWordReportNotActivePostHooks =
                    new ObservableCollection<PluginFile>(pluginHandler.
                    LoadCreateWordReportNotActivePostHookPlugins());
            }
            catch (Exception e)
            {
                Log.log.Error(e.ToString());
            }
        }
    }
}
