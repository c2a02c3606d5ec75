/*
 * Pairs a MenuItemType destination with the title text for that menu entry.
 */
namespace Pelsaza.Organizer.Models
{
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }
    }
}
