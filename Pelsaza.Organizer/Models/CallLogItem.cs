/*
 * Models one phone call log entry for display and for conversion into a Client. A missing name
 * reads back as a fixed unknown-number label, and ToClient turns that label back into an empty
 * name.
 */
using Pelsaza.Organizer.Common.Icons;
using System;

namespace Pelsaza.Organizer.Models
{
    public class CallLogItem
    {
        /// <summary>
        /// DisplayName returns this text when no name is set, and ToClient compares against it.
        /// </summary>
        private const string UnknownNumber = "Непознат номер";
        private string _displayName;
        public string Id { get; set; }

        public string Phone { get; set; }

        public string DisplayName
        {
            get => _displayName ?? UnknownNumber;
            set => _displayName = value;
        }

        /// <summary>
        /// 1. INCOMMING
        /// 2. OUTGOING
        /// 3. MISSED
        /// 4. VOICEMAIL
        /// 5. REJECTED
        /// 6. BLOCKED
        /// 7. ANSWERED_EXTERNALLY
        /// </summary>
		public string CallType { get; set; }

        /// <summary>
        /// Codes "1" and "2" give the received and made icons; any other code, null included, shows
        /// the missed icon.
        /// </summary>
        public string CallLogIcon =>	CallType == "1"
                   ?	MaterialIconSet.CallReceived
                   :	CallType == "2"
                               ?	MaterialIconSet.CallMade
                               :	MaterialIconSet.CallMissed;

        public bool IsMissingInErp { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// Call duration in seconds
        /// </summary>
        public string Duration { get; set; }

        public string GeocodedLocation { get; set; }

        public Client ToClient()
        {
            // Only the text is compared, so a name that was set to the label itself also becomes
            // empty.
            return new Client
            {
                Id = this.Id,
                Name = DisplayName == UnknownNumber ? string.Empty : DisplayName,
                Phone = this.Phone
            };
        }
    }
}
