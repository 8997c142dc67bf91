/*
 * A booking with status flags, a start and end date, customer and item references and payment and
 * pickup fields, plus a nested ski race and collections of dates, levels and feedbacks. Validation
 * needs ItemId and CustomerId here as well as Client from MainDto.
 */
namespace BelleVex.SA.Common.Dtos;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

public class TicketDto : MainDto
{
    public bool IsPrivate { get; set; }
    public bool IsGroup { get; set; }
    public bool IsMiddayCare { get; set; }
    public bool IsCancelled { get; set; }
    public string Status { get; set; }

    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public double? Duration { get; set; }
    public string TicketId { get; set; }

    public string FamilyId { get; set; }

    public string MeetingPoint { get; set; }

    public string ItemGroupId { get; set; }

    [Required] public string ItemId { get; set; }

    [Required] public string CustomerId { get; set; }
    public string Name { get; set; }
    public string CustomerName { get; set; }
    public string CustomerLanguage { get; set; }
    public string LevelCode { get; set; }
    public string InstructorRequestId { get; set; }

    /// <summary>
    /// IsPayed and PersonCount are nullable doubles, so a missing value stays null rather than
    /// becoming 0.
    /// </summary>
    public double? IsPayed { get; set; }

    public string NotesExternal { get; set; }

    public string PickupLocation { get; set; }
    public double? PersonCount { get; set; }
    
    public virtual SkiRaceClientAppDto SkiRace { get; set; }
    /// <summary>
    /// On a new instance Dates is null while Levels and Feedbacks are empty lists, so only Dates
    /// needs a null check before use.
    /// </summary>
    public virtual ICollection<DateDto> Dates { get; set; }
    public virtual ICollection<TicketLevelDto> Levels { get; set; } = new List<TicketLevelDto>();
    public virtual ICollection<TicketFeedbackDto> Feedbacks { get; set; } = new List<TicketFeedbackDto>();
    
    public TimeSpan? MeetingTime1 { get; set; }
    public TimeSpan? MeetingTime2 { get; set; }
}
