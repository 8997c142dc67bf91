/*
 * Sets up two-way AutoMapper maps between the SkiRaceAttendee entity and SkiRaceAttendeeDto. The
 * entity's UUID travels as the DTO's Id and back. Every other listed member is copied to the
 * member of the same name, and anything not listed is ignored.
 */
using AutoMapper;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Common.Mapping
{
	/// <summary>
	/// Because of ForAllOtherMembers, a member added to either class is not copied until a
	/// ForMember line is added here. AutoMapper's configuration validation will not report it as
	/// unmapped, since ignored members count as configured.
	/// </summary>
	public class SkiRaceAttendeeMapping : AutoMapperProfile
	{
		public SkiRaceAttendeeMapping() : base()
		{
			// The DTO's Id is filled from the entity's UUID, not from a member named Id. Callers
			// therefore see the UUID as the attendee's identifier.
			CreateMap<SkiRaceAttendee, SkiRaceAttendeeDto>()
				.ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
				.ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
				.ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
				.ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
				.ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
				.ForMember(e => e.CustomerName, opt => opt.MapFrom(src => src.CustomerName))
				.ForMember(e => e.CustomerId, opt => opt.MapFrom(src => src.CustomerId))
				.ForMember(e => e.PenaltyTime, opt => opt.MapFrom(src => src.PenaltyTime))
				.ForMember(e => e.RaceId, opt => opt.MapFrom(src => src.RaceId))
				.ForMember(e => e.Rank, opt => opt.MapFrom(src => src.Rank))
				.ForMember(e => e.RankGroup, opt => opt.MapFrom(src => src.RankGroup))
				.ForMember(e => e.StartNumber, opt => opt.MapFrom(src => src.StartNumber))
				.ForMember(e => e.TicketId, opt => opt.MapFrom(src => src.TicketId))
				.ForMember(e => e.Time1, opt => opt.MapFrom(src => src.Time1))
				.ForMember(e => e.Time2, opt => opt.MapFrom(src => src.Time2))
				.ForMember(e => e.TotalTime, opt => opt.MapFrom(src => src.TotalTime))
				.ForMember(e => e.UserId, opt => opt.MapFrom(src => src.UserId))
				.ForAllOtherMembers(e => e.Ignore());

			// This member list mirrors the entity-to-DTO map, so a round trip keeps these fields,
			// and a change to one map should be made in the other. When mapping onto an existing
			// entity, ignored members keep their current values.
			CreateMap<SkiRaceAttendeeDto, SkiRaceAttendee>()
				.ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
				.ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
				.ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
				.ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
				.ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
				.ForMember(e => e.CustomerName, opt => opt.MapFrom(src => src.CustomerName))
				.ForMember(e => e.CustomerId, opt => opt.MapFrom(src => src.CustomerId))
				.ForMember(e => e.PenaltyTime, opt => opt.MapFrom(src => src.PenaltyTime))
				.ForMember(e => e.RaceId, opt => opt.MapFrom(src => src.RaceId))
				.ForMember(e => e.Rank, opt => opt.MapFrom(src => src.Rank))
				.ForMember(e => e.RankGroup, opt => opt.MapFrom(src => src.RankGroup))
				.ForMember(e => e.StartNumber, opt => opt.MapFrom(src => src.StartNumber))
				.ForMember(e => e.TicketId, opt => opt.MapFrom(src => src.TicketId))
				.ForMember(e => e.Time1, opt => opt.MapFrom(src => src.Time1))
				.ForMember(e => e.Time2, opt => opt.MapFrom(src => src.Time2))
				.ForMember(e => e.TotalTime, opt => opt.MapFrom(src => src.TotalTime))
				.ForMember(e => e.UserId, opt => opt.MapFrom(src => src.UserId))
				.ForAllOtherMembers(e => e.Ignore());
		}
	}
}
