/*
 * One day's time record for a user: worked and target hours, a completion flag, meal counts and
 * next-day person counts.
 */
namespace BelleVex.SA.Common.Dtos;

using System;

public class TimeRecordingDto : MainDto
{
    /// <summary>
    /// Date, TotalHours, TargetHours and Completed are non-nullable, so an unset record shows
    /// DateTime.MinValue, 0, 0 and false instead of null.
    /// </summary>
    public DateTime Date { get; set; }
    public double TotalHours { get; set; }
    public double TargetHours { get; set; }
    public bool Completed { get; set; }
    public string UserId { get; set; }
    public double? MealsTotal { get; set; }
    public double? MealsGlutenfree { get; set; }
    public double? MealsLactosefree { get; set; }
    public double? MealsVegetarian { get; set; }
    public string MealsRestaurant { get; set; }
    public string MealsTime { get; set; }
    public string MealsNotes { get; set; }
    public double? PersonsNextDay { get; set; }
    public double? PersonsNextDayManual { get; set; }
    public double? MealTicketsTotal { get; set; }
    public double? MealTicketsReported { get; set; }
}
