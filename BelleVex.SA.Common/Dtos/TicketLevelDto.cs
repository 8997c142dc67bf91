/*
 * One level entry on a ticket, with a required Name, a description, category and code fields, and
 * a nullable completion date, rating and sort position.
 */
namespace BelleVex.SA.Common.Dtos;

using System;
using System.ComponentModel.DataAnnotations;

public class TicketLevelDto : BaseDto
{
    [Required] public string Name { get; set; }
    public string Description { get; set; }
    public DateTime? CompletionDate { get; set; }
    public double? Rating { get; set; }

    public string Type { get; set; }
    public string Language { get; set; }
    /// <summary>
    /// Language and LanguageId sit side by side, as they do on TicketFeedbackDto.
    /// </summary>
    public string LanguageId { get; set; }
    public string Category { get; set; }
    public string LevelCode { get; set; }
    public string LevelInfo { get; set; }

    public string State { get; set; }

    public string TicketId { get; set; }
    public string LevelId { get; set; }
    public double? Sorting { get; set; }
    public string OriginalTicketLevelId { get; set; }
}
