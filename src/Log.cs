/*
 * Configures log4net from the application config and sends each rolling file appender's output to
 * meldevex.log inside the folder passed to initLog4Net. It then logs one startup line with the
 * assembly version, process bitness and runtime version.
 */
using System;
using System.Linq;
using System.Reflection;

namespace DrateZa
{
    public class Log
    {
        /// <summary>
        /// One static logger named "MeldeVex" is shared by every Log instance and by any code that
        /// reads Log.log.
        /// </summary>
        public static readonly log4net.ILog log = log4net.LogManager.GetLogger("MeldeVex");

        public void initLog4Net(string folderAppDataLocalJalvaTor)
        {
            // reinitialize config from the app.config
            log4net.Config.XmlConfigurator.Configure();
            // Only RollingFileAppender instances are redirected. Appenders of any other type keep
            // the settings from the config.
            foreach (var iAppender in log4net.LogManager.GetRepository().GetAppenders().Where(iAppender => iAppender is log4net.Appender.RollingFileAppender))
            {
                var fileAppender = iAppender as log4net.Appender.RollingFileAppender;
                fileAppender.File = System.IO.Path.Combine(folderAppDataLocalJalvaTor, "meldevex.log");
                // log4net applies a changed File path only after ActivateOptions runs, so the new
                // location takes effect at this call.
                fileAppender.ActivateOptions();
            }                
            var platform = string.Empty;
            
            if (System.Environment.Is64BitProcess)
            {
                platform = "64 bit";
            }
            else
            {
                platform = "32 bit";
            }
            log.Info("MeldeVex started. Running version: " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + ". Platform: " + platform + ". .NET version: " + Environment.Version.Major + "." + Environment.Version.Minor);
        }
        // Writes the assemblies to the log. 
        private void printLoadedAssemblies()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                log.Info("Assembly " + assembly.FullName + " loaded.");
            }
        }
    }
}
