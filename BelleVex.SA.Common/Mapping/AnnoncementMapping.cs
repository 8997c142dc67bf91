/*
 * Converts between the Annoncement entity and AnnoncementDto in both directions, with one
 * AutoMapper map per direction registered in the profile's constructor. Each map names every
 * member it copies and ignores the rest. The integer IsPrivate and Localized columns become
 * booleans on the way to the DTO and become 1 or 0 on the way back.
 */
using AutoMapper;
using System.ComponentModel.DataAnnotations;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Common.Dtos;
using Newtonsoft.Json;


namespace BelleVex.SA.Common.Mapping
{
    /// <summary>
    /// Its maps take effect only once this profile is added to the mapper configuration that
    /// performs the conversions.
    /// </summary>
    public class AnnoncementMapping : AutoMapperProfile
    {
        public AnnoncementMapping()
        {
            // IsPrivate and Localized read any value above zero as true, so 0 and negatives become
            // false. A stored 2 gives true and comes back as 1 through the reverse map.
            // ForAllOtherMembers leaves every unlisted DTO member alone: it keeps its default on a
            // new object, or its prior value when mapping onto an existing one.
            CreateMap<Annoncement, AnnoncementDto>()
            // property name
            .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
            // property title
            .ForMember(e => e.Title, opt => opt.MapFrom(src => src.Title))
            // property short_description
            .ForMember(e => e.ShortDescription, opt => opt.MapFrom(src => src.ShortDescription))
            // property description
            .ForMember(e => e.Description, opt => opt.MapFrom(src => src.Description))
            // property image
            .ForMember(e => e.MediaId, opt => opt.MapFrom(src => src.MediaId))
            // property is_private
            .ForMember(e => e.IsPrivate, 
                opt => opt.MapFrom(src => src.IsPrivate > 0))
            // property localized
            .ForMember(e => e.Localized, 
                opt => opt.MapFrom(src => src.Localized > 0))
            // property rows
            .ForMember(e => e.Rows, opt => opt.MapFrom(src => src.Rows))
            .ForMember(e => e.ClubId, opt => opt.MapFrom(src => src.ClubId))
            // property created_at
            .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
            // property deleted_at
            .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
            // property updated_at
            .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
            .ForAllOtherMembers(e => e.Ignore())
            ;
            // Mirrors the map above and writes the booleans as 1 or 0. The timestamps are copied
            // from the DTO too, so mapping a DTO onto a loaded entity replaces CreatedAt,
            // DeletedAt and UpdatedAt with whatever the DTO holds.
            CreateMap<AnnoncementDto, Annoncement>()
            // property name
            .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
            // property title
            .ForMember(e => e.Title, opt => opt.MapFrom(src => src.Title))
            // property short_description
            .ForMember(e => e.ShortDescription, opt => opt.MapFrom(src => src.ShortDescription))
            // property description
            .ForMember(e => e.Description, opt => opt.MapFrom(src => src.Description))
            // property image
            .ForMember(e => e.MediaId, opt => opt.MapFrom(src => src.MediaId))
            // property is_private
            .ForMember(e => e.IsPrivate, 
                opt => opt.MapFrom(src => src.IsPrivate ? 1 : 0))
            // property localized
            .ForMember(e => e.Localized, 
                opt => opt.MapFrom(src => src.Localized ? 1 : 0))
            // property rows
            .ForMember(e => e.Rows, opt => opt.MapFrom(src => src.Rows))
            .ForMember(e => e.ClubId, opt => opt.MapFrom(src => src.ClubId))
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
