/*
 * Converts between the Ticket entity and TicketDto in both directions, naming each copied member
 * and ignoring all others. Most members are copied by name. The entity's UUID serves as the DTO's
 * Id, and four integer flags become booleans and back. Client, Dates, Feedbacks and Levels are
 * passed to AutoMapper as whole values. If their types differ between entity and DTO, AutoMapper
 * needs maps for those types elsewhere in the same configuration.
 */
using AutoMapper;
using System.ComponentModel.DataAnnotations;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Common.Dtos;
using Newtonsoft.Json;


namespace BelleVex.SA.Common.Mapping
{
    /// <summary>
    /// Like the other mapping profiles, it only registers maps; conversions happen when a mapper
    /// built from a configuration that includes it is called.
    /// </summary>
    public class TicketMapping : AutoMapperProfile
    {
        /// <summary>
        /// Both maps are registered here, and their order does not matter because AutoMapper keys
        /// each map by its own source and destination types.
        /// </summary>
        public TicketMapping()
        {
            // The DTO's Id comes from UUID, not from TicketId, which is copied as a field of its
            // own. IsCancelled, IsGroup, IsMiddayCare and IsPrivate test for exactly 1, unlike the
            // > 0 checks in the other profiles, so a stored 2 or -1 reads as false. IsPayed is
            // copied as it is, without that conversion. Dates, Feedbacks and Levels are handed
            // over whole, and the map neither filters nor sorts them. Any TicketDto member not
            // named keeps its default or prior value.
            CreateMap<Ticket, TicketDto>()
            // property id
            .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
            // property client
            .ForMember(e => e.Client, 
                opt => opt.MapFrom(src => src.Client))
            // property created_at
            .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
            // property deleted_at
            .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
            // property updated_at
            .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
            // property customer_id
            .ForMember(e => e.CustomerId, opt => opt.MapFrom(src => src.CustomerId))
            // property customer_language
            .ForMember(e => e.CustomerLanguage, opt => opt.MapFrom(src => src.CustomerLanguage))
            // property customer_name
            .ForMember(e => e.CustomerName, opt => opt.MapFrom(src => src.CustomerName))
            // property dates
            .ForMember(e => e.Dates, opt => opt.MapFrom(src => src.Dates))
            // property duration
            .ForMember(e => e.Duration, opt => opt.MapFrom(src => src.Duration))
            // property endDate
            .ForMember(e => e.EndDate, opt => opt.MapFrom(src => src.EndDate))
            // property family_id
            .ForMember(e => e.FamilyId, opt => opt.MapFrom(src => src.FamilyId))
            // property feedback
            .ForMember(e => e.Feedbacks, opt => opt.MapFrom(src => src.Feedbacks))
            .ForMember(e => e.IsCancelled, 
                opt => opt.MapFrom(src => src.IsCancelled == 1))
            // property group
            .ForMember(e => e.IsGroup, 
                opt => opt.MapFrom(src => src.IsGroup == 1))
            .ForMember(e => e.IsMiddayCare, 
                opt => opt.MapFrom(src => src.IsMiddayCare == 1))
            .ForMember(e => e.IsPrivate, 
                opt => opt.MapFrom(src => src.IsPrivate == 1))
            // property item_group_id
            .ForMember(e => e.ItemGroupId, opt => opt.MapFrom(src => src.ItemGroupId))
            // property item_id
            .ForMember(e => e.ItemId, opt => opt.MapFrom(src => src.ItemId))
            // property level_code
            .ForMember(e => e.LevelCode, opt => opt.MapFrom(src => src.LevelCode))
            // property level
            .ForMember(e => e.Levels, opt => opt.MapFrom(src => src.Levels))
            // property meeting_point
            .ForMember(e => e.MeetingPoint, opt => opt.MapFrom(src => src.MeetingPoint))
            // property meeting_time_1
            .ForMember(e => e.MeetingTime1, opt => opt.MapFrom(src => src.MeetingTime1))
            // property meeting_time_2
            .ForMember(e => e.MeetingTime2, opt => opt.MapFrom(src => src.MeetingTime2))
            // property name
            .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
            // property ski_race
            .ForMember(e => e.SkiRace, opt => opt.MapFrom(src => src.SkiRace))
            // property start_date
            .ForMember(e => e.StartDate, opt => opt.MapFrom(src => src.StartDate))
            // property status
            .ForMember(e => e.Status, opt => opt.MapFrom(src => src.Status))
            // property ticket_id
            .ForMember(e => e.TicketId, opt => opt.MapFrom(src => src.TicketId))
            // property instructor_request_id
            .ForMember(e => e.InstructorRequestId, opt => opt.MapFrom(src => src.InstructorRequestId))
            // property is_payed
            .ForMember(e => e.IsPayed, opt => opt.MapFrom(src => src.IsPayed))
            // property notes_external
            .ForMember(e => e.NotesExternal, opt => opt.MapFrom(src => src.NotesExternal))
            // property pickup_location
            .ForMember(e => e.PickupLocation, opt => opt.MapFrom(src => src.PickupLocation))
            // property person_count
            .ForMember(e => e.PersonCount, opt => opt.MapFrom(src => src.PersonCount))
            .ForAllOtherMembers(e => e.Ignore())
            ;
            // The reverse map writes Id into UUID and writes the four flags as 1 or 0, so a stored
            // 2 that was read as false comes back as 0 after a round trip. IsPayed, TicketId, the
            // nested members and all three timestamps are copied straight from the DTO. Mapping
            // onto a loaded entity therefore overwrites them, including CreatedAt and DeletedAt,
            // while entity members not listed keep their current values.
            CreateMap<TicketDto, Ticket>()
            // property id
            .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
            // property client
            .ForMember(e => e.Client, 
                opt => opt.MapFrom(src => src.Client))
            // property created_at
            .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
            // property deleted_at
            .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
            // property updated_at
            .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
            // property customer_id
            .ForMember(e => e.CustomerId, opt => opt.MapFrom(src => src.CustomerId))
            // property customer_language
            .ForMember(e => e.CustomerLanguage, opt => opt.MapFrom(src => src.CustomerLanguage))
            // property customer_name
            .ForMember(e => e.CustomerName, opt => opt.MapFrom(src => src.CustomerName))
            // property dates
            .ForMember(e => e.Dates, opt => opt.MapFrom(src => src.Dates))
            // property duration
            .ForMember(e => e.Duration, opt => opt.MapFrom(src => src.Duration))
            // property endDate
            .ForMember(e => e.EndDate, opt => opt.MapFrom(src => src.EndDate))
            // property family_id
            .ForMember(e => e.FamilyId, opt => opt.MapFrom(src => src.FamilyId))
            // property feedback
            .ForMember(e => e.Feedbacks, opt => opt.MapFrom(src => src.Feedbacks))
            .ForMember(e => e.IsCancelled, 
                opt => opt.MapFrom(src => src.IsCancelled ? 1 : 0))
            // property group
            .ForMember(e => e.IsGroup, 
                opt => opt.MapFrom(src => src.IsGroup ? 1 : 0))
            .ForMember(e => e.IsMiddayCare, 
                opt => opt.MapFrom(src => src.IsMiddayCare ? 1 : 0))
            .ForMember(e => e.IsPrivate, 
                opt => opt.MapFrom(src => src.IsPrivate ? 1 : 0))
            // property item_group_id
            .ForMember(e => e.ItemGroupId, opt => opt.MapFrom(src => src.ItemGroupId))
            // property item_id
            .ForMember(e => e.ItemId, opt => opt.MapFrom(src => src.ItemId))
            // property level_code
            .ForMember(e => e.LevelCode, opt => opt.MapFrom(src => src.LevelCode))
            // property level
            .ForMember(e => e.Levels, opt => opt.MapFrom(src => src.Levels))
            // property meeting_point
            .ForMember(e => e.MeetingPoint, opt => opt.MapFrom(src => src.MeetingPoint))
            // property meeting_time_1
            .ForMember(e => e.MeetingTime1, opt => opt.MapFrom(src => src.MeetingTime1))
            // property meeting_time_2
            .ForMember(e => e.MeetingTime2, opt => opt.MapFrom(src => src.MeetingTime2))
            // property name
            .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
            // property ski_race
            .ForMember(e => e.SkiRace, opt => opt.MapFrom(src => src.SkiRace))
            // property start_date
            .ForMember(e => e.StartDate, opt => opt.MapFrom(src => src.StartDate))
            // property status
            .ForMember(e => e.Status, opt => opt.MapFrom(src => src.Status))
            // property ticket_id
            .ForMember(e => e.TicketId, opt => opt.MapFrom(src => src.TicketId))
            // property instructor_request_id
            .ForMember(e => e.InstructorRequestId, opt => opt.MapFrom(src => src.InstructorRequestId))
            // property is_payed
            .ForMember(e => e.IsPayed, opt => opt.MapFrom(src => src.IsPayed))
            // property notes_external
            .ForMember(e => e.NotesExternal, opt => opt.MapFrom(src => src.NotesExternal))
            // property pickup_location
            .ForMember(e => e.PickupLocation, opt => opt.MapFrom(src => src.PickupLocation))
            // property person_count
            .ForMember(e => e.PersonCount, opt => opt.MapFrom(src => src.PersonCount))
            .ForAllOtherMembers(e => e.Ignore())
            ;
        }
    }
}
