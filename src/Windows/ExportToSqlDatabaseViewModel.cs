using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace DrateZa.Windows
{
    public class ExportToSqlDatabaseViewModel : ObservableObject
    {
        public ObservableCollection<Host> Hosts { get; set; } = new ObservableCollection<Host>();
        public string TargetFile { get; set; } = string.Empty;
        public string Status { get; set; } = string.Empty;
        public ICommand ExportToDatabaseCommand { get { throw new NotImplementedException(); } }
    }
}
