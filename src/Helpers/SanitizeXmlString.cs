/*
 * Filters a string down to the characters XML allows. Valid surrogate pairs are kept whole, every
 * other character that fails the check is dropped, and null passes through as null.
 */
using System.Text;
using System.Xml;

namespace DrateZa.Helpers
{
    public static class SanitizeXmlString
    {
        /// <summary>
        /// Drops the characters that an XML document (and so a Word document) may not hold.
        /// </summary>
        public static string SanitizeWord(string text)
        {
            if (text == null)
            {
                return null;
            }
            StringBuilder builder = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (XmlConvert.IsXmlChar(text[i]))
                {
                    builder.Append(text[i]);
                }
                else if (i + 1 < text.Length && XmlConvert.IsXmlSurrogatePair(text[i + 1], text[i]))
                {
                    // A high surrogate followed by its low half is copied as a pair, and i skips
                    // the low half; a lone surrogate is dropped.
                    builder.Append(text[i]).Append(text[i + 1]);
                    i++;
                }
            }
            return builder.ToString();
        }
    }
}
