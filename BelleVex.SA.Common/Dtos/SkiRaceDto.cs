/*
 * A race definition with start and prize place and date, a separate start time, a user id, a race
 * id and an optional summary.
 */
namespace BelleVex.SA.Common.Dtos;

using System;

public class SkiRaceDto : MainDto
{
    public DateTime? StartDate { get; set; }
    public string StartPoint { get; set; }
    public string PrizePoint { get; set; }
    public DateTime? PrizeDate { get; set; }
    public TimeSpan? StartTime { get; set; }
    public string UserId { get; set; }
    public string RaceId { get; set; }
    public string Summary { get; set; }
}
