/*
 * String keys for the nomenclature lists. Each value equals its own name, for example
 * "OfferTypes".
 */
namespace Pelsaza.Organizer.Models.Enum
{
    public class NomenclatureTypes
    {
        public const string OfferTypes = nameof(OfferTypes);
        public const string RealEstateTypes = nameof(RealEstateTypes);
        public const string OfferVisibilityTypes = nameof(OfferVisibilityTypes);
    }
}
