/*
 * Formats an integer OTP code for display; the custom pattern pads to six digits with a space in
 * the middle, so 12345 shows as "012 345".
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CalteRix.Mobile.Helpers.Converters
{
    public class OtpCodeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((int)value).ToString("000 000");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
