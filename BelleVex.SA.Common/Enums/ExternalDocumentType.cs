/*
 * AllUsers is 0 and so the default; Staff is 1.
 */
namespace BelleVex.SA.Common.Enums;

public enum ExternalDocumentType
{
    AllUsers,
    Staff,
}
