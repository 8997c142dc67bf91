/*
 * Holds one user's time recording for a day: hours, meal counts and details, person counts and
 * meal tickets, all as nullable values. IsCompleted is derived from the stored Completed number
 * rather than mapped itself. UpdateEntity lets a held instance take over another recording's
 * values in place.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// A user's time recording for one day: hours, meals and the persons for the next day.
    /// </summary>
    public class TimeRecording : BaseEntity
    {
        public DateTime? Date { set; get; }

        public Double? TotalHours { set; get; }

        public Double? TargetHours { set; get; }

        public Double? Completed { set; get; }

        public string UserId { set; get; }

        public Double? MealsTotal { set; get; }

        public Double? MealsGlutenfree { set; get; }

        public Double? MealsLactosefree { set; get; }

        public Double? MealsVegetarian { set; get; }

        public string MealsRestaurant { set; get; }

        public string MealsTime { set; get; }

        public string MealsNotes { set; get; }

        public Double? PersonsNextDay { set; get; }

        public Double? PersonsNextDayManual { set; get; }

        public Double? MealTicketsTotal { set; get; }

        public Double? MealTicketsReported { set; get; }

        /// <summary>
        /// Not mapped, so it is never stored; it always follows Completed, which UpdateEntity
        /// copies.
        /// </summary>
        [NotMapped]
        public bool IsCompleted
        {
            // True only for exactly 1: a null Completed gives false, and so do 0, 0.5 or 2.
            get { return Completed == 1; }
        }

        public override void UpdateEntity(BaseEntity other)
        {
            // The base class's part of the update runs first, whatever type other is.
            base.UpdateEntity(other);
            // A null or differently typed other leaves all sixteen fields of this recording
            // unchanged.
            if (other is TimeRecording timeRecording)
            {
                // Every field is overwritten, nulls included, so an empty value in other clears
                // the value here.
                Date = timeRecording.Date;
                TotalHours = timeRecording.TotalHours;
                TargetHours = timeRecording.TargetHours;
                Completed = timeRecording.Completed;
                UserId = timeRecording.UserId;
                MealsTotal = timeRecording.MealsTotal;
                MealsGlutenfree = timeRecording.MealsGlutenfree;
                MealsLactosefree = timeRecording.MealsLactosefree;
                MealsVegetarian = timeRecording.MealsVegetarian;
                MealsRestaurant = timeRecording.MealsRestaurant;
                MealsTime = timeRecording.MealsTime;
                MealsNotes = timeRecording.MealsNotes;
                PersonsNextDay = timeRecording.PersonsNextDay;
                PersonsNextDayManual = timeRecording.PersonsNextDayManual;
                MealTicketsTotal = timeRecording.MealTicketsTotal;
                MealTicketsReported = timeRecording.MealTicketsReported;
            }
        }
    }
}
