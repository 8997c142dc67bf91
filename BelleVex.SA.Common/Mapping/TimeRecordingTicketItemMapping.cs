/*
 * Defines two-way AutoMapper maps between the ticket item entity and its DTO, converting a few
 * fields on the way. The same fields are listed in both directions, so a round trip keeps each
 * listed field. Fields needing conversion are the ticket number (number to text) and the approval
 * flag (integer to boolean). Only the listed members are mapped.
 */
using System;
using AutoMapper;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Common.Mapping
{
    public class TimeRecordingTicketItemMapping : AutoMapperProfile
    {
        public TimeRecordingTicketItemMapping()
        {
            // Maps entity to DTO. Id comes from UUID. A ticket number with no value becomes "",
            // otherwise its ToString text. IsApproved is true only when the stored value is
            // exactly 1, so 2 or -1 read as false.
            this.CreateMap<TimeRecordingTicketItem, TimeRecordingTicketItemDto>()
                .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e =>  e.TicketNumber, opt => opt.MapFrom(src => src.TicketNumber.HasValue ? src.TicketNumber.ToString() : ""))
                .ForMember(e =>  e.IsApproved, opt => opt.MapFrom(src => src.IsApproved == 1))
                .ForMember(e =>  e.State, opt => opt.MapFrom(src => src.State))
                .ForMember(e =>  e.CustomerName, opt => opt.MapFrom(src => src.CustomerName))
                .ForMember(e =>  e.TimeRecordingId, opt => opt.MapFrom(src => src.TimeRecordingId))
                .ForMember(e =>  e.UserId, opt => opt.MapFrom(src => src.UserId))
                .ForMember(e =>  e.TicketMissing, opt => opt.MapFrom(src => src.TicketMissing))
                .ForMember(e =>  e.TicketType, opt => opt.MapFrom(src => src.TicketType))
                .ForMember(e =>  e.Notes, opt => opt.MapFrom(src => src.Notes))
                .ForMember(e =>  e.TicketValidFrom, opt => opt.MapFrom(src => src.TicketValidFrom))
                .ForMember(e =>  e.TicketValidUntil, opt => opt.MapFrom(src => src.TicketValidUntil))
                .ForAllOtherMembers(e => e.Ignore());

            // Maps DTO to entity, reversing the conversions above. Double.Parse uses the current
            // culture and throws on text that is not a number. A null or empty ticket number
            // becomes 0, not an empty value, so "" maps back to 0. True becomes 1 and false
            // becomes 0.
            this.CreateMap<TimeRecordingTicketItemDto, TimeRecordingTicketItem>()
                .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e =>  e.TicketNumber, opt => opt.MapFrom(src => !string.IsNullOrEmpty(src.TicketNumber) ? Double.Parse(src.TicketNumber) : 0d))
                .ForMember(e =>  e.IsApproved, opt => opt.MapFrom(src => src.IsApproved ? 1 : 0))
                .ForMember(e =>  e.State, opt => opt.MapFrom(src => src.State))
                .ForMember(e =>  e.CustomerName, opt => opt.MapFrom(src => src.CustomerName))
                .ForMember(e =>  e.TimeRecordingId, opt => opt.MapFrom(src => src.TimeRecordingId))
                .ForMember(e =>  e.UserId, opt => opt.MapFrom(src => src.UserId))
                .ForMember(e =>  e.TicketMissing, opt => opt.MapFrom(src => src.TicketMissing))
                .ForMember(e =>  e.TicketType, opt => opt.MapFrom(src => src.TicketType))
                .ForMember(e =>  e.Notes, opt => opt.MapFrom(src => src.Notes))
                .ForMember(e =>  e.TicketValidFrom, opt => opt.MapFrom(src => src.TicketValidFrom))
                .ForMember(e =>  e.TicketValidUntil, opt => opt.MapFrom(src => src.TicketValidUntil))
                .ForAllOtherMembers(e => e.Ignore());
        }
    }
}
