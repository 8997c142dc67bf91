/*
 * Maps Resource entities to ResourceDto and back, copying only Language, Text and Link in each
 * direction and ignoring every other destination member.
 */
using AutoMapper;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Common.Impl.Classes;

namespace BelleVex.SA.Common.Mapping
{
    public class ResourceMapping : AutoMapperProfile
    {
        public ResourceMapping() 
        {
            CreateMap<Resource, ResourceDto>()
                .ForMember(e => e.Language, opt => opt.MapFrom(src => src.Language))
                .ForMember(e => e.Text, opt => opt.MapFrom(src => src.Text))
                .ForMember(e => e.Link, opt => opt.MapFrom(src => src.Link))
                .ForAllOtherMembers(e => e.Ignore());

            // Since all other members are ignored, mapping a DTO onto an existing Resource changes
            // only these three fields and leaves the rest as they were.
            CreateMap<ResourceDto, Resource>()
                .ForMember(e => e.Language, opt => opt.MapFrom(src => src.Language))
                .ForMember(e => e.Text, opt => opt.MapFrom(src => src.Text))
                .ForMember(e => e.Link, opt => opt.MapFrom(src => src.Link))
                .ForAllOtherMembers(e => e.Ignore());
        }
    }
}
