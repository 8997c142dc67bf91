/*
 * Describes a linked document by title, description and URL, with DocumentType choosing between
 * AllUsers and Staff.
 */
namespace BelleVex.SA.Common.Dtos;

using BelleVex.SA.Common.Enums;

public class ExternalDocumentDto : MainDto
{
    public string Title { get; set; }
    public string Description { get; set; }
    public ExternalDocumentType DocumentType { get; set; }
    public string DocumentUrl { get; set; }
}
