/*
 * Event payload with a description and client and offer references. It also carries the fields
 * needed for a call log entry.
 */
using System;

namespace Pelsaza.Organizer.Models.Dto
{
    public class EventDto
    {
        public string Description { get; set; }
        public ClientDto Client { get; set; }
        public OfferDto Offer { get; set; }

        // CallLog required
        public string Phone { get; set; }
        public string DisplayName { get; set; }
        public string CallType { get; set; }
        /// <summary>
        /// Date is non-nullable, so an unset date is DateTime.MinValue.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Call duration in seconds
        /// </summary>
        public string Duration { get; set; }
    }

}
