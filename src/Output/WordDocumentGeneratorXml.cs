/*
 * Reads hosts stored as XML, orders each host's findings by two chosen keys, and hands the
 * flattened host-finding items to WordDocumentGeneratorSql with the template's table-row flag.
 * When asked, the caller's brushes temporarily replace the five severity colours in the
 * application settings. The finally block restores the colours captured at the start, whether
 * generation succeeds, fails or throws. Any exception is logged, and the method then returns
 * false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Xml.Serialization;
using DrateZa.Database;
using DrateZa.Parsers;
using Settings = DrateZa.Properties.Settings;

namespace DrateZa.Output
{
    /// <summary>
    /// Makes a Word report from a template and the hosts in an XML data file, through
    /// WordDocumentGeneratorSql.
    /// </summary>
    public class WordDocumentGeneratorXml
    {
        /// <summary>
        /// The finding value each sorting choice orders by (ascending; Severity_number puts
        /// Critical first).
        /// </summary>
        private static readonly Dictionary<string, Func<Vulnerability, object>> sortKeys = new Dictionary<string, Func<Vulnerability, object>>()
        {
            { "Port", v => v.Port },
            { "Service Name", v => v.Service_name },
            { "Protocol", v => v.Protocol },
            { "Severity", v => v.Severity_number },
            { "Publication Date", v => v.Plugin_publication_date },
            { "Solution", v => v.Solution },
            { "Risk Factor", v => v.Risk_factor },
            { "Description", v => v.Description },
            { "CVSS Vector", v => v.Cvss_vector },
            { "CVSS Base Score", v => v.Cvss_base_score },
            { "CVE", v => v.Cve_numbers },
            { "Bid", v => v.Bid_numbers }
        };

        /// <summary>
        /// Both sorting names must be keys of sortKeys; an unknown name throws inside the try and
        /// ends in false.
        /// </summary>
        public static bool Generate(string templateFilePath, string targetFilePath, string xmlDataFilePath, bool changeSeverityColors,
            SolidColorBrush informationalColor, SolidColorBrush lowColor, SolidColorBrush mediumColor, SolidColorBrush highColor, SolidColorBrush criticalColor,
            string primarySorting, string secondarySorting)
        {
            Settings settings = Settings.Default;
            // Captured before the try, so the finally block can always put these five back in this
            // index order.
            System.Drawing.Color[] savedColors = { settings.SeverityColorInformational, settings.SeverityColorLow, settings.SeverityColorMedium, settings.SeverityColorHigh, settings.SeverityColorCritical };
            try
            {
                ObservableCollection<Host> hosts;
                using (FileStream stream = File.OpenRead(xmlDataFilePath))
                {
                    // The file must hold an ObservableCollection<Host> in the form XmlSerializer
                    // writes.
                    hosts = (ObservableCollection<Host>)new XmlSerializer(typeof(ObservableCollection<Host>)).Deserialize(stream);
                }
                foreach (Host host in hosts)
                {
                    // OrderBy and ThenBy are stable. With Severity, then Port, findings group by
                    // Severity_number and run by Port within each group, while equal keys keep
                    // their file order. The item ids made below follow this order.
                    host.Vulnerabilities = new ObservableCollection<Vulnerability>(host.Vulnerabilities.OrderBy(sortKeys[primarySorting]).ThenBy(sortKeys[secondarySorting]));
                }

                // WordDocumentGeneratorSql colours the severity cells from the settings, so the
                // brushes stand in for them during this report.
                if (changeSeverityColors)
                {
                    settings.SeverityColorInformational = toDrawingColor(informationalColor);
                    settings.SeverityColorLow = toDrawingColor(lowColor);
                    settings.SeverityColorMedium = toDrawingColor(mediumColor);
                    settings.SeverityColorHigh = toDrawingColor(highColor);
                    settings.SeverityColorCritical = toDrawingColor(criticalColor);
                }

                SqliteDatabaseHandler databaseHandler = new SqliteDatabaseHandler();
                bool addNewLineAfterTableRows = new TemplateInfoParser().ReadTemplateInfo(templateFilePath).AddNewLineAfterTableRowsContentType;
                return WordDocumentGeneratorSql.Generate(templateFilePath, targetFilePath, databaseHandler, databaseHandler.CreateHostVulnerabilityItems(hosts), false, changeSeverityColors, addNewLineAfterTableRows);
            }
            catch (Exception ex)
            {
                Log.log.Error(ex.Message);
                Log.log.Error(ex.ToString());
                return false;
            }
            finally
            {
                // The colours are restored even when changeSeverityColors is false or an exception
                // was logged.
                settings.SeverityColorInformational = savedColors[0];
                settings.SeverityColorLow = savedColors[1];
                settings.SeverityColorMedium = savedColors[2];
                settings.SeverityColorHigh = savedColors[3];
                settings.SeverityColorCritical = savedColors[4];
            }
        }

        private static System.Drawing.Color toDrawingColor(SolidColorBrush brush)
        {
            // Alpha is carried over too, so a translucent brush stays translucent.
            return System.Drawing.Color.FromArgb(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
        }
    }
}
