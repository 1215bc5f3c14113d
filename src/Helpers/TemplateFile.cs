/*
 * Holds a template's path and name, its descriptive fields and one output flag. Every text
 * property starts empty rather than null.
 */
namespace DrateZa.Helpers
{
    /// <summary>
    /// A Word template and the information its tagged content controls hold.
    /// </summary>
    public class TemplateFile
    {
        public string FilePath { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string ImageUri { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
        public string VersionNews { get; set; } = string.Empty;
        public string Author { get; set; } = string.Empty;
        public bool IsFeatured { get; set; }
        /// <summary>
        /// WordDocumentGeneratorXml reads this flag and passes it on to WordDocumentGeneratorSql.
        /// </summary>
        public bool AddNewLineAfterTableRowsContentType { get; set; }
    }
}
