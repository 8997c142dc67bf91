/*
 * One attendee's result in a race, linking ticket, race, user and customer.
 */
namespace BelleVex.SA.Common.Dtos;

using System.ComponentModel.DataAnnotations;

public class SkiRaceAttendeeDto : MainDto
{
    /// <summary>
    /// Run times are kept as strings, while Rank, StartNumber and RankGroup are nullable doubles,
    /// so no arithmetic on times happens here.
    /// </summary>
    public string Time1 { get; set; }
    public string Time2 { get; set; }
    public string PenaltyTime { get; set; }
    public string TotalTime { get; set; }
    public double? Rank { get; set; }
    public double? StartNumber { get; set; }
    public double? RankGroup { get; set; }
    public string TicketId { get; set; }
    public string RaceId { get; set; }
    public string UserId { get; set; }
    public string CustomerName { get; set; }
    public string CustomerId { get; set; }
}
