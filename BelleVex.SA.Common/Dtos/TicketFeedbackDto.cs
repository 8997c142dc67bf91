/*
 * One feedback item on a ticket, with a required Name, a nullable release date and rating, a
 * state, a type, a language and a free comment.
 */
namespace BelleVex.SA.Common.Dtos;

using System;
using System.ComponentModel.DataAnnotations;

public class TicketFeedbackDto : BaseDto
{
    [Required] public string Name { get; set; }
    public string Description { get; set; }
    public string AdditionalInformation { get; set; }
    public DateTime? ReleaseDate { get; set; }
    public string State { get; set; }
    /// <summary>
    /// Rating is a nullable double, and Enabled is a plain bool that defaults to false.
    /// </summary>
    public double? Rating { get; set; }

    public string LanguageId { get; set; }
    public bool Enabled { get; set; }

    public string Type { get; set; }
    public string Language { get; set; }

    public string Comment { get; set; }
    
    public string TicketId { get; set; }
    
    public string OriginalTicketFeedbackId { get; set; }
}
