/*
 * Holds a staff member, derives a display name from first and last name, and refreshes its stored
 * fields from a server copy in UpdateEntity.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// A staff member as shown in the staff list and details.
    /// </summary>
    public class Staff : BaseEntity
    {
        public Double? StaffNr { set; get; }

        public string FirstName { set; get; }

        public string LastName { set; get; }

        public string TitlePrefix { set; get; }

        public string TitleSuffix { set; get; }

        public string Phone { set; get; }

        public string Function { set; get; }

        public string Email { set; get; }

        public string ImageUrl { set; get; }

        public string Mobile { set; get; }

        public string StaffType { set; get; }

        public string TimeRecordingMessage { set; get; }

        /// <summary>
        /// FirstName and LastName are joined with a space and trimmed. There is no full-name field
        /// to prefer, as there is on Customer, so with both missing the result is an empty string,
        /// not null.
        /// </summary>
        [NotMapped]
        public string Name => $"{FirstName} {LastName}".Trim();

        public override void UpdateEntity(BaseEntity other)
        {
            base.UpdateEntity(other);
            // Only another Staff overwrites these fields; null values included.
            if (other is Staff staff)
            {
                StaffNr = staff.StaffNr;
                FirstName = staff.FirstName;
                LastName = staff.LastName;
                TitlePrefix = staff.TitlePrefix;
                TitleSuffix = staff.TitleSuffix;
                Phone = staff.Phone;
                Function = staff.Function;
                Email = staff.Email;
                ImageUrl = staff.ImageUrl;
                Mobile = staff.Mobile;
                StaffType = staff.StaffType;
                TimeRecordingMessage = staff.TimeRecordingMessage;
            }
        }
    }
}
