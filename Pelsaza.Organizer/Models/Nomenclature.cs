/*
 * One id-and-name entry from a nomenclature list, such as an offer type.
 */
namespace Pelsaza.Organizer.Models
{
    public class Nomenclature
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
