/*
 * Converts ski race client app records between the entity and its DTO in both directions, with
 * AutoMapper taking these rules from the profile once it is registered. Each direction copies one
 * fixed list of members by name, pairs the entity's UUID with the DTO's Id, and ignores every
 * other destination member, so the two lists must be kept in step by hand.
 */
using AutoMapper;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Common.Mapping
{
    /// <summary>
    /// All work happens in the constructor, so both maps exist as soon as an instance of this
    /// profile is created.
    /// </summary>
    public class SkiRaceClientAppMapping : AutoMapperProfile
    {
        public SkiRaceClientAppMapping() : base()
        {
            // Entity to DTO: the DTO's Id takes the entity's UUID. Any DTO member not named here
            // is skipped and keeps its default, so a member newly added to the DTO stays empty
            // until a ForMember line is added for it.
            CreateMap<SkiRaceClientApp, SkiRaceClientAppDto>()
                .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.CustomerName, opt => opt.MapFrom(src => src.CustomerName))
                .ForMember(e => e.PenaltyTime, opt => opt.MapFrom(src => src.PenaltyTime))
                .ForMember(e => e.PrizeDate, opt => opt.MapFrom(src => src.PrizeDate))
                .ForMember(e => e.PrizePoint, opt => opt.MapFrom(src => src.PrizePoint))
                .ForMember(e => e.Rank, opt => opt.MapFrom(src => src.Rank))
                .ForMember(e => e.RankGroup, opt => opt.MapFrom(src => src.RankGroup))
                .ForMember(e => e.StartDate, opt => opt.MapFrom(src => src.StartDate))
                .ForMember(e => e.StartNumber, opt => opt.MapFrom(src => src.StartNumber))
                .ForMember(e => e.StartPoint, opt => opt.MapFrom(src => src.StartPoint))
                .ForMember(e => e.TicketId, opt => opt.MapFrom(src => src.TicketId))
                .ForMember(e => e.Time1, opt => opt.MapFrom(src => src.Time1))
                .ForMember(e => e.Time2, opt => opt.MapFrom(src => src.Time2))
                .ForMember(e => e.TotalTime, opt => opt.MapFrom(src => src.TotalTime))
                .ForAllOtherMembers(e => e.Ignore());
                
            // DTO to entity: the reverse list, with Id written back to UUID and the timestamps
            // taken from the DTO as given. Unlisted entity members are ignored, so when mapping
            // onto an existing entity instance they keep their current values instead of being
            // reset.
            CreateMap<SkiRaceClientAppDto, SkiRaceClientApp>()
	            .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
	            .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
	            .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
	            .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
	            .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
	            .ForMember(e => e.CustomerName, opt => opt.MapFrom(src => src.CustomerName))
	            .ForMember(e => e.PenaltyTime, opt => opt.MapFrom(src => src.PenaltyTime))
	            .ForMember(e => e.PrizeDate, opt => opt.MapFrom(src => src.PrizeDate))
	            .ForMember(e => e.PrizePoint, opt => opt.MapFrom(src => src.PrizePoint))
	            .ForMember(e => e.Rank, opt => opt.MapFrom(src => src.Rank))
	            .ForMember(e => e.RankGroup, opt => opt.MapFrom(src => src.RankGroup))
	            .ForMember(e => e.StartDate, opt => opt.MapFrom(src => src.StartDate))
	            .ForMember(e => e.StartNumber, opt => opt.MapFrom(src => src.StartNumber))
	            .ForMember(e => e.StartPoint, opt => opt.MapFrom(src => src.StartPoint))
	            .ForMember(e => e.TicketId, opt => opt.MapFrom(src => src.TicketId))
	            .ForMember(e => e.Time1, opt => opt.MapFrom(src => src.Time1))
	            .ForMember(e => e.Time2, opt => opt.MapFrom(src => src.Time2))
	            .ForMember(e => e.TotalTime, opt => opt.MapFrom(src => src.TotalTime))
	            .ForAllOtherMembers(e => e.Ignore());
        }
	}
}
