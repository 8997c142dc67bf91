/*
 * Builds an AutoMapper profile that converts between the Customer entity and CustomerDto in both
 * directions. Each direction copies a fixed list of same-named members, renames the entity's UUID
 * to the DTO's Id and back, and ignores every other destination member. ImageUrl is the only
 * member whose value changes in transit: the entity stores the file name "empty_user_96.png" where
 * the DTO carries an empty string. The two directions are not fully symmetric, since ListTypes is
 * copied only from entity to DTO.
 */
using AutoMapper;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Common.Mapping
{
    /// <summary>
    /// Holds no state of its own; its constructor registers both maps with the profile through
    /// CreateMap.
    /// </summary>
    public class CustomerMapping : AutoMapperProfile
    {
        public CustomerMapping()
        {
            // Entity-to-DTO direction. An entity ImageUrl of exactly "empty_user_96.png" becomes
            // string.Empty, while any other value, including null, is copied unchanged. For
            // example, "photo.png" stays "photo.png" and null stays null. Because
            // ForAllOtherMembers ignores every DTO member not listed here, a property later added
            // to CustomerDto keeps its default value until a ForMember line is added for it. Under
            // AutoMapper configuration validation, unlisted members do not count as unmapped.
            CreateMap<Customer, CustomerDto>()
                .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.Accomodation, opt => opt.MapFrom(src => src.Accomodation))
                .ForMember(e => e.Address, opt => opt.MapFrom(src => src.Address))
                .ForMember(e => e.AddressTypeContact, opt => opt.MapFrom(src => src.AddressTypeContact))
                .ForMember(e => e.AddressTypeEmergency, opt => opt.MapFrom(src => src.AddressTypeEmergency))
                .ForMember(e => e.AddressTypePartner, opt => opt.MapFrom(src => src.AddressTypePartner))
                .ForMember(e => e.Age, opt => opt.MapFrom(src => src.Age))
                .ForMember(e => e.Birthdate, opt => opt.MapFrom(src => src.Birthdate))
                .ForMember(e => e.City, opt => opt.MapFrom(src => src.City))
                .ForMember(e => e.Company, opt => opt.MapFrom(src => src.Company))
                .ForMember(e => e.Country, opt => opt.MapFrom(src => src.Country))
                .ForMember(e => e.CustomerNr, opt => opt.MapFrom(src => src.CustomerNr))
                .ForMember(e => e.Email, opt => opt.MapFrom(src => src.Email))
                .ForMember(e => e.FamilyId, opt => opt.MapFrom(src => src.FamilyId))
                .ForMember(e => e.Fax, opt => opt.MapFrom(src => src.Fax))
                .ForMember(e => e.FirstName, opt => opt.MapFrom(src => src.FirstName))
                .ForMember(e => e.FullName, opt => opt.MapFrom(src => src.FullName))
                .ForMember(e => e.Homepage, opt => opt.MapFrom(src => src.Homepage))
                .ForMember(e => e.ImageUrl, opt => opt.MapFrom(src => (src.ImageUrl == "empty_user_96.png") ? string.Empty : src.ImageUrl))
                .ForMember(e => e.IsCompany, opt => opt.MapFrom(src => src.IsCompany))
                .ForMember(e => e.Language, opt => opt.MapFrom(src => src.Language))
                .ForMember(e => e.LastName, opt => opt.MapFrom(src => src.LastName))
                .ForMember(e => e.Level, opt => opt.MapFrom(src => src.Level))                
                .ForMember(e => e.ListTypes, opt => opt.MapFrom(src => src.ListTypes))                
                .ForMember(e => e.Mobile, opt => opt.MapFrom(src => src.Mobile))
                .ForMember(e => e.Phone, opt => opt.MapFrom(src => src.Phone))
                .ForMember(e => e.PriceId, opt => opt.MapFrom(src => src.PriceId))
                .ForMember(e => e.RefId, opt => opt.MapFrom(src => src.RefId))
                .ForMember(e => e.SpecialRequests, opt => opt.MapFrom(src => src.SpecialRequests))
                .ForMember(e => e.Status, opt => opt.MapFrom(src => src.Status))
                .ForMember(e => e.Taxnumber, opt => opt.MapFrom(src => src.Taxnumber))
                .ForMember(e => e.TitlePrefix, opt => opt.MapFrom(src => src.TitlePrefix))
                .ForMember(e => e.TitleSuffix, opt => opt.MapFrom(src => src.TitleSuffix))
                .ForMember(e => e.UserId, opt => opt.MapFrom(src => src.UserId))
                .ForMember(e => e.Zip, opt => opt.MapFrom(src => src.Zip))
                .ForMember(e => e.Mobile2, opt => opt.MapFrom(src => src.Mobile2))
                .ForMember(e => e.Mobile3, opt => opt.MapFrom(src => src.Mobile3))
                .ForAllOtherMembers(e => e.Ignore());

            // DTO-to-entity direction. A null or empty ImageUrl is turned into
            // "empty_user_96.png", which reverses the translation in the map above. Traced through
            // both maps, an entity holding "empty_user_96.png" becomes "" in the DTO and
            // "empty_user_96.png" again on the way back. An entity holding null, however, comes
            // back as "empty_user_96.png" rather than null. ListTypes is absent from this list, so
            // the ignore rule skips it, and so is every other entity member not named here. When a
            // DTO is mapped onto an existing entity instance with Map(dto, entity), those skipped
            // members keep their current values. On a newly created entity they stay at their
            // defaults. Any entity property that should be written from the DTO needs its own
            // ForMember line here as well as in the entity-to-DTO map.
            CreateMap<CustomerDto, Customer>() // dto => entity
                .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.Accomodation, opt => opt.MapFrom(src => src.Accomodation))
                .ForMember(e => e.Address, opt => opt.MapFrom(src => src.Address))
                .ForMember(e => e.AddressTypeContact, opt => opt.MapFrom(src => src.AddressTypeContact))
                .ForMember(e => e.AddressTypeEmergency, opt => opt.MapFrom(src => src.AddressTypeEmergency))
                .ForMember(e => e.AddressTypePartner, opt => opt.MapFrom(src => src.AddressTypePartner))
                .ForMember(e => e.Age, opt => opt.MapFrom(src => src.Age))
                .ForMember(e => e.Birthdate, opt => opt.MapFrom(src => src.Birthdate))
                .ForMember(e => e.City, opt => opt.MapFrom(src => src.City))
                .ForMember(e => e.Company, opt => opt.MapFrom(src => src.Company))
                .ForMember(e => e.Country, opt => opt.MapFrom(src => src.Country))
                .ForMember(e => e.CustomerNr, opt => opt.MapFrom(src => src.CustomerNr))
                .ForMember(e => e.Email, opt => opt.MapFrom(src => src.Email))
                .ForMember(e => e.FamilyId, opt => opt.MapFrom(src => src.FamilyId))
                .ForMember(e => e.Fax, opt => opt.MapFrom(src => src.Fax))
                .ForMember(e => e.FirstName, opt => opt.MapFrom(src => src.FirstName))
                .ForMember(e => e.FullName, opt => opt.MapFrom(src => src.FullName))
                .ForMember(e => e.Homepage, opt => opt.MapFrom(src => src.Homepage))
                .ForMember(e => e.ImageUrl, opt => opt.MapFrom(src => (string.IsNullOrEmpty(src.ImageUrl)) ? "empty_user_96.png" : src.ImageUrl))
                .ForMember(e => e.IsCompany, opt => opt.MapFrom(src => src.IsCompany))
                .ForMember(e => e.Language, opt => opt.MapFrom(src => src.Language))
                .ForMember(e => e.LastName, opt => opt.MapFrom(src => src.LastName))
                .ForMember(e => e.Level, opt => opt.MapFrom(src => src.Level))                
                .ForMember(e => e.Mobile, opt => opt.MapFrom(src => src.Mobile))
                .ForMember(e => e.Phone, opt => opt.MapFrom(src => src.Phone))
                .ForMember(e => e.PriceId, opt => opt.MapFrom(src => src.PriceId))
                .ForMember(e => e.RefId, opt => opt.MapFrom(src => src.RefId))
                .ForMember(e => e.SpecialRequests, opt => opt.MapFrom(src => src.SpecialRequests))
                .ForMember(e => e.Status, opt => opt.MapFrom(src => src.Status))
                .ForMember(e => e.Taxnumber, opt => opt.MapFrom(src => src.Taxnumber))
                .ForMember(e => e.TitlePrefix, opt => opt.MapFrom(src => src.TitlePrefix))
                .ForMember(e => e.TitleSuffix, opt => opt.MapFrom(src => src.TitleSuffix))
                .ForMember(e => e.UserId, opt => opt.MapFrom(src => src.UserId))
                .ForMember(e => e.Zip, opt => opt.MapFrom(src => src.Zip))
                .ForMember(e => e.Mobile2, opt => opt.MapFrom(src => src.Mobile2))
                .ForMember(e => e.Mobile3, opt => opt.MapFrom(src => src.Mobile3))
                .ForAllOtherMembers(e => e.Ignore());
        }
    }
}
