/*
 * One text entry with its language and an optional link; no base class.
 */
namespace BelleVex.SA.Common.Dtos;

public class ResourceDto
{
    public string Language { get; set; }
    public string Text { get; set; }
    public string Link { get; set; }
}
