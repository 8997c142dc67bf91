/*
 * Holds an instructor's schedule entry and refreshes it from a server copy in UpdateEntity. That
 * method copies the base timestamps first and then every own field, null values included.
 */
using System;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// An entry of an instructor's schedule; IsRoughDispo is stored as a number, 1 meaning rough.
    /// </summary>
    public class Disposition : BaseEntity
    {
        public string InstructorId { set; get; }

        /// <summary>
        /// The day is held apart from TimeStart and TimeEnd, which are full DateTimes as well.
        /// Nothing here combines them, and UpdateEntity copies all three as they are.
        /// </summary>
        public DateTime? Date { set; get; }

        public DateTime? TimeStart { set; get; }

        public DateTime? TimeEnd { set; get; }

        public Double? IsRoughDispo { set; get; }

        public string Name { set; get; }

        public string Notes { set; get; }

        public string Level { set; get; }

        public string MeetingPoint { set; get; }

        /// <summary>
        /// A nullable double like IsRoughDispo; nothing here reads it.
        /// </summary>
        public Double? IsAbsence { set; get; }

        public string CalendarColor { set; get; }

        public override void UpdateEntity(BaseEntity other)
        {
            base.UpdateEntity(other);
            // A null other, or one of another type, leaves these fields untouched after the base
            // copy.
            if (other is Disposition disposition)
            {
                InstructorId = disposition.InstructorId;
                Date = disposition.Date;
                TimeStart = disposition.TimeStart;
                TimeEnd = disposition.TimeEnd;
                IsRoughDispo = disposition.IsRoughDispo;
                Name = disposition.Name;
                Notes = disposition.Notes;
                Level = disposition.Level;
                MeetingPoint = disposition.MeetingPoint;
                IsAbsence = disposition.IsAbsence;
                CalendarColor = disposition.CalendarColor;
            }
        }
    }
}
