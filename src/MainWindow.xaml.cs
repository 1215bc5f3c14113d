using DrateZa.Pages;
using DrateZa.Pages.Dashboard;
using System.Windows;

namespace DrateZa
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            MainWindowViewModel mainWindowViewModel = new MainWindowViewModel();
            DataContext = mainWindowViewModel;

            // A page inside a Frame does not inherit the window's DataContext, so each page gets its own.
            VulnerabilitiesPage vulnerabilitiesPage = new VulnerabilitiesPage();
            vulnerabilitiesPage.DataContext = mainWindowViewModel;
            vulnerabilitiesFrame.Content = vulnerabilitiesPage;

            DashboarAverageAgePageViewModel dashboardViewModel = new DashboarAverageAgePageViewModel();
            dashboardViewModel.MainWindowViewModel = mainWindowViewModel;
            DashboardAverageAgePage dashboardPage = new DashboardAverageAgePage();
            dashboardPage.DataContext = dashboardViewModel;
            dashboardFrame.Content = dashboardPage;

            // The dashboard recomputes only when its Hosts are assigned, so it gets the main
            // Hosts each time they change.
            mainWindowViewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Hosts")
                {
                    dashboardViewModel.Hosts = mainWindowViewModel.Hosts;
                }
            };
        }
    }
}
