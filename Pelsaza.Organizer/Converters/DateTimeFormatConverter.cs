/*
 * Turns a bound DateTime into text for one-way bindings, and returns itself when it is used as a
 * XAML markup extension.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelsaza.Organizer.Converters
{
    /// <summary>
    /// Shows a date as day.month.year hours:minutes. Usable as a markup extension.
    /// </summary>
    public class DateTimeFormatConverter : IValueConverter, IMarkupExtension
    {
        public const string Format = "dd.MM.yyyy HH:mm";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The invariant culture keeps the dots and colon fixed whatever the phone's locale,
            // and HH gives a 24-hour clock. Any non-DateTime value, including null, gives an empty
            // string.
            return value is DateTime date ? date.ToString(Format, CultureInfo.InvariantCulture) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings work; a binding that writes back throws.
            throw new NotSupportedException();
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
