/*
 * Turns an OTP's remaining time into either a bar length or a colour resource, measuring it as a
 * fraction of a 30-second period; a double target gets the fraction, any other target gets a theme
 * colour.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CalteRix.Mobile.Helpers.Converters
{
    public class OtpExpirationBarConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: 15 s left gives 0.5, and with a double target and parameter "100" the
            // result is 100 × 0.5 = 50.
            var relative = (TimeSpan) value / TimeSpan.FromSeconds(30d);

            if (targetType == typeof(double))
            {
                if (parameter is null) return relative;
                
                if(parameter.GetType() == typeof(string))
                    parameter = int.Parse(parameter.ToString());
                
                return (int)parameter * relative;
            }
            
            
            // Colours step at quarters of the period: 0.8 gives Success, 0.5 gives ThemePrimary,
            // 0.3 gives SevereWarning and 0.2 gives Error.
            if (relative is >= 0.75)
                return Application.Current.Resources["Success"];

            if(relative is >= 0.50)
                return Application.Current.Resources["ThemePrimary"];
            
            if(relative is >= 0.25)
                return Application.Current.Resources["SevereWarning"];

            return Application.Current.Resources["Error"];

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
