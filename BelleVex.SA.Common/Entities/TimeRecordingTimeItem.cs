/*
 * Maps one time span of a time recording to the LEISTUZEI table, linked to its recording and user
 * by identifier strings. When no entry type is stored, the type falls back to a default.
 * UpdateEntity copies another time item's values, and PropertiesUpdated announces them to bound
 * views.
 */
using System;
using BelleVex.ODBC;

namespace BelleVex.SA.Common.Entities
{
    [FMTable("LEISTUZEI", "UUID", FMFieldType.CharacterStr, LayoutName = "LEISTUZEI_rest")]
    public class TimeRecordingTimeItem: BaseEntity
    {
        /// <summary>
        /// Backing field for ItemTypeString; it keeps the raw stored value, which may be null or
        /// empty.
        /// </summary>
        private string _itemTypeString;

        [FMField("Beginn", FMFieldType.TimeText)]
        public TimeSpan? Start { set; get; }

        [FMField("Ende", FMFieldType.TimeText)]
        public TimeSpan? End { set; get; }

        [FMField("UUID_Leistungserfassung", FMFieldType.CharacterStr)]
        public string TimeRecordingId { set; get; }

        [FMField("UUID_Mitarbeiter", FMFieldType.CharacterStr)]
        public string UserId { set; get; }

        [FMField("Typ", FMFieldType.CharacterStr)]
        public string ItemTypeString
        {
            // A null or empty stored type reads as "Arbeit". Since UpdateEntity copies through
            // this getter, a source with no type leaves the target holding the literal "Arbeit"
            // rather than null.
            get { return String.IsNullOrEmpty(_itemTypeString) ? "Arbeit" : _itemTypeString; }
            set { _itemTypeString = value; }
        }

        public override void UpdateEntity(BaseEntity other)
        {
            base.UpdateEntity(other);
            if (other is TimeRecordingTimeItem ticket)
            {
                Start = ticket.Start;
                End = ticket.End;
                ItemTypeString = ticket.ItemTypeString;
                TimeRecordingId = ticket.TimeRecordingId;
                UserId = ticket.UserId;
            }
        }

        public override void PropertiesUpdated()
        {
            base.PropertiesUpdated();

            OnPropertyChanged("Start");
            OnPropertyChanged("End");
            OnPropertyChanged("ItemTypeString");
            OnPropertyChanged("TimeRecordingId");
            OnPropertyChanged("UserId");
        }
    }
}
