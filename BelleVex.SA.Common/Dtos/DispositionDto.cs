/*
 * An instructor's scheduled slot on a date, with level, notes, meeting point and calendar colour,
 * plus MainDto's Client and timestamps.
 */
namespace BelleVex.SA.Common.Dtos;

using System;

public class DispositionDto : MainDto
{
    public string InstructorId { get; set; }

    public DateTime? Date { get; set; }

    public DateTime? TimeStart { get; set; }

    public DateTime? TimeEnd { get; set; }

    /// <summary>
    /// IsRoughDispo and IsAbsence are nullable doubles, not booleans.
    /// </summary>
    public double? IsRoughDispo { get; set; }

    public string Name { get; set; }

    public string Notes { get; set; }

    public string Level { get; set; }

    public string MeetingPoint { get; set; }

    public double? IsAbsence { get; set; }

    public string CalendarColor { get; set; }
}
