/*
 * Holds one date of a ticket, linked by TicketId, and takes over a server copy's values in
 * UpdateEntity.
 */
using System;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// One date of a ticket: when and with which instructor it takes place.
    /// </summary>
    public class Date : BaseEntity
    {
        public string InstructorId { set; get; }

        public string Name { set; get; }

        /// <summary>
        /// A time of day, kept apart from Start and End and copied as it is.
        /// </summary>
        public TimeSpan? MeetingTime { set; get; }

        public DateTime? Start { set; get; }

        public DateTime? End { set; get; }

        public string TicketId { set; get; }

        public override void UpdateEntity(BaseEntity other)
        {
            base.UpdateEntity(other);
            // Only another Date overwrites these fields. The base call has already taken the
            // timestamps and, where present, the client.
            if (other is Date date)
            {
                InstructorId = date.InstructorId;
                Name = date.Name;
                MeetingTime = date.MeetingTime;
                Start = date.Start;
                End = date.End;
                TicketId = date.TicketId;
            }
        }
    }
}
