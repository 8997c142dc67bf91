/*
 * Describes one ticket feedback entry as a BaseEntity, and UpdateEntity lets an existing instance
 * take over another entry's values in place instead of being replaced.
 */
using System;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// A feedback entry of a ticket; Enabled is stored as a number, above 0 meaning enabled.
    /// </summary>
    public class TicketFeedback : BaseEntity
    {
        public string Name { set; get; }

        public string Description { set; get; }

        public string AdditionalInformation { set; get; }

        public DateTime? ReleaseDate { set; get; }

        public string State { set; get; }

        public Double? Rating { set; get; }

        public string LanguageId { set; get; }

        public Double? Enabled { set; get; }

        public string Type { set; get; }

        public string Language { set; get; }

        public string Comment { set; get; }

        public string TicketId { set; get; }

        public string OriginalTicketFeedbackId { set; get; }

        public override void UpdateEntity(BaseEntity other)
        {
            // The base class's part of the update runs first, whatever type other is.
            base.UpdateEntity(other);
            // When other is not a TicketFeedback, or is null, only that base part happens and this
            // entry's own fields keep their values.
            if (other is TicketFeedback ticketFeedback)
            {
                // Each of the thirteen fields is overwritten, nulls included, so a field that is
                // empty in other becomes empty here too.
                Name = ticketFeedback.Name;
                Description = ticketFeedback.Description;
                AdditionalInformation = ticketFeedback.AdditionalInformation;
                ReleaseDate = ticketFeedback.ReleaseDate;
                State = ticketFeedback.State;
                Rating = ticketFeedback.Rating;
                LanguageId = ticketFeedback.LanguageId;
                Enabled = ticketFeedback.Enabled;
                Type = ticketFeedback.Type;
                Language = ticketFeedback.Language;
                Comment = ticketFeedback.Comment;
                TicketId = ticketFeedback.TicketId;
                OriginalTicketFeedbackId = ticketFeedback.OriginalTicketFeedbackId;
            }
        }
    }
}
