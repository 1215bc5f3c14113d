/*
 * Binds a hosts collection and a target path to a command that turns the hosts into host and
 * finding items, writes them to the SQLite file and reports the outcome in Status.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DrateZa.Database;

namespace DrateZa.Windows
{
    /// <summary>
    /// Exports the hosts as queryTable (one row per host and finding) into a SQLite database file.
    /// </summary>
    public class ExportToSqlDatabaseViewModel : ObservableObject
    {
        private ObservableCollection<Host> _hosts = new ObservableCollection<Host>();
        private string _targetFile = string.Empty;
        private string _status = string.Empty;

        public ObservableCollection<Host> Hosts
        {
            get { return _hosts; }
            set { _hosts = value; RaisePropertyChanged("Hosts"); }
        }

        public string TargetFile
        {
            get { return _targetFile; }
            set { _targetFile = value; RaisePropertyChanged("TargetFile"); }
        }

        public string Status
        {
            get { return _status; }
            set { _status = value; RaisePropertyChanged("Status"); }
        }

        public ICommand ExportToDatabaseCommand
        {
            get
            {
                // Built anew on every read with no predicate, so the command stays enabled even
                // before TargetFile is set.
                return new RelayCommand(exportToDatabaseCommandExecute);
            }
        }

        private void exportToDatabaseCommandExecute()
        {
            try
            {
                SqliteDatabaseHandler databaseHandler = new SqliteDatabaseHandler();
                // The items are built straight from the bound collection; no plugins run on this
                // path.
                databaseHandler.WriteDatabaseFile(TargetFile, databaseHandler.CreateHostVulnerabilityItems(Hosts));
                Status = "SQLite database saved in " + TargetFile;
            }
            catch (Exception ex)
            {
                // Any failure, an empty path included, is logged as message and full trace, while
                // the status text carries only the message.
                Log.log.Error(ex.Message);
                Log.log.Error(ex.ToString());
                Status = "Export to SQLite database failed: " + ex.Message;
            }
        }
    }
}
