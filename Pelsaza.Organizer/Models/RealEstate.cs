/*
 * Real estate offer with a title, a description, nomenclature choices and a client. IsValid
 * requires a non-empty title, an offer type, a visibility and a first type.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelsaza.Organizer.Models
{
    public class RealEstate
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public Nomenclature OfferType { get; set; }
        public Nomenclature Visibility { get; set; }

        /// <summary>
        /// Stands for RealEstate type, house, two-level apartment etc.
        /// </summary>
        public List<Nomenclature> Type { get; set; }

        /// <summary>
        /// Reading returns the first type, or null when the list is null or empty. Setting replaces
        /// the whole list with a one-item list, even when the value is null, so later IsValid
        /// checks fail.
        /// </summary>
        public Nomenclature FirstType 
        {
            get => Type?.FirstOrDefault();
            set => this.Type = new List<Nomenclature>() { value };
        }

        public Client Client { get; set; }

        public bool IsValid()
        {
            return !string.IsNullOrEmpty(this.Title)
                && this.OfferType != null
                && this.Visibility != null
                && this.FirstType != null;
        }
    }
}
