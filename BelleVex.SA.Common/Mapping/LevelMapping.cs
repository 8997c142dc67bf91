/*
 * Defines two-way AutoMapper conversions between the Level entity and LevelDto, registered by the
 * CreateMap calls in the profile constructor. Both directions copy the same twelve members by
 * hand, renaming only the entity's UUID to the DTO's Id, and tell AutoMapper to ignore every other
 * destination member.
 */
using AutoMapper;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Common.Impl.Classes;

namespace BelleVex.SA.Common.Mapping
{
    public class LevelMapping : AutoMapperProfile
    {
        public LevelMapping() 
        {
            // Entity to DTO. Because ForAllOtherMembers ignores everything not listed, a property
            // added to LevelDto stays at its default until a matching ForMember line is added
            // here.
            CreateMap<Level, LevelDto>()
                .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.Category, opt => opt.MapFrom(src => src.Category))
                .ForMember(e => e.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(e => e.Language, opt => opt.MapFrom(src => src.Language))
                .ForMember(e => e.LevelCode, opt => opt.MapFrom(src => src.LevelCode))
                .ForMember(e => e.LevelInfo, opt => opt.MapFrom(src => src.LevelInfo))
                .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(e => e.Sorting, opt => opt.MapFrom(src => src.Sorting))
                .ForAllOtherMembers(e => e.Ignore());

            // DTO back to entity, with Id written into UUID. Unlisted entity members keep their
            // default on a new instance. When mapping onto an existing Level, they keep their
            // current values, so this map cannot overwrite them.
            CreateMap<LevelDto, Level>()
                .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.Category, opt => opt.MapFrom(src => src.Category))
                .ForMember(e => e.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(e => e.Language, opt => opt.MapFrom(src => src.Language))
                .ForMember(e => e.LevelCode, opt => opt.MapFrom(src => src.LevelCode))
                .ForMember(e => e.LevelInfo, opt => opt.MapFrom(src => src.LevelInfo))
                .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(e => e.Sorting, opt => opt.MapFrom(src => src.Sorting))
                .ForAllOtherMembers(e => e.Ignore());
        }
    }
}
