using System;
using System.Windows.Media;

namespace DrateZa.Output
{
    public class WordDocumentGeneratorXml
    {
        public static bool Generate(string templateFilePath, string targetFilePath, string xmlDataFilePath, bool changeSeverityColors,
            SolidColorBrush informationalColor, SolidColorBrush lowColor, SolidColorBrush mediumColor, SolidColorBrush highColor, SolidColorBrush criticalColor,
            string primarySorting, string secondarySorting)
        { throw new NotImplementedException(); }
    }
}
