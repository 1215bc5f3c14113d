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
    }
}
