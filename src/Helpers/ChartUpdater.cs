using System;
using DocumentFormat.OpenXml.Packaging;
using OpenXmlPowerTools;

namespace DrateZa.Helpers
{
    public static class ChartUpdater
    {
        public static void UpdateChart(ChartPart chartPart, ChartData chartData) { throw new NotImplementedException(); }
    }
}
