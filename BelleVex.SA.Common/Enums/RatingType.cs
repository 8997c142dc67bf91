/*
 * The byte values are explicit and not consecutive, so any cast depends on these exact numbers.
 */
namespace BelleVex.SA.Common.Enums;

public enum RatingType : byte
{
    None = 0,
    Smiley = 2,
    Stars = 5,
}
