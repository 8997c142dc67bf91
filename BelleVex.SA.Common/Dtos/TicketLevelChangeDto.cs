/*
 * Carries a level update for one ticket; unlike on TicketLevelDto, Rating here is a non-nullable
 * double that defaults to 0.
 */
namespace BelleVex.SA.Common.Dtos;

using System;

public class TicketLevelChangeDto
{
    public string TicketId { get; set; }
    public string LevelId { get; set; }
    public double Rating { get; set; }
    public string State { get; set; }
    public DateTime? CompletionDate { get; set; }
}
