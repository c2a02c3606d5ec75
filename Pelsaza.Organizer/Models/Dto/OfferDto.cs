using System.Collections.Generic;

namespace Pelsaza.Organizer.Models.Dto
{
    /// <summary>
    /// An offer by Id, or a new offer for Client.
    /// </summary>
    public class OfferDto
    {
        public string Id { get; set; }
        public Nomenclature OfferType { get; set; }
        public Nomenclature Visibility { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public ClientDto Client { get; set; }
        public List<Nomenclature> Type { get; set; }
    }
}
