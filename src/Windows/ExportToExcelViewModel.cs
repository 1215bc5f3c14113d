using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace DrateZa.Windows
{
    public class ExportToExcelViewModel : ObservableObject
    {
        public ObservableCollection<Host> Hosts { get; set; } = new ObservableCollection<Host>();
        public string DestinationFile { get; set; } = string.Empty;
        public string Status { get; set; } = string.Empty;
        public ICommand ExportToExcelCommand { get { throw new NotImplementedException(); } }
    }
}
