using System;
using System.Collections.Generic;
using DrateZa.Helpers;

namespace DrateZa.Model
{
    public class AddPluginViewModel : ObservableObject
    {
        public PluginFile SelectedPlugin { get; set; } = new PluginFile();
        public List<Host> Hosts { get; set; } = new List<Host>();
    }
}
