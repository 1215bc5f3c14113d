/*
 * Builds PluginFile metadata from a plugin script by scanning its text for keyed header lines such
 * as "Name:" and "Return type:". ReadPluginFromFile reads the whole file and hands it to
 * ReadPluginFromText, which sets defaults first and overwrites each one only when its key is
 * found. Both methods catch every exception, log it and return null instead of throwing.
 */
using DrateZa.Helpers;
using System;
using System.IO;
using System.Linq;

namespace DrateZa.Parsers
{
    public static class PluginParser
    {
        /// <summary>
        /// Returns null if the file cannot be read or the text fails to parse; the parse error
        /// arrives through errorMessage, is logged here, and the null result is passed on to the
        /// caller.
        /// </summary>
        public static PluginFile ReadPluginFromFile(string filePath)
        {
            try
            {
                Log.log.Info("Reading plugin information from " + filePath);
                string sTempScript = File.ReadAllText(filePath);
                string errorMessage = string.Empty;
                PluginFile oPluginFile = PluginParser.ReadPluginFromText(sTempScript, filePath, out errorMessage);
                if (errorMessage != string.Empty)
                {
                    Log.log.Error(errorMessage);
                }
                return oPluginFile;
            }
            catch (Exception oException)
            {
                Log.log.Error(oException.ToString());
                return null;
            }
        }

        /// <summary>
        /// filePath is used only for the default name and the Path field; an empty path leaves the
        /// name empty unless a Name: line supplies one. errorMessage is empty on success and holds
        /// the exception text when null is returned.
        /// </summary>
        public static PluginFile ReadPluginFromText(string pluginText, string filePath, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                PluginFile oPluginFile = new PluginFile();

                if (filePath == string.Empty)
                {
                    oPluginFile.Name = string.Empty;
                }
                else
                {
                    oPluginFile.Name = Path.GetFileNameWithoutExtension(filePath);
                }
                oPluginFile.Id = "Missing ID";
                oPluginFile.Description = "Description missing";
                oPluginFile.Version = "Version missing";
                oPluginFile.Path = filePath;
                oPluginFile.Code = "Code is missing";
                oPluginFile.Author = "Author missing";
                oPluginFile.ReturnType = ReturnType.Void;
                // Code ends up holding the full plugin text.
                oPluginFile.Code = pluginText;

                // Splits on "\r\n" and on a bare '\n', so either line ending gives one entry per line.
                string[] lines = pluginText.Split(new[] { "\r\n", "\n" },
                       StringSplitOptions.None);

                // Keys are matched case-sensitively, so a line with "name:" is not found.
                string searchWord = "Name:";

                // The first line containing the key anywhere wins, including a line where it
                // appears mid-text or in code. The value is the trimmed text after the key:
                // "// ID: 42" gives "42", and a key that ends its line gives an empty value.
                string result = lines.FirstOrDefault(line => line.Contains(searchWord));
                if (result != null)
                {
                    oPluginFile.Name = result.Substring(result.IndexOf(searchWord) + searchWord.Length).Trim();
                }

                searchWord = "ID:";
                result = lines.FirstOrDefault(line => line.Contains(searchWord));
                if (result != null)
                {
                    oPluginFile.Id = result.Substring(result.IndexOf(searchWord) + searchWord.Length).Trim();
                }
                searchWord = "Description:";
                result = lines.FirstOrDefault(line => line.Contains(searchWord));
                if (result != null)
                {
                    oPluginFile.Description = result.Substring(result.IndexOf(searchWord) + searchWord.Length).Trim();
                }
                searchWord = "Author:";
                result = lines.FirstOrDefault(line => line.Contains(searchWord));
                if (result != null)
                {
                    oPluginFile.Author = result.Substring(result.IndexOf(searchWord) + searchWord.Length).Trim();
                }
                searchWord = "Version:";
                result = lines.FirstOrDefault(line => line.Contains(searchWord));
                if (result != null)
                {
                    oPluginFile.Version = result.Substring(result.IndexOf(searchWord) + searchWord.Length).Trim();
                }
                searchWord = "Return type:";
                result = lines.FirstOrDefault(line => line.Contains(searchWord));
                if (result != null)
                {
                    // Enum.Parse here is case-sensitive and throws for a name that ReturnType does
                    // not define, which sends the call to the catch and returns null for the whole
                    // plugin.
                    oPluginFile.ReturnType = (ReturnType)Enum.Parse(typeof(ReturnType), result.Substring(result.IndexOf(searchWord) + searchWord.Length).Trim());
                }
                return oPluginFile;
            }
            catch (Exception oException)
            {
                Log.log.Error(oException.ToString());
                errorMessage = oException.ToString();
                return null;
            }
        }
    }
}
