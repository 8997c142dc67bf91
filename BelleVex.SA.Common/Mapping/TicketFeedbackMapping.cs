/*
 * Defines two-way field mappings between the TicketFeedback entity and TicketFeedbackDto, both
 * declared when the profile is constructed. Each direction names every mapped member explicitly
 * and renames the entity's UUID to the DTO's Id. Enabled is converted between a nullable number
 * and a boolean, and every destination member not listed is ignored.
 */
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Common.Mapping
{
    public class TicketFeedbackMapping : AutoMapperProfile
    {
        public TicketFeedbackMapping() : base()
        {
            // Entity to DTO: Enabled becomes true only when it has a value above zero, so null
            // gives false, 0 gives false and 0.5 gives true. Because ForAllOtherMembers ignores
            // everything unlisted, a property added to the DTO keeps its default until it gets its
            // own ForMember line.
            CreateMap<TicketFeedback, TicketFeedbackDto>()
                .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
                .ForMember(e => e.AdditionalInformation, opt => opt.MapFrom(src => src.AdditionalInformation))
                .ForMember(e => e.Comment, opt => opt.MapFrom(src => src.Comment))
                .ForMember(e => e.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(e => e.Enabled, opt => opt.MapFrom(src => src.Enabled.HasValue && src.Enabled.Value > 0))
                .ForMember(e => e.Language, opt => opt.MapFrom(src => src.Language))
                .ForMember(e => e.LanguageId, opt => opt.MapFrom(src => src.LanguageId))
                .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(e => e.OriginalTicketFeedbackId, opt => opt.MapFrom(src => src.OriginalTicketFeedbackId))
                .ForMember(e => e.Rating, opt => opt.MapFrom(src => src.Rating))
                .ForMember(e => e.ReleaseDate, opt => opt.MapFrom(src => src.ReleaseDate))
                .ForMember(e => e.State, opt => opt.MapFrom(src => src.State))
                .ForMember(e => e.TicketId, opt => opt.MapFrom(src => src.TicketId))
                .ForMember(e => e.Type, opt => opt.MapFrom(src => src.Type))
                .ForAllOtherMembers(e => e.Ignore());

            // DTO to entity: Enabled is written as 1 or 0 and never null, so an entity read with
            // null or 0.5 holds 0 or 1 after a round trip. Id fills UUID here, and entity members
            // not listed are not set by this map.
            CreateMap<TicketFeedbackDto, TicketFeedback>()
                .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
                .ForMember(e => e.AdditionalInformation, opt => opt.MapFrom(src => src.AdditionalInformation))
                .ForMember(e => e.Comment, opt => opt.MapFrom(src => src.Comment))
                .ForMember(e => e.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(e => e.Enabled, opt => opt.MapFrom(src => src.Enabled? 1d:0d))
                .ForMember(e => e.Language, opt => opt.MapFrom(src => src.Language))
                .ForMember(e => e.LanguageId, opt => opt.MapFrom(src => src.LanguageId))
                .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(e => e.OriginalTicketFeedbackId, opt => opt.MapFrom(src => src.OriginalTicketFeedbackId))
                .ForMember(e => e.Rating, opt => opt.MapFrom(src => src.Rating))
                .ForMember(e => e.ReleaseDate, opt => opt.MapFrom(src => src.ReleaseDate))
                .ForMember(e => e.State, opt => opt.MapFrom(src => src.State))
                .ForMember(e => e.TicketId, opt => opt.MapFrom(src => src.TicketId))
                .ForMember(e => e.Type, opt => opt.MapFrom(src => src.Type))
                .ForAllOtherMembers(e => e.Ignore());
        }
    }
}
