/*
 * Links the note text to the call log item and the real estate it concerns.
 */
namespace Pelsaza.Organizer.Models
{
    public class Note
    {
        public string Description { get; set; }
        public CallLogItem CallLogItem { get; set; }
        public RealEstate RealEstate { get; set; }
    }
}
