/*
 * Note payload holding description text plus client and offer references.
 */
namespace Pelsaza.Organizer.Models.Dto
{
    public class NoteDto
    {
        public string Description { get; set; }

        public ClientDto Client { get; set; }
        public OfferDto Offer { get; set; }
    }
}
