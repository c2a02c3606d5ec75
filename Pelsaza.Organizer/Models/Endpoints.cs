/*
 * Holds the API base address and one settable path string per operation, such as login, clients,
 * speech to text, notes, events, offers and images.
 */
namespace Pelsaza.Organizer.Models
{
    public class Endpoints
    {
        public string BaseAddress { get; set; }
        public string Clients { get; set; }
        public string SaveImages { get; set; }
        public string Login { get; set; }
        public string SignIn { get; set; }
        public string SpeechToText { get; set; }
        public string Nomenclatures { get; set; }
        public string SaveNote { get; set; }
        public string SaveEvent { get; set; }
        public string SaveOffer { get; set; }
        public string RealEstateForClient { get; set; }
    }
}
