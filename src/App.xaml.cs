/*
 * Starts the program either as a console batch run or as a window, depending on whether any
 * command-line arguments are given. In console mode, OnStartup sets up logging, fills the instance
 * fields from the switches, checks the license, reads the chosen Nessus files through
 * ConsoleHandler, and then runs each requested export. The arguments must be parsed before reading
 * or exporting, because those calls use the fields the parser fills. With no arguments the console
 * window is hidden and MainWindow is shown modally. Both paths end with Shutdown.
 */
using DrateZa.Cons;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace DrateZa
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Const
        /// <summary>
        /// Input paths to read. Each /I:, /IL: or /ID: switch replaces the whole list rather than
        /// adding to it, so the last input switch on the command line decides what is read.
        /// </summary>
        List<String> nessusFilesToRead = new List<string>();
        string targetSqlite = String.Empty;
        string targetExcel = string.Empty;
        string targetWord = String.Empty;
        string templateWord = String.Empty;
        /// <summary>
        /// Passed unchanged to ConsoleReadNessusReport, and stays empty when no /IP: switch is
        /// given.
        /// </summary>
        string ipFilter = String.Empty;
        #endregion

        #region Fields
        /// <summary>
        /// Each flag is set only by its matching output switch and turns on one export step after
        /// reading.
        /// </summary>
        bool outputSqlite = false;
        bool outputExcel = false;
        bool outputWord = false;
        /// <summary>
        /// Set only when an argument is exactly "/NW". It skips the final key press prompt.
        /// </summary>
        bool noWait = false;
        /// <summary>
        /// Filled from the license check and passed to the report reader.
        /// </summary>
        bool validLicense = false;
        #endregion

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The folder is created before log setup so the logger is handed a folder that exists.
            // CreateDirectory does nothing if the folder is already there.
            string folderAppDataLocalJalvaTor = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MeldeVex", "JalvaTor");
            Directory.CreateDirectory(folderAppDataLocalJalvaTor);
            new Log().initLog4Net(folderAppDataLocalJalvaTor);

            // Any argument at all selects console mode, even an unknown one. An unknown argument
            // then fails parsing and prints the help.
            if (e.Args.Count() >= 1)
            {
                ConsoleHandler consoleHandler = new ConsoleHandler();
                consolePrintStartupInfo();
                
                // Help wins over every other switch: nothing is parsed or read, and the wait
                // prompt in the else branch is skipped.
                if (e.Args.Contains("/?") || e.Args.Contains("--help"))
                {
                    consolePrintHelpMenu();
                }
                else
                {
                    string errorMessage = String.Empty;
                    // Returns false unless at least one input switch and at least one output
                    // switch were found. errorMessage then says which is missing.
                    if (consoleParseArguments(e, out errorMessage))
                    {

                        #region Handle license
                        string licenseMessage = String.Empty;
                        validLicense = consoleHandler.ConsoleCheckLicense(out licenseMessage);
                        Console.WriteLine(licenseMessage);
                        #endregion
                        // Reading happens once, before any export. Exports always run in the order
                        // SQLite, Excel, Word, whatever order the switches were given in.
                        consoleHandler.ConsoleReadNessusReport(nessusFilesToRead, validLicense, ipFilter);
                        if (outputSqlite)
                        {
                            consoleHandler.ConsoleExportToSqlite(targetSqlite);
                        }
                        if (outputExcel)
                        {
                            consoleHandler.ConsoleExportToExcel(targetExcel);
                        }
                        if (outputWord)
                        {
                            consoleHandler.ConsoleCreateWordReport(templateWord, targetWord);
                        }
                    }
                    else
                    {
                        Console.WriteLine("ERROR, " + errorMessage);
                        consolePrintHelpMenu();
                    }
                    // Runs after both success and a parse error, so the console stays open for
                    // reading unless /NW was given.
                    if (!noWait)
                    {
                        Console.WriteLine("Program finished. Press any key to exit.");
                        Console.ReadKey();
                    }
                }
			}
            else
            {
                // GUI path. ShowDialog blocks until the window closes, so Shutdown runs only
                // afterwards.
                Win32.HideConsoleWindow();
				MainWindow mainWindow = new MainWindow();
				mainWindow.ShowDialog();
			}
			Shutdown();
		}

        /// <summary>
        /// Parse command line arguments.
        /// </summary>
        /// <param name="e"></param>
        private bool consoleParseArguments(StartupEventArgs e, out string errorMessage)
        {
            errorMessage = String.Empty;
            bool outputFile = false;
            bool readFile = false;
            foreach (string argument in e.Args)
            {
                // Matches with Contains rather than a prefix test, and Replace removes every
                // occurrence of the switch text. "/IL:" and "/ID:" do not contain "/I:", so they
                // fall through to their own branches.
                if (argument.Contains("/I:"))
                {
                    nessusFilesToRead = new List<String>() { argument.Replace("/I:", "") };
                    readFile = true;
                }
                if (argument.Contains("/IP:"))
                {
                    ipFilter = argument.Replace("/IP:", "");
                }
                if (argument.Contains("/IL:"))
                {
                    string filesToRead = argument.Replace("/IL:", "");
                    nessusFilesToRead = parseTextFileWithNessusFilesToRead(filesToRead);
                    readFile = true;
                }

                if (argument.Contains("/ID:"))
                {
                    string pathAndFilter = argument.Replace("/ID:","");
                    // Splits at the first '#', so "C:\myDir#nessus201511*" gives path "C:\myDir"
                    // and filter "nessus201511*". Without a '#', IndexOf returns -1 and Substring
                    // throws ArgumentOutOfRangeException.
                    string path = pathAndFilter.Substring(0, pathAndFilter.IndexOf('#'));
                    string filter = pathAndFilter.Substring(pathAndFilter.IndexOf('#') + 1);
                    // EnumerateFiles with only a pattern searches the top directory and not its
                    // subfolders.
                    nessusFilesToRead = Directory.EnumerateFiles(path, filter).ToList();
                    readFile = true;
                }

                if (argument.Contains("/OS:"))
				{
                    outputSqlite = true;
                    outputFile = true;
                    targetSqlite = argument.Replace("/OS:", "");
                }
				if (argument.Contains("/OE:"))
				{
                    outputExcel = true;
                    outputFile = true;
                    targetExcel = argument.Replace("/OE:", "");
                }
                if (argument.Contains("/OW:"))
                {
                    outputWord = true;
                    outputFile = true;
                    string wordArguments = argument.Replace("/OW:", "");
                    // Same '#' split as /ID:. The part before is the target document and the part
                    // after is the template, for example "out.docx#tpl.docx".
                    targetWord = wordArguments.Substring(0,wordArguments.IndexOf('#'));
                    templateWord = wordArguments.Substring(wordArguments.IndexOf('#') + 1);
                }
                // The whole argument is "/NW", so a path holding the letters NW does not count.
                if (argument == "/NW")
                {
                    noWait = true;
                }
            }

            // Success needs both an output and an input switch. Every other combination falls
            // through and builds an error text.
            if (outputFile)
            {
                if (readFile)
                {
                    return true;
                }
            }

            // When both input and output are missing, both messages are appended back to back with
            // no separator between them.
            if (!readFile)
            {
                errorMessage += "No input file specified. Use /I:[file_name] to specify the input file.";
            }
            if (!outputFile)
            {
                errorMessage += "No output file specified. Use /OS:[file_name], /OE:[file_name] or /OW:[file_name]#[template] to specify a output file.";
            }
            return false;
        }

        private void consolePrintHelpMenu()
        {
            Console.WriteLine("Available options");
            Console.WriteLine("  /I:(file_name)\t\tNessus file (v2) to read.");
            Console.WriteLine("  /IL:(file_name)\t\tText file with Nessus files (v2) to read specified on seperated rows.");
            Console.WriteLine("  /ID:(directory_path)#(filefilter)\t\tRead Nessus files (v2) from directory with filter.");
            Console.WriteLine("  /OS:(output_file)\tOutput in a SQLite database with the given name.");
            Console.WriteLine("  /OE:(output_file)\tOutput in an Excel spreadsheet with the given name.");
            Console.WriteLine("  /OW:(output_file)#(template)\tOutput in a Word document with the given name by using the given template.");
            Console.WriteLine("  /IP:(ip OR ip1,ip2,ip3 OR ipStart:ipEnd\t Filter hosts on IP numbers. Filer on specific host ip(s) or an IP range.");
            Console.WriteLine("  /NW\t(No wait) MeldeVex will not wait for user interaction before closing this console window.");
            Console.WriteLine("Examples of usage.");
            Console.WriteLine("  JalvaTor.exe /I:\"C:\\scanres.nessus\" /OE:myExcel.xlsx");
            Console.WriteLine("  JalvaTor.exe /I:\"C:\\scanres.nessus\" /OS:mySqlDump.sqlite");
            Console.WriteLine("  JalvaTor.exe /I:\"C:\\scanres.nessus\" /OE:myExcel.xlsx /OS:mySqlDump.sqlite");
            Console.WriteLine("  JalvaTor.exe /I:\"C:\\scanres.nessus\" /OW:\"C:\\myTargetDocument.docx\"#\"C:\\TemplateSqlReportExample.docx\"");
            Console.WriteLine("  JalvaTor.exe /I:\"C:\\scanres.nessus\" /OW:\"C:\\myTargetDocument.docx\"#\"C:\\TemplateSqlReportExample.docx\" /IP:192.168.0.1,192.168.012");
            Console.WriteLine("  JalvaTor.exe /IL:\"C:\\nessusFilesToread.txt\" /OE:myExcel.xlsx");
            Console.WriteLine("  JalvaTor.exe /ID:\"C:\\myDir\"#nessus201511* /OW:\"C:\\myTargetDocument.docx\"#\"C:\\TemplateSqlReportExample.docx\"");
        }

        private void consolePrintStartupInfo()
        {
            Console.WriteLine("Running MeldeVex Scan Report Assistant, console mode.");
            Console.WriteLine("Support for reading Nessus files and output the result to SQLite, Excel and Word.");
            Console.WriteLine("Tip. Remember that you have to have permission to create files in the target directory.\n");
        }

        /// <summary>
        /// Each line of the text file becomes one path, kept as written; empty lines are added too.
        /// </summary>
        private List<String> parseTextFileWithNessusFilesToRead(string textFile)
        {
            List<String> nessusFilesToRead = new List<string>();
            var lines = System.IO.File.ReadAllLines(textFile);
            foreach (var line in lines)
            {
                nessusFilesToRead.Add(line);
            }
            return nessusFilesToRead;
        }

        /// <summary>
        /// Writes the short message first and then the full exception text with its stack trace.
        /// UserInteractive chooses between a message box and console output. Setting Handled to
        /// true stops the dispatcher from treating the exception as fatal, so the application keeps
        /// running.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Log.log.Error("Global exception: " + e.Exception.Message);
            Log.log.Error(e.Exception.ToString());
            if (Environment.UserInteractive)
            {
                MessageBox.Show("An error just occurred " + e.Exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                Console.WriteLine("An error just occurred " + e.Exception.Message);
            }
            e.Handled = true;
        }
    }
}
