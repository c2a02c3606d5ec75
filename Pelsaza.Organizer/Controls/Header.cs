/*
 * A page heading control: a bold white 20-point label shows the Heading property on a padded blue
 * background, and Heading is a bindable property so XAML can bind it.
 */
using Xamarin.Forms;

namespace Pelsaza.Organizer.Controls
{
    /// <summary>
    /// A page heading in the app's blue.
    /// </summary>
    public class Header : ContentView
    {
        /// <summary>
        /// Defaults to an empty string, so the label shows nothing until a heading is set.
        /// </summary>
        public static readonly BindableProperty HeadingProperty =
            BindableProperty.Create(nameof(Heading), typeof(string), typeof(Header), string.Empty);

        public Header()
        {
            var label = new Label { TextColor = Color.White, FontSize = 20, FontAttributes = FontAttributes.Bold };
            // With source: this, the label follows this control's Heading even after the control's
            // BindingContext is set to a page's view model.
            label.SetBinding(Label.TextProperty, new Binding(nameof(Heading), source: this));
            Content = label;
            Padding = new Thickness(20, 15);
            BackgroundColor = Color.FromHex("#2164B0");
        }

        public string Heading
        {
            get => (string)GetValue(HeadingProperty);
            set => SetValue(HeadingProperty, value);
        }
    }
}
