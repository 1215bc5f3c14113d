using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace DrateZa
{
    public class MainWindowViewModel : ObservableObject
    {
        public ObservableCollection<Host> Hosts { get; set; } = new ObservableCollection<Host>();
        public ObservableCollection<Host> SelectedHosts { get; set; } = new ObservableCollection<Host>();
        public ICommand EditVulnerabilityCommand { get { throw new NotImplementedException(); } }
        public ObservableCollection<Vulnerability> SelectedHostsVulnerabilities { get; set; } = new ObservableCollection<Vulnerability>();
    }
}
