/*
 * Code-behind for a WPF page that passes list selections to the MainWindowViewModel held in
 * DataContext. Selecting hosts replaces the view model's selected hosts and builds a flat list of
 * their vulnerabilities with every flag cleared. Selecting in the vulnerability list then flags
 * the chosen items, and double-clicking a selected row runs the view model's edit command.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrateZa.Pages
{
    /// <summary>
    /// Логика взаимодействия и хранения данных полей отчета.
    /// </summary>
    public partial class VulnerabilitiesPage : Page
    {
        public VulnerabilitiesPage()
        {
            InitializeComponent();
        }

        private void vulnerabilityListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MainWindowViewModel vm = (MainWindowViewModel)DataContext; 

            // A double-click with nothing selected does nothing; the command gets null, so the
            // item to edit is not passed from here.
            if ((sender as ListView).SelectedItem != null)
            {
                vm.EditVulnerabilityCommand.Execute(null);
            }
        }

        /// <summary>
        /// Устанавливает в конкретную уязвимость ее состояние - выбрана ии нет.
        /// </summary>
        private void SelectedVulnerabilities_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every flag is cleared first so that items deselected since the last change lose
            // their mark; only the current SelectedItems are set again.
            foreach (Vulnerability vulnerability in ((MainWindowViewModel)DataContext).SelectedHostsVulnerabilities)
            {
                vulnerability.IsSelected = false;
            }

            ListView listView = sender as ListView;

            if (listView.SelectedItem != null)
            {
                foreach (object selectedItem in listView.SelectedItems)
                {
                    ((Vulnerability)selectedItem).IsSelected = true;
                }
            }
        }

        private void HostInformationVulnerabilityListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var ViewModel = (MainWindowViewModel)DataContext;
            // New collections are assigned to the view model rather than changing its existing
            // ones in place.
            var selectedHosts = new ObservableCollection<Host>();
            var vulnerabilities = new ObservableCollection<Vulnerability>();
            
            foreach (Host host in HostInformationVulnerabilityListView.SelectedItems)
            {
                selectedHosts.Add(host);
            }

            ViewModel.SelectedHosts = selectedHosts;
            // For example, two hosts with 3 and 2 vulnerabilities give a list of 5, all
            // unselected; one vulnerability object listed under both hosts is added twice.
            foreach (Host host in ViewModel.SelectedHosts)
            {
                foreach (Vulnerability vulner in host.Vulnerabilities)
                {
                    vulner.IsSelected = false;
                    vulnerabilities.Add(vulner);
                }
            }
            ViewModel.SelectedHostsVulnerabilities = vulnerabilities;
        }
    }
}
