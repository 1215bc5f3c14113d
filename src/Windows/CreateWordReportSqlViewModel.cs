using System;
using System.Collections.ObjectModel;
using DrateZa.Helpers;

namespace DrateZa.Windows
{
    public class CreateWordReportSqlViewModel : ObservableObject
    {
        public ObservableCollection<Host> Hosts { get; set; } = new ObservableCollection<Host>();
        public string TargetFilePath { get; set; } = string.Empty;
        public TemplateFile SelectedTemplate { get; set; }

        public bool CreateReportFromSqlTemplate(string targetFile) { throw new NotImplementedException(); }
    }
}
