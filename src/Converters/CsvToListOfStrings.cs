/*
 * Lets a binding show a comma-separated string as a list of strings and join the list back into
 * one string, so 'a,b' and ['a','b'] map to each other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace DrateZa.Converters
{
    /// <summary>Converts a comma separated string into a List of Strings.</summary>
    public class CsvToListOfStrings : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Empty parts are kept, so an empty string gives a list with one empty entry and
            // 'a,,b' gives three entries.
            string[] arr = ((string)value).Split( new string[] { "," },StringSplitOptions.None);
            List<string> result = new List<string>();
            foreach (string s in arr)
            {
                result.Add(s);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(string))
            {
                throw new InvalidOperationException("The target must be a String");
            }

            return string.Join(",",((List<string>) value).ToArray());
            
        }
    }
}
