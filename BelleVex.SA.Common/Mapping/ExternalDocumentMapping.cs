/*
 * Converts external document records in both directions between the ExternalDocument entity and
 * ExternalDocumentDto using AutoMapper. The entity's UUID is exposed as the DTO's Id and written
 * back from it, and the other listed fields are copied by the same name. Every member not listed
 * is ignored, so both maps must be kept in step when a field is added.
 */
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Common.Mapping
{
    public class ExternalDocumentMapping : AutoMapperProfile
    {
        public ExternalDocumentMapping() : base()
        {
            // Only the listed DTO members are filled, and Id comes from UUID; a new DTO property
            // stays at its default until a ForMember line is added here.
            CreateMap<ExternalDocument, ExternalDocumentDto>()
            
            .ForMember(e => e.Id, opt => opt.MapFrom(src => src.UUID))
            .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
            .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
            .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
            .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
            .ForMember(e => e.Title, opt => opt.MapFrom(src => src.Title))
            .ForMember(e => e.Description, opt => opt.MapFrom(src => src.Description))
            .ForMember(e => e.DocumentUrl, opt => opt.MapFrom(src => src.DocumentUrl))
            .ForMember(e => e.DocumentType, opt => opt.MapFrom(src => src.DocumentType))
            .ForAllOtherMembers(e => e.Ignore());

            // This mirrors the first map, writing Id back into UUID; entity members not listed are
            // not set by the mapper.
            CreateMap<ExternalDocumentDto, ExternalDocument>()
                .ForMember(e => e.UUID, opt => opt.MapFrom(src => src.Id))
                .ForMember(e => e.Client, opt => opt.MapFrom(src => src.Client))
                .ForMember(e => e.CreatedAt, opt => opt.MapFrom(src => src.CreatedAt))
                .ForMember(e => e.DeletedAt, opt => opt.MapFrom(src => src.DeletedAt))
                .ForMember(e => e.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedAt))
                .ForMember(e => e.Title, opt => opt.MapFrom(src => src.Title))
                .ForMember(e => e.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(e => e.DocumentUrl, opt => opt.MapFrom(src => src.DocumentUrl))
                .ForMember(e => e.DocumentType, opt => opt.MapFrom(src => src.DocumentType))
                .ForAllOtherMembers(e => e.Ignore());
        }

        
    }
}
