/*
 * Registers AutoMapper maps in both directions between the TeamNotification entity and
 * TeamNotificationDto. The entity's UUID is carried as the DTO's Id and back again, and the other
 * listed members copy across under the same name. Any member not listed is ignored, so a property
 * added to either type stays unmapped until it is listed in both maps here.
 */
using AutoMapper;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Common.Mapping
{
    /// <summary>
    /// TeamNotification Mapping
    /// </summary>
    public class TeamNotificationMapping : AutoMapperProfile
    {
        public TeamNotificationMapping()
        {
            // Entity to DTO: for example, an entity whose UUID is X yields a DTO whose Id is X.
            // DTO members left out of this list keep their default values, and configuration
            // validation does not report them.
            CreateMap<TeamNotification, TeamNotificationDto>()
                .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.Answer, opt => opt.MapFrom(src => src.Answer))
                .ForMember(e => e.Message, opt => opt.MapFrom(src => src.Message))
                .ForMember(e => e.IsSms, opt => opt.MapFrom(src => src.IsSms))
                .ForMember(e => e.IsPush, opt => opt.MapFrom(src => src.IsPush))
                .ForMember(e => e.Status, opt => opt.MapFrom(src => src.Status))
                .ForMember(e => e.SenderId, opt => opt.MapFrom(src => src.SenderId))
                .ForMember(e => e.ReceiverId, opt => opt.MapFrom(src => src.ReceiverId))
                .ForAllOtherMembers(e => e.Ignore());

            // DTO to entity: Id fills UUID. Unlisted entity members are left at their defaults on
            // a new entity and are left unchanged when mapping onto an existing one.
            CreateMap<TeamNotificationDto, TeamNotification>()
                .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.Answer, opt => opt.MapFrom(src => src.Answer))
                .ForMember(e => e.Message, opt => opt.MapFrom(src => src.Message))
                .ForMember(e => e.IsSms, opt => opt.MapFrom(src => src.IsSms))
                .ForMember(e => e.IsPush, opt => opt.MapFrom(src => src.IsPush))
                .ForMember(e => e.Status, opt => opt.MapFrom(src => src.Status))
                .ForMember(e => e.SenderId, opt => opt.MapFrom(src => src.SenderId))
                .ForMember(e => e.ReceiverId, opt => opt.MapFrom(src => src.ReceiverId))
                .ForAllOtherMembers(e => e.Ignore());
        }
    }
}
