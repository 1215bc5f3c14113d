using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using DrateZa.Output;
using System.ComponentModel;

namespace DrateZa.Windows
{
    /// <summary>
    /// View model behind the Word report window: it holds the chosen template and target paths,
    /// severity brushes, sorting choices and the status texts the window binds to.
    /// </summary>
    public class CreateWordReportXmlViewModel : ObservableObject
    {
        /// <summary>
        /// Empty brushes until InitilizeColors runs on window load; binding shows no colour before
        /// then.
        /// </summary>
        private SolidColorBrush _informationalColor = new SolidColorBrush();
        private SolidColorBrush _lowColor = new SolidColorBrush();
        private SolidColorBrush _mediumColor = new SolidColorBrush();
        private SolidColorBrush _highColor = new SolidColorBrush();
        private SolidColorBrush _criticalColor = new SolidColorBrush();

        /// <summary>
        /// Defaults to true, so the severity colours are passed for recolouring unless the user
        /// clears the check box.
        /// </summary>
        private bool _changeSeverityColors = true;

        private List<string> _hostSortingPossibleValues = new List<string>();
        private List<string> _vulnerabilitySortingPossibleValues = new List<string>();

        /// <summary>
        /// These defaults must match entries in the possible-value lists built in InitilizeColors,
        /// or the combo boxes start with no selection.
        /// </summary>
        private string _hostPrimarySorting = "Host IP";
        private string _hostSecondarySorting = "NetBIOS";
        private string _vulnerabilityPrimarySorting = "Severity";
        private string _vulnerabilitySecondarySorting = "Port";
        
        private string _templateFilePath = string.Empty;
        private string _targetFilePath = string.Empty;
        private string _statusText = string.Empty;
        private string _timeToCreateReport = string.Empty;

        private bool _reportCreatedSuccessfully = false;
        private bool _backgroundWorkerRunning = false;

        /// <summary>
        /// Only its handlers are defined in this class; report creation through CreateReportCommand
        /// runs synchronously on the calling thread.
        /// </summary>
        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        
        //initialize observable list Hosts
        private ObservableCollection<Host> _hosts = new ObservableCollection<Host>();

        /// <summary>
        /// Recreated on every run; the worker completion handler assumes it is not null.
        /// </summary>
        private Stopwatch stopWatch;

        public ObservableCollection<Host> Hosts
        {
            get { return _hosts; }
            set { _hosts = value; RaisePropertyChanged("Hosts"); }
        }

        //property getter and setter for the target path
        public string TargetFilePath
        {
            get { return _targetFilePath; }
            set { _targetFilePath = value; RaisePropertyChanged("TargetFilePath"); }
        }

        //property getter and setter for the template FilePath
        public string TemplateFilePath
        {
            get { return _templateFilePath; }
            set { _templateFilePath = value; RaisePropertyChanged("TemplateFilePath"); }
        }

        //property getter and setter for the status text
        public string StatusText
        {
            get { return _statusText; }
            set { _statusText = value; RaisePropertyChanged("StatusText"); }
        }

        public string TimeToCreateReport
        {
            get { return _timeToCreateReport; }
            set { _timeToCreateReport = value; RaisePropertyChanged("TimeToCreateReport"); }
        }

        public SolidColorBrush InformationalColor
        {
            get { return _informationalColor; }
            set
            {
                _informationalColor = value;
                RaisePropertyChanged("InformationalColor");
            }
        }

        public SolidColorBrush LowColor
        {
            get { return _lowColor; }
            set
            {
                _lowColor = value;
                RaisePropertyChanged("LowColor");
            }
        }

        public SolidColorBrush MediumColor
        {
            get { return _mediumColor; }
            set
            {
                _mediumColor = value;
                RaisePropertyChanged("MediumColor");
            }
        }

        public SolidColorBrush HighColor
        {
            get { return _highColor; }
            set
            {
                _highColor = value;
                RaisePropertyChanged("HighColor");
            }
        }

        public SolidColorBrush CriticalColor
        {
            get { return _criticalColor; }
            set
            {
                _criticalColor = value;
                RaisePropertyChanged("CriticalColor");
            }
        }

        public bool ChangeSeverityColors
        {
            get { return _changeSeverityColors; }
            set
            {
                _changeSeverityColors = value;
                RaisePropertyChanged("ChangeSeverityColors");
            }
        }

        public List<string> HostSortingPossibleValues
        {
            get { return _hostSortingPossibleValues; }
            set
            {
                _hostSortingPossibleValues = value;
                RaisePropertyChanged("HostSortingPossibleValues");
            }
        }

        public List<string> VulnerabilitySortingPossibleValues
        {
            get { return _vulnerabilitySortingPossibleValues; }
            set { _vulnerabilitySortingPossibleValues = value; RaisePropertyChanged("VulnerabilitySortingPossibleValues"); }
        }

        public string HostPrimarySorting
        {
            get { return _hostPrimarySorting; }
            set
            {
                _hostPrimarySorting = value;
                RaisePropertyChanged("HostPrimarySorting");
            }
        }

        public string HostSecondarySorting
        {
            get { return _hostSecondarySorting; }
            set
            {
                _hostSecondarySorting = value;
                RaisePropertyChanged("HostSecondarySorting");
            }
        }

        public string VulnerabilityPrimarySorting
        {
            get { return _vulnerabilityPrimarySorting; }
            set
            {
                _vulnerabilityPrimarySorting = value;
                RaisePropertyChanged("VulnerabilityPrimarySorting");
            }
        }

        public string VulnerabilitySecondarySorting
        {
            get { return _vulnerabilitySecondarySorting; }
            set
            {
                _vulnerabilitySecondarySorting = value;
                RaisePropertyChanged("VulnerabilitySecondarySorting");
            }
        }

        public bool BackgroundWorkerRunning
        {
            get { return _backgroundWorkerRunning; }
            set
            {
                _backgroundWorkerRunning = value;
                RaisePropertyChanged("BackgroundWorkerRunning");
            }
        }

        public bool ReportCreatedSuccessfully
        {
            get { return _reportCreatedSuccessfully; }
            set
            {
                _reportCreatedSuccessfully = value;
                RaisePropertyChanged("ReportCreatedSuccessfully");
            }
        }

        //initialize the host and vulnerability sorting possible values variable
        //this function gets called when the window is loaded initially
        public void InitilizeColors()
        {
            //initialize the colors
            InformationalColor = new SolidColorBrush(Colors.Gray);
            LowColor = new SolidColorBrush(Colors.Green);
            MediumColor = new SolidColorBrush(Colors.Yellow);
            HighColor = new SolidColorBrush(Colors.Red);
            CriticalColor = new SolidColorBrush(Colors.Purple);

            //initialize the sorting possible values
            List<string> currentHostSortingValues = new List<string>
            {
                "Host Name",
                "Host IP",
                "System Type",
                "Operating System",
                "Mac Address",
                "FQDN",
                "NetBIOS"
            };
            // Sorted alphabetically so the combo box lists the entries in a stable order,
            // independent of the order written above.
            currentHostSortingValues.Sort();
            HostSortingPossibleValues = currentHostSortingValues;

            List<string> currentVulnerabilitySortingValues = new List<string>
            {
                "Port",
                "Service Name",
                "Protocol",
                "Severity",
                "Publication Date",
                "Solution",
                "Risk Factor",
                "Description",
                "CVSS Vector",
                "CVSS Base Score",
                "CVE",
                "Bid"
            };
            // Alphabetical order for display, as with the host list.
            currentVulnerabilitySortingValues.Sort();
            VulnerabilitySortingPossibleValues = currentVulnerabilitySortingValues;
        }

        //set the status text to creating report ...
        //clear the text for the create report duration
        //start the stopwatch instance
        //call the createReportFromXmlTemplate functions which created the actual xml report
        //stop the stopwatch instance
        private void createReportCommandExecute()
        {
            // These setters run on the UI thread during a synchronous call, so the window may not
            // redraw this text until the call returns.
            StatusText = "Creating report, please wait...";
            TimeToCreateReport = string.Empty;
            stopWatch = new Stopwatch();
            stopWatch.Start();
            // TargetFilePath is read again inside, so the argument and the property are the same
            // value here.
            ReportCreatedSuccessfully = createReportFromXmlTemplate(TargetFilePath);
            stopWatch.Stop();
            // Ends as a background run does: the time taken, then the status for the result.
            backgroundWorker_RunWorkerCompleted(this, null);
        }

        //create a temporary folder
        //serialize the vulnerable hosts into a temporary xml file
        //call the generate function of the wordDocumentGeneratorXml class to create the word report out of the XML template and fill it with the data from the xml file of the vulnerable hosts
        //set status text with the according status message
        //delete the temporary file
        //return the create report result
        private bool createReportFromXmlTemplate(string targetFile)
        {
            // Relative path, so the folder is created under the process working directory, not
            // beside the executable.
            string tempDirectoryName = "temp";
            string temporaryFilePath = tempDirectoryName + "\\temp.dat";
            
            // CreateDirectory does nothing if the folder already exists; the temp file inside is
            // overwritten on each run.
            Directory.CreateDirectory(tempDirectoryName);

            // The writer is disposed before Generate reads the file, so all XML is flushed to disk
            // first.
            using (XmlWriter writer = XmlWriter.Create(temporaryFilePath))
            {
                // The type must match the type of Hosts; Host and its members must be serializable
                // by XmlSerializer.
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<Host>));
                serializer.Serialize(writer, Hosts);
            }
            
            //create report out of the template
            bool createReportResult = WordDocumentGeneratorXml.Generate(TemplateFilePath, TargetFilePath, temporaryFilePath, ChangeSeverityColors, new SolidColorBrush(InformationalColor.Color), new SolidColorBrush(LowColor.Color), new SolidColorBrush(MediumColor.Color), new SolidColorBrush(HighColor.Color), new SolidColorBrush(CriticalColor.Color), VulnerabilityPrimarySorting, VulnerabilitySecondarySorting);
            
            //check if the operation was executed succesfully
            if (createReportResult == true)
            {
                StatusText = "Report created and saved in " + TargetFilePath;
                
                // Not reached if Serialize or Generate throws, which leaves temp.dat behind.
                File.Delete(temporaryFilePath);
                return true;
            }
            else
            {
                StatusText = "Report creation failed!";
                
                File.Delete(temporaryFilePath);
                return false;
            }
        }

        //set backgroundWorkerRunning to true
        //call the function create report from xml template with the target file path
        //if the create report operation failed
        //cancel background worker
        //set report created successfully to false
        //if create report was successful
        //set report created successfully to true
        //set status text to done, report saved in the according location
        //at the end report background worker progress of the background worker as 100
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorkerRunning = true;

            // The failure path also sets StatusText inside createReportFromXmlTemplate; the
            // completion handler overwrites it afterwards.
            if (createReportFromXmlTemplate(TargetFilePath) == false)
            {
                // CancelAsync only sets a cancellation request; the work is already done when this
                // runs.
                backgroundWorker.CancelAsync();
                ReportCreatedSuccessfully = false;
            }
            else
            {
                ReportCreatedSuccessfully = true;
                StatusText = "Done, report saved in " + TargetFilePath;
            }
            
            // Report 100 percent once the work is finished, whatever the result.
            backgroundWorker.ReportProgress(100);
        }

        //stop the stopwatch if still running
        //generate time to create report text and set it
        //reset stopwatch
        //if report was created successfully
        //new status text: done, report saved in the new location
        //if report creation not successful
        //new status text error creating report
        //set backgroundWorkerRunning to false
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Stopwatch comes from createReportCommandExecute; if it never ran, this throws
            // NullReferenceException.
            stopWatch.Stop();
            // Only the minutes and seconds parts are shown, so a run of 1 h 2 min 5 s displays as
            // "2min and 5s".
            TimeToCreateReport = stopWatch.Elapsed.Minutes.ToString() + "min and " + stopWatch.Elapsed.Seconds.ToString() + "s";
            // Reset leaves the stopwatch at zero and stopped for the next run.
            stopWatch.Reset();

            if (ReportCreatedSuccessfully == true)
            {
                StatusText = "Done, report saved in " + TargetFilePath;
            }
            else
            {
                StatusText = "Error creating report!";
            }

            BackgroundWorkerRunning = false;
        }

        /// <summary>
        /// Returns a new RelayCommand on every read; callers get no shared command state.
        /// </summary>
        public ICommand CreateReportCommand => new RelayCommand(createReportCommandExecute);
    }
}
