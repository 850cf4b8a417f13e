/*
 * Builds a credential's list subtitle from its login and resource address, joining whichever are
 * present with " | ", so both give "login | resource" and one gives just that value.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using CalteRix.Mobile.Models;
using Xamarin.Forms;

namespace CalteRix.Mobile.Helpers.Converters
{
    public class CredentialSubtitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var model = value as CredentialModel;
            
            var list = new List<string>();

            if (!string.IsNullOrWhiteSpace(model.Login))
                list.Add(model.Login);

            if (!string.IsNullOrWhiteSpace(model.TargetResource))
                list.Add(model.TargetResource);

            // With neither login nor resource set, a row of dots fills the subtitle instead of
            // leaving it blank.
            if (list.Count < 1)
                return "••••••••••";

            return string.Join(" | ", list);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
