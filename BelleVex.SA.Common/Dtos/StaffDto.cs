/*
 * Carries a staff member with the same fields as the Staff entity. It has no derived Name, and
 * StaffNr stays a nullable double as it is there.
 */
namespace BelleVex.SA.Common.Dtos;

/// <summary>
/// A staff member as the server sends it.
/// </summary>
public class StaffDto : MainDto
{
    public double? StaffNr { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string TitlePrefix { get; set; }
    public string TitleSuffix { get; set; }
    public string Phone { get; set; }
    public string Function { get; set; }
    public string Email { get; set; }
    public string ImageUrl { get; set; }
    public string Mobile { get; set; }
    public string StaffType { get; set; }
    public string TimeRecordingMessage { get; set; }
}
