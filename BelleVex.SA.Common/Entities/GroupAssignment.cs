/*
 * Holds an instructor's assignment to a group on one day, linked to the group by ItemGroupId.
 * UpdateEntity refreshes it from a server copy, base timestamps first and then every own field,
 * null values included.
 */
using System;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// An instructor's assignment to a group on one day; IsRoughDispo is stored as a number, 1 meaning rough.
    /// </summary>
    public class GroupAssignment : BaseEntity
    {
        public string InstructorId { set; get; }

        /// <summary>
        /// The day is held apart from TimeStart and TimeEnd, which are full DateTimes too; nothing
        /// here combines them.
        /// </summary>
        public DateTime? Date { set; get; }

        public DateTime? TimeStart { set; get; }

        public DateTime? TimeEnd { set; get; }

        public Double? IsRoughDispo { set; get; }

        public string ItemGroupId { set; get; }

        public string Name { set; get; }

        public string Description { set; get; }

        public string PerformanceGroup { set; get; }

        /// <summary>
        /// A nullable double. Nothing here checks it against the number of attendees.
        /// </summary>
        public Double? MaxPersons { set; get; }

        public string MeetingPoint { set; get; }

        public override void UpdateEntity(BaseEntity other)
        {
            base.UpdateEntity(other);
            // Only another GroupAssignment overwrites these fields, so a null other, or one of
            // another type, changes just the base values.
            if (other is GroupAssignment groupAssignment)
            {
                InstructorId = groupAssignment.InstructorId;
                Date = groupAssignment.Date;
                TimeStart = groupAssignment.TimeStart;
                TimeEnd = groupAssignment.TimeEnd;
                IsRoughDispo = groupAssignment.IsRoughDispo;
                ItemGroupId = groupAssignment.ItemGroupId;
                Name = groupAssignment.Name;
                Description = groupAssignment.Description;
                PerformanceGroup = groupAssignment.PerformanceGroup;
                MaxPersons = groupAssignment.MaxPersons;
                MeetingPoint = groupAssignment.MeetingPoint;
            }
        }
    }
}
