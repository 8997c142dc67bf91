using System;
using BelleVex.SA.Common.Enums;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// A level of a ticket that the instructor rates; State and CompletionDate tell when it was done.
    /// </summary>
    public class TicketLevel : BaseEntity
    {
        public string Name { set; get; }

        public string Description { set; get; }

        public DateTime? CompletionDate { set; get; }

        public Double? Rating { set; get; }

        public string Type { set; get; }

        public string Language { set; get; }

        public string LanguageId { set; get; }

        public string Category { set; get; }

        public string LevelCode { set; get; }

        public string LevelInfo { set; get; }

        public string State { set; get; }

        public string TicketId { set; get; }

        public string LevelId { set; get; }

        public Double? Sorting { set; get; }

        public string OriginalTicketLevelId { set; get; }

        /// <summary>
        /// The rating as the rating controls show it: stars counted, or 1 for a happy and 2 for a
        /// sad smiley.
        /// </summary>
        [NotMapped]
        public double StrictRating
        {
            get { return Rating ?? 0; }
            set
            {
                Rating = value;
                OnPropertyChanged(nameof(StrictRating));
                OnPropertyChanged(nameof(SmileyFace));
            }
        }

        /// <summary>
        /// The face the list shows for a smiley rating: the sad one for 2, else the happy one.
        /// </summary>
        [NotMapped]
        public string SmileyFace => StrictRating == 2 ? "smileysad_48.png" : "smileyhappy_48.png";

        [NotMapped]
        public bool IsStarRating => Enum.TryParse(Type, true, out RatingType type) && type == RatingType.Stars;

        [NotMapped]
        public bool IsSmileyRating => Enum.TryParse(Type, true, out RatingType type) && type == RatingType.Smiley;

        /// <summary>
        /// Whether this level is the first of its category in the list it is shown in.
        /// </summary>
        [NotMapped]
        public bool StartCategory { set; get; }

        public override void UpdateEntity(BaseEntity other)
        {
            base.UpdateEntity(other);
            if (other is TicketLevel ticketLevel)
            {
                Name = ticketLevel.Name;
                Description = ticketLevel.Description;
                CompletionDate = ticketLevel.CompletionDate;
                Rating = ticketLevel.Rating;
                Type = ticketLevel.Type;
                Language = ticketLevel.Language;
                LanguageId = ticketLevel.LanguageId;
                Category = ticketLevel.Category;
                LevelCode = ticketLevel.LevelCode;
                LevelInfo = ticketLevel.LevelInfo;
                State = ticketLevel.State;
                TicketId = ticketLevel.TicketId;
                LevelId = ticketLevel.LevelId;
                Sorting = ticketLevel.Sorting;
                OriginalTicketLevelId = ticketLevel.OriginalTicketLevelId;
            }
        }
    }
}
