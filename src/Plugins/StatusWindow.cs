using System;
using System.IO;
using System.Windows;


namespace DrateZa.Plugins
{
    /// <summary>
    /// Keeps a plain-text plugin log at LocalApplicationData\MeldeVex\JalvaTor\pluginlog.txt. Every
    /// operation logs and swallows its own exceptions, so callers never see a failure.
    /// </summary>
    public static class StatusWindow
    {
        #region Private
        private static string folderAppDataLocal = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        private static string folderAppDataLocalMeldeVex = Path.Combine(folderAppDataLocal, "MeldeVex");
        /// <summary>
        /// The folder is only combined here, never created. If it does not exist, appends fail and
        /// are only logged.
        /// </summary>
        private static string folderAppDataLocalJalvaTor = Path.Combine(folderAppDataLocalMeldeVex, "JalvaTor");

        #endregion

        #region Operations
        /// <summary>
        /// Write a line of text at the status window
        /// </summary>
        /// <param name="text"></param>
        public static void WriteLine(string text)
        {
            try
            {

                // Appends one line and creates the file if it is missing. Each call opens and
                // closes the file.
                File.AppendAllText(Path.Combine(folderAppDataLocalJalvaTor, "pluginlog.txt"), text + Environment.NewLine);

            }
            catch (Exception ex)
            {
                Log.log.Error(ex.ToString());
            }

        }

        /// <summary>
        /// Delete the log
        /// </summary>
        public static void DeleteLog()
        {
            try
            {

                File.Delete(Path.Combine(folderAppDataLocalJalvaTor, "pluginlog.txt"));

            }
            catch (Exception ex)
            {
                Log.log.Error(ex.ToString());
            }

        }

        /// <summary>
        /// Read the entire status window
        /// </summary>
        /// <returns></returns>
        public static string ReadLog()
        {
            try
            {
                return File.ReadAllText(Path.Combine(folderAppDataLocalJalvaTor, "pluginlog.txt"));
            }
            catch (Exception ex)
            {
                Log.log.Error(ex.ToString());
                // A missing log and an unreadable log both read back as an empty string.
                return string.Empty;
            }
        }
        #endregion
    }
}
