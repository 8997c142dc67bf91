/*
 * DE is 0, so an unset LanguageType reads as DE, not as None, which is 2.
 */
namespace BelleVex.SA.Common.Enums;

public enum LanguageType
{
    DE,
    EN,

    None,
}
