/*
 * Holds one attendee's entry in a ski race: run times, penalty, total, start number and ranks,
 * linked by RaceId and TicketId. TotalTimeView formats the total for display on each read, and
 * UpdateEntity refreshes every stored field from a server copy.
 */
using System;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// An attendee of a ski race with the times, start number and rank.
    /// </summary>
    public class SkiRaceAttendee : BaseEntity
    {
        /// <summary>
        /// The times are text and are shown as they come. Nothing here parses them or adds them up,
        /// and TotalTime is not computed from Time1, Time2 and PenaltyTime.
        /// </summary>
        public string Time1 { set; get; }

        public string Time2 { set; get; }

        public string PenaltyTime { set; get; }

        /// <summary>
        /// TotalTimeView wraps this as " (1:23.45)", with a leading space so it can follow the name
        /// directly. A null or empty value gives an empty string.
        /// </summary>
        public string TotalTime { set; get; }

        /// <summary>
        /// Rank, StartNumber and RankGroup are nullable doubles.
        /// </summary>
        public Double? Rank { set; get; }

        public Double? StartNumber { set; get; }

        public Double? RankGroup { set; get; }

        public string TicketId { set; get; }

        public string RaceId { set; get; }

        public string UserId { set; get; }

        public string CustomerName { set; get; }

        public string CustomerId { set; get; }

        /// <summary>
        /// The total time as the row shows it beside the name; empty when there is none.
        /// </summary>
        public string TotalTimeView => string.IsNullOrEmpty(TotalTime) ? string.Empty : $" ({TotalTime})";

        public override void UpdateEntity(BaseEntity other)
        {
            base.UpdateEntity(other);
            // Only another SkiRaceAttendee overwrites these fields; null values included.
            if (other is SkiRaceAttendee skiRaceAttendee)
            {
                Time1 = skiRaceAttendee.Time1;
                Time2 = skiRaceAttendee.Time2;
                PenaltyTime = skiRaceAttendee.PenaltyTime;
                TotalTime = skiRaceAttendee.TotalTime;
                Rank = skiRaceAttendee.Rank;
                StartNumber = skiRaceAttendee.StartNumber;
                RankGroup = skiRaceAttendee.RankGroup;
                TicketId = skiRaceAttendee.TicketId;
                RaceId = skiRaceAttendee.RaceId;
                UserId = skiRaceAttendee.UserId;
                CustomerName = skiRaceAttendee.CustomerName;
                CustomerId = skiRaceAttendee.CustomerId;
            }
        }
    }
}
