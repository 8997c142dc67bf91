/*
 * Holds a user's activity and takes over a server copy's values through UpdateEntity.
 */
using System;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// An activity of a user, with its dates, status and result.
    /// </summary>
    public class Activity : BaseEntity
    {
        public string Title { set; get; }

        public string Type { set; get; }

        public string Status { set; get; }

        public string Contact { set; get; }

        public DateTime? StartDate { set; get; }

        public DateTime? EndDate { set; get; }

        public string Description { set; get; }

        public string Result { set; get; }

        public bool IsCompleted { set; get; }

        public string UserId { set; get; }

        /// <summary>
        /// Runs the base copy first, which keeps the local Client when the other record has none,
        /// and then copies every own field.
        /// </summary>
        public override void UpdateEntity(BaseEntity other)
        {
            base.UpdateEntity(other);
            // A null other, or one of another type, changes nothing below. A null value in the
            // other Activity overwrites the local value, so copying never merges field by field.
            if (other is Activity activity)
            {
                Title = activity.Title;
                Type = activity.Type;
                Status = activity.Status;
                Contact = activity.Contact;
                StartDate = activity.StartDate;
                EndDate = activity.EndDate;
                Description = activity.Description;
                Result = activity.Result;
                IsCompleted = activity.IsCompleted;
                UserId = activity.UserId;
            }
        }
    }
}
