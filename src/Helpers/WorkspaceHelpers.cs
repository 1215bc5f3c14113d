/*
 * Reads a Workspace from an XML file with XmlSerializer; on any failure it logs the error, puts
 * the exception message and inner exception into the out message, and returns null, so callers
 * must check for null.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace DrateZa.Helpers
{
    public static class WorkspaceHelpers
    {
        public static Workspace LoadWorkspace(string fileName, out string errorMessage)
        {
            try
            {
                // Set first so a successful load leaves the out message empty.
                errorMessage = string.Empty;
                using (TextReader textReader = new StreamReader(fileName))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(Workspace));
                    return (Workspace)xmlSerializer.Deserialize(textReader);
                }
            }
            catch (Exception ex)
            {
                Log.log.Error(ex.Message);
                Log.log.Error("Details: " + ex.InnerException);
                errorMessage = ex.Message + Environment.NewLine + "Details: " + ex.InnerException;
                Log.log.Error(ex.ToString());
                return null;//In Case of Failure.
            }
        }
    }
}
