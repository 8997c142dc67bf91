/*
 * Registers two-way AutoMapper maps between the SkiRace entity and SkiRaceDto. The entity's UUID
 * is paired with the DTO's Id, and thirteen members are copied under the same names in both
 * directions. Every other destination member is ignored.
 */
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Common.Mapping
{
	public class SkiRaceMapping : AutoMapperProfile
	{

		public SkiRaceMapping()
		{
			// The DTO's Id is filled from UUID. Because of ForAllOtherMembers Ignore, a newly
			// added DTO property keeps its default value until a ForMember line is added here, and
			// configuration validation will not report it as unmapped.
			CreateMap<SkiRace, SkiRaceDto>()
				.ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
				.ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
				.ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
				.ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
				.ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
				.ForMember(e => e.PrizeDate, opt => opt.MapFrom(src => src.PrizeDate))
				.ForMember(e => e.PrizePoint, opt => opt.MapFrom(src => src.PrizePoint))
				.ForMember(e => e.StartDate, opt => opt.MapFrom(src => src.StartDate))
				.ForMember(e => e.StartPoint, opt => opt.MapFrom(src => src.StartPoint))
				.ForMember(e => e.StartTime, opt => opt.MapFrom(src => src.StartTime))
				.ForMember(e => e.UserId, opt => opt.MapFrom(src => src.UserId))
				.ForMember(e => e.RaceId, opt => opt.MapFrom(src => src.RaceId))
				.ForMember(e => e.Summary, opt => opt.MapFrom(src => src.Summary))
				.ForAllOtherMembers(e => e.Ignore());

			// This mirrors the map above, writing Id back into UUID. Any member listed in only one
			// of the two maps is copied in one direction only.
			CreateMap<SkiRaceDto, SkiRace>()
				.ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
				.ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
				.ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
				.ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
				.ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
				.ForMember(e => e.PrizeDate, opt => opt.MapFrom(src => src.PrizeDate))
				.ForMember(e => e.PrizePoint, opt => opt.MapFrom(src => src.PrizePoint))
				.ForMember(e => e.StartDate, opt => opt.MapFrom(src => src.StartDate))
				.ForMember(e => e.StartPoint, opt => opt.MapFrom(src => src.StartPoint))
				.ForMember(e => e.StartTime, opt => opt.MapFrom(src => src.StartTime))
				.ForMember(e => e.UserId, opt => opt.MapFrom(src => src.UserId))
				.ForMember(e => e.RaceId, opt => opt.MapFrom(src => src.RaceId))
				.ForMember(e => e.Summary, opt => opt.MapFrom(src => src.Summary))
				.ForAllOtherMembers(e => e.Ignore()); ;
		}
	}

}
