/*
 * Computes age statistics for vulnerability findings and exposes them as change-notifying
 * properties for a dashboard page. Assigning Hosts drives everything. First it flattens every
 * host's vulnerabilities into Vulnerabilities, stamping each with its age in days from plugin
 * publication to the host's scan end. Then it recounts the six age bands, and finally it
 * recomputes per-severity averages and newest and oldest ages. The two statistics passes read only
 * Vulnerabilities, so they must run after it is rebuilt. Selecting a vulnerability separately
 * scans Hosts to list the hosts that carry it, and date parse failures are logged and collected
 * into ErrorMessage and ErrorOccurred instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace DrateZa.Pages.Dashboard
{
    /// <summary>
    /// Every public property setter raises change notification under its own name, given as a
    /// string literal, so renaming a property means changing that string too. Setters notify even
    /// when the new value equals the old one.
    /// </summary>
    public class DashboarAverageAgePageViewModel : ObservableObject
    {
        #region Variables

        /// <summary>
        /// Starts as an empty collection, so selecting a vulnerability before any Hosts assignment
        /// yields an empty affected-hosts list instead of a null dereference. Assigning null to
        /// Hosts would make the foreach in loadVulnerabilities throw.
        /// </summary>
        private ObservableCollection<Host> _hosts = new ObservableCollection<Host>();
        /// <summary>
        /// Null until a vulnerability is first selected; loadSelectedVulnerabilitiesAffectedHosts
        /// replaces it with a new collection on each selection rather than editing it in place.
        /// </summary>
        private ObservableCollection<Host> _selectedVulnerabilitysAffectedHosts;
        /// <summary>
        /// Flattened list of every vulnerability from every host whose scan end parsed, each
        /// already carrying its computed age in days.
        /// </summary>
        private ObservableCollection<Vulnerability> _vulnerabilities = new ObservableCollection<Vulnerability>();
        private Vulnerability _selectedVulnerability;


        /// <summary>
        /// Per-band counts of vulnerabilities by age in days, zeroed and recounted by
        /// loadVulnerabilitiesStatistics on each Hosts assignment.
        /// </summary>
        private int _numberOfVulnerabilitiesNewerThan30Days;
        private int _numberOfVulnerabilitiesBetween30And60Days;
        private int _numberOfVulnerabilitiesBetween60And90Days;
        private int _numberOfVulnerabilitiesBetween90And180Days;
        private int _numberOfVulnerabilitiesBetween180And1Year;
        private int _numberOfVulnerabilitiesOlderThan1Year;

        /// <summary>
        /// Mean age in days per severity, rounded to one decimal; 0 when a severity has no
        /// findings.
        /// </summary>
        private double _averageAgeInformational;
        private double _averageAgeLow;
        private double _averageAgeMedium;
        private double _averageAgeHigh;
        private double _averageAgeCritical;
        private double _averageAgeAllSeverities;

        /// <summary>
        /// "N/A" is the sentinel that getNewestAge and getOldestAge treat as "no value yet"; once a
        /// severity has findings, these hold a day count as text.
        /// </summary>
        private string _newestAgeInformational = "N/A";
        private string _newestAgeLow = "N/A";
        private string _newestAgeMedium = "N/A";
        private string _newestAgeHigh = "N/A";
        private string _newestAgeCritical = "N/A";
        private string _newestAgeAllSeverities = "N/A";

        private string _oldestAgeInformational = "N/A";
        private string _oldestAgeLow = "N/A";
        private string _oldestAgeMedium = "N/A";
        private string _oldestAgeHigh = "N/A";
        private string _oldestAgeCritical = "N/A";
        private string _oldestAgeAllSeverities = "N/A";

        /// <summary>
        /// Accumulates one message per date parse failure, each ending with a newline.
        /// </summary>
        private string _errorMessage = string.Empty;
        private bool _errorOccurred;
        #endregion

        #region Properties
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// Set to false at the start of each loadVulnerabilities run and to true on any date parse
        /// failure during that run.
        /// </summary>
        public bool ErrorOccurred
        {
            get => _errorOccurred;
            set
            {
                _errorOccurred = value;
                RaisePropertyChanged("ErrorOccurred");
            }
        }

        public MainWindowViewModel MainWindowViewModel { get; set; }

        /// <summary>
        /// Setting this first notifies, then immediately recomputes the affected hosts, so one
        /// assignment also raises change for SelectedVulnerabilitysAffectedHosts.
        /// </summary>
        public Vulnerability SelectedVulnerability
        {
            get => _selectedVulnerability;
            set
            {
                _selectedVulnerability = value;
                RaisePropertyChanged("SelectedVulnerability");

                //Load list of affected hosts
                loadSelectedVulnerabilitiesAffectedHosts();
            }
        }

        public ObservableCollection<Host> SelectedVulnerabilitysAffectedHosts
        {
            get => _selectedVulnerabilitysAffectedHosts;
            set
            {
                _selectedVulnerabilitysAffectedHosts = value;
                RaisePropertyChanged("SelectedVulnerabilitysAffectedHosts");
            }
        }

        /// <summary>
        /// Assigning runs three passes in a fixed order: rebuild Vulnerabilities, count age bands,
        /// then compute averages and extremes. The last two read Vulnerabilities, so swapping the
        /// order would compute statistics from the previous host set. Adding items to the existing
        /// collection in place does not recompute anything; only assigning a collection runs the
        /// setter.
        /// </summary>
        public ObservableCollection<Host> Hosts
        {
            get => _hosts;
            set
            {
                _hosts = value;
                RaisePropertyChanged("Hosts");

                //Load list of vulnerabilities
                loadVulnerabilities();

                //Load list of vulnerability statistics
                loadVulnerabilitiesStatistics();

                //Complete required statistic calculations
                loadVulnerabilitiesAverageAgeAndNewstOldest();
            }
        }

        /// <summary>
        /// Assigning this directly does not refresh band counts, averages or extremes; only the
        /// Hosts setter triggers those passes.
        /// </summary>
        public ObservableCollection<Vulnerability> Vulnerabilities
        {
            get => _vulnerabilities;
            set
            {
                _vulnerabilities = value;
                RaisePropertyChanged("Vulnerabilities");
            }
        }

        public int NumberOfVulnerabilitiesNewerThan30Days
        {
            get => _numberOfVulnerabilitiesNewerThan30Days;
            set
            {
                _numberOfVulnerabilitiesNewerThan30Days = value;
                RaisePropertyChanged("NumberOfVulnerabilitiesNewerThan30Days");
            }
        }

        public int NumberOfVulnerabilitiesBetween30And60Days
        {
            get => _numberOfVulnerabilitiesBetween30And60Days;
            set
            {
                _numberOfVulnerabilitiesBetween30And60Days = value;
                RaisePropertyChanged("NumberOfVulnerabilitiesBetween30And60Days");
            }
        }

        public int NumberOfVulnerabilitiesBetween60And90Days
        {
            get => _numberOfVulnerabilitiesBetween60And90Days;
            set
            {
                _numberOfVulnerabilitiesBetween60And90Days = value;
                RaisePropertyChanged("NumberOfVulnerabilitiesBetween60And90Days");
            }
        }

        public int NumberOfVulnerabilitiesBetween90And180Days
        {
            get => _numberOfVulnerabilitiesBetween90And180Days;
            set
            {
                _numberOfVulnerabilitiesBetween90And180Days = value;
                RaisePropertyChanged("NumberOfVulnerabilitiesBetween90And180Days");
            }
        }

        public int NumberOfVulnerabilitiesBetween180And1Year
        {
            get => _numberOfVulnerabilitiesBetween180And1Year;
            set
            {
                _numberOfVulnerabilitiesBetween180And1Year = value;
                RaisePropertyChanged("NumberOfVulnerabilitiesBetween180And1Year");
            }
        }

        public int NumberOfVulnerabilitiesOlderThan1Year
        {
            get => _numberOfVulnerabilitiesOlderThan1Year;
            set
            {
                _numberOfVulnerabilitiesOlderThan1Year = value;
                RaisePropertyChanged("NumberOfVulnerabilitiesOlderThan1Year");
            }
        }

        public double AverageAgeInformational
        {
            get => _averageAgeInformational;
            set
            {
                _averageAgeInformational = value;
                RaisePropertyChanged("AverageAgeInformational");
            }
        }

        public double AverageAgeLow
        {
            get => _averageAgeLow;
            set
            {
                _averageAgeLow = value;
                RaisePropertyChanged("AverageAgeLow");
            }
        }

        public double AverageAgeMedium
        {
            get => _averageAgeMedium;
            set
            {
                _averageAgeMedium = value;
                RaisePropertyChanged("AverageAgeMedium");
            }
        }

        public double AverageAgeHigh
        {
            get => _averageAgeHigh;
            set
            {
                _averageAgeHigh = value;
                RaisePropertyChanged("AverageAgeHigh");
            }
        }

        public double AverageAgeCritical
        {
            get => _averageAgeCritical;
            set
            {
                _averageAgeCritical = value;
                RaisePropertyChanged("AverageAgeCritical");
            }
        }

        public double AverageAgeAllSeverities
        {
            get => _averageAgeAllSeverities;
            set
            {
                _averageAgeAllSeverities = value;
                RaisePropertyChanged("AverageAgeAllSeverities");
            }
        }

        /// <summary>
        /// Newest and oldest ages are strings so they can hold either "N/A" or a day count.
        /// </summary>
        public string OldestAgeInformational
        {
            get => _oldestAgeInformational;
            set
            {
                _oldestAgeInformational = value;
                RaisePropertyChanged("OldestAgeInformational");
            }
        }

        public string OldestAgeLow
        {
            get => _oldestAgeLow;
            set
            {
                _oldestAgeLow = value;
                RaisePropertyChanged("OldestAgeLow");
            }
        }

        public string OldestAgeMedium
        {
            get => _oldestAgeMedium;
            set
            {
                _oldestAgeMedium = value;
                RaisePropertyChanged("OldestAgeMedium");
            }
        }

        public string OldestAgeHigh
        {
            get => _oldestAgeHigh;
            set
            {
                _oldestAgeHigh = value;
                RaisePropertyChanged("OldestAgeHigh");
            }
        }

        public string OldestAgeCritical
        {
            get => _oldestAgeCritical;
            set
            {
                _oldestAgeCritical = value;
                RaisePropertyChanged("OldestAgeCritical");
            }
        }

        public string OldestAgeAllSeverities
        {
            get => _oldestAgeAllSeverities;
            set
            {
                _oldestAgeAllSeverities = value;
                RaisePropertyChanged("OldestAgeAllSeverities");
            }
        }

        public string NewestAgeInformational
        {
            get => _newestAgeInformational;
            set
            {
                _newestAgeInformational = value;
                RaisePropertyChanged("NewestAgeInformational");
            }
        }

        public string NewestAgeLow
        {
            get => _newestAgeLow;
            set
            {
                _newestAgeLow = value;
                RaisePropertyChanged("NewestAgeLow");
            }
        }

        public string NewestAgeMedium
        {
            get => _newestAgeMedium;
            set
            {
                _newestAgeMedium = value;
                RaisePropertyChanged("NewestAgeMedium");
            }
        }

        public string NewestAgeHigh
        {
            get => _newestAgeHigh;
            set
            {
                _newestAgeHigh = value;
                RaisePropertyChanged("NewestAgeHigh");
            }
        }

        public string NewestAgeCritical
        {
            get => _newestAgeCritical;
            set
            {
                _newestAgeCritical = value;
                RaisePropertyChanged("NewestAgeCritical");
            }
        }

        public string NewestAgeAllSeverities
        {
            get => _newestAgeAllSeverities;
            set
            {
                _newestAgeAllSeverities = value;
                RaisePropertyChanged("NewestAgeAllSeverities");
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Rebuilds Vulnerabilities from scratch out of the current Hosts and writes each finding's
        /// age onto the vulnerability itself. Every vulnerability of every host with a parseable
        /// scan end is added, with no de-duplication, so a finding present on two hosts counts
        /// twice in all statistics. The finished list is swapped in at the end, raising one change
        /// notification rather than one per item.
        /// </summary>
        private void loadVulnerabilities()
        {
            //Reset
            ErrorOccurred = false;

            List<Vulnerability> tmpVulnerabilities = new List<Vulnerability>();

            //Get Unique Vulnerabilities
            foreach (Host host in Hosts)
            {
                // The scan end must match "yyyy-MM-dd HH:mm:ss" exactly in the invariant culture.
                // When it does not, none of this host's vulnerabilities get an age assigned or
                // enter the Vulnerabilities list, which the statistics methods read.
                if (DateTime.TryParseExact(host.Host_scan_ended_iso, "yyyy-MM-dd HH:mm:ss",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out var endedDate))
                {
                    // Ages are measured against the owning host's scan end, so the same plugin can
                    // have different ages on different hosts. The publication date must match
                    // "yyyy/MM/dd" exactly, with slashes, unlike the dashed scan end format.
                    foreach (Vulnerability vulnerability in host.Vulnerabilities)
                    {
                        //Calculate time as compared with the ending date
                        if (DateTime.TryParseExact(vulnerability.Plugin_publication_date, "yyyy/MM/dd",
                            CultureInfo.InvariantCulture, DateTimeStyles.None, out var publicationDate))
                        {
                            // Both sides are cut to midnight, so the time of day never shifts the
                            // count: a publication day 45 days before the scan's end day gives 45
                            // whatever the hour. A publication date after the scan end yields a
                            // negative age.
                            vulnerability.Plugin_publication_date_days_old = (endedDate.Date - publicationDate.Date).Days;
                        }
                        else
                        {
                            // An unparseable publication date still keeps the vulnerability, aged
                            // 0, so it counts in the 30-days-or-less band and pulls the averages
                            // down.
                            vulnerability.Plugin_publication_date_days_old = 0;

                            //Error
                            ErrorOccurred = true;
                            // The raw unparsed text is included so the offending value can be
                            // found in the log.
                            string message = $"Vulnerability plugin publication date is not recognized as a valid date. Data: {vulnerability.Plugin_publication_date}";
                            Log.log.Error(message);
                            // Messages are appended, one per line, so every failure of the run
                            // stays visible together.
                            ErrorMessage += $"{message}{Environment.NewLine}";
                        }

                        //Save vulnerability
                        tmpVulnerabilities.Add(vulnerability);
                    }
                }
                else
                {
                    //Error
                    ErrorOccurred = true;
                    // Logged once per host. The host's vulnerabilities are skipped entirely,
                    // though the host stays in Hosts and can still appear as affected when a
                    // vulnerability is selected.
                    string message = $"Scan end date is not recognized as a valid date. End date: {host.Host_scan_ended_iso}";
                    Log.log.Error(message);
                    ErrorMessage += $"{message}{Environment.NewLine}";

                }
            }

            //Build updated collection
            Vulnerabilities = new ObservableCollection<Vulnerability>(tmpVulnerabilities);
        }

        /// <summary>
        /// Adds each vulnerability to exactly one age band. The bands are 30 or less, 31 to 60, 61
        /// to 90, 91 to 180, 181 to 365, and over 365. The counters start from zero on each
        /// assignment of Hosts.
        /// </summary>
        private void loadVulnerabilitiesStatistics()
        {
            // Reset through the properties so each reset raises change notification; each
            // increment below raises another.
            NumberOfVulnerabilitiesNewerThan30Days = 0;
            NumberOfVulnerabilitiesBetween30And60Days = 0;
            NumberOfVulnerabilitiesBetween60And90Days = 0;
            NumberOfVulnerabilitiesBetween90And180Days = 0;
            NumberOfVulnerabilitiesBetween180And1Year = 0;
            NumberOfVulnerabilitiesOlderThan1Year = 0;

            //Loop through all vulnerabilities
            foreach (Vulnerability vulnerability in Vulnerabilities)
            {
                // Age 0 from an unparsed publication date and negative ages land here too.
                // Example: 30 counts here, 31 goes to the next band, 365 to the 181 to 365 band
                // and 366 to the last.
                if (vulnerability.Plugin_publication_date_days_old <= 30)
                {
                    NumberOfVulnerabilitiesNewerThan30Days += 1;
                }
                else if (vulnerability.Plugin_publication_date_days_old > 30 && vulnerability.Plugin_publication_date_days_old <= 60)
                {
                    NumberOfVulnerabilitiesBetween30And60Days += 1;
                }
                else if (vulnerability.Plugin_publication_date_days_old > 60 && vulnerability.Plugin_publication_date_days_old <= 90)
                {
                    NumberOfVulnerabilitiesBetween60And90Days += 1;
                }
                else if (vulnerability.Plugin_publication_date_days_old > 90 && vulnerability.Plugin_publication_date_days_old <= 180)
                {
                    NumberOfVulnerabilitiesBetween90And180Days += 1;
                }
                else if (vulnerability.Plugin_publication_date_days_old > 180 && vulnerability.Plugin_publication_date_days_old <= 365)
                {
                    NumberOfVulnerabilitiesBetween180And1Year += 1;
                }
                else if (vulnerability.Plugin_publication_date_days_old > 365)
                {
                    // Any age not caught above is over 365, so this branch takes all the rest and
                    // no vulnerability goes uncounted.
                    NumberOfVulnerabilitiesOlderThan1Year += 1;
                }
            }
        }

        /// <summary>
        /// Collects the hosts carrying a vulnerability that CompareVulnerability matches to
        /// SelectedVulnerability, keeping host order. It scans Hosts rather than Vulnerabilities,
        /// so hosts whose scan end failed to parse are still searched.
        /// </summary>
        private void loadSelectedVulnerabilitiesAffectedHosts()
        {
            List<Host> affectedHosts = new List<Host>();

            //Loop through all hosts
            foreach (Host host in Hosts)
            {
                //Loop through all its vulnerabilities
                foreach (Vulnerability vulnerability in host.Vulnerabilities)
                {
                    // The matching rule lives in CompareVulnerability; SelectedVulnerability is
                    // passed as it stands.
                    if (vulnerability.CompareVulnerability(SelectedVulnerability))
                    {
                        //Add host
                        affectedHosts.Add(host);
                        // Stops at the first match so a host with several matching entries is
                        // listed once.
                        break;
                    }
                }
            }

            // A new collection replaces the old one, raising a single change notification for the
            // whole list.
            SelectedVulnerabilitysAffectedHosts = new ObservableCollection<Host>(affectedHosts);
        }

        /// <summary>
        /// One pass over Vulnerabilities accumulates, per severity and overall, a count, a day sum,
        /// and the newest and oldest age, then publishes them all through the properties.
        /// Severity_number 0 is Critical, 1 High, 2 Medium, 3 Low and 4 Informational; any other
        /// value feeds only the all-severities totals.
        /// </summary>
        private void loadVulnerabilitiesAverageAgeAndNewstOldest()
        {
            // Counts are doubles so the sum divided by count below is floating point: 100 days
            // over 3 findings gives 33.333, rounded to 33.3, where integer division would give 33.
            // Sums are long so adding many int ages does not overflow.
            double numberOfVulnerabilitiesInformationalSeverity = 0;
            long sumOfDaysOldInformationalSeverity = 0;
            // Stays "N/A" unless a vulnerability of this severity is seen, and that is what gets
            // published for an empty severity.
            string newestAgeInformationalSeverity = "N/A";
            string oldestAgeInformationalSeverity = "N/A";

            double numberOfVulnerabilitiesLowSeverity = 0;
            long sumOfDaysOldLowSeverity = 0;
            string newestAgeLowSeverity = "N/A";
            string oldestAgeLowSeverity = "N/A";

            double numberOfVulnerabilitiesMediumSeverity = 0;
            long sumOfDaysOldMediumSeverity = 0;
            string newestAgeMediumSeverity = "N/A";
            string oldestAgeMediumSeverity = "N/A";

            double numberOfVulnerabilitiesHighSeverity = 0;
            long sumOfDaysOldHighSeverity = 0;
            string newestAgeHighSeverity = "N/A";
            string oldestAgeHighSeverity = "N/A";

            double numberOfVulnerabilitiesCriticalSeverity = 0;
            long sumOfDaysOldCriticalSeverity = 0;
            string newestAgeCriticalSeverity = "N/A";
            string oldestAgeCriticalSeverity = "N/A";

            double numberOfVulnerabilitiesAllSeverities = 0;
            long sumOfDaysOldAllSeverities = 0;
            string newestAgeAllSeverities = "N/A";
            string oldestAgeAllSeverities = "N/A";

            //Loop through all vulnerabilities
            foreach (Vulnerability vulnerability in Vulnerabilities)
            {
                // Initialized because they are out targets; the same two locals are reused for the
                // all-severities update after the severity branch.
                string newNewestAge = string.Empty;
                string newOldestAge = string.Empty;
                if (vulnerability.Severity_number == 0)
                {
                    numberOfVulnerabilitiesCriticalSeverity += 1;
                    sumOfDaysOldCriticalSeverity += vulnerability.Plugin_publication_date_days_old;


                    //Get newst age
                    if (getNewestAge(vulnerability.Plugin_publication_date_days_old, newestAgeCriticalSeverity, out newNewestAge))
                    {
                        newestAgeCriticalSeverity = newNewestAge;
                    }

                    //Get oldest age
                    if (getOldestAge(vulnerability.Plugin_publication_date_days_old, oldestAgeCriticalSeverity, out newOldestAge))
                    {
                        oldestAgeCriticalSeverity = newOldestAge;
                    }

                }
                else if (vulnerability.Severity_number == 1)
                {
                    numberOfVulnerabilitiesHighSeverity += 1;
                    sumOfDaysOldHighSeverity += vulnerability.Plugin_publication_date_days_old;

                    //Get newst age
                    if (getNewestAge(vulnerability.Plugin_publication_date_days_old, newestAgeHighSeverity, out newNewestAge))
                    {
                        newestAgeHighSeverity = newNewestAge;
                    }

                    //Get oldest age
                    if (getOldestAge(vulnerability.Plugin_publication_date_days_old, oldestAgeHighSeverity, out newOldestAge))
                    {
                        oldestAgeHighSeverity = newOldestAge;
                    }
                }
                else if (vulnerability.Severity_number == 2)
                {
                    numberOfVulnerabilitiesMediumSeverity += 1;
                    sumOfDaysOldMediumSeverity += vulnerability.Plugin_publication_date_days_old;

                    //Get newst age
                    if (getNewestAge(vulnerability.Plugin_publication_date_days_old, newestAgeMediumSeverity, out newNewestAge))
                    {
                        newestAgeMediumSeverity = newNewestAge;
                    }

                    //Get oldest age
                    if (getOldestAge(vulnerability.Plugin_publication_date_days_old, oldestAgeMediumSeverity, out newOldestAge))
                    {
                        oldestAgeMediumSeverity = newOldestAge;
                    }
                }
                else if (vulnerability.Severity_number == 3)
                {
                    numberOfVulnerabilitiesLowSeverity += 1;
                    sumOfDaysOldLowSeverity += vulnerability.Plugin_publication_date_days_old;

                    //Get newst age
                    if (getNewestAge(vulnerability.Plugin_publication_date_days_old, newestAgeLowSeverity, out newNewestAge))
                    {
                        newestAgeLowSeverity = newNewestAge;
                    }

                    //Get oldest age
                    if (getOldestAge(vulnerability.Plugin_publication_date_days_old, oldestAgeLowSeverity, out newOldestAge))
                    {
                        oldestAgeLowSeverity = newOldestAge;
                    }
                }
                else if (vulnerability.Severity_number == 4)
                {
                    numberOfVulnerabilitiesInformationalSeverity += 1;
                    sumOfDaysOldInformationalSeverity += vulnerability.Plugin_publication_date_days_old;

                    //Get newst age
                    if (getNewestAge(vulnerability.Plugin_publication_date_days_old, newestAgeInformationalSeverity, out newNewestAge))
                    {
                        newestAgeInformationalSeverity = newNewestAge;
                    }

                    //Get oldest age
                    if (getOldestAge(vulnerability.Plugin_publication_date_days_old, oldestAgeInformationalSeverity, out newOldestAge))
                    {
                        oldestAgeInformationalSeverity = newOldestAge;
                    }
                }

                // Every vulnerability, whatever its severity number, also feeds the overall
                // totals.
                numberOfVulnerabilitiesAllSeverities += 1;
                sumOfDaysOldAllSeverities += vulnerability.Plugin_publication_date_days_old;

                //Get newst age
                if (getNewestAge(vulnerability.Plugin_publication_date_days_old, newestAgeAllSeverities, out newNewestAge))
                {
                    newestAgeAllSeverities = newNewestAge;
                }

                //Get oldest age
                if (getOldestAge(vulnerability.Plugin_publication_date_days_old, oldestAgeAllSeverities, out newOldestAge))
                {
                    oldestAgeAllSeverities = newOldestAge;
                }
            }

            //Set averages. A severity with no findings averages 0, not 0 / 0.
            AverageAgeCritical = Math.Round(sumOfDaysOldCriticalSeverity / Math.Max(numberOfVulnerabilitiesCriticalSeverity, 1), 1);
            // Math.Round to one decimal uses round-half-to-even by default, so an average of 12.25
            // becomes 12.2 and 12.75 becomes 12.8.
            AverageAgeHigh = Math.Round(sumOfDaysOldHighSeverity / Math.Max(numberOfVulnerabilitiesHighSeverity, 1), 1);
            AverageAgeMedium = Math.Round(sumOfDaysOldMediumSeverity / Math.Max(numberOfVulnerabilitiesMediumSeverity, 1), 1);
            AverageAgeLow = Math.Round(sumOfDaysOldLowSeverity / Math.Max(numberOfVulnerabilitiesLowSeverity, 1), 1);
            AverageAgeInformational = Math.Round(sumOfDaysOldInformationalSeverity / Math.Max(numberOfVulnerabilitiesInformationalSeverity, 1), 1);
            AverageAgeAllSeverities = Math.Round(sumOfDaysOldAllSeverities / Math.Max(numberOfVulnerabilitiesAllSeverities, 1), 1);

            //Set newest
            NewestAgeInformational = newestAgeInformationalSeverity;
            NewestAgeLow = newestAgeLowSeverity;
            NewestAgeMedium = newestAgeMediumSeverity;
            NewestAgeHigh = newestAgeHighSeverity;
            NewestAgeCritical = newestAgeCriticalSeverity;
            NewestAgeAllSeverities = newestAgeAllSeverities;

            //Set oldest
            OldestAgeInformational = oldestAgeInformationalSeverity;
            OldestAgeLow = oldestAgeLowSeverity;
            OldestAgeMedium = oldestAgeMediumSeverity;
            OldestAgeHigh = oldestAgeHighSeverity;
            OldestAgeCritical = oldestAgeCriticalSeverity;
            OldestAgeAllSeverities = oldestAgeAllSeverities;
        }

        /// <summary>
        /// Returns true with the candidate age as text when nothing is recorded yet (the "N/A"
        /// sentinel) or when the candidate is strictly younger. Ties and older ages return false
        /// with an empty string, and the caller keeps its current value. Example: current "12" with
        /// candidate 5 gives true and "5"; candidate 12 gives false.
        /// </summary>
        private bool getNewestAge(int vulnerabilityAge, string newestAge, out string newNewestAge)
        {
            newNewestAge = string.Empty;
            if (newestAge != "N/A")
            {
                // The current value round-trips through text: it was produced by int.ToString, so
                // Convert.ToInt32 reads it back. Any other non-"N/A" string that is not an integer
                // would throw here.
                if (vulnerabilityAge < Convert.ToInt32(newestAge))
                {
                    newNewestAge = vulnerabilityAge.ToString();
                    return true;
                }
            }
            else
            {
                newNewestAge = vulnerabilityAge.ToString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of getNewestAge, keeping the strictly larger age. Example: ages 40, 12, 90 in
        /// turn move the oldest from "N/A" to "40", leave it at 12, then set "90".
        /// </summary>
        private bool getOldestAge(int vulnerabilityAge, string oldestAge, out string newOldestAge)
        {
            newOldestAge = string.Empty;
            if (oldestAge != "N/A")
            {
                // Same text round-trip as in getNewestAge; only values this class wrote, or "N/A",
                // are expected here.
                if (vulnerabilityAge > Convert.ToInt32(oldestAge))
                {
                    newOldestAge = vulnerabilityAge.ToString();
                    return true;
                }
            }
            else
            {
                newOldestAge = vulnerabilityAge.ToString();
                return true;
            }
            return false;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Computes nothing; counters and averages start at 0 and extremes at "N/A" until Hosts is
        /// assigned.
        /// </summary>
        public DashboarAverageAgePageViewModel()
        {
        }
        #endregion
    }
}
