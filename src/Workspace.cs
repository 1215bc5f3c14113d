using System.Collections.ObjectModel;

namespace DrateZa
{
    /// <summary>
    /// What a workspace file holds (XmlSerializer).
    /// </summary>
    public class Workspace
    {
        public ObservableCollection<Host> Hosts { get; set; } = new ObservableCollection<Host>();
    }
}
