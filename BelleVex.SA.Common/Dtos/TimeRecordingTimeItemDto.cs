/*
 * A start-to-end span inside a time record, using nullable TimeSpan values and an item type held
 * as a string.
 */
namespace BelleVex.SA.Common.Dtos;

using System;

public class TimeRecordingTimeItemDto : MainDto
{
    public TimeSpan? Start { get; set; }
    public TimeSpan? End { get; set; }
    public string ItemTypeString { get; set; }
    public string TimeRecordingId { get; set; }
    public string UserId { get; set; }
}
