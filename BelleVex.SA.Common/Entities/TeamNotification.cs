using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// A message to the team and the receiver's answer; Status tells whether it was read or answered.
    /// </summary>
    public class TeamNotification : BaseEntity
    {
        public string Message { set; get; }

        public string Answer { set; get; }

        public Double? IsSms { set; get; }

        public Double? IsPush { set; get; }

        public string Status { set; get; }

        public string SenderId { set; get; }

        public string ReceiverId { set; get; }

        /// <summary>
        /// Neither read ("Gelesen") nor answered ("Antwort") yet.
        /// </summary>
        [NotMapped]
        public bool Unread => Status != "Gelesen" && Status != "Antwort";

        public override void UpdateEntity(BaseEntity other)
        {
            base.UpdateEntity(other);
            if (other is TeamNotification teamNotification)
            {
                Message = teamNotification.Message;
                Answer = teamNotification.Answer;
                IsSms = teamNotification.IsSms;
                IsPush = teamNotification.IsPush;
                Status = teamNotification.Status;
                SenderId = teamNotification.SenderId;
                ReceiverId = teamNotification.ReceiverId;
            }
        }
    }
}
