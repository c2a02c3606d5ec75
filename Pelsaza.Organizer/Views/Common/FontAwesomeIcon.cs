/*
 * Label whose font family is always FontAwesome; the second constructor also sets the given icon
 * text.
 */
using Xamarin.Forms;

namespace Pelsaza.Organizer.Views.Common
{
	public class FontAwesomeIcon : Label
	{
		public const string Typeface = "FontAwesome";

		public FontAwesomeIcon()
		{
			FontFamily = Typeface;
		}

		public FontAwesomeIcon(string fontAwesomeIcon = null)
		{
			FontFamily = Typeface;
			Text = fontAwesomeIcon;
		}
	}
}
