/*
 * Code-behind for the average-age dashboard page; the constructor only loads its XAML-defined
 * content via InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrateZa.Pages.Dashboard
{
    /// <summary>
    /// Interaction logic for DashboardAverageAgePage.xaml
    /// </summary>
    public partial class DashboardAverageAgePage : Page
    {

        public DashboardAverageAgePage()
        {
            InitializeComponent();

        }
    }
}
