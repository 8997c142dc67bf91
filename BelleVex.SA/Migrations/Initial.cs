/*
 * Defines the first database schema for the DataContext. Up creates eighteen tables and Down drops
 * the same eighteen, so reverting removes every table and all its rows. Every table has a non-null
 * text UUID as its only key column. Every table also ends with the same block of columns: Client,
 * nullable CreatedAt/UpdatedAt/DeletedAt timestamps stored as TEXT, and three non-null
 * RemotelyCreated/RemotelyChanged/RemotelyDeleted flags. No foreign keys or indexes are declared,
 * so tables point at each other only through plain nullable text ID columns that the database
 * never checks. Because of that, the tables can be created and dropped in any order.
 */
using System;
using BelleVex.SA.Services.Store;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace BelleVex.SA.Migrations
{
    [DbContext(typeof(DataContext))]
    [Migration("20200101000000_Initial")]
    public partial class Initial : Migration
    {
        /// <summary>
        /// Creates a table for every set of the DataContext, named as the set is.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Activitys must match the name Down passes to DropTable, or reverting fails on a
            // missing table. IsCompleted is a plain bool declared not null, so every row holds 0
            // or 1 and an entity left unset is written as false. Flag-like columns in most other
            // tables are nullable REAL instead. StartDate and EndDate are both nullable, and
            // nothing checks that EndDate falls after StartDate. UserId and Client are free text
            // with no constraint behind them.
            migrationBuilder.CreateTable(
                name: "Activitys",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<string>(type: "TEXT", nullable: true),
                    Status = table.Column<string>(type: "TEXT", nullable: true),
                    Contact = table.Column<string>(type: "TEXT", nullable: true),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Result = table.Column<string>(type: "TEXT", nullable: true),
                    IsCompleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    UserId = table.Column<string>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key is the text UUID alone, so inserting a second row with the same UUID
                    // fails with a constraint error. No other column is unique. Every table in
                    // this migration names its key PK_ followed by the table name.
                    table.PrimaryKey("PK_Activitys", x => x.UUID);
                });

            // Customers is the widest table. Numeric fields such as CustomerNr, Age and the three
            // AddressType columns are nullable REAL, read back as doubles. For example, a
            // CustomerNr of 1001 comes back as 1001.0, and whole numbers above 2^53 can no longer
            // be told apart. IsCompany is also nullable REAL, so a reader turning it into a flag
            // must handle null as well as 0 and other numbers. Age and Birthdate are stored side
            // by side, and nothing in the schema keeps them consistent.
            migrationBuilder.CreateTable(
                name: "Customers",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    Accomodation = table.Column<string>(type: "TEXT", nullable: true),
                    Address = table.Column<string>(type: "TEXT", nullable: true),
                    AddressTypeContact = table.Column<double>(type: "REAL", nullable: true),
                    AddressTypeEmergency = table.Column<double>(type: "REAL", nullable: true),
                    AddressTypePartner = table.Column<double>(type: "REAL", nullable: true),
                    Age = table.Column<double>(type: "REAL", nullable: true),
                    Birthdate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    City = table.Column<string>(type: "TEXT", nullable: true),
                    Company = table.Column<string>(type: "TEXT", nullable: true),
                    Country = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerNr = table.Column<double>(type: "REAL", nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    FamilyId = table.Column<string>(type: "TEXT", nullable: true),
                    Fax = table.Column<string>(type: "TEXT", nullable: true),
                    FirstName = table.Column<string>(type: "TEXT", nullable: true),
                    FullName = table.Column<string>(type: "TEXT", nullable: true),
                    Homepage = table.Column<string>(type: "TEXT", nullable: true),
                    ImageUrl = table.Column<string>(type: "TEXT", nullable: true),
                    IsCompany = table.Column<double>(type: "REAL", nullable: true),
                    Language = table.Column<string>(type: "TEXT", nullable: true),
                    LastName = table.Column<string>(type: "TEXT", nullable: true),
                    Level = table.Column<string>(type: "TEXT", nullable: true),
                    Mobile = table.Column<string>(type: "TEXT", nullable: true),
                    Mobile2 = table.Column<string>(type: "TEXT", nullable: true),
                    Mobile3 = table.Column<string>(type: "TEXT", nullable: true),
                    Phone = table.Column<string>(type: "TEXT", nullable: true),
                    PriceId = table.Column<string>(type: "TEXT", nullable: true),
                    RefId = table.Column<string>(type: "TEXT", nullable: true),
                    SpecialRequests = table.Column<string>(type: "TEXT", nullable: true),
                    Status = table.Column<string>(type: "TEXT", nullable: true),
                    Taxnumber = table.Column<string>(type: "TEXT", nullable: true),
                    TitlePrefix = table.Column<string>(type: "TEXT", nullable: true),
                    TitleSuffix = table.Column<string>(type: "TEXT", nullable: true),
                    UserId = table.Column<string>(type: "TEXT", nullable: true),
                    Zip = table.Column<string>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Since only UUID is a key, two customers may share the same CustomerNr, Email
                    // or FamilyId without any error from the database.
                    table.PrimaryKey("PK_Customers", x => x.UUID);
                });

            // MeetingTime is a TimeSpan stored as TEXT, separate from the Start and End DateTime
            // columns. A time of day and a full date therefore live in different columns and are
            // not tied together. InstructorId and TicketId are unchecked text references, so a row
            // can name an instructor or ticket that has no row anywhere.
            migrationBuilder.CreateTable(
                name: "Dates",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    InstructorId = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    MeetingTime = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    Start = table.Column<DateTime>(type: "TEXT", nullable: true),
                    End = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TicketId = table.Column<string>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Uniqueness on the Dates table rests on UUID only, so two rows with the same
                    // Name, Start and InstructorId are allowed.
                    table.PrimaryKey("PK_Dates", x => x.UUID);
                });

            // Date, TimeStart and TimeEnd are three separate DateTime columns. The schema does not
            // require the date part of TimeStart or TimeEnd to equal Date, nor TimeEnd to follow
            // TimeStart. IsRoughDispo and IsAbsence are nullable REAL, so each can be null, 0 or
            // another number. The same scheduling columns (InstructorId, Date, TimeStart, TimeEnd,
            // IsRoughDispo, Name, MeetingPoint) also appear in GroupAssignments.
            migrationBuilder.CreateTable(
                name: "Dispositions",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    InstructorId = table.Column<string>(type: "TEXT", nullable: true),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TimeStart = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TimeEnd = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsRoughDispo = table.Column<double>(type: "REAL", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    Level = table.Column<string>(type: "TEXT", nullable: true),
                    MeetingPoint = table.Column<string>(type: "TEXT", nullable: true),
                    IsAbsence = table.Column<double>(type: "REAL", nullable: true),
                    CalendarColor = table.Column<string>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The text UUID is the only constraint on Dispositions, so overlapping time
                    // ranges for one InstructorId are stored without complaint.
                    table.PrimaryKey("PK_Dispositions", x => x.UUID);
                });

            // DocumentType is a non-null int and LatestLocalFile a non-null bool, both stored as
            // INTEGER. Every insert must carry a value for each, and an entity that never sets
            // them writes 0 and false. DocumentUrl stays nullable, so a row may describe a
            // document with no location recorded.
            migrationBuilder.CreateTable(
                name: "ExternalDocuments",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    DocumentType = table.Column<int>(type: "INTEGER", nullable: false),
                    DocumentUrl = table.Column<string>(type: "TEXT", nullable: true),
                    LatestLocalFile = table.Column<bool>(type: "INTEGER", nullable: false),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The text UUID alone identifies each row of ExternalDocuments; DocumentUrl is
                    // not unique, so two rows may point at the same URL.
                    table.PrimaryKey("PK_ExternalDocuments", x => x.UUID);
                });

            // GroupAssignments repeats the scheduling columns of Dispositions and adds
            // ItemGroupId, Description, PerformanceGroup and MaxPersons. MaxPersons is a nullable
            // REAL with no link to any other table, so the database has no way to count assigned
            // people against it. A value of 8 is only a number stored beside the row.
            migrationBuilder.CreateTable(
                name: "GroupAssignments",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    InstructorId = table.Column<string>(type: "TEXT", nullable: true),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TimeStart = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TimeEnd = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsRoughDispo = table.Column<double>(type: "REAL", nullable: true),
                    ItemGroupId = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    PerformanceGroup = table.Column<string>(type: "TEXT", nullable: true),
                    MaxPersons = table.Column<double>(type: "REAL", nullable: true),
                    MeetingPoint = table.Column<string>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Only UUID is unique here, so the same ItemGroupId and InstructorId may
                    // appear on any number of rows.
                    table.PrimaryKey("PK_GroupAssignments", x => x.UUID);
                });

            // Time1, Time2, PenaltyTime and TotalTime are stored as free text, not as numbers or
            // TimeSpan. Sorting them in the database therefore compares characters: "9.50" sorts
            // after "10.20" because '9' is greater than '1'. TotalTime is its own column and is
            // not computed from the others. Rank, StartNumber and RankGroup are nullable REAL.
            // CustomerName sits beside CustomerId, so a name changed in Customers does not reach
            // this table by itself.
            migrationBuilder.CreateTable(
                name: "SkiRaceAttendees",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    Time1 = table.Column<string>(type: "TEXT", nullable: true),
                    Time2 = table.Column<string>(type: "TEXT", nullable: true),
                    PenaltyTime = table.Column<string>(type: "TEXT", nullable: true),
                    TotalTime = table.Column<string>(type: "TEXT", nullable: true),
                    Rank = table.Column<double>(type: "REAL", nullable: true),
                    StartNumber = table.Column<double>(type: "REAL", nullable: true),
                    RankGroup = table.Column<double>(type: "REAL", nullable: true),
                    TicketId = table.Column<string>(type: "TEXT", nullable: true),
                    RaceId = table.Column<string>(type: "TEXT", nullable: true),
                    UserId = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerName = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerId = table.Column<string>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The text UUID is the only key, so one CustomerId can be entered twice for
                    // the same RaceId and both rows are kept.
                    table.PrimaryKey("PK_SkiRaceAttendees", x => x.UUID);
                });

            // StartDate is a DateTime, while StartTime is a TimeSpan held in its own TEXT column.
            // A race start therefore needs both columns read together. PrizeDate and PrizePoint
            // stand apart from the start columns. Besides UUID, the table keeps a separate
            // nullable RaceId text column. The schema does not say which of the two the RaceId in
            // SkiRaceAttendees refers to.
            migrationBuilder.CreateTable(
                name: "SkiRaces",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    StartPoint = table.Column<string>(type: "TEXT", nullable: true),
                    PrizePoint = table.Column<string>(type: "TEXT", nullable: true),
                    PrizeDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    StartTime = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    UserId = table.Column<string>(type: "TEXT", nullable: true),
                    RaceId = table.Column<string>(type: "TEXT", nullable: true),
                    Summary = table.Column<string>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // UUID is the only unique column, so two races may share the same RaceId
                    // value.
                    table.PrimaryKey("PK_SkiRaces", x => x.UUID);
                });

            // Staffs repeats the name and contact columns found in Customers (FirstName, LastName,
            // TitlePrefix, TitleSuffix, Phone, Mobile, Email, ImageUrl) without any link between
            // the two tables. StaffNr is a nullable REAL, so a staff number comes back as a
            // double. StaffType and Function are free text with no list of allowed values in the
            // schema.
            migrationBuilder.CreateTable(
                name: "Staffs",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    StaffNr = table.Column<double>(type: "REAL", nullable: true),
                    FirstName = table.Column<string>(type: "TEXT", nullable: true),
                    LastName = table.Column<string>(type: "TEXT", nullable: true),
                    TitlePrefix = table.Column<string>(type: "TEXT", nullable: true),
                    TitleSuffix = table.Column<string>(type: "TEXT", nullable: true),
                    Phone = table.Column<string>(type: "TEXT", nullable: true),
                    Function = table.Column<string>(type: "TEXT", nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    ImageUrl = table.Column<string>(type: "TEXT", nullable: true),
                    Mobile = table.Column<string>(type: "TEXT", nullable: true),
                    StaffType = table.Column<string>(type: "TEXT", nullable: true),
                    TimeRecordingMessage = table.Column<string>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key is UUID only, so StaffNr and Email may repeat across rows.
                    table.PrimaryKey("PK_Staffs", x => x.UUID);
                });

            // SenderId and ReceiverId are unchecked text references. IsSms and IsPush are
            // independent nullable REAL columns, so one notification can have both set, neither
            // set, or either left null. Message and Answer share the row, so a reply is stored on
            // the same record as the message it answers.
            migrationBuilder.CreateTable(
                name: "TeamNotifications",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    Message = table.Column<string>(type: "TEXT", nullable: true),
                    Answer = table.Column<string>(type: "TEXT", nullable: true),
                    IsSms = table.Column<double>(type: "REAL", nullable: true),
                    IsPush = table.Column<double>(type: "REAL", nullable: true),
                    Status = table.Column<string>(type: "TEXT", nullable: true),
                    SenderId = table.Column<string>(type: "TEXT", nullable: true),
                    ReceiverId = table.Column<string>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Notifications are told apart only by UUID; the same message to the same
                    // receiver may be stored many times.
                    table.PrimaryKey("PK_TeamNotifications", x => x.UUID);
                });

            // OriginalTicketFeedbackId names a feedback row by text, but no constraint ties it to
            // a UUID in this or any other table. Rating and Enabled are nullable REAL. Language
            // and LanguageId are both kept, and nothing in the schema makes them agree. TicketId
            // is likewise a plain text column.
            migrationBuilder.CreateTable(
                name: "TicketFeedbacks",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    AdditionalInformation = table.Column<string>(type: "TEXT", nullable: true),
                    ReleaseDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    State = table.Column<string>(type: "TEXT", nullable: true),
                    Rating = table.Column<double>(type: "REAL", nullable: true),
                    LanguageId = table.Column<string>(type: "TEXT", nullable: true),
                    Enabled = table.Column<double>(type: "REAL", nullable: true),
                    Type = table.Column<string>(type: "TEXT", nullable: true),
                    Language = table.Column<string>(type: "TEXT", nullable: true),
                    Comment = table.Column<string>(type: "TEXT", nullable: true),
                    TicketId = table.Column<string>(type: "TEXT", nullable: true),
                    OriginalTicketFeedbackId = table.Column<string>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // UUID alone is unique, so several feedback rows may carry the same TicketId
                    // and OriginalTicketFeedbackId.
                    table.PrimaryKey("PK_TicketFeedbacks", x => x.UUID);
                });

            // Sorting is a nullable REAL. In an ascending ORDER BY, SQLite places NULL before any
            // number, so rows with Sorting 2, null and 1 come out as null, 1, 2. LevelCode,
            // LevelId and OriginalTicketLevelId are free text with no constraint behind them.
            // CompletionDate is nullable, so a level without a completion date is a valid row.
            migrationBuilder.CreateTable(
                name: "TicketLevels",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    CompletionDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Rating = table.Column<double>(type: "REAL", nullable: true),
                    Type = table.Column<string>(type: "TEXT", nullable: true),
                    Language = table.Column<string>(type: "TEXT", nullable: true),
                    LanguageId = table.Column<string>(type: "TEXT", nullable: true),
                    Category = table.Column<string>(type: "TEXT", nullable: true),
                    LevelCode = table.Column<string>(type: "TEXT", nullable: true),
                    LevelInfo = table.Column<string>(type: "TEXT", nullable: true),
                    State = table.Column<string>(type: "TEXT", nullable: true),
                    TicketId = table.Column<string>(type: "TEXT", nullable: true),
                    LevelId = table.Column<string>(type: "TEXT", nullable: true),
                    Sorting = table.Column<double>(type: "REAL", nullable: true),
                    OriginalTicketLevelId = table.Column<string>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Only UUID is enforced as unique, so one TicketId can hold several rows with
                    // the same LevelId.
                    table.PrimaryKey("PK_TicketLevels", x => x.UUID);
                });

            // Tickets keeps a TicketId text column next to its UUID key. TicketId is nullable and
            // not unique, so it can repeat or be missing. IsPrivate, IsGroup, IsMiddayCare,
            // IsCancelled and IsPayed are all nullable REAL and are not exclusive of one another.
            // Duration and PersonCount are doubles. MeetingTime1 and MeetingTime2 are TimeSpan
            // values stored as TEXT, separate from StartDate and EndDate. CustomerName and
            // CustomerLanguage are copied beside CustomerId, with nothing keeping them in step
            // with Customers.
            migrationBuilder.CreateTable(
                name: "Tickets",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    IsPrivate = table.Column<double>(type: "REAL", nullable: true),
                    IsGroup = table.Column<double>(type: "REAL", nullable: true),
                    IsMiddayCare = table.Column<double>(type: "REAL", nullable: true),
                    IsCancelled = table.Column<double>(type: "REAL", nullable: true),
                    Status = table.Column<string>(type: "TEXT", nullable: true),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Duration = table.Column<double>(type: "REAL", nullable: true),
                    TicketId = table.Column<string>(type: "TEXT", nullable: true),
                    FamilyId = table.Column<string>(type: "TEXT", nullable: true),
                    MeetingPoint = table.Column<string>(type: "TEXT", nullable: true),
                    ItemGroupId = table.Column<string>(type: "TEXT", nullable: true),
                    ItemId = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerId = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerName = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerLanguage = table.Column<string>(type: "TEXT", nullable: true),
                    LevelCode = table.Column<string>(type: "TEXT", nullable: true),
                    InstructorRequestId = table.Column<string>(type: "TEXT", nullable: true),
                    IsPayed = table.Column<double>(type: "REAL", nullable: true),
                    NotesExternal = table.Column<string>(type: "TEXT", nullable: true),
                    PickupLocation = table.Column<string>(type: "TEXT", nullable: true),
                    PersonCount = table.Column<double>(type: "REAL", nullable: true),
                    MeetingTime1 = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    MeetingTime2 = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The UUID key is the only uniqueness rule on Tickets; duplicates in TicketId
                    // are accepted.
                    table.PrimaryKey("PK_Tickets", x => x.UUID);
                });

            // TotalHours and TargetHours are independent REAL columns, and neither is computed by
            // the database. MealsTotal is stored on its own rather than summed from
            // MealsGlutenfree, MealsLactosefree and MealsVegetarian. For example, a row may hold
            // MealsTotal 5 with 2 gluten-free and 1 vegetarian, and nothing checks that.
            // PersonsNextDay and PersonsNextDayManual are both kept, so the stored row does not
            // decide which one applies.
            migrationBuilder.CreateTable(
                name: "TimeRecordings",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TotalHours = table.Column<double>(type: "REAL", nullable: true),
                    TargetHours = table.Column<double>(type: "REAL", nullable: true),
                    Completed = table.Column<double>(type: "REAL", nullable: true),
                    UserId = table.Column<string>(type: "TEXT", nullable: true),
                    MealsTotal = table.Column<double>(type: "REAL", nullable: true),
                    MealsGlutenfree = table.Column<double>(type: "REAL", nullable: true),
                    MealsLactosefree = table.Column<double>(type: "REAL", nullable: true),
                    MealsVegetarian = table.Column<double>(type: "REAL", nullable: true),
                    MealsRestaurant = table.Column<string>(type: "TEXT", nullable: true),
                    MealsTime = table.Column<string>(type: "TEXT", nullable: true),
                    MealsNotes = table.Column<string>(type: "TEXT", nullable: true),
                    PersonsNextDay = table.Column<double>(type: "REAL", nullable: true),
                    PersonsNextDayManual = table.Column<double>(type: "REAL", nullable: true),
                    MealTicketsTotal = table.Column<double>(type: "REAL", nullable: true),
                    MealTicketsReported = table.Column<double>(type: "REAL", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Only UUID is unique, so one UserId may have several recordings for the same
                    // Date. The two item tables below refer to a recording through their
                    // TimeRecordingId text column.
                    table.PrimaryKey("PK_TimeRecordings", x => x.UUID);
                });

            // IsApproved is the one REAL column in this migration declared not null. Every row
            // must carry a number, and an entity that never sets it writes 0. TicketMissing, by
            // contrast, stays nullable. TicketValidFrom and TicketValidUntil are separate nullable
            // dates, with no check that one precedes the other. TimeRecordingId is an unchecked
            // text reference to TimeRecordings.
            migrationBuilder.CreateTable(
                name: "TimeRecordingTicketItems",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    TicketNumber = table.Column<double>(type: "REAL", nullable: true),
                    IsApproved = table.Column<double>(type: "REAL", nullable: false),
                    State = table.Column<string>(type: "TEXT", nullable: true),
                    TimeRecordingId = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerName = table.Column<string>(type: "TEXT", nullable: true),
                    UserId = table.Column<string>(type: "TEXT", nullable: true),
                    TicketMissing = table.Column<double>(type: "REAL", nullable: true),
                    TicketType = table.Column<string>(type: "TEXT", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    TicketValidFrom = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TicketValidUntil = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The UUID key is the only constraint, so the same TicketNumber can be listed
                    // twice under one TimeRecordingId.
                    table.PrimaryKey("PK_TimeRecordingTicketItems", x => x.UUID);
                });

            // Start and End are TimeSpan values stored as TEXT, so they hold a time of day without
            // a date. An item running from 22:00 to 01:00 has an End smaller than its Start, and
            // the schema accepts it as is. ItemTypeString is free text. TimeRecordingId links to
            // TimeRecordings only by value.
            migrationBuilder.CreateTable(
                name: "TimeRecordingTimeItems",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    Start = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    End = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    TimeRecordingId = table.Column<string>(type: "TEXT", nullable: true),
                    UserId = table.Column<string>(type: "TEXT", nullable: true),
                    ItemTypeString = table.Column<string>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Items are told apart by UUID only, so overlapping Start and End spans under
                    // one TimeRecordingId are all kept.
                    table.PrimaryKey("PK_TimeRecordingTimeItems", x => x.UUID);
                });

            // UserRequests holds several kinds of request in one row shape. Each kind has its own
            // nullable REAL flag (IsAbsenceRecord, IsTicketExtensionRecord, IsTicketDataRecord,
            // IsCustomerDataRecord, IsSkiRaceChange) next to its own group of columns. Nothing in
            // the schema stops two flags from being set on one row. IsRejected and IsAccepted are
            // separate nullable columns, so a row can have both null, one set, or both set.
            migrationBuilder.CreateTable(
                name: "UserRequests",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    IsRejected = table.Column<double>(type: "REAL", nullable: true),
                    IsAccepted = table.Column<double>(type: "REAL", nullable: true),
                    UserId = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerId = table.Column<string>(type: "TEXT", nullable: true),
                    IsAbsenceRecord = table.Column<double>(type: "REAL", nullable: true),
                    AbsenceBegin = table.Column<DateTime>(type: "TEXT", nullable: true),
                    AbsenceEnd = table.Column<DateTime>(type: "TEXT", nullable: true),
                    AbsenceTimeOfDay = table.Column<string>(type: "TEXT", nullable: true),
                    IsTicketExtensionRecord = table.Column<double>(type: "REAL", nullable: true),
                    IsTicketDataRecord = table.Column<double>(type: "REAL", nullable: true),
                    TicketExtensionBegin = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TicketExtensionEnd = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TicketId = table.Column<string>(type: "TEXT", nullable: true),
                    IsCustomerDataRecord = table.Column<double>(type: "REAL", nullable: true),
                    CustomerDataMobile1 = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerDataMobile2 = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerDataMobile3 = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerDataLeveldId = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerName = table.Column<string>(type: "TEXT", nullable: true),
                    IsSkiRaceChange = table.Column<double>(type: "REAL", nullable: true),
                    SkiRaceChangeType = table.Column<string>(type: "TEXT", nullable: true),
                    SkiRaceId = table.Column<string>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // UUID is the only unique column, so one UserId may file several requests for
                    // the same TicketId or SkiRaceId.
                    table.PrimaryKey("PK_UserRequests", x => x.UUID);
                });

            // Each Flag column is paired by name with a value column: FlagMealRestaurant with
            // MealRestaurant, FlagMealTime with MealTime, FlagLevel with Level, and
            // FlagMeetingPoint with MeetingPoint. All eight are nullable, and the schema does not
            // require a value when its flag is set, or the reverse. LevelAbbreviation stands
            // beside Level with no flag of its own.
            migrationBuilder.CreateTable(
                name: "ValueLists",
                columns: table => new
                {
                    UUID = table.Column<string>(type: "TEXT", nullable: false),
                    FlagMealRestaurant = table.Column<double>(type: "REAL", nullable: true),
                    FlagMealTime = table.Column<double>(type: "REAL", nullable: true),
                    FlagLevel = table.Column<double>(type: "REAL", nullable: true),
                    FlagMeetingPoint = table.Column<double>(type: "REAL", nullable: true),
                    MealRestaurant = table.Column<string>(type: "TEXT", nullable: true),
                    MealTime = table.Column<string>(type: "TEXT", nullable: true),
                    Level = table.Column<string>(type: "TEXT", nullable: true),
                    LevelAbbreviation = table.Column<string>(type: "TEXT", nullable: true),
                    MeetingPoint = table.Column<string>(type: "TEXT", nullable: true),
                    Client = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemotelyCreated = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyChanged = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemotelyDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // This is the last of the eighteen CreateTable calls. Once it runs, Up has
                    // created every table that Down removes.
                    table.PrimaryKey("PK_ValueLists", x => x.UUID);
                });
        }

        /// <summary>
        /// Drops the eighteen tables that Up creates, along with every row in them. The order
        /// differs from Up, which works only because no table declares a foreign key on another.
        /// Adding such a constraint later would require dropping the referencing table before the
        /// one it points to.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each name passed to DropTable must match the name given to CreateTable in Up
            // exactly, including the Activitys spelling. A mismatch makes the revert fail on a
            // table that does not exist.
            migrationBuilder.DropTable(
                name: "Activitys");

            migrationBuilder.DropTable(
                name: "Customers");

            migrationBuilder.DropTable(
                name: "Dates");

            migrationBuilder.DropTable(
                name: "ExternalDocuments");

            migrationBuilder.DropTable(
                name: "GroupAssignments");

            // SkiRaces is dropped here, well before SkiRaceAttendees. That order is accepted only
            // because no constraint links the attendees' RaceId to this table.
            migrationBuilder.DropTable(
                name: "SkiRaces");

            migrationBuilder.DropTable(
                name: "Staffs");

            migrationBuilder.DropTable(
                name: "TicketFeedbacks");

            migrationBuilder.DropTable(
                name: "TicketLevels");

            migrationBuilder.DropTable(
                name: "Tickets");

            migrationBuilder.DropTable(
                name: "TimeRecordings");

            migrationBuilder.DropTable(
                name: "TimeRecordingTicketItems");

            // TimeRecordingTimeItems and TimeRecordingTicketItems go after TimeRecordings. Since
            // TimeRecordingId is plain text, dropping the parent first leaves nothing for the
            // database to reject.
            migrationBuilder.DropTable(
                name: "TimeRecordingTimeItems");

            migrationBuilder.DropTable(
                name: "ValueLists");

            // SkiRaceAttendees, UserRequests, Dispositions and TeamNotifications come last. They
            // are not in the position Up created them in, so this list must be checked against Up
            // by name, not by order.
            migrationBuilder.DropTable(
                name: "SkiRaceAttendees");

            migrationBuilder.DropTable(
                name: "UserRequests");

            migrationBuilder.DropTable(
                name: "Dispositions");

            // After this final drop, none of the eighteen tables from Up remain.
            migrationBuilder.DropTable(
                name: "TeamNotifications");
        }
    }
}
