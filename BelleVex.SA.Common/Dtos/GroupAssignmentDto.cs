/*
 * An instructor's group slot on a date, tied to an item group with its name, performance group,
 * capacity and meeting point.
 */
namespace BelleVex.SA.Common.Dtos;

using System;

public class GroupAssignmentDto : MainDto
{
    public string InstructorId { get; set; }
    public DateTime? Date { get; set; }
    public DateTime? TimeStart { get; set; }
    public DateTime? TimeEnd { get; set; }
    /// <summary>
    /// Unlike on DispositionDto, IsRoughDispo here is a non-nullable bool, so copying between the
    /// two needs a conversion.
    /// </summary>
    public bool IsRoughDispo { get; set; }
    public string ItemGroupId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string PerformanceGroup { get; set; }
    public double? MaxPersons { get; set; }
    public string MeetingPoint { get; set; }
}
