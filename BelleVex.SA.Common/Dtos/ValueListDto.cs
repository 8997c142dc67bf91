/*
 * One value-list row with four nullable double Flag fields and matching string fields for meal
 * restaurant, meal time, level with its abbreviation, and meeting point.
 */
namespace BelleVex.SA.Common.Dtos;

public class ValueListDto : MainDto
{
    public double? FlagMealRestaurant { get; set; }

    public double? FlagMealTime { get; set; }

    public double? FlagLevel { get; set; }

    public double? FlagMeetingPoint { get; set; }

    public string MealRestaurant { get; set; }

    public string MealTime { get; set; }

    public string Level { get; set; }

    public string LevelAbbreviation { get; set; }

    public string MeetingPoint { get; set; }
}
