/*
 * One dated entry for a ticket and instructor; it derives from BaseDto rather than MainDto, so it
 * has no Client field.
 */
namespace BelleVex.SA.Common.Dtos;

using System;

public class DateDto : BaseDto
{
    public string InstructorId { get; set; }
    public string Name { get; set; }
    public TimeSpan? MeetingTime { get; set; }
    public DateTime? Start { get; set; }
    public DateTime? End { get; set; }
    public string TicketId { get; set; }
}
