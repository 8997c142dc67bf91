/*
 * Converts between the TimeRecording entity and TimeRecordingDto in both directions through two
 * AutoMapper maps that the profile's constructor registers. Each map lists its members one by one
 * and ignores all others. Along the way the entity's UUID becomes the DTO's Id, the integer
 * Completed flag becomes a bool, and a missing Date or missing hours get defaults when read into
 * the DTO.
 */
using AutoMapper;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;
using System;

namespace BelleVex.SA.Common.Mapping
{
    public class TimeRecordingMapping : AutoMapperProfile
    {
        /// <summary>
        /// Both maps must be created here in the constructor, because AutoMapper reads a profile's
        /// maps when the profile is added to its configuration.
        /// </summary>
        public TimeRecordingMapping() : base()
        {
            // Completed is true only when the stored value is exactly 1, so a stored 2 reads as
            // false. A null Date takes the local DateTime.Now at mapping time, so two reads of the
            // same record can differ. Null TargetHours or TotalHours read as 0. Because of
            // ForAllOtherMembers, a property added to either type stays at its default until it is
            // listed here.
            CreateMap<TimeRecording, TimeRecordingDto>()
                .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.Completed, opt => opt.MapFrom(src => src.Completed == 1))
                .ForMember(e => e.Date, opt => opt.MapFrom(src => src.Date ?? DateTime.Now))
                .ForMember(e => e.MealsTotal, opt => opt.MapFrom(src => src.MealsTotal))
                .ForMember(e => e.MealsGlutenfree, opt => opt.MapFrom(src => src.MealsGlutenfree))
                .ForMember(e => e.MealsLactosefree, opt => opt.MapFrom(src => src.MealsLactosefree))
                .ForMember(e => e.MealsVegetarian, opt => opt.MapFrom(src => src.MealsVegetarian))
                .ForMember(e => e.MealsRestaurant, opt => opt.MapFrom(src => src.MealsRestaurant))
                .ForMember(e => e.MealsTime, opt => opt.MapFrom(src => src.MealsTime))
                .ForMember(e => e.MealsNotes, opt => opt.MapFrom(src => src.MealsNotes))
                .ForMember(e => e.TargetHours, opt => opt.MapFrom(src => src.TargetHours ?? 0))
                .ForMember(e => e.TotalHours, opt => opt.MapFrom(src => src.TotalHours ?? 0))
                .ForMember(e => e.UserId, opt => opt.MapFrom(src => src.UserId))
                .ForMember(e => e.PersonsNextDay, opt => opt.MapFrom(src => src.PersonsNextDay))
                .ForMember(e => e.PersonsNextDayManual, opt => opt.MapFrom(src => src.PersonsNextDayManual))
                .ForMember(e => e.MealTicketsTotal, opt => opt.MapFrom(src => src.MealTicketsTotal))
                .ForMember(e => e.MealTicketsReported, opt => opt.MapFrom(src => src.MealTicketsReported))
                .ForAllOtherMembers(e => e.Ignore())
                ;
            // Completed is written back as 1 or 0, and Id goes to UUID. A record first read with
            // null hours or a null Date holds 0 or the mapping time in the DTO. Mapping that DTO
            // back stores those values, not the original nulls.
            CreateMap<TimeRecordingDto, TimeRecording>()
                .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.Completed, opt => opt.MapFrom(src => src.Completed ? 1 : 0))
                .ForMember(e => e.Date, opt => opt.MapFrom(src => src.Date))
                .ForMember(e => e.MealsTotal, opt => opt.MapFrom(src => src.MealsTotal))
                .ForMember(e => e.MealsGlutenfree, opt => opt.MapFrom(src => src.MealsGlutenfree))
                .ForMember(e => e.MealsLactosefree, opt => opt.MapFrom(src => src.MealsLactosefree))
                .ForMember(e => e.MealsVegetarian, opt => opt.MapFrom(src => src.MealsVegetarian))
                .ForMember(e => e.MealsRestaurant, opt => opt.MapFrom(src => src.MealsRestaurant))
                .ForMember(e => e.MealsTime, opt => opt.MapFrom(src => src.MealsTime))
                .ForMember(e => e.MealsNotes, opt => opt.MapFrom(src => src.MealsNotes))
                .ForMember(e => e.TargetHours, opt => opt.MapFrom(src => src.TargetHours))
                .ForMember(e => e.TotalHours, opt => opt.MapFrom(src => src.TotalHours))
                .ForMember(e => e.UserId, opt => opt.MapFrom(src => src.UserId))
                .ForMember(e => e.PersonsNextDay, opt => opt.MapFrom(src => src.PersonsNextDay))
                .ForMember(e => e.PersonsNextDayManual, opt => opt.MapFrom(src => src.PersonsNextDayManual))
                .ForMember(e => e.MealTicketsTotal, opt => opt.MapFrom(src => src.MealTicketsTotal))
                .ForMember(e => e.MealTicketsReported, opt => opt.MapFrom(src => src.MealTicketsReported))
                .ForAllOtherMembers(e => e.Ignore())
                ;
        }
    }
}
