/*
 * Holds a customer's address record and derives from it the values the lists show: list flags,
 * current age, display name and a one-line address. The derived properties are marked NotMapped,
 * so they get no column. They are computed on every read, so after UpdateEntity replaces the
 * stored fields they reflect the new values with nothing else to refresh. UpdateEntity copies the
 * base timestamps first and then every stored field.
 */
using System;
using BelleVex.SA.Common.Enums;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// A customer's address record, read from the server and shown in the customer list and details.
    /// </summary>
    public class Customer : BaseEntity
    {
        public string Accomodation { set; get; }

        /// <summary>
        /// AddressBlock joins Address, Zip and City with a space and trimmed, and Country, using ",
        /// " and skipping blank parts. With no street and no country it gives only "1010 Vienna".
        /// </summary>
        public string Address { set; get; }

        /// <summary>
        /// ListTypes does not read this one. There, only partner and emergency count, and any value
        /// above 0 sets the flag; for example 1 or 0.5 set it, while null or 0 do not.
        /// </summary>
        public Double? AddressTypeContact { set; get; }

        public Double? AddressTypeEmergency { set; get; }

        public Double? AddressTypePartner { set; get; }

        /// <summary>
        /// CurrentAge uses this only when Birthdate is null. The int? cast drops the fraction, so
        /// 34.9 gives 34, and null stays null.
        /// </summary>
        public Double? Age { set; get; }

        /// <summary>
        /// When set, CurrentAge takes the days from this date's day to today, divides them by
        /// 365.25 and truncates. For example, 9,000 days gives 24.64, so 24.
        /// </summary>
        public DateTime? Birthdate { set; get; }

        public string City { set; get; }

        public string Company { set; get; }

        public string Country { set; get; }

        public Double? CustomerNr { set; get; }

        public string Email { set; get; }

        public string FamilyId { set; get; }

        public string Fax { set; get; }

        public string FirstName { set; get; }

        /// <summary>
        /// Name prefers this when it is not empty. Otherwise it joins FirstName and LastName with a
        /// space and trims, so a customer with only a last name gets no leading space, and one with
        /// neither gets an empty string.
        /// </summary>
        public string FullName { set; get; }

        public string Homepage { set; get; }

        public string ImageUrl { set; get; }

        public Double? IsCompany { set; get; }

        public string Language { set; get; }

        public string LastName { set; get; }

        public string Level { set; get; }

        public string Mobile { set; get; }

        public string Mobile2 { set; get; }

        public string Mobile3 { set; get; }

        public string Phone { set; get; }

        public string PriceId { set; get; }

        public string RefId { set; get; }

        public string SpecialRequests { set; get; }

        public string Status { set; get; }

        public string Taxnumber { set; get; }

        public string TitlePrefix { set; get; }

        public string TitleSuffix { set; get; }

        public string UserId { set; get; }

        public string Zip { set; get; }

        /// <summary>
        /// The lists the customer is on, as CustomerListType flags: partner and emergency
        /// contact, from the address types.
        /// </summary>
        [NotMapped]
        public int ListTypes => (AddressTypePartner > 0 ? (int)CustomerListType.Partner : 0) | (AddressTypeEmergency > 0 ? (int)CustomerListType.Emergency : 0);

        /// <summary>
        /// The age in years today, from the birth date where there is one.
        /// </summary>
        [NotMapped]
        public int? CurrentAge => Birthdate.HasValue ? (int)((DateTime.Today - Birthdate.Value.Date).TotalDays / 365.25) : (int?)Age;

        /// <summary>
        /// The full name, else first and last name.
        /// </summary>
        [NotMapped]
        public string Name => !string.IsNullOrEmpty(FullName) ? FullName : $"{FirstName} {LastName}".Trim();

        /// <summary>
        /// Street, place and country on one line, as a geocoder takes them.
        /// </summary>
        [NotMapped]
        public string AddressBlock => string.Join(", ", new[] { Address, $"{Zip} {City}".Trim(), Country }.Where(x => !string.IsNullOrWhiteSpace(x)));

        /// <summary>
        /// The derived properties need no copying because they read the fields copied here.
        /// </summary>
        public override void UpdateEntity(BaseEntity other)
        {
            base.UpdateEntity(other);
            // Only a Customer supplies values; null values in it overwrite the local ones.
            if (other is Customer customer)
            {
                Accomodation = customer.Accomodation;
                Address = customer.Address;
                AddressTypeContact = customer.AddressTypeContact;
                AddressTypeEmergency = customer.AddressTypeEmergency;
                AddressTypePartner = customer.AddressTypePartner;
                Age = customer.Age;
                Birthdate = customer.Birthdate;
                City = customer.City;
                Company = customer.Company;
                Country = customer.Country;
                CustomerNr = customer.CustomerNr;
                Email = customer.Email;
                FamilyId = customer.FamilyId;
                Fax = customer.Fax;
                FirstName = customer.FirstName;
                FullName = customer.FullName;
                Homepage = customer.Homepage;
                ImageUrl = customer.ImageUrl;
                IsCompany = customer.IsCompany;
                Language = customer.Language;
                LastName = customer.LastName;
                Level = customer.Level;
                Mobile = customer.Mobile;
                Mobile2 = customer.Mobile2;
                Mobile3 = customer.Mobile3;
                Phone = customer.Phone;
                PriceId = customer.PriceId;
                RefId = customer.RefId;
                SpecialRequests = customer.SpecialRequests;
                Status = customer.Status;
                Taxnumber = customer.Taxnumber;
                TitlePrefix = customer.TitlePrefix;
                TitleSuffix = customer.TitleSuffix;
                UserId = customer.UserId;
                Zip = customer.Zip;
            }
        }
    }
}
