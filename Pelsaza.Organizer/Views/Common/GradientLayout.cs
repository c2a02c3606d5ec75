/*
 * StackLayout that carries a comma-separated list of hex colours and a gradient mode.
 */
using System;
using Pelsaza.Organizer.Models;
using Xamarin.Forms;

namespace Pelsaza.Organizer.Views.Common
{
	public class GradientLayout : StackLayout
	{
		public string ColorsList { get; set; }

		/// <summary>
		/// Parsed again on every read, trimming spaces around each entry. Every colour after the
		/// first has its alpha halved: "#FF0000, #0000FF" gives opaque red and blue at alpha 0.5.
		/// </summary>
		public Color[] Colors
		{
			get
			{
				var colors = ColorsList.Split(',');
				var result = new Color[colors.Length];

				for (var i = 0; i < colors.Length; i++)
				{
					result[i] = Color.FromHex(colors[i].Trim());
					if(i >=1)
					{
						result[i] = result[i].MultiplyAlpha(0.5);
					}
				}
				return result;
			}
		}

		public GradientColorStackMode Mode { get; set; }
	}
}
