/*
 * Converts between Currency and CurrencyDto in both directions with the same explicit,
 * ignore-the-rest pattern, turning the integer HasCents column into a boolean and back.
 */
using AutoMapper;
using System.ComponentModel.DataAnnotations;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Common.Dtos;
using Newtonsoft.Json;


namespace BelleVex.SA.Common.Mapping
{
    public class CurrencyMapping : AutoMapperProfile
    {
        public CurrencyMapping()
        {
            // HasCents > 0 makes 1 or 5 true and makes 0 false. USDExchangeRatio is copied
            // unchanged, with no rounding or conversion.
            CreateMap<Currency, CurrencyDto>()
            // property name
            .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
            // property usd_exchange_rate
            .ForMember(e => e.USDExchangeRatio, opt => opt.MapFrom(src => src.USDExchangeRatio))
            // property has_cents
            .ForMember(e => e.HasCents, 
                opt => opt.MapFrom(src => src.HasCents > 0))
            // property created_at
            .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
            // property deleted_at
            .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
            // property updated_at
            .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
            .ForAllOtherMembers(e => e.Ignore())
            ;
            // HasCents is written as exactly 1 or 0, so a stored 5 that was read as true is saved
            // back as 1. Entity members not listed keep their existing values, and the timestamps
            // are taken from the DTO.
            CreateMap<CurrencyDto, Currency>()
            // property name
            .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
            // property usd_exchange_rate
            .ForMember(e => e.USDExchangeRatio, opt => opt.MapFrom(src => src.USDExchangeRatio))
            // property has_cents
            .ForMember(e => e.HasCents, 
                opt => opt.MapFrom(src => src.HasCents ? 1 : 0))
            // property created_at
            .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
            // property deleted_at
            .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
            // property updated_at
            .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
            .ForAllOtherMembers(e => e.Ignore())
            ;
        }
    }
}
