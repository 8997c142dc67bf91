/*
 * Defines AutoMapper conversions in both directions between the UserRequest entity and
 * UserRequestDto. The entity's UUID becomes the DTO's Id, and the listed note, status, absence,
 * ticket, customer and ski-race fields are copied under the same names. The two maps treat
 * unlisted and null values differently. Reading into the DTO drops every member not named here.
 * Writing back to the entity skips any null source member, so a partly filled DTO can be applied
 * onto an existing entity without clearing it.
 */
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Common.Mapping
{
    /// <summary>
    /// Profile whose constructor holds both maps; CreateMap and the member options are reached
    /// through the AutoMapperProfile base.
    /// </summary>
    public class UserRequestMapping : AutoMapperProfile
    {
        /// <summary>
        /// The maps are declared in the constructor, so they take effect when the profile is
        /// constructed.
        /// </summary>
        public UserRequestMapping()
        {
            // Entity to DTO: the entity's UUID, not any other key, becomes the DTO's Id.
            // ForAllOtherMembers Ignore leaves any DTO property without a ForMember line here at
            // its default (null, false or zero). A same-named property on both types is therefore
            // not enough; a new field must also be listed in this chain.
            CreateMap<UserRequest, UserRequestDto>()
                .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.Notes, opt => opt.MapFrom(src => src.Notes))
                .ForMember(e => e.IsRejected, opt => opt.MapFrom(src => src.IsRejected))
                .ForMember(e => e.IsAccepted, opt => opt.MapFrom(src => src.IsAccepted))
                .ForMember(e => e.UserId, opt => opt.MapFrom(src => src.UserId))
                .ForMember(e => e.IsAbsenceRecord, opt => opt.MapFrom(src => src.IsAbsenceRecord))
                .ForMember(e => e.AbsenceBegin, opt => opt.MapFrom(src => src.AbsenceBegin))
                .ForMember(e => e.AbsenceEnd, opt => opt.MapFrom(src => src.AbsenceEnd))
                .ForMember(e => e.AbsenceTimeOfDay, opt => opt.MapFrom(src => src.AbsenceTimeOfDay))
                .ForMember(e => e.IsTicketDataRecord, opt => opt.MapFrom(src => src.IsTicketDataRecord))
                .ForMember(e => e.IsTicketExtensionRecord, opt => opt.MapFrom(src => src.IsTicketExtensionRecord))
                .ForMember(e => e.TicketExtensionBegin, opt => opt.MapFrom(src => src.TicketExtensionBegin))
                .ForMember(e => e.TicketExtensionEnd, opt => opt.MapFrom(src => src.TicketExtensionEnd))
                .ForMember(e => e.TicketId, opt => opt.MapFrom(src => src.TicketId))
                .ForMember(e => e.IsCustomerDataRecord, opt => opt.MapFrom(src => src.IsCustomerDataRecord))
                .ForMember(e => e.CustomerId, opt => opt.MapFrom(src => src.CustomerId))
                .ForMember(e => e.CustomerDataMobile1, opt => opt.MapFrom(src => src.CustomerDataMobile1))
                .ForMember(e => e.CustomerDataMobile2, opt => opt.MapFrom(src => src.CustomerDataMobile2))
                .ForMember(e => e.CustomerDataMobile3, opt => opt.MapFrom(src => src.CustomerDataMobile3))
                .ForMember(e => e.CustomerDataLeveldId, opt => opt.MapFrom(src => src.CustomerDataLeveldId))
                .ForMember(e => e.CustomerName, opt => opt.MapFrom(src => src.CustomerName))
                .ForMember(e => e.IsSkiRaceChange, opt => opt.MapFrom(src => src.IsSkiRaceChange))
                .ForMember(e => e.SkiRaceChangeType, opt => opt.MapFrom(src => src.SkiRaceChangeType))
                .ForMember(e => e.SkiRaceId, opt => opt.MapFrom(src => src.SkiRaceId))
                .ForAllOtherMembers(e => e.Ignore());

            // DTO to entity: Id goes back into UUID. The ForAllMembers condition applies to every
            // destination member, whether listed or matched by name, and skips the assignment when
            // the source value is null. For example, mapping a DTO with a null Notes onto an
            // existing entity keeps the entity's Notes instead of blanking it. A non-nullable
            // value-type member is never null, so it is always copied; a false flag would
            // overwrite true if the property is a plain bool. Unlike the first map, nothing is
            // ignored here, so other same-named members are filled too.
            CreateMap<UserRequestDto, UserRequest>()
                .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.Notes, opt => opt.MapFrom(src => src.Notes))
                .ForMember(e => e.IsRejected, opt => opt.MapFrom(src => src.IsRejected))
                .ForMember(e => e.IsAccepted, opt => opt.MapFrom(src => src.IsAccepted))
                .ForMember(e => e.UserId, opt => opt.MapFrom(src => src.UserId))
                .ForMember(e => e.IsAbsenceRecord, opt => opt.MapFrom(src => src.IsAbsenceRecord))
                .ForMember(e => e.AbsenceBegin, opt => opt.MapFrom(src => src.AbsenceBegin))
                .ForMember(e => e.AbsenceEnd, opt => opt.MapFrom(src => src.AbsenceEnd))
                .ForMember(e => e.AbsenceTimeOfDay, opt => opt.MapFrom(src => src.AbsenceTimeOfDay))
                .ForMember(e => e.IsTicketDataRecord, opt => opt.MapFrom(src => src.IsTicketDataRecord))
                .ForMember(e => e.IsTicketExtensionRecord, opt => opt.MapFrom(src => src.IsTicketExtensionRecord))
                .ForMember(e => e.TicketExtensionBegin, opt => opt.MapFrom(src => src.TicketExtensionBegin))
                .ForMember(e => e.TicketExtensionEnd, opt => opt.MapFrom(src => src.TicketExtensionEnd))
                .ForMember(e => e.TicketId, opt => opt.MapFrom(src => src.TicketId))
                .ForMember(e => e.IsCustomerDataRecord, opt => opt.MapFrom(src => src.IsCustomerDataRecord))
                .ForMember(e => e.CustomerId, opt => opt.MapFrom(src => src.CustomerId))
                .ForMember(e => e.CustomerDataMobile1, opt => opt.MapFrom(src => src.CustomerDataMobile1))
                .ForMember(e => e.CustomerDataMobile2, opt => opt.MapFrom(src => src.CustomerDataMobile2))
                .ForMember(e => e.CustomerDataMobile3, opt => opt.MapFrom(src => src.CustomerDataMobile3))
                .ForMember(e => e.CustomerDataLeveldId, opt => opt.MapFrom(src => src.CustomerDataLeveldId))
                .ForMember(e => e.CustomerName, opt => opt.MapFrom(src => src.CustomerName))
                .ForMember(e => e.IsSkiRaceChange, opt => opt.MapFrom(src => src.IsSkiRaceChange))
                .ForMember(e => e.SkiRaceChangeType, opt => opt.MapFrom(src => src.SkiRaceChangeType))
                .ForMember(e => e.SkiRaceId, opt => opt.MapFrom(src => src.SkiRaceId))
                .ForAllMembers(opts => opts.Condition((src, dest, srcMember) => srcMember != null));

        }
    }
}
