/*
 * Carries one activity's data between layers as plain settable properties on top of MainDto. Only
 * UserId is marked Required, so data-annotation validation rejects an instance whose UserId is
 * null, empty or whitespace only.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BelleVex.SA.Common.Dtos
{
    public class ActivityDto : MainDto
    {
        public string Title { get; set; }
        public string Type { get; set; }
        public string Status { get; set; }
        public string Contact { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Description { get; set; }
        public string Result { set; get; }
        public string User { get; set; }
        public bool IsCompleted { get; set; }
        [Required]
        public string UserId { get; set; }
    }
}
