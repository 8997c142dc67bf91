/*
 * A ticket line inside a time record, linked by TimeRecordingId and UserId, with validity and
 * approval flags and a ticket validity period.
 */
namespace BelleVex.SA.Common.Dtos;

using System;

public class TimeRecordingTicketItemDto : MainDto
{
    public string TicketNumber { get; set; }
    public string CustomerName { get; set; }
    public bool IsValid { get; set; }
    public bool IsApproved { get; set; }
    public string State { get; set; }
    public string TimeRecordingId { get; set; }
    public string UserId { get; set; }
    /// <summary>
    /// TicketMissing is a nullable double, not a bool.
    /// </summary>
    public double? TicketMissing { get; set; }
    public string TicketType { get; set; }
    public string Notes { get; set; }
    public DateTime? TicketValidFrom { get; set; }
    public DateTime? TicketValidUntil { get; set; }
}
