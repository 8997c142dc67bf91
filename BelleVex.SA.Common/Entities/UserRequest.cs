/*
 * Maps one request row from the TEAMANFRA table. A row can describe an absence, a ticket
 * extension, ticket data, customer data or a ski race change, each marked by its own numeric flag.
 * ListType reduces those flags to a single UserRequestType by a fixed priority. Status derives
 * open, accepted or rejected from two more flags. UpdateEntity copies another request's stored
 * fields, and PropertiesUpdated raises a notification for each of them.
 */
using System;
using BelleVex.ODBC;
using BelleVex.SA.Common.Enums;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelleVex.SA.Common.Entities
{
    [FMTable("TEAMANFRA", "UUID", FMFieldType.CharacterStr, LayoutName = "TEAMANFRA_rest")]
    public class UserRequest : BaseEntity
    {
        /// <summary>
        /// These are the stored texts for SkiRaceChangeType; ListType compares against SKIRACEADD
        /// ignoring case.
        /// </summary>
        public const string SKIRACEADD = "Nachmeldung";
        public const string SKIRACEREMOVE = "Abmeldung";

        [FMField("Anmerkungen", FMFieldType.CharacterStr)]
        public string Notes { set; get; }

        /// <summary>
        /// A flag counts as set only when it equals exactly 1. Null or any other number leaves it
        /// unset for Status.
        /// </summary>
        [FMField("Flag_Abgelehnt", FMFieldType.NumberDouble, OperationTypes = DbOperationTypes.LoadSingleTask)]
        public Double? IsRejected { set; get; }

        [FMField("Flag_Angenommen", FMFieldType.NumberDouble, OperationTypes = DbOperationTypes.LoadSingleTask)]
        public Double? IsAccepted { set; get; }

        [FMField("UUID_Mitarbeiter", FMFieldType.CharacterStr)]
        public string UserId { set; get; }

        [FMField("UUID_Adresse", FMFieldType.CharacterStr)]
        public string CustomerId { set; get; }

        /// <summary>
        /// First of the five type flags that ListType checks, in the order they appear below it.
        /// </summary>
        [FMField("Flag_Abwesenheit", FMFieldType.NumberDouble)]
        public Double? IsAbsenceRecord { set; get; }

        [FMField("Abwesenheit_Beginn", FMFieldType.ShortDate)]
        public DateTime? AbsenceBegin { set; get; }

        [FMField("Abwesenheit_Ende", FMFieldType.ShortDate)]
        public DateTime? AbsenceEnd { set; get; }

        [FMField("Abwesenheit_Tageszeit", FMFieldType.CharacterStr)]
        public string AbsenceTimeOfDay { set; get; }

        [FMField("Flag_Ticketverlaengerung", FMFieldType.NumberDouble)]
        public Double? IsTicketExtensionRecord { set; get; }

        [FMField("Flag_Ticketdaten", FMFieldType.NumberDouble)]
        public Double? IsTicketDataRecord { set; get; }

        [FMField("Ticketverlaengerung_Beginn", FMFieldType.ShortDate)]
        public DateTime? TicketExtensionBegin { set; get; }

        [FMField("Ticketverlaengerung_Ende", FMFieldType.ShortDate)]
        public DateTime? TicketExtensionEnd { set; get; }

        [FMField("UUID_Verkaufsposition", FMFieldType.CharacterStr)]
        public string TicketId { set; get; }

        [FMField("Flag_Adressdaten", FMFieldType.NumberDouble)]
        public Double? IsCustomerDataRecord { set; get; }

        [FMField("Mobil_1", FMFieldType.CharacterStr)]
        public string CustomerDataMobile1 { set; get; }

        [FMField("Mobil_2", FMFieldType.CharacterStr)]
        public string CustomerDataMobile2 { set; get; }

        [FMField("Mobil_3", FMFieldType.CharacterStr)]
        public string CustomerDataMobile3 { set; get; }

        [FMField("UUID_Leistungsgruppe", FMFieldType.CharacterStr)]
        public string CustomerDataLeveldId { set; get; }

        [FMField("Adresse_Name_gesamt", FMFieldType.CharacterStr)]
        public string CustomerName { set; get; }

        [FMField("Flag_Skirennen", FMFieldType.NumberDouble)]
        public Double? IsSkiRaceChange { set; get; }

        [FMField("Skirennen_Typ", FMFieldType.CharacterStr)]
        public string SkiRaceChangeType { set; get; }

        [FMField("UUID_Skirennen", FMFieldType.CharacterStr)]
        public string SkiRaceId { set; get; }

        [NotMapped]
        public UserRequestType ListType
        {
            // Returns the first type flag that equals 1, so a row with both IsAbsenceRecord and
            // IsTicketDataRecord at 1 reports Absence. Null flags and other values such as 2 count
            // as unset.
            get
            {
                if (IsAbsenceRecord == 1)
                    return UserRequestType.Absence;
                if (IsTicketExtensionRecord == 1)
                    return UserRequestType.TicketExtension;
                if (IsTicketDataRecord == 1)
                    return UserRequestType.TicketData;
                if (IsCustomerDataRecord == 1)
                    return UserRequestType.CustomerData;
                // Reached only when none of the four earlier flags is 1.
                if (IsSkiRaceChange == 1)
                {
                    // Any value that is not the add constant, null included, counts as a removal.
                    if (string.Equals(SkiRaceChangeType, SKIRACEADD, StringComparison.OrdinalIgnoreCase))
                        return UserRequestType.SkiRaceAdd;
                    else
                        return UserRequestType.SkiRaceRemove;
                }
                // When no flag equals 1, including a row where every flag is null, the result is
                // None.
                return UserRequestType.None;
            }
        }

        [NotMapped]
        public UserRequestStatus Status
        {
            // Acceptance takes precedence over rejection. A row with both flags at 1 reads
            // Accepted, and a row with neither reads Open.
            get
            {
                if (IsAccepted == 1)
                    return UserRequestStatus.Accepted;
                if (IsRejected == 1)
                    return UserRequestStatus.Rejected;
                return UserRequestStatus.Open;
            }
            set
            {
                // The assigned value is ignored and nothing is stored. The setter only raises a
                // change notification, so bindings re-read the status derived from the flags.
                OnPropertyChanged(nameof(Status));
            }
        }

        public override void UpdateEntity(BaseEntity other)
        {
            // Base values come first, then every stored request field. ListType and Status follow
            // from the copied flags without further work; a null or non-request argument reaches
            // only the base copy.
            base.UpdateEntity(other);
            if(other is UserRequest request)
            {
                Notes = request.Notes;
                IsRejected = request.IsRejected;
                IsAccepted = request.IsAccepted;
                UserId = request.UserId;
                IsAbsenceRecord = request.IsAbsenceRecord;
                AbsenceBegin = request.AbsenceBegin;
                AbsenceEnd = request.AbsenceEnd;
                AbsenceTimeOfDay = request.AbsenceTimeOfDay;
                IsTicketExtensionRecord = request.IsTicketExtensionRecord;
                IsTicketDataRecord = request.IsTicketDataRecord;
                TicketExtensionBegin = request.TicketExtensionBegin;
                TicketExtensionEnd = request.TicketExtensionEnd;
                TicketId = request.TicketId;
                IsCustomerDataRecord = request.IsCustomerDataRecord;
                CustomerId = request.CustomerId;
                CustomerDataMobile1 = request.CustomerDataMobile1;
                CustomerDataMobile2 = request.CustomerDataMobile2;
                CustomerDataMobile3 = request.CustomerDataMobile3;
                CustomerDataLeveldId = request.CustomerDataLeveldId;
                CustomerName = request.CustomerName;
                IsSkiRaceChange = request.IsSkiRaceChange;
                SkiRaceChangeType = request.SkiRaceChangeType;
                SkiRaceId = request.SkiRaceId;
            }
        }

        public override void PropertiesUpdated()
        {
            // Announces each stored field after the base notifications. Status has its own
            // notification through its setter.
            base.PropertiesUpdated();

            OnPropertyChanged("Notes");
            OnPropertyChanged("IsRejected");
            OnPropertyChanged("IsAccepted");
            OnPropertyChanged("UserId");
            OnPropertyChanged("IsAbsenceRecord");
            OnPropertyChanged("AbsenceBegin");
            OnPropertyChanged("AbsenceEnd");
            OnPropertyChanged("AbsenceTimeOfDay");
            OnPropertyChanged("IsTicketExtensionRecord");
            OnPropertyChanged("IsTicketDataRecord");
            OnPropertyChanged("TicketExtensionBegin");
            OnPropertyChanged("TicketExtensionEnd");
            OnPropertyChanged("TicketId");
            OnPropertyChanged("IsCustomerDataRecord");
            OnPropertyChanged("CustomerId");
            OnPropertyChanged("CustomerDataMobile1");
            OnPropertyChanged("CustomerDataMobile2");
            OnPropertyChanged("CustomerDataMobile3");
            OnPropertyChanged("CustomerDataLeveldId");
            OnPropertyChanged("CustomerName");
            OnPropertyChanged("IsSkiRaceChange");
            OnPropertyChanged("SkiRaceChangeType");
            OnPropertyChanged("SkiRaceId");
        }
    }
}
