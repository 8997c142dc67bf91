/*
 * Defines a two-way AutoMapper configuration between the GroupAssignment entity and
 * GroupAssignmentDto. The entity's UUID becomes the DTO's Id and back, an integer IsRoughDispo
 * flag becomes a bool and back, and the other listed members are copied by name. In both
 * directions every destination member not listed is ignored. A property added to either type
 * therefore needs a matching ForMember line here, or it keeps its default or existing value.
 */
using AutoMapper;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Common.Mapping
{
    public class GroupAssignmentMapping : AutoMapperProfile
    {
        /// <summary>
        /// The maps registered by CreateMap in this constructor take effect once the profile is
        /// added to a mapper configuration.
        /// </summary>
        public GroupAssignmentMapping() : base()
        {
            // Entity to DTO: IsRoughDispo becomes true only for the exact value 1, so 0, 2 or -1
            // all give false.
            CreateMap<GroupAssignment, GroupAssignmentDto>()
                .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.Date, opt => opt.MapFrom(src => src.Date))
                .ForMember(e => e.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(e => e.InstructorId, opt => opt.MapFrom(src => src.InstructorId))
                .ForMember(e => e.IsRoughDispo, opt => opt.MapFrom(src => src.IsRoughDispo == 1))
                .ForMember(e => e.ItemGroupId, opt => opt.MapFrom(src => src.ItemGroupId))
                .ForMember(e => e.MaxPersons, opt => opt.MapFrom(src => src.MaxPersons))
                .ForMember(e => e.MeetingPoint, opt => opt.MapFrom(src => src.MeetingPoint))
                .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(e => e.PerformanceGroup, opt => opt.MapFrom(src => src.PerformanceGroup))
                .ForMember(e => e.TimeEnd, opt => opt.MapFrom(src => src.TimeEnd))
                .ForMember(e => e.TimeStart, opt => opt.MapFrom(src => src.TimeStart))
                .ForAllOtherMembers(e => e.Ignore());

            // DTO to entity: true writes 1 and false writes 0, so an entity value of 2 that is
            // mapped to a DTO and back returns as 0. The DTO's Id is written into UUID.
            CreateMap<GroupAssignmentDto, GroupAssignment>()
                .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.Date, opt => opt.MapFrom(src => src.Date))
                .ForMember(e => e.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(e => e.InstructorId, opt => opt.MapFrom(src => src.InstructorId))
                .ForMember(e => e.IsRoughDispo, opt => opt.MapFrom(src => src.IsRoughDispo ? 1 : 0))
                .ForMember(e => e.ItemGroupId, opt => opt.MapFrom(src => src.ItemGroupId))
                .ForMember(e => e.MaxPersons, opt => opt.MapFrom(src => src.MaxPersons))
                .ForMember(e => e.MeetingPoint, opt => opt.MapFrom(src => src.MeetingPoint))
                .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(e => e.PerformanceGroup, opt => opt.MapFrom(src => src.PerformanceGroup))
                .ForMember(e => e.TimeEnd, opt => opt.MapFrom(src => src.TimeEnd))
                .ForMember(e => e.TimeStart, opt => opt.MapFrom(src => src.TimeStart))
                .ForAllOtherMembers(e => e.Ignore());
        }
    }
}
