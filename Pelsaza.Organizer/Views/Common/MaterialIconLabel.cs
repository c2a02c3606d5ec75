/*
 * Label whose font family is always MaterialIconsRegular; the second constructor also sets the
 * given icon text.
 */
using Xamarin.Forms;

namespace Pelsaza.Organizer.Views.Common
{
	public class MaterialIconLabel : Label
	{
		public const string Typeface = "MaterialIconsRegular";

		public MaterialIconLabel()
		{
			FontFamily = Typeface;
		}

		public MaterialIconLabel(string icon = null)
		{
			FontFamily = Typeface;
			Text = icon;
		}
	}
}
