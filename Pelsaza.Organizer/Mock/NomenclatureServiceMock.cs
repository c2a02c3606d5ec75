/*
 * Supplies fixed lookup lists for offer types, offer visibility and real-estate types, two of them
 * behind a one-second delay that mimics a remote call. Offer and estate type Ids are sequential
 * strings starting at "1", and other mocks reuse them, for example offer "2" and estate type "6".
 */
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Mock
{
    /// <summary>
    /// Mock our nomenclature service.
    /// </summary>
    public class NomenclatureServiceMock : INomenclatureService
    {
        public async Task<IEnumerable<Nomenclature>> GetOfferTypesAsync()
        {
            await Task.Delay(1000);
            // Ids "1" to "4" pair with these fixed names, and a new list is built on every call.
            return new List<Nomenclature>
                {
                    new Nomenclature {     Id = "1", Name = "Купува" },
                    new Nomenclature {     Id = "2", Name = "Продава" },
                    new Nomenclature {     Id = "3", Name = "Търси да наеме" },
                    new Nomenclature {     Id = "4", Name = "Дава под наем" },
                };
        }

        /// <summary>
        /// Returns at once, with no delay or task, unlike the other two lists.
        /// </summary>
        public IEnumerable<Nomenclature> GetOfferVisibilityTypesAsync()
        {
            return new List<Nomenclature>
            {
                new Nomenclature {     Id = "vk9Vi5VDsCL2wfvzao_NKjiL3PTSUnFo07ql45Gv4NRiNKMp1D_5AQ", Name = "Скрита" },
                new Nomenclature {     Id = "gsbimLmI29b2wfvzao_NKjiL3PTSUnFo07ql45Gv4NRiNKMp1D_5AQ", Name = "В агенция" },
                new Nomenclature {     Id = "1cu0bXSV72v2wfvzao_NKjiL3PTSUnFo07ql45Gv4NRiNKMp1D_5AQ", Name = "Публчна" },
            };
        }

        public async Task<IEnumerable<Nomenclature>> GetRealEstateTypesAsync()
        {
            await Task.Delay(1000);

            var enums = new List<Nomenclature>();

            var namesToAdd = new[] { "Апартамент", "Студио", "Мезонет", "Къща", "Вила", "Ателие", "Етаж/и от къща",
             "Общежитие", "Стая/и от апартамент", "Офис", "Бизнес сграда", "Споделено работно пространство", "Магазин",
             "Търговски център", "Склад", "Заведение" , "Салон за красота", "Спортен център", "Развлекателен център",
             "Учебен център", "Хотел", "Хостел", "Детско заведение", "Медицински център"
            };

            // Each Id is the array position plus one: index 0 gives Id "1" for "Апартамент" and
            // index 5 gives Id "6" for "Ателие", so reordering the names renumbers every later
            // entry.
            for (int i = 0; i < namesToAdd.Length; i++)
            {
                var nextName = namesToAdd[i];
                enums.Add(new Nomenclature { Id = (i + 1).ToString(), Name = nextName });
            }

            return enums;
        }
    }
}
