/*
 * Lets a binding show a list of strings as multi-line text, one item per line, and split edited
 * text back into a list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace DrateZa.Converters
{
    /// <summary>Converts a list of strings to a text string and vice versa.</summary>
    public class ListOfStringsToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(string))
            {
                throw new InvalidOperationException("The target must be a String");
            }

            return string.Join(Environment.NewLine, ((List<string>) value).ToArray());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // '\r\n' is listed before '\n' so Windows line ends are removed whole; 'a\r\nb\nc'
            // gives three items, and empty lines are kept.
            string[] arr = ((string)value).Split( new string[] { "\r\n", "\n" },StringSplitOptions.None);
            List<string> result = new List<string>();
            foreach (string s in arr)
            {
                result.Add(s);
            }

            return result;
        }
    }
}
