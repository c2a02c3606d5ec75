using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelsaza.Organizer.Converters
{
    /// <summary>
    /// The delete and clear icons: grey while there is something to remove, light grey otherwise.
    /// </summary>
    public class FloorPlanDeleteColorConverter : IValueConverter
    {
        public static readonly Color Disabled = Color.LightGray;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool enabled && enabled ? FloorPlanColorConverter.Enabled : Disabled;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
