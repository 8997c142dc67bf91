/*
 * Carries an announcement's values. IsPrivate and Localized are bools here, while the Annoncement
 * entity stores them as numbers where above 0 means set.
 */
namespace BelleVex.SA.Common.Dtos;

/// <summary>
/// An announcement.
/// </summary>
public class AnnoncementDto : MainDto
{
    public string Name { get; set; }
    public string Title { get; set; }
    public string ShortDescription { get; set; }
    public string Description { get; set; }
    public string MediaId { get; set; }
    public bool IsPrivate { get; set; }
    public bool Localized { get; set; }
    public double? Rows { get; set; }
    public string ClubId { get; set; }
}
