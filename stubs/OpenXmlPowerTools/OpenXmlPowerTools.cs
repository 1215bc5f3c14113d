// Stand-in for the parts of OpenXmlPowerTools that the report generator calls (the library is not
// served by a registry here): an XDocument per Open XML part, string joining, chart data and the
// chart and relationship names.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;

namespace OpenXmlPowerTools
{
    public static class PtOpenXmlExtensions
    {
        /// <summary>
        /// The part's XML, loaded once and kept on the part, so edits stand until PutXDocument.
        /// </summary>
        public static XDocument GetXDocument(this OpenXmlPart part)
        {
            XDocument document = part.Annotation<XDocument>();
            if (document == null)
            {
                using (Stream stream = part.GetStream())
                {
                    document = stream.Length == 0 ? new XDocument() : XDocument.Load(XmlReader.Create(stream));
                }
                part.AddAnnotation(document);
            }
            return document;
        }

        /// <summary>
        /// Writes the part's XDocument back into the part.
        /// </summary>
        public static void PutXDocument(this OpenXmlPart part)
        {
            XDocument document = part.GetXDocument();
            using (Stream stream = part.GetStream(FileMode.Create, FileAccess.Write))
            using (XmlWriter writer = XmlWriter.Create(stream))
            {
                document.Save(writer);
            }
        }

        public static string StringConcatenate(this IEnumerable<string> source)
        {
            StringBuilder builder = new StringBuilder();
            foreach (string text in source)
            {
                builder.Append(text);
            }
            return builder.ToString();
        }
    }

    public class ChartData
    {
        public string[] SeriesNames { get; set; }
        public string[] CategoryNames { get; set; }
        public double[][] Values { get; set; }
    }

    public static class C
    {
        public static readonly XNamespace c = "http://schemas.openxmlformats.org/drawingml/2006/chart";
        public static readonly XName chart = c + "chart";
    }

    public static class R
    {
        public static readonly XNamespace r = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        public static readonly XName id = r + "id";
    }
}
