/*
 * Converts time recording time items between the stored entity and its DTO in both directions,
 * renaming the entity's UUID to the DTO's Id and copying ten fields by name. Both maps are built
 * in the constructor, so they exist once the profile is constructed and added to a mapper
 * configuration.
 */
using AutoMapper;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Common.Mapping
{
    public class TimeRecordingTimeItemMapping : AutoMapperProfile
    {
        public TimeRecordingTimeItemMapping()
        {
            // Entity to DTO: every destination member not listed is ignored, so a new DTO property
            // stays at its default until a ForMember line is added here.
            CreateMap<TimeRecordingTimeItem, TimeRecordingTimeItemDto>()
                .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.End, opt => opt.MapFrom(src => src.End))
                .ForMember(e => e.ItemTypeString, opt => opt.MapFrom(src => src.ItemTypeString))
                .ForMember(e => e.Start, opt => opt.MapFrom(src => src.Start))
                .ForMember(e => e.TimeRecordingId, opt => opt.MapFrom(src => src.TimeRecordingId))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.UserId, opt => opt.MapFrom(src => src.UserId))
                .ForAllOtherMembers(e => e.Ignore());
                

            // DTO to entity mirrors the map above, with Id written to UUID; keep both lists in
            // step, since unlisted entity members are left unset by this map.
            CreateMap<TimeRecordingTimeItemDto, TimeRecordingTimeItem>()
                .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.End, opt => opt.MapFrom(src => src.End))
                .ForMember(e => e.ItemTypeString, opt => opt.MapFrom(src => src.ItemTypeString))
                .ForMember(e => e.Start, opt => opt.MapFrom(src => src.Start))
                .ForMember(e => e.TimeRecordingId, opt => opt.MapFrom(src => src.TimeRecordingId))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.UserId, opt => opt.MapFrom(src => src.UserId))
                .ForAllOtherMembers(e => e.Ignore());
        }
    }
}
