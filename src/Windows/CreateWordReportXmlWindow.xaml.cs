using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

namespace DrateZa.Windows
{
    /// <summary>
    /// Interaction logic for CreateWordReportXmlWindow.xaml
    /// </summary>
    public partial class CreateWordReportXmlWindow : Window
    {
        /// <summary>
        /// Set in Window_Loaded; the colour button handlers assume the window has already loaded.
        /// </summary>
        CreateWordReportXmlViewModel createWordReportXmlViewModel;
        
        public CreateWordReportXmlWindow()
        {
            InitializeComponent();
        }

        //open a window which lets you choose a word template
        private void Button_Click_Choose_Template(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            // The text in front of the bar is the label shown to the user; the pattern after it
            // limits the choice to .docx files.
            openFileDialog.Filter = "Word Document | *.docx";
            openFileDialog.FileName = string.Empty;

            //if the template has a custom path, display it initially
            if (Properties.Settings.Default.XmlTemplateFileCustomPath == true)
            {
                openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(Properties.Settings.Default.XmlTemplateFilePath);
            }

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ((CreateWordReportXmlViewModel)this.DataContext).TemplateFilePath = openFileDialog.FileName;
            }
        }

        //open a window which lets you choose a target path
        private void Button_Click_Create_Report(object sender, RoutedEventArgs e)
        {
            //get the viewmodel
            var viewModel = (CreateWordReportXmlViewModel)this.DataContext;

            //get the target path
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.DefaultExt = ".docx";
            saveFileDialog.Filter = "Word document | *.docx";

            //if the custom output path should be used, display it initially
            if (Properties.Settings.Default.ReportOutputCustomPath == true)
            {
                saveFileDialog.InitialDirectory = Properties.Settings.Default.ReportOutputPath;
            }

            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //if template file is not empty, show the status group box
                if (viewModel.TemplateFilePath != string.Empty)
                {
                    groupBoxStatus.Visibility = System.Windows.Visibility.Visible;
                }

                // Set before Execute, because the command reads TargetFilePath for both the output
                // path and the status text.
                viewModel.TargetFilePath = saveFileDialog.FileName;
               
                //initialize the create report operation
                viewModel.CreateReportCommand.Execute(null);
            }
        }

        //close the window
        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        //called when the window loads
        //initialize colors in the view model
        //if the word word template file has a custom path, display it initially
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //get the viewmodel
            createWordReportXmlViewModel = (CreateWordReportXmlViewModel)this.DataContext;

            //call the view model to initialize the severity colors
            createWordReportXmlViewModel.InitilizeColors();

            //perform initial settings
            if (Properties.Settings.Default.XmlTemplateFileCustomPath == true)
            {
                createWordReportXmlViewModel.TemplateFilePath = Properties.Settings.Default.XmlTemplateFilePath;
            }
        }

        //change the color of informational severity values
        private void BtnChangeInformationalColor_Click(object sender, RoutedEventArgs e)
        {
            //color dialog
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();

            //if the user chose a color
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //convert the chosen system color, which is a system.drawing.color to a media.color withe the system.windows.media.colorconverter class for use in the wpf window
                String selectedColorText = System.Drawing.ColorTranslator.ToHtml(colorDialog.Color);

                createWordReportXmlViewModel.InformationalColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(selectedColorText));
            }
        }

        //change the color of low severity values
        private void BtnChangeLowColor_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                String selectedColorText = System.Drawing.ColorTranslator.ToHtml(colorDialog.Color);
                
                createWordReportXmlViewModel.LowColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(selectedColorText));
            }
        }

        //change the color of medium severity values
        private void BtnChangeMediumColor_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                String selectedColorText = System.Drawing.ColorTranslator.ToHtml(colorDialog.Color);

                createWordReportXmlViewModel.MediumColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(selectedColorText));
            }
        }

        //change the color of high severity values
        private void BtnChangeHighColor_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                String selectedColorText = System.Drawing.ColorTranslator.ToHtml(colorDialog.Color);

                createWordReportXmlViewModel.HighColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(selectedColorText));
            }
        }

        //change the color of critical severity values
        private void BtnChangeCriticalColor_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                String selectedColorText = System.Drawing.ColorTranslator.ToHtml(colorDialog.Color);

                createWordReportXmlViewModel.CriticalColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(selectedColorText));
            }
        }
    }
}
