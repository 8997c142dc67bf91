/*
 * Defines two-way AutoMapper maps between the Staff entity and StaffDto, set up when the profile
 * is constructed. The entity's UUID becomes the DTO's Id and back again, and the listed fields are
 * copied one-to-one. ImageUrl gets special handling: a placeholder file name on the entity is
 * shown as empty in the DTO, and an empty DTO value is stored as that placeholder.
 */
using AutoMapper;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Common.Mapping;
namespace BelleVex.SA.Common.Mapping
{
    /// <summary>
    /// Mapping Entity for Staff
    /// </summary>
    public class StaffMapping : AutoMapperProfile
    {
        /// <summary>
        /// Configures Entity to DTO Mapping
        /// </summary>
        public StaffMapping()
        {
            // Entity to DTO. The ImageUrl check is an exact, case-sensitive match:
            // "empty_user_96.png" gives "", "a.png" stays "a.png", and null stays null.
            // ForAllOtherMembers ignores every DTO member not listed here, so a new DTO property
            // stays at its default until it is added to this chain.
            CreateMap<Staff, StaffDto>()
                .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
				.ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
				.ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
				.ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
				.ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
				.ForMember(e => e.StaffNr, opt => opt.MapFrom(src => src.StaffNr))
				.ForMember(e => e.FirstName, opt => opt.MapFrom(src => src.FirstName))
				.ForMember(e => e.LastName, opt => opt.MapFrom(src => src.LastName))
				.ForMember(e => e.TitlePrefix, opt => opt.MapFrom(src => src.TitlePrefix))
				.ForMember(e => e.TitleSuffix, opt => opt.MapFrom(src => src.TitleSuffix))
				.ForMember(e => e.Phone, opt => opt.MapFrom(src => src.Phone))
				.ForMember(e => e.Function, opt => opt.MapFrom(src => src.Function))
				.ForMember(e => e.Email, opt => opt.MapFrom(src => src.Email))
				.ForMember(e => e.ImageUrl, opt => opt.MapFrom(src => src.ImageUrl == "empty_user_96.png" ? string.Empty : src.ImageUrl))
				.ForMember(e => e.Mobile, opt => opt.MapFrom(src => src.Mobile))
				.ForMember(e => e.StaffType, opt => opt.MapFrom(src => src.StaffType))
				.ForMember(e => e.TimeRecordingMessage, opt => opt.MapFrom(src => src.TimeRecordingMessage))
				.ForAllOtherMembers(e => e.Ignore());
            // DTO to entity. A null or "" ImageUrl becomes "empty_user_96.png", so the entity
            // never gets an empty value from this map. An entity with a null ImageUrl therefore
            // comes back with the placeholder after a round trip. Unlisted entity members are
            // ignored, so when mapping onto an existing entity they keep their current values.
            CreateMap<StaffDto, Staff>()
                .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
				.ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
				.ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
				.ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
				.ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
				.ForMember(e => e.StaffNr, opt => opt.MapFrom(src => src.StaffNr))
				.ForMember(e => e.FirstName, opt => opt.MapFrom(src => src.FirstName))
				.ForMember(e => e.LastName, opt => opt.MapFrom(src => src.LastName))
				.ForMember(e => e.TitlePrefix, opt => opt.MapFrom(src => src.TitlePrefix))
				.ForMember(e => e.TitleSuffix, opt => opt.MapFrom(src => src.TitleSuffix))
				.ForMember(e => e.Phone, opt => opt.MapFrom(src => src.Phone))
				.ForMember(e => e.Function, opt => opt.MapFrom(src => src.Function))
				.ForMember(e => e.Email, opt => opt.MapFrom(src => src.Email))
				.ForMember(e => e.ImageUrl, opt => opt.MapFrom(src => string.IsNullOrEmpty(src.ImageUrl) ? "empty_user_96.png" : src.ImageUrl))
				.ForMember(e => e.Mobile, opt => opt.MapFrom(src => src.Mobile))
				.ForMember(e => e.StaffType, opt => opt.MapFrom(src => src.StaffType))
				.ForMember(e => e.TimeRecordingMessage, opt => opt.MapFrom(src => src.TimeRecordingMessage))
				.ForAllOtherMembers(e => e.Ignore());
        }
    }
}
