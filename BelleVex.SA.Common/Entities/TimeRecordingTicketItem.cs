/*
 * Maps one ticket entry of a time recording to and from the LEISTUTIC table through its FMTable
 * and FMField attributes. Numeric flags are kept as doubles, and read-only views derived from them
 * are exposed for binding. UpdateEntity copies another ticket's stored values by plain assignment,
 * and these auto-property setters raise no notifications. PropertiesUpdated then announces each
 * stored property along with the derived icon, so bound views pick up the new values.
 */
using BelleVex.ODBC;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelleVex.SA.Common.Entities
{
    [FMTable("LEISTUTIC", "UUID", FMFieldType.CharacterStr, LayoutName = "LEISTUTIC_rest")]
    public class TimeRecordingTicketItem: BaseEntity
    {
        [FMField("Ticketnummer", FMFieldType.NumberDouble)]
        public Double? TicketNumber { set; get; }

        /// <summary>
        /// Kept as a number in storage; Approved gives the boolean view over it.
        /// </summary>
        [FMField("Flag_Abgemeldet", FMFieldType.NumberDouble)]
        public Double IsApproved { set; get; }

        [FMField("Tickettyp", FMFieldType.CharacterStr, OperationTypes = DbOperationTypes.LoadSingleTask)]
        public string State { set; get; }

        [FMField("UUID_Leistungserfassung", FMFieldType.CharacterStr)]
        public string TimeRecordingId { set; get; }

        /// <summary>
        /// The value comes from the related field named in RelationFieldName and is kept out of the
        /// field list.
        /// </summary>
        [FMField("ADRESSEN_Name_gesamt", FMFieldType.CharacterStr, IncludeInFieldList = false, RelationFieldName ="ADRESSEN_VKPOSITIO_LEISTUTIC::Name_gesamt")]
        public string CustomerName { set; get; }

        [FMField("UUID_Mitarbeiter", FMFieldType.CharacterStr)]
        public string UserId { set; get; }

        [FMField("Flag_Ticket_fehlt", FMFieldType.NumberDouble)]
        public Double? TicketMissing { set; get; }

        [FMField("Ticket_Artikeltyp", FMFieldType.CharacterStr, OperationTypes = DbOperationTypes.LoadSingleTask)]
        public string TicketType { set; get; }

        [FMField("Anmerkungen", FMFieldType.CharacterStr)]
        public string Notes { set; get; }

        [FMField("Datum_Beginn", FMFieldType.ShortDate, OperationTypes = DbOperationTypes.LoadSingleTask)]
        public DateTime? TicketValidFrom { set; get; }

        [FMField("Datum_Ende", FMFieldType.ShortDate, OperationTypes = DbOperationTypes.LoadSingleTask)]
        public DateTime? TicketValidUntil { set; get; }

        /// <summary>
        /// Setting writes 1 or 0. Reading treats any positive value as approved, so a stored 2
        /// reads true, while 0 or -1 reads false.
        /// </summary>
        [NotMapped]
        public bool Approved
        {
            set { IsApproved = value ? 1 : 0; }
            get { return IsApproved > 0; }
        }

        [NotMapped]
        public string TicketTypeIcon
        {
            // Matches TicketType exactly and case-sensitively against three names. Any other
            // value, including null or a differently cased "privat", falls through to the default
            // glyph.
            get { switch (TicketType)
                {
                    case "Privat":
                        return "\uF007";
                    case "Gruppe":
                        return "\uF0C0";
                    case "Essen":
                        return "\uF2E7";
                    default:
                        return "\uF128";
                } }
        }

        /// <summary>
        /// Copies values only when the other entity is also a ticket.
        /// </summary>
        public override void UpdateEntity(BaseEntity other)
        {
            // The base copy runs for any argument. Because the pattern match is false for null and
            // for other entity types, in those cases only the inherited values change.
            base.UpdateEntity(other);
            if(other is TimeRecordingTicketItem ticket)
            {
                TicketNumber = ticket.TicketNumber;
                IsApproved = ticket.IsApproved;
                State = ticket.State;
                TimeRecordingId = ticket.TimeRecordingId;
                CustomerName = ticket.CustomerName;
                UserId = ticket.UserId;
                TicketMissing = ticket.TicketMissing;
                TicketType = ticket.TicketType;
                Notes = ticket.Notes;
                TicketValidFrom = ticket.TicketValidFrom;
                TicketValidUntil = ticket.TicketValidUntil;
            }
        }

        /// <summary>
        /// TicketTypeIcon is announced as well because it is computed from TicketType and has no
        /// setter of its own to raise the change.
        /// </summary>
        public override void PropertiesUpdated()
        {
            base.PropertiesUpdated();

            OnPropertyChanged("TicketNumber");
            OnPropertyChanged("IsApproved");
            OnPropertyChanged("State");
            OnPropertyChanged("TimeRecordingId");
            OnPropertyChanged("CustomerName");
            OnPropertyChanged("UserId");
            OnPropertyChanged("TicketMissing");
            OnPropertyChanged("TicketType");
            OnPropertyChanged("TicketTypeIcon");
            OnPropertyChanged("Notes");
            OnPropertyChanged("TicketValidFrom");
            OnPropertyChanged("TicketValidUntil");
        }

    }
}
