/*
 * Pairs a client id with an offer id, as read from an API reply.
 */
namespace Pelsaza.Organizer.Models.Api
{
    public class OfferResponse
    {
        public string ClientId { get; set; }
        public string OfferId { get; set; }
    }
}
