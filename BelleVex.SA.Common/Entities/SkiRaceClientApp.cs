/*
 * Holds the ski race entry sent with a ticket. It combines SkiRace's start and prize fields with
 * SkiRaceAttendee's result fields in one record, linked by TicketId. It does not override
 * UpdateEntity, so a copy takes only the base client and timestamps.
 */
using System;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// The ski race entry of a ticket, as sent with the ticket.
    /// </summary>
    public class SkiRaceClientApp : BaseEntity
    {
        public DateTime? StartDate { set; get; }

        public string StartPoint { set; get; }

        public string PrizePoint { set; get; }

        public DateTime? PrizeDate { set; get; }

        public string Time1 { set; get; }

        public string Time2 { set; get; }

        public string PenaltyTime { set; get; }

        public string TotalTime { set; get; }

        public Double? Rank { set; get; }

        public Double? StartNumber { set; get; }

        public Double? RankGroup { set; get; }

        public string TicketId { set; get; }

        public string CustomerName { set; get; }
    }
}
