/*
 * Holds a booked ticket together with the collections and values the views show. Dates, Levels,
 * Feedbacks and SkiRace are NotMapped, so they are not columns of the ticket and UpdateEntity
 * leaves them untouched. CurrentStart and CurrentEnd are set from outside. MeetingTime and
 * GermanLevels are computed on every read. GermanLevels also writes StartCategory onto the level
 * objects it returns.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// A booked ticket. IsPrivate, IsGroup, IsMiddayCare and IsCancelled are stored as numbers, 1 meaning set. Its dates, levels, feedbacks and ski race entry are stored in their own tables.
    /// </summary>
    public class Ticket : BaseEntity
    {
        /// <summary>
        /// A nullable double, like the other flags below and IsPayed.
        /// </summary>
        public Double? IsPrivate { set; get; }

        public Double? IsGroup { set; get; }

        public Double? IsMiddayCare { set; get; }

        public Double? IsCancelled { set; get; }

        public string Status { set; get; }

        public DateTime? StartDate { set; get; }

        public DateTime? EndDate { set; get; }

        public Double? Duration { set; get; }

        public string TicketId { set; get; }

        public string FamilyId { set; get; }

        public string MeetingPoint { set; get; }

        public string ItemGroupId { set; get; }

        public string ItemId { set; get; }

        public string CustomerId { set; get; }

        public string Name { set; get; }

        public string CustomerName { set; get; }

        public string CustomerLanguage { set; get; }

        public string LevelCode { set; get; }

        public string InstructorRequestId { set; get; }

        public Double? IsPayed { set; get; }

        public string NotesExternal { set; get; }

        public string PickupLocation { set; get; }

        public Double? PersonCount { set; get; }

        /// <summary>
        /// MeetingTime formats the times that are set as hh:mm and joins them with " / ". With only
        /// MeetingTime2 set it gives "13:00" alone, and with neither set it gives an empty string.
        /// </summary>
        public TimeSpan? MeetingTime1 { set; get; }

        public TimeSpan? MeetingTime2 { set; get; }

        /// <summary>
        /// UpdateEntity does not copy this or the three collections below, so a copy from another
        /// ticket keeps them as they are.
        /// </summary>
        [NotMapped]
        public SkiRaceClientApp SkiRace { set; get; }

        [NotMapped]
        public ICollection<Date> Dates { set; get; }

        [NotMapped]
        public ICollection<TicketLevel> Levels { set; get; }

        [NotMapped]
        public ICollection<TicketFeedback> Feedbacks { set; get; }

        /// <summary>
        /// Start and end of the ticket's dates on the day shown.
        /// </summary>
        [NotMapped]
        public DateTime CurrentStart { set; get; }

        /// <summary>
        /// Set from outside like CurrentStart; nothing here derives it from Dates.
        /// </summary>
        [NotMapped]
        public DateTime CurrentEnd { set; get; }

        /// <summary>
        /// The meeting times as text, e.g. "09:00 / 13:00".
        /// </summary>
        [NotMapped]
        public string MeetingTime => string.Join(" / ", new[] { MeetingTime1, MeetingTime2 }.Where(x => x.HasValue).Select(x => x.Value.ToString(@"hh\:mm")));

        /// <summary>
        /// The German levels in their order; each first of its category is marked.
        /// </summary>
        [NotMapped]
        public List<TicketLevel> GermanLevels
        {
            get
            {
                // A null Levels makes the property null rather than empty. The filter matches "DE"
                // in any case. OrderBy is stable, so levels with equal Sorting keep their order in
                // Levels.
                var levels = Levels?.Where(x => string.Equals(x.Language, "DE", StringComparison.OrdinalIgnoreCase)).OrderBy(x => x.Sorting).ToList();
                // Marks a level when it is the first in this sorted list with its category. For
                // example, categories A, A, B mark the first and third. Each read sets
                // StartCategory on the same TicketLevel objects that Levels holds.
                levels?.ForEach(x => x.StartCategory = x == levels.First(y => y.Category == x.Category));
                return levels;
            }
        }

        /// <summary>
        /// The base call takes the timestamps and keeps the local Client when the other has none.
        /// Every stored field is then copied.
        /// </summary>
        public override void UpdateEntity(BaseEntity other)
        {
            base.UpdateEntity(other);
            // Only another Ticket overwrites these fields, null values included.
            if (other is Ticket ticket)
            {
                IsPrivate = ticket.IsPrivate;
                IsGroup = ticket.IsGroup;
                IsMiddayCare = ticket.IsMiddayCare;
                IsCancelled = ticket.IsCancelled;
                Status = ticket.Status;
                StartDate = ticket.StartDate;
                EndDate = ticket.EndDate;
                Duration = ticket.Duration;
                TicketId = ticket.TicketId;
                FamilyId = ticket.FamilyId;
                MeetingPoint = ticket.MeetingPoint;
                ItemGroupId = ticket.ItemGroupId;
                ItemId = ticket.ItemId;
                CustomerId = ticket.CustomerId;
                Name = ticket.Name;
                CustomerName = ticket.CustomerName;
                CustomerLanguage = ticket.CustomerLanguage;
                LevelCode = ticket.LevelCode;
                InstructorRequestId = ticket.InstructorRequestId;
                IsPayed = ticket.IsPayed;
                NotesExternal = ticket.NotesExternal;
                PickupLocation = ticket.PickupLocation;
                PersonCount = ticket.PersonCount;
                MeetingTime1 = ticket.MeetingTime1;
                MeetingTime2 = ticket.MeetingTime2;
            }
        }
    }
}
