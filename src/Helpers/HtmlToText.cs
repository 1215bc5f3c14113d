using System;
using System.Net;
using System.Text.RegularExpressions;

namespace DrateZa.Helpers
{
    public static class HtmlToText
    {
        /// <summary>
        /// Markup to plain text: paragraphs, line breaks and list items start new lines, other tags
        /// are dropped and entities decoded.
        /// </summary>
        public static string ConvertHtml(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }
            string text = Regex.Replace(html, @"\s+", " ");
            text = Regex.Replace(text, @"<\s*(br|/p|/div|/h\d|/tr)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<\s*li\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", string.Empty);
            text = WebUtility.HtmlDecode(text);
            text = Regex.Replace(text, @"[ \t]*\n[ \t]*", "\n");
            text = Regex.Replace(text, @"\n{3,}", "\n\n");
            return text.Trim().Replace("\n", Environment.NewLine);
        }
    }
}
