/*
 * Supplies the lookup lists that offers pick from: offer types, visibility types and real-estate
 * types.
 */
using Pelsaza.Organizer.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Domains
{
    public interface INomenclatureService
    {
        Task<IEnumerable<Nomenclature>> GetOfferTypesAsync();

        /// <summary>
        /// Returns the list directly rather than a Task, unlike the other two methods.
        /// </summary>
        IEnumerable<Nomenclature> GetOfferVisibilityTypesAsync();

        Task<IEnumerable<Nomenclature>> GetRealEstateTypesAsync();
    }
}
