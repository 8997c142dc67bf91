/*
 * Carries a customer's address record with the same fields as the Customer entity. The address
 * types, IsCompany and the numbers are nullable doubles, as they are there. ListTypes is a plain
 * settable int, whereas the entity computes it from the partner and emergency address types.
 */
namespace BelleVex.SA.Common.Dtos;

using System;

/// <summary>
/// A customer's address record as the server sends it.
/// </summary>
public class CustomerDto : MainDto
{
    public string Accomodation { get; set; }
    public string Address { get; set; }
    public double? AddressTypeContact { get; set; }
    public double? AddressTypeEmergency { get; set; }
    public double? AddressTypePartner { get; set; }
    public double? Age { get; set; }
    public DateTime? Birthdate { get; set; }
    public string City { get; set; }
    public string Company { get; set; }
    public string Country { get; set; }
    public double? CustomerNr { get; set; }
    public string Email { get; set; }
    public string FamilyId { get; set; }
    public string Fax { get; set; }
    public string FirstName { get; set; }
    public string FullName { get; set; }
    public string Homepage { get; set; }
    public string ImageUrl { get; set; }
    public double? IsCompany { get; set; }
    public string Language { get; set; }
    public string LastName { get; set; }
    public string Level { get; set; }
    /// <summary>
    /// A plain value here. On Customer this is read-only, with Partner and Emergency flags taken
    /// from AddressTypePartner and AddressTypeEmergency.
    /// </summary>
    public int ListTypes { get; set; }
    public string Mobile { get; set; }
    public string Mobile2 { get; set; }
    public string Mobile3 { get; set; }
    public string Phone { get; set; }
    public string PriceId { get; set; }
    public string RefId { get; set; }
    public string SpecialRequests { get; set; }
    public string Status { get; set; }
    public string Taxnumber { get; set; }
    public string TitlePrefix { get; set; }
    public string TitleSuffix { get; set; }
    public string UserId { get; set; }
    public string Zip { get; set; }
}
