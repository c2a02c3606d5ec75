/*
 * Json.NET shapes for offer data: small code, name, value and id records, then price, address and
 * attachment parts, and an Offer wrapped in Offers together with type and attribute lists. Classes
 * marked OptIn write only members tagged with JsonProperty. The untagged-class records use default
 * member handling, so all their public properties are serialized anyway. The attributes give no
 * names, so the lowercase property names are the JSON keys as they stand.
 */
using System.Net.Http;
using Newtonsoft.Json;

namespace Pelsaza.Organizer.Models.Crawler
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CodeName
    {
        [JsonProperty]
        public string code { get; set; }

        [JsonProperty]
        public string name { get; set; }
    }

    /// <summary>
    /// value is typed object, so Json.NET fills it with whatever JSON token appears there, such as
    /// a string, a number or a nested object.
    /// </summary>
    public class CodeValue
    {
        [JsonProperty]
        public string code { get; set; }

        [JsonProperty]
        public object value { get; set; }
    }

    public class NameId
    {
        [JsonProperty]
        public string name { get; set; }

        /// <summary>
        /// id is object, so both numeric and string ids deserialize into it.
        /// </summary>
        [JsonProperty]
        public object id { get; set; }
    }

    public class CodeNameId
    {
        [JsonProperty]
        public string code { get; set; }

        [JsonProperty]
        public string name { get; set; }

        [JsonProperty]
        public string id { get; set; }
    }

    public class CodeValueId
    {
        [JsonProperty]
        public string code { get; set; }

        [JsonProperty]
        public string value { get; set; }

        [JsonProperty]
        public string id { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class Price
    {
        /// <summary>
        /// Amounts are int, so fractional amounts cannot be represented.
        /// </summary>
        [JsonProperty]
        public bool hasVATRequired { get; set; }

        [JsonProperty]
        public int priceWithVAT { get; set; }

        [JsonProperty]
        public int priceWithoutVAT { get; set; }

        [JsonProperty]
        public int vatAmount { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class Address
    {
        /// <summary>
        /// Each level from province down to neighbourhood is a separate CodeNameId and stays null
        /// when absent from the JSON.
        /// </summary>
        [JsonProperty]
        public CodeNameId province { get; set; }
        [JsonProperty]
        public CodeNameId municipality { get; set; }
        [JsonProperty]
        public CodeNameId town { get; set; }
        [JsonProperty]
        public CodeNameId region { get; set; }
        [JsonProperty]
        public CodeNameId neighbourhood { get; set; }
    }


    [JsonObject(MemberSerialization.OptIn)]
    public class Attachment
    {
        [JsonProperty]
        public string ObjectId { get; set; }

        [JsonProperty]
        public string ObjectType { get; set; }

        [JsonProperty]
        public string AttachmentType { get; set; }

        [JsonProperty]
        public MultipartFormDataContent Blob { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class Offer
    {
        [JsonProperty]
        public CodeNameId offerType { get; set; }

        [JsonProperty]
        public string title { get; set; }

        [JsonProperty]
        public string description { get; set; }

        [JsonProperty]
        public Price price { get; set; }

        [JsonProperty]
        public string creatorMail { get; set; }

        /// <summary>
        /// A double, unlike the integer amounts in Price.
        /// </summary>
        [JsonProperty]
        public double sharedCommissionPercentage { get; set; }

        /// <summary>
        /// An offer can carry several addresses, each with its own province-to-neighbourhood chain.
        /// </summary>
        [JsonProperty]
        public Address[] addresses { get; set; }

        [JsonProperty]
        public string flag { get; set; }

        [JsonProperty]
        public string id { get; set; }

    }

    /// <summary>
    /// Wraps one offer together with its real estate types and attribute entries, read from the
    /// top-level keys offer, realEstateType and attributes.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Offers
    {
        [JsonProperty]
        public Offer offer { get; set; }

        [JsonProperty]
        public CodeNameId[] realEstateType { get; set; }

        [JsonProperty]
        public CodeValueId[] attributes { get; set; }
    }
}
