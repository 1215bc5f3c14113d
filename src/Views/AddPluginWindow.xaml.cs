using System.Windows;
using DrateZa.Model;

namespace DrateZa.Views
{
    public partial class AddPluginWindow : Window
    {
        public AddPluginWindow()
        {
            InitializeComponent();
            DataContext = new AddPluginViewModel();
        }

        // The caller saves the plugin when the dialog closes with true.
        private void Button_Click_Save(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
