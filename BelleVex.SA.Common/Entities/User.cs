/*
 * Maps a person record from the ADRESSEN table: names, app login data, role, flags stored as
 * doubles and five consent timestamps. The hash and salt are stored as Base64 text and exposed as
 * byte arrays through PassHash and PassSalt. The boolean consent views stamp or clear their
 * matching timestamps. Customer status is derived from the employee flag, and UpdateEntity copies
 * every stored field from another user.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using BelleVex.ODBC;

namespace BelleVex.SA.Common.Entities
{
    [FMTable("ADRESSEN", "UUID", FMFieldType.CharacterStr, LayoutName = "ADRESSEN_rest")]
    public class User : BaseEntity
    {
        [FMField("Vorname", FMFieldType.CharacterStr, OperationTypes = DbOperationTypes.LoadSingleTask)]
        public string FirstName { get; set; }

        [FMField("Nachname", FMFieldType.CharacterStr, OperationTypes = DbOperationTypes.LoadSingleTask)]
        public string LastName { get; set; }

        [FMField("App_Identifier", FMFieldType.CharacterStr)]
        public string Identifier { set; get; }

        [FMField("App_Benutzername", FMFieldType.CharacterStr)]
        public string Username { get; set; }

        [FMField("App_Passwort", FMFieldType.CharacterStr, OperationTypes = DbOperationTypes.LoadSingleTask)]
        public string Password { get; set; }

        [FMField("App_Passwort_Hash", FMFieldType.CharacterStr)]
        public string PasswordHash { get; set; }

        [FMField("App_Passwort_Salt", FMFieldType.CharacterStr)]
        public string PasswordSalt { get; set; }

        [FMField("App_Rolle", FMFieldType.CharacterStr, OperationTypes = DbOperationTypes.LoadSingleTask)]
        public string Role { get; set; }

        [FMField("App_Verwenden", FMFieldType.NumberDouble)]
        public Double? IsActivated { get; set; }

        [FMField("Flag_Adresstyp_Mitarbeiter", FMFieldType.NumberDouble, OperationTypes = DbOperationTypes.LoadSingleTask)]
        public Double? IsEmployee { get; set; }

        [FMField("App_Email_senden", FMFieldType.NumberDouble)]
        public Double? ToSendEmail { get; set; }

        [FMField("App_Nachricht", FMFieldType.CharacterStr, OperationTypes = DbOperationTypes.LoadSingleTask)]
        public string Message { get; set; }

        [FMField("App_Konfiguration", FMFieldType.CharacterStr, OperationTypes = DbOperationTypes.LoadSingleTask)]
        public string UserConfiguration { get; set; }

        [FMField("Email", FMFieldType.CharacterStr, OperationTypes = DbOperationTypes.LoadSingleTask)]
        public string Email { get; set; }

        [FMField("App_Gdpr_1_akzeptiert", FMFieldType.ShortTimestamp)]
        public DateTime? Gdpr1ConfirmedAt { get; set; }

        [FMField("App_Gdpr_2_akzeptiert", FMFieldType.ShortTimestamp)]
        public DateTime? Gdpr2ConfirmedAt { get; set; }

        [FMField("App_Gdpr_3_akzeptiert", FMFieldType.ShortTimestamp)]
        public DateTime? Gdpr3ConfirmedAt { get; set; }

        [FMField("App_Gdpr_4_akzeptiert", FMFieldType.ShortTimestamp)]
        public DateTime? Gdpr4ConfirmedAt { get; set; }

        [FMField("App_Gdpr_5_akzeptiert", FMFieldType.ShortTimestamp)]
        public DateTime? Gdpr5ConfirmedAt { get; set; }

        /// <summary>
        /// An empty or null PasswordHash gives null rather than an empty array. Any other text must
        /// be valid Base64, or Convert.FromBase64String throws a FormatException.
        /// </summary>
        [NotMapped]
        public byte[] PassHash
        {
            get
            {
                if (string.IsNullOrEmpty(this.PasswordHash))
                    return null;
                return Convert.FromBase64String(this.PasswordHash);
            }
            // Assigning null stores an empty string, which the getter turns back into null, so
            // null round-trips. For example, the bytes {1, 2, 3} are stored as "AQID".
            set { this.PasswordHash = (value != null) ? Convert.ToBase64String(value) : ""; }
        }

        /// <summary>
        /// Uses the same Base64 encoding and null handling as PassHash, applied to PasswordSalt.
        /// </summary>
        [NotMapped]
        public byte[] PassSalt
        {
            get
            {
                if (string.IsNullOrEmpty(this.PasswordSalt))
                    return null;
                return Convert.FromBase64String(this.PasswordSalt);
            }
            set { this.PasswordSalt = (value != null) ? Convert.ToBase64String(value) : ""; }
        }

        /// <summary>
        /// This is a lifted comparison: with IsEmployee null, null != 1 is true, so a record
        /// without the flag counts as a customer. Values such as 0 or 2 count as customer too.
        /// </summary>
        [NotMapped]
        public bool IsCustomer { get { return this.IsEmployee != 1; } }

        /// <summary>
        /// An alias for the inherited UUID, so a customer's id is the record key itself.
        /// </summary>
        [NotMapped]
        public string CustomerId { get { return this.UUID; } }

        /// <summary>
        /// Identical to IsCustomer: true exactly when IsEmployee is not 1.
        /// </summary>
        [NotMapped]
        public bool IsPersistent
        {
            get { return this.IsCustomer; }
        }

        /// <summary>
        /// Setting true stamps the local DateTime.Now only when no timestamp exists yet, so a
        /// repeated confirmation keeps the first time. Setting false clears the timestamp. The
        /// getter only reports whether one is present.
        /// </summary>
        [NotMapped]
        public bool IsGdpr1Confirmed
        {
            get { return Gdpr1ConfirmedAt != null; }
            set { if (value && Gdpr1ConfirmedAt == null) Gdpr1ConfirmedAt = DateTime.Now; else if (!value) Gdpr1ConfirmedAt = null; }
        }

        /// <summary>
        /// Follows the same stamp-once and clear rules as IsGdpr1Confirmed, applied to
        /// Gdpr2ConfirmedAt.
        /// </summary>
        [NotMapped]
        public bool IsGdpr2Confirmed
        {
            get { return Gdpr2ConfirmedAt != null; }
            set { if (value && Gdpr2ConfirmedAt == null) Gdpr2ConfirmedAt = DateTime.Now; else if (!value) Gdpr2ConfirmedAt = null; }
        }

        /// <summary>
        /// Follows the same stamp-once and clear rules, applied to Gdpr3ConfirmedAt.
        /// </summary>
        [NotMapped]
        public bool IsGdpr3Confirmed
        {
            get { return Gdpr3ConfirmedAt != null; }
            set { if (value && Gdpr3ConfirmedAt == null) Gdpr3ConfirmedAt = DateTime.Now; else if (!value) Gdpr3ConfirmedAt = null; }
        }

        /// <summary>
        /// Follows the same stamp-once and clear rules, applied to Gdpr4ConfirmedAt.
        /// </summary>
        [NotMapped]
        public bool IsGdpr4Confirmed
        {
            get { return Gdpr4ConfirmedAt != null; }
            set { if (value && Gdpr4ConfirmedAt == null) Gdpr4ConfirmedAt = DateTime.Now; else if (!value) Gdpr4ConfirmedAt = null; }
        }

        /// <summary>
        /// Follows the same stamp-once and clear rules, applied to Gdpr5ConfirmedAt.
        /// </summary>
        [NotMapped]
        public bool IsGdpr5Confirmed
        {
            get { return Gdpr5ConfirmedAt != null; }
            set { if (value && Gdpr5ConfirmedAt == null) Gdpr5ConfirmedAt = DateTime.Now; else if (!value) Gdpr5ConfirmedAt = null; }
        }

        public override void UpdateEntity(BaseEntity other)
        {
            // After the base values, every stored field is copied, including the raw password,
            // hash and salt text. The consent timestamps are assigned directly, bypassing the
            // IsGdpr setters, so the copied times are kept as they are rather than restamped.
            base.UpdateEntity(other);
            if(other is User user)
            {
                FirstName = user.FirstName;
                LastName = user.LastName;
                Identifier = user.Identifier;
                Username = user.Username;
                Password = user.Password;
                PasswordHash = user.PasswordHash;
                PasswordSalt = user.PasswordSalt;
                Role = user.Role;
                IsActivated = user.IsActivated;
                IsEmployee = user.IsEmployee;
                ToSendEmail = user.ToSendEmail;
                Message = user.Message;
                UserConfiguration = user.UserConfiguration;
                Email = user.Email;
                Gdpr1ConfirmedAt = user.Gdpr1ConfirmedAt;
                Gdpr2ConfirmedAt = user.Gdpr2ConfirmedAt;
                Gdpr3ConfirmedAt = user.Gdpr3ConfirmedAt;
                Gdpr4ConfirmedAt = user.Gdpr4ConfirmedAt;
                Gdpr5ConfirmedAt = user.Gdpr5ConfirmedAt;
            }
        }
    }
}
