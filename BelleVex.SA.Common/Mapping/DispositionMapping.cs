/*
 * Builds two-way AutoMapper maps between the Disposition entity and DispositionDto that copy a
 * fixed set of scheduling fields in each direction. The entity's UUID becomes the DTO's Id and the
 * DTO's Id goes back into UUID. Both maps are set up in the constructor, and each ends by ignoring
 * every destination member it does not name. A property added to either type therefore stays unset
 * until a matching ForMember line is added to both maps.
 */
using AutoMapper;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Common.Mapping
{
    public class DispositionMapping : AutoMapperProfile
    {
        public DispositionMapping()
        {
            // Entity to DTO. Id comes from UUID, and all other listed members copy by the same
            // name. Any DTO member not named here keeps its default value, and ForAllOtherMembers
            // stops configuration validation from reporting it as unmapped.
            CreateMap<Disposition, DispositionDto>()
                .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.InstructorId, opt => opt.MapFrom(src => src.InstructorId))
                .ForMember(e => e.Date, opt => opt.MapFrom(src => src.Date))
                .ForMember(e => e.TimeStart, opt => opt.MapFrom(src => src.TimeStart))
                .ForMember(e => e.TimeEnd, opt => opt.MapFrom(src => src.TimeEnd))
                .ForMember(e => e.IsRoughDispo, opt => opt.MapFrom(src => src.IsRoughDispo))
                .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(e => e.Notes, opt => opt.MapFrom(src => src.Notes))
                .ForMember(e => e.Level, opt => opt.MapFrom(src => src.Level))
                .ForMember(e => e.MeetingPoint, opt => opt.MapFrom(src => src.MeetingPoint))
                .ForMember(e => e.IsAbsence, opt => opt.MapFrom(src => src.IsAbsence))
                .ForMember(e => e.CalendarColor, opt => opt.MapFrom(src => src.CalendarColor))
                .ForAllOtherMembers(e => e.Ignore());

            // DTO to entity, mirroring the first map. Because unnamed entity members are ignored,
            // mapping a DTO onto an existing entity instance leaves those members with their
            // current values. Only the sixteen listed fields are overwritten.
            CreateMap<DispositionDto, Disposition>()
                .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.InstructorId, opt => opt.MapFrom(src => src.InstructorId))
                .ForMember(e => e.Date, opt => opt.MapFrom(src => src.Date))
                .ForMember(e => e.TimeStart, opt => opt.MapFrom(src => src.TimeStart))
                .ForMember(e => e.TimeEnd, opt => opt.MapFrom(src => src.TimeEnd))
                .ForMember(e => e.IsRoughDispo, opt => opt.MapFrom(src => src.IsRoughDispo))
                .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(e => e.Notes, opt => opt.MapFrom(src => src.Notes))
                .ForMember(e => e.Level, opt => opt.MapFrom(src => src.Level))
                .ForMember(e => e.MeetingPoint, opt => opt.MapFrom(src => src.MeetingPoint))
                .ForMember(e => e.IsAbsence, opt => opt.MapFrom(src => src.IsAbsence))
                .ForMember(e => e.CalendarColor, opt => opt.MapFrom(src => src.CalendarColor))
                .ForAllOtherMembers(e => e.Ignore());
        }
    }
}
