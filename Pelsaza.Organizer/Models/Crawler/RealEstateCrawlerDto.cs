/*
 * Flat record of one crawled listing. Nearly every value, including prices, sizes and floors, is
 * kept as raw text, so any parsing is left to whatever reads it.
 */
using System;
using System.Collections.Generic;

namespace Pelsaza.Organizer.Models.Crawler
{
    public class RealEstateCrawlerDto
    {
        public string ExternalId { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string RegionName { get; set; }
        public string CityName { get; set; }
        public string DistrictName { get; set; }
        public string Type { get; set; }
        public string GoogleMapsLink { get; set; }
        public string Characteristics { get; set; }
        public string AdditionalInfo { get; set; }
        public string Size { get; set; }
        /// <summary>
        /// Size holds a single value, while SizeFrom and SizeTo hold a range. Nothing here keeps
        /// the two forms consistent.
        /// </summary>
        public string SizeFrom { get; set; }
        public string SizeTo { get; set; }
        /// <summary>
        /// The coordinates are non-nullable doubles, so a listing without a location reads as 0, 0.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Floor { get; set; }
        public string FloorNumber { get; set; }
        public string ConstructionStage { get; set; }
        public string ConstructionYear { get; set; }
        public string ConstructionType { get; set; }
        public string MicroLocation { get; set; }
        public string Price { get; set; }
        public string PriceFrom { get; set; }
        public string PriceTo { get; set; }
        public string UnitPriceFrom { get; set; }
        public string UnitPriceTo { get; set; }
        public string PriceForSquareMeter { get; set; }
        public string Furnishing { get; set; }
        public string HouseLenders { get; set; }
        /// <summary>
        /// Images is null until assigned, because no list is created here.
        /// </summary>
        public List<string> Images { get; set; }
        public string HouseFloors { get; set; }
        public string MaximumSize { get; set; }
        public string BackyardSize { get; set; }
        public string SubCategory { get; set; }
        public string NumberOfBeds { get; set; }
        public string Electricity { get; set; }
        public string Water { get; set; }
        public string Regulation { get; set; }
        public string ExistenceOfProject { get; set; }
        public string RealEstateAgencyName { get; set; }
        public string RealEstateAgencyLink { get; set; }
        public string PostedType { get; set; }
        public string PostedPhone { get; set; }
        /// <summary>
        /// PostedOn and EditedOn are nullable, so an unknown date stays null rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? PostedOn { get; set; }
        public DateTime? EditedOn { get; set; }
        /// <summary>
        /// visits is the only integer counter and defaults to 0.
        /// </summary>
        public int visits { get; set; }

    }
}
