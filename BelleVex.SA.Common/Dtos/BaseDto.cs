/*
 * Holds the string identifier for the DTOs that derive from it.
 */
namespace BelleVex.SA.Common.Dtos
{
    public class BaseDto
    {
        public string Id { get; set; }
    }
}
