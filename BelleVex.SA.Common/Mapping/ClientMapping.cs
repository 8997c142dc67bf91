/*
 * Defines AutoMapper maps in both directions between the Client entity and ClientDto. Each map
 * copies the same fifteen members by name and ignores every other destination member. Both maps
 * are registered in the constructor of a class that derives from AutoMapperProfile.
 */
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Common.Mapping
{
    public class ClientMapping : AutoMapperProfile
    {
        /// <summary>
        /// Both maps are registered when this profile is constructed, so they only take effect in a
        /// mapper configuration that includes this profile.
        /// </summary>
        public ClientMapping()
        {
            // This is the entity-to-DTO direction. Because ForAllOtherMembers ignores anything not
            // listed, a property newly added to ClientDto stays unset until a matching ForMember
            // line is added here.
            CreateMap<Client, ClientDto>()
               .ForMember(e => e.Id, opt => opt.MapFrom(src => src.Id))
               .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
               .ForMember(e => e.WebDirectUrl, opt => opt.MapFrom(src => src.WebDirectUrl))
               .ForMember(e => e.Logo, opt => opt.MapFrom(src => src.Logo))
               .ForMember(e => e.Title, opt => opt.MapFrom(src => src.Title))
               .ForMember(e => e.Phone, opt => opt.MapFrom(src => src.Phone))
               .ForMember(e => e.Gdpr1, opt => opt.MapFrom(src => src.Gdpr1))
                .ForMember(e => e.Gdpr2, opt => opt.MapFrom(src => src.Gdpr2))
               .ForMember(e => e.Gdpr3, opt => opt.MapFrom(src => src.Gdpr3))
               .ForMember(e => e.Gdpr4, opt => opt.MapFrom(src => src.Gdpr4))
               .ForMember(e => e.Gdpr5, opt => opt.MapFrom(src => src.Gdpr5))
               .ForMember(e => e.NewBooking, opt => opt.MapFrom(src => src.NewBooking))
               .ForMember(e => e.ExtendTicket, opt => opt.MapFrom(src => src.ExtendTicket))
               .ForMember(e => e.GdprLinks, opt => opt.MapFrom(src => src.GdprLinks))
               .ForMember(e => e.NavLinks, opt => opt.MapFrom(src => src.NavLinks))
               .ForAllOtherMembers(e => e.Ignore());

            // This is the DTO-to-entity direction, and it lists the same fifteen members. Unlisted
            // Client members keep their defaults on a newly created entity. When mapping onto an
            // existing entity, those members keep their current values, so the DTO cannot
            // overwrite them.
            CreateMap<ClientDto, Client>()
               .ForMember(e => e.Id, opt => opt.MapFrom(src => src.Id))
               .ForMember(e => e.Name, opt => opt.MapFrom(src => src.Name))
               .ForMember(e => e.WebDirectUrl, opt => opt.MapFrom(src => src.WebDirectUrl))
               .ForMember(e => e.Logo, opt => opt.MapFrom(src => src.Logo))
               .ForMember(e => e.Title, opt => opt.MapFrom(src => src.Title))
               .ForMember(e => e.Phone, opt => opt.MapFrom(src => src.Phone))
               .ForMember(e => e.Gdpr1, opt => opt.MapFrom(src => src.Gdpr1))
                .ForMember(e => e.Gdpr2, opt => opt.MapFrom(src => src.Gdpr2))
               .ForMember(e => e.Gdpr3, opt => opt.MapFrom(src => src.Gdpr3))
               .ForMember(e => e.Gdpr4, opt => opt.MapFrom(src => src.Gdpr4))
               .ForMember(e => e.Gdpr5, opt => opt.MapFrom(src => src.Gdpr5))
               .ForMember(e => e.NewBooking, opt => opt.MapFrom(src => src.NewBooking))
               .ForMember(e => e.ExtendTicket, opt => opt.MapFrom(src => src.ExtendTicket))
               .ForMember(e => e.GdprLinks, opt => opt.MapFrom(src => src.GdprLinks))
               .ForMember(e => e.NavLinks, opt => opt.MapFrom(src => src.NavLinks))
               .ForAllOtherMembers(e => e.Ignore());
        }
    }
}
