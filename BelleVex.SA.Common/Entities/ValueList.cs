/*
 * Maps a row of the STAWertelisten table holding four numeric flags and five text values, among
 * them a level name with its abbreviation. UpdateEntity copies the base values and then all nine
 * fields from another ValueList. When the argument is another entity type, those nine fields are
 * left untouched.
 */
using System;
using BelleVex.ODBC;

namespace BelleVex.SA.Common.Entities
{
    [FMTable("STAWertelisten", "UUID", FMFieldType.CharacterStr, LayoutName = "STAWertelisten_rest")]
    public class ValueList : BaseEntity
    {

        /// <summary>
        /// The flags are nullable doubles, so a missing value stays null rather than becoming 0.
        /// </summary>
        [FMField("Flag_Essen_Restaurant", FMFieldType.NumberDouble)]
        public Double? FlagMealRestaurant { set; get; }

        [FMField("Flag_Essen_Zeit", FMFieldType.NumberDouble)]
        public Double? FlagMealTime { set; get; }

        [FMField("Flag_Leistungsgruppe", FMFieldType.NumberDouble)]
        public Double? FlagLevel { set; get; }

        [FMField("Flag_Treffpunkt", FMFieldType.NumberDouble)]
        public Double? FlagMeetingPoint { set; get; }

        [FMField("Essen_Restaurant", FMFieldType.CharacterStr)]
        public string MealRestaurant { set; get; }

        [FMField("Essen_Zeit", FMFieldType.CharacterStr)]
        public string MealTime { set; get; }

        [FMField("Leistungsgruppe", FMFieldType.CharacterStr)]
        public string Level { set; get; }

        [FMField("Leistungsgruppe_Kurzzeichen", FMFieldType.CharacterStr)]
        public string LevelAbbreviation { set; get; }

        [FMField("Treffpunkt", FMFieldType.CharacterStr)]
        public string MeetingPoint { set; get; }

        public override void UpdateEntity(BaseEntity other)
        {
            base.UpdateEntity(other);

            // The pattern match is false for null, so past the base call nothing here dereferences
            // a null argument.
            if(other is ValueList valueList)
            {
                FlagMealRestaurant = valueList.FlagMealRestaurant;
                FlagMealTime = valueList.FlagMealTime;
                FlagLevel = valueList.FlagLevel;
                FlagMeetingPoint = valueList.FlagMeetingPoint;
                MealRestaurant = valueList.MealRestaurant;
                MealTime = valueList.MealTime;
                Level = valueList.Level;
                LevelAbbreviation = valueList.LevelAbbreviation;
                MeetingPoint = valueList.MeetingPoint;
            }
        }
    }
}
