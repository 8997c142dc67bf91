/*
 * Sets up two-way mapping between the Date entity and DateDto over seven fields: the entity's UUID
 * becomes the DTO's Id and back, and the other six keep their names.
 */
using AutoMapper;

namespace BelleVex.SA.Common.Mapping
{
    public class DateMapping : AutoMapperProfile
    {
        public DateMapping()
        {
            // Ignoring all other members leaves any destination field not named here at its
            // default, so a new DTO field is only filled once it is added to this chain.
            this.CreateMap<Entities.Date, Dtos.DateDto>().ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID)).ForMember(e => e.End, opt => opt.MapFrom(src => src.End)).ForMember(e => e.InstructorId, opt => opt.MapFrom(src => src.InstructorId)).ForMember(e => e.MeetingTime, opt => opt.MapFrom(src => src.MeetingTime)).ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name)).ForMember(e => e.Start, opt => opt.MapFrom(src => src.Start)).ForMember(e => e.TicketId, opt => opt.MapFrom(src => src.TicketId)).ForAllOtherMembers(e => e.Ignore());
            // When mapping into an existing Date, entity fields outside these seven keep their
            // current values.
            this.CreateMap<Dtos.DateDto, Entities.Date>().ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id)).ForMember(e => e.End, opt => opt.MapFrom(src => src.End)).ForMember(e => e.InstructorId, opt => opt.MapFrom(src => src.InstructorId)).ForMember(e => e.MeetingTime, opt => opt.MapFrom(src => src.MeetingTime)).ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name)).ForMember(e => e.Start, opt => opt.MapFrom(src => src.Start)).ForMember(e => e.TicketId, opt => opt.MapFrom(src => src.TicketId)).ForAllOtherMembers(e => e.Ignore());
        }
    }
}
