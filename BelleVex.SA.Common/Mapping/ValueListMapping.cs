/*
 * Defines two-way AutoMapper conversions between the ValueList entity and ValueListDto, copying
 * the same fourteen members in each direction. The only renamed pair is the entity's UUID, which
 * appears as Id on the DTO.
 */
using AutoMapper;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Common.Mapping;

public class ValueListMapping : AutoMapperProfile
{
    /// <summary>
    /// Both maps are registered in the constructor, so they exist as soon as AutoMapper builds its
    /// configuration from this profile.
    /// </summary>
    public ValueListMapping()
    {
        // Entity to DTO: UUID becomes Id. ForAllOtherMembers ignores every member not listed, so a
        // property added to both classes stays unset on the DTO until a ForMember line is added
        // here, and configuration validation will not report it.
        CreateMap<ValueList, ValueListDto>()
            .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
            .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
            .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
            .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
            .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
            .ForMember(e => e.FlagMealRestaurant, opt => opt.MapFrom(src => src.FlagMealRestaurant))
            .ForMember(e => e.FlagMealTime, opt => opt.MapFrom(src => src.FlagMealTime))
            .ForMember(e => e.FlagLevel, opt => opt.MapFrom(src => src.FlagLevel))
            .ForMember(e => e.FlagMeetingPoint, opt => opt.MapFrom(src => src.FlagMeetingPoint))
            .ForMember(e => e.MealRestaurant, opt => opt.MapFrom(src => src.MealRestaurant))
            .ForMember(e => e.MealTime, opt => opt.MapFrom(src => src.MealTime))
            .ForMember(e => e.Level, opt => opt.MapFrom(src => src.Level))
            .ForMember(e => e.LevelAbbreviation, opt => opt.MapFrom(src => src.LevelAbbreviation))
            .ForMember(e => e.MeetingPoint, opt => opt.MapFrom(src => src.MeetingPoint))
            .ForAllOtherMembers(e => e.Ignore());
        // DTO to entity mirrors the map above, with Id written back to UUID, so both lists must be
        // kept in step. When mapping onto an existing entity, ignored members keep their current
        // values; on a new entity they stay at their defaults.
        CreateMap<ValueListDto, ValueList>()
            .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
            .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
            .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
            .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
            .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
            .ForMember(e => e.FlagMealRestaurant, opt => opt.MapFrom(src => src.FlagMealRestaurant))
            .ForMember(e => e.FlagMealTime, opt => opt.MapFrom(src => src.FlagMealTime))
            .ForMember(e => e.FlagLevel, opt => opt.MapFrom(src => src.FlagLevel))
            .ForMember(e => e.FlagMeetingPoint, opt => opt.MapFrom(src => src.FlagMeetingPoint))
            .ForMember(e => e.MealRestaurant, opt => opt.MapFrom(src => src.MealRestaurant))
            .ForMember(e => e.MealTime, opt => opt.MapFrom(src => src.MealTime))
            .ForMember(e => e.Level, opt => opt.MapFrom(src => src.Level))
            .ForMember(e => e.LevelAbbreviation, opt => opt.MapFrom(src => src.LevelAbbreviation))
            .ForMember(e => e.MeetingPoint, opt => opt.MapFrom(src => src.MeetingPoint))
            .ForAllOtherMembers(e => e.Ignore());
    }
}
