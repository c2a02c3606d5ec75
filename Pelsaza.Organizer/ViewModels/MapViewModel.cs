/*
 * Supplies the map page with a fixed title through PageTitle.
 */
namespace Pelsaza.Organizer.ViewModels
{
	public class MapViewModel : BaseViewModel
	{
		public string PageTitle
		{
			get
			{
				return "Карта";
			}
		}
	}
}
