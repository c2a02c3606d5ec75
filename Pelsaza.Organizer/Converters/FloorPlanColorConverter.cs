using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelsaza.Organizer.Converters
{
    /// <summary>
    /// A tool button's icon colour: grey while it can be picked, orange for the active tool, whose
    /// button is disabled.
    /// </summary>
    public class FloorPlanColorConverter : IValueConverter
    {
        public static readonly Color Enabled = Color.FromRgb(88, 88, 88);
        public static readonly Color Active = Color.FromRgb(252, 152, 51);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool enabled && enabled ? Enabled : Active;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
