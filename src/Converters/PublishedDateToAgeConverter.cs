using System;
using System.Globalization;
using System.Windows.Data;

namespace DrateZa.Converters
{
    /// <summary>Class to handle converting the vulnerability discovery date to a number representing age of finding since discovered.</summary>
    public class PublishedDateToAgeConverter : IValueConverter
    {
        /// <summary>Converts a string representing a date to the number of days since that date.</summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime dt, now;
            try
            {
                now = DateTime.Now.Date;
                // Only the exact "yyyy/MM/dd" form parses; any other layout throws and falls to
                // the catch below. Both dates are truncated to midnight so the result is whole
                // days.
                dt = DateTime.ParseExact(value.ToString(), "yyyy/MM/dd", CultureInfo.InvariantCulture).Date;

                TimeSpan age = now - dt;
                // Whole-day count, e.g. 2020/01/01 viewed on 2020/01/11 gives 10. A future date
                // gives a negative value.
                return age.TotalDays;
            }
            catch (Exception e)
            {
                Log.log.Error("Could not convtert " + value + " to a datetime. Error message: " + e.ToString());
                // Any unparsable or null value shows as age 0, which looks the same as a finding
                // published today.
                return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("Not implemented");
        }
    }
}
