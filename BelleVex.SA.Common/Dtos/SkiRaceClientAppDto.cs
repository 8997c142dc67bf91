/*
 * A ticket's view of a ski race, combining race start and prize details with that ticket's times
 * and ranking.
 */
namespace BelleVex.SA.Common.Dtos;

using System;
using System.ComponentModel.DataAnnotations;

public class SkiRaceClientAppDto : MainDto
{
    public DateTime? StartDate { get; set; }
    public string StartPoint { get; set; }
    public string PrizePoint { get; set; }
    public DateTime? PrizeDate { get; set; }
    public string Time1 { get; set; }
    public string Time2 { get; set; }
    public string PenaltyTime { get; set; }
    public string TotalTime { get; set; }
    public double? Rank { get; set; }
    public double? StartNumber { get; set; }
    public double? RankGroup { get; set; }
    /// <summary>
    /// TicketId is required here, unlike on SkiRaceAttendeeDto, so DataAnnotations validation fails
    /// when it is null or empty.
    /// </summary>
    [Required] public string TicketId { get; set; }
    
    public string CustomerName { get; set; }
}
