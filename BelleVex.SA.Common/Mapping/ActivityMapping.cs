/*
 * Defines the two-way AutoMapper conversion between the Activity entity and ActivityDto. The
 * constructor registers one map in each direction, and both list the same fifteen members. The
 * identifier crosses between the entity's UUID and the DTO's Id, while the other members pass by
 * matching name. Every member outside the list is ignored, so a field added to either class is not
 * mapped until it is listed in both maps here.
 */
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;
using System;
using AutoMapper;

namespace BelleVex.SA.Common.Mapping
{
    /// <summary>
    /// Derives from AutoMapperProfile, which makes it an AutoMapper Profile whose maps come from
    /// the constructor below.
    /// </summary>
    public class ActivityMapping : AutoMapperProfile
    {
        /// <summary>
        /// The maps are registered once, when the profile is constructed, and AutoMapper reads them
        /// when a configuration is built from this profile.
        /// </summary>
        public ActivityMapping()
        {
            // Entity to DTO: the entity's UUID becomes the DTO's Id, and any DTO member not listed
            // keeps its default value.
            CreateMap<Activity, ActivityDto>()
                .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))

                .ForMember(e => e.Title, opt => opt.MapFrom(src => src.Title))
                .ForMember(e => e.Contact, opt => opt.MapFrom(src => src.Contact))
                .ForMember(e => e.UserId, opt => opt.MapFrom(src => src.UserId))
                .ForMember(e => e.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(e => e.EndDate, opt => opt.MapFrom(src => src.EndDate))
                .ForMember(e => e.Result, opt => opt.MapFrom(src => src.Result))
                .ForMember(e => e.StartDate, opt => opt.MapFrom(src => src.StartDate))
                .ForMember(e => e.Status, opt => opt.MapFrom(src => src.Status))
                .ForMember(e => e.Type, opt => opt.MapFrom(src => src.Type))
                .ForMember(e => e.IsCompleted, opt => opt.MapFrom(src => src.IsCompleted))

                .ForAllOtherMembers(e => e.Ignore());

            // DTO to entity: Id goes back to UUID, and when mapping onto an existing entity, any
            // member not listed keeps its current value.
            CreateMap<ActivityDto, Activity>()
                .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))

                .ForMember(e => e.Title, opt => opt.MapFrom(src => src.Title))
                .ForMember(e => e.Contact, opt => opt.MapFrom(src => src.Contact))
                .ForMember(e => e.UserId, opt => opt.MapFrom(src => src.UserId))
                .ForMember(e => e.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(e => e.EndDate, opt => opt.MapFrom(src => src.EndDate))
                .ForMember(e => e.Result, opt => opt.MapFrom(src => src.Result))
                .ForMember(e => e.StartDate, opt => opt.MapFrom(src => src.StartDate))
                .ForMember(e => e.Status, opt => opt.MapFrom(src => src.Status))
                .ForMember(e => e.Type, opt => opt.MapFrom(src => src.Type))
                .ForMember(e => e.IsCompleted, opt => opt.MapFrom(src => src.IsCompleted))

                .ForAllOtherMembers(e => e.Ignore());
        }
    }
}
