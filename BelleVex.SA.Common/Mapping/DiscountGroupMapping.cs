/*
 * Converts between DiscountGroup and DiscountGroupDto in both directions. Besides the usual 0/1
 * flag conversion, the key and two date members change names across the boundary. The excluded
 * price categories move between one comma-separated string on the entity and a sequence of strings
 * on the DTO. Members that are not listed are ignored in both directions.
 */
using AutoMapper;
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Common.Dtos;
using Newtonsoft.Json;


namespace BelleVex.SA.Common.Mapping
{
    public class DiscountGroupMapping : AutoMapperProfile
    {
        public DiscountGroupMapping()
        {
            // Active and SellBeforeStart treat any value above zero as true. The entity's
            // DiscountGroupId becomes the DTO's Id, and Expire and ValidThru land in ExpireDate
            // and ValidThruDate. ExcludedPriceCategories is split on commas with empty pieces
            // dropped, so "3,,7," gives "3" and "7", and an empty string gives no entries. Spaces
            // are not trimmed, so "3, 7" yields "3" and " 7".
            CreateMap<DiscountGroup, DiscountGroupDto>()
            // property active
            .ForMember(e => e.Active, 
                opt => opt.MapFrom(src => src.Active > 0))
            // property client_id
            .ForMember(e => e.ClientId, opt => opt.MapFrom(src => src.ClientId))
            // property article_group_id
            .ForMember(e => e.ArticleGroupId, opt => opt.MapFrom(src => src.ArticleGroupId))
            // property article_group_text
            .ForMember(e => e.ArticleGroupText, opt => opt.MapFrom(src => src.ArticleGroupText))
            // property salesprice
            .ForMember(e => e.SalesPrice, opt => opt.MapFrom(src => src.SalesPrice))
            // property discount
            .ForMember(e => e.Discount, opt => opt.MapFrom(src => src.Discount))
            // property expire
            .ForMember(e => e.ExpireDate, opt => opt.MapFrom(src => src.Expire))
            // property valid_thru
            .ForMember(e => e.ValidThruDate, opt => opt.MapFrom(src => src.ValidThru))
            .ForMember(e => e.Id, opt => opt.MapFrom(src => src.DiscountGroupId))
            .ForMember(e => e.SellBeforeStart, 
                opt => opt.MapFrom(src => src.SellBeforeStart > 0))
            .ForMember(e => e.ExcludedPriceCategories, opt => opt.MapFrom(src => 
                    src.ExcludedPriceCategories.Split(new char[]{ ',' }, StringSplitOptions.RemoveEmptyEntries)
                )
            )
            // property created_at
            .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
            // property deleted_at
            .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
            // property updated_at
            .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
            .ForAllOtherMembers(e => e.Ignore())
            ;
            // Reverses each rename, writing Id back to DiscountGroupId and the flags as 1 or 0.
            // string.Join rebuilds the category string with bare commas, so "3" and "7" become
            // "3,7" and an empty sequence becomes an empty string. After a round trip, "3,,7," is
            // therefore stored as "3,7".
            CreateMap<DiscountGroupDto, DiscountGroup>()
            // property active
            .ForMember(e => e.Active, 
                opt => opt.MapFrom(src => src.Active ? 1 : 0))
            // property client_id
            .ForMember(e => e.ClientId, opt => opt.MapFrom(src => src.ClientId))
            // property article_group_id
            .ForMember(e => e.ArticleGroupId, opt => opt.MapFrom(src => src.ArticleGroupId))
            // property article_group_text
            .ForMember(e => e.ArticleGroupText, opt => opt.MapFrom(src => src.ArticleGroupText))
            // property salesprice
            .ForMember(e => e.SalesPrice, opt => opt.MapFrom(src => src.SalesPrice))
            // property discount
            .ForMember(e => e.Discount, opt => opt.MapFrom(src => src.Discount))
            // property expire
            .ForMember(e => e.Expire, opt => opt.MapFrom(src => src.ExpireDate))
            // property valid_thru
            .ForMember(e => e.ValidThru, opt => opt.MapFrom(src => src.ValidThruDate))
            .ForMember(e => e.DiscountGroupId, opt => opt.MapFrom(src => src.Id))
            .ForMember(e => e.SellBeforeStart, 
                opt => opt.MapFrom(src => src.SellBeforeStart ? 1 : 0))
            .ForMember(e => e.ExcludedPriceCategories, opt => opt.MapFrom(
                    src => string.Join(',', src.ExcludedPriceCategories)
                )
            )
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
