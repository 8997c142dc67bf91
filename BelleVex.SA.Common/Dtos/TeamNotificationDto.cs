namespace BelleVex.SA.Common.Dtos;

/// <summary>
/// A message to the team and the receiver's answer.
/// </summary>
public class TeamNotificationDto : MainDto
{
    public string Message { get; set; }
    public string Answer { get; set; }
    public double? IsSms { get; set; }
    public double? IsPush { get; set; }
    public string Status { get; set; }
    public string SenderId { get; set; }
    public string ReceiverId { get; set; }
}
