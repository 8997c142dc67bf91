/*
 * Holds a ski race, the day and time of its start and its prize-giving. StartTimestamp combines
 * the start day and time on each read, and UpdateEntity refreshes every stored field from a server
 * copy.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// A ski race with its start and prize-giving.
    /// </summary>
    public class SkiRace : BaseEntity
    {
        public DateTime? StartDate { set; get; }

        public string StartPoint { set; get; }

        public string PrizePoint { set; get; }

        public DateTime? PrizeDate { set; get; }

        /// <summary>
        /// StartTimestamp adds this to the day of StartDate, dropping any time StartDate carries. A
        /// null value counts as midnight, and a null StartDate makes the result null. For example,
        /// day D with 10:30 gives D at 10:30.
        /// </summary>
        public TimeSpan? StartTime { set; get; }

        public string UserId { set; get; }

        public string RaceId { set; get; }

        public string Summary { set; get; }

        /// <summary>
        /// The start day and time together.
        /// </summary>
        [NotMapped]
        public DateTime? StartTimestamp => StartDate?.Date + (StartTime ?? TimeSpan.Zero);

        public override void UpdateEntity(BaseEntity other)
        {
            base.UpdateEntity(other);
            // Only another SkiRace overwrites these fields, null values included.
            if (other is SkiRace skiRace)
            {
                StartDate = skiRace.StartDate;
                StartPoint = skiRace.StartPoint;
                PrizePoint = skiRace.PrizePoint;
                PrizeDate = skiRace.PrizeDate;
                StartTime = skiRace.StartTime;
                UserId = skiRace.UserId;
                RaceId = skiRace.RaceId;
                Summary = skiRace.Summary;
            }
        }
    }
}
