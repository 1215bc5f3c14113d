using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using OpenXmlPowerTools;

namespace DrateZa.Helpers
{
    /// <summary>
    /// Writes chart data into the cached series names, categories and values of a chart part.
    /// </summary>
    public static class ChartUpdater
    {
        private static readonly XNamespace c = C.c;

        /// <summary>
        /// Series i gets SeriesNames[i], the CategoryNames and Values[i]. The last series is copied,
        /// or series are removed, until there are as many as SeriesNames.
        /// </summary>
        public static void UpdateChart(ChartPart chartPart, ChartData chartData)
        {
            XDocument chart = chartPart.GetXDocument();
            while (chart.Descendants(c + "ser").Count() > chartData.SeriesNames.Length)
            {
                chart.Descendants(c + "ser").Last().Remove();
            }
            while (chart.Descendants(c + "ser").Count() < chartData.SeriesNames.Length)
            {
                XElement last = chart.Descendants(c + "ser").Last();
                XElement copy = new XElement(last);
                copy.Element(c + "idx").SetAttributeValue("val", (int)last.Element(c + "idx").Attribute("val") + 1);
                copy.Element(c + "order").SetAttributeValue("val", (int)last.Element(c + "order").Attribute("val") + 1);
                last.AddAfterSelf(copy);
            }

            int i = 0;
            foreach (XElement ser in chart.Descendants(c + "ser").ToList())
            {
                setCache(ser, "tx", "strRef", "strCache", null, new string[] { chartData.SeriesNames[i] }, e => ser.Element(c + "order").AddAfterSelf(e));
                XElement cat = setCache(ser, "cat", "strRef", "strCache", null, chartData.CategoryNames, e => ser.Element(c + "val").AddBeforeSelf(e));
                string formatCode = (string)ser.Elements(c + "val").Descendants(c + "formatCode").FirstOrDefault() ?? "General";
                setCache(ser, "val", "numRef", "numCache", new XElement(c + "formatCode", formatCode), chartData.Values[i].Select(v => v.ToString(CultureInfo.InvariantCulture)), e => cat.AddAfterSelf(e));
                i++;
            }
            chartPart.PutXDocument();
        }

        /// <summary>
        /// Replaces (or adds in its schema place) the series' child name with a reference holding
        /// its formula, if any, and a cache of the points.
        /// </summary>
        private static XElement setCache(XElement ser, string name, string referenceName, string cacheName, XElement formatCode, IEnumerable<string> points, Action<XElement> add)
        {
            XElement old = ser.Element(c + name);
            XElement updated = new XElement(c + name,
                new XElement(c + referenceName,
                    old == null ? null : old.Descendants(c + "f").FirstOrDefault(),
                    new XElement(c + cacheName,
                        formatCode,
                        new XElement(c + "ptCount", new XAttribute("val", points.Count())),
                        points.Select((p, index) => new XElement(c + "pt", new XAttribute("idx", index), new XElement(c + "v", p))))));
            if (old != null)
            {
                old.ReplaceWith(updated);
            }
            else
            {
                add(updated);
            }
            return updated;
        }
    }
}
