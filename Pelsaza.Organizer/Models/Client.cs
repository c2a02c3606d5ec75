namespace Pelsaza.Organizer.Models
{
    public class Client
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// The client's first offer, filled in on the new-client page.
        /// </summary>
        public RealEstate RealEstate { get; set; }

        /// <summary>
        /// The fields the new-client page marks as required: name, phone, and the offer's offer
        /// type, real-estate type and title.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrWhiteSpace(Name)
                && !string.IsNullOrWhiteSpace(Phone)
                && RealEstate != null
                && RealEstate.OfferType != null
                && RealEstate.FirstType != null
                && !string.IsNullOrWhiteSpace(RealEstate.Title);
        }
    }
}
