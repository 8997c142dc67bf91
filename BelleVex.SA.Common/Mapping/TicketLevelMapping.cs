/*
 * Registers a two-way AutoMapper translation between the TicketLevel entity and TicketLevelDto.
 * Both directions copy the same sixteen members and rename only the entity's UUID to the DTO's Id.
 * Every other destination member is ignored.
 */
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;
using System;

namespace BelleVex.SA.Common.Mapping
{
    public class TicketLevelMapping : AutoMapperProfile
    {
        /// <summary>
        /// Both maps are declared in the constructor, so they are configured whenever this profile
        /// is instantiated.
        /// </summary>
        public TicketLevelMapping()
        {
            // Entity to DTO: the entity's UUID becomes Id, so a TicketLevel with UUID X yields a
            // DTO whose Id is X, and the fifteen other listed members copy by the same name.
            // Because ForAllOtherMembers ignores everything else, a property later added to the
            // DTO stays at its default until a ForMember line is added here.
            CreateMap<TicketLevel, TicketLevelDto>()
                .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
                .ForMember(e => e.Category, opt => opt.MapFrom(src => src.Category))
                .ForMember(e => e.CompletionDate, opt => opt.MapFrom(src => src.CompletionDate))
                .ForMember(e => e.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(e => e.Language, opt => opt.MapFrom(src => src.Language))
                .ForMember(e => e.LanguageId, opt => opt.MapFrom(src => src.LanguageId))
                .ForMember(e => e.LevelCode, opt => opt.MapFrom(src => src.LevelCode))
                .ForMember(e => e.LevelId, opt => opt.MapFrom(src => src.LevelId))
                .ForMember(e => e.LevelInfo, opt => opt.MapFrom(src => src.LevelInfo))
                .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(e => e.OriginalTicketLevelId, opt => opt.MapFrom(src => src.OriginalTicketLevelId))
                .ForMember(e => e.Rating, opt => opt.MapFrom(src => src.Rating))
                .ForMember(e => e.Sorting, opt => opt.MapFrom(src => src.Sorting))
                .ForMember(e => e.State, opt => opt.MapFrom(src => src.State))
                .ForMember(e => e.TicketId, opt => opt.MapFrom(src => src.TicketId))
                .ForMember(e => e.Type, opt => opt.MapFrom(src => src.Type))
                  .ForAllOtherMembers(e => e.Ignore())
                ;

            // DTO to entity mirrors the first map and writes Id back into UUID. Unlisted entity
            // members are ignored, so mapping onto an existing entity leaves them at their current
            // values, while a newly created entity keeps their defaults.
            CreateMap<TicketLevelDto, TicketLevel>()
                .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
                .ForMember(e => e.Category, opt => opt.MapFrom(src => src.Category))
                .ForMember(e => e.CompletionDate, opt => opt.MapFrom(src => src.CompletionDate))
                .ForMember(e => e.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(e => e.Language, opt => opt.MapFrom(src => src.Language))
                .ForMember(e => e.LanguageId, opt => opt.MapFrom(src => src.LanguageId))
                .ForMember(e => e.LevelCode, opt => opt.MapFrom(src => src.LevelCode))
                .ForMember(e => e.LevelId, opt => opt.MapFrom(src => src.LevelId))
                .ForMember(e => e.LevelInfo, opt => opt.MapFrom(src => src.LevelInfo))
                .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(e => e.OriginalTicketLevelId, opt => opt.MapFrom(src => src.OriginalTicketLevelId))
                .ForMember(e => e.Rating, opt => opt.MapFrom(src => src.Rating))
                .ForMember(e => e.Sorting, opt => opt.MapFrom(src => src.Sorting))
                .ForMember(e => e.State, opt => opt.MapFrom(src => src.State))
                .ForMember(e => e.TicketId, opt => opt.MapFrom(src => src.TicketId))
                .ForMember(e => e.Type, opt => opt.MapFrom(src => src.Type))
                  .ForAllOtherMembers(e => e.Ignore())
                ;
        }

    }
}
