/*
 * Unit tests of two client model rules, run without launching the app. IsValid must accept a fully
 * filled client and reject it whenever any one required value is blank, null or empty.
 * HasTheSamePhoneNumber compares numbers by their digits and ignores separators.
 */
using System.Collections.Generic;
using Pelsaza.Organizer.Extensions;
using Pelsaza.Organizer.Models;
using Xunit;

namespace Pelsaza.Organizer.Tests
{
    public class ModelRulesTests
    {
        private static Client CompleteClient() => new Client
        {
            Name = "Иван",
            Phone = "0888 000 001",
            RealEstate = new RealEstate
            {
                Title = "Апартамент в центъра",
                OfferType = new Nomenclature { Id = "2", Name = "Продава" },
                FirstType = new Nomenclature { Id = "1", Name = "Апартамент" },
            },
        };

        [Fact]
        public void ClientIsValidOnlyWithEveryStarredField()
        {
            Assert.True(CompleteClient().IsValid());

            // A name of only whitespace counts as missing, as do a null phone and an empty title.
            var noName = CompleteClient(); noName.Name = " ";
            var noPhone = CompleteClient(); noPhone.Phone = null;
            var noOffer = CompleteClient(); noOffer.RealEstate = null;
            var noOfferType = CompleteClient(); noOfferType.RealEstate.OfferType = null;
            // CompleteClient sets only FirstType, yet setting Type to an empty list must still
            // make the client invalid.
            var noType = CompleteClient(); noType.RealEstate.Type = new List<Nomenclature>();
            var noTitle = CompleteClient(); noTitle.RealEstate.Title = "";

            foreach (var client in new[] { noName, noPhone, noOffer, noOfferType, noType, noTitle })
            {
                Assert.False(client.IsValid());
            }
        }

        [Fact]
        public void PhoneNumbersMatchByDigitsWhateverTheSeparators()
        {
            var client = new Client { Phone = "0000-000-001" };

            // Dashes and spaces differ here while the digits agree, so the numbers match. An empty
            // number never matches, not even against an empty stored phone.
            Assert.True(client.HasTheSamePhoneNumber("0000 000 001"));
            Assert.False(client.HasTheSamePhoneNumber("0000 000 002"));
            Assert.False(client.HasTheSamePhoneNumber(""));
            Assert.False(new Client { Phone = "" }.HasTheSamePhoneNumber(""));
        }
    }
}
