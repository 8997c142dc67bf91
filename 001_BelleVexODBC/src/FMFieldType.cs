namespace BelleVex.ODBC
{
    /// <summary>
    /// The FileMaker field types. The first six are the names the Data API reports for a field
    /// (compared without regard to case); the others are the names the entities use for the same
    /// types and share their values.
    /// </summary>
    public enum FMFieldType
    {
        Text,
        Number,
        Date,
        Time,
        Timestamp,
        Container,

        CharacterStr = Text,
        NumberDouble = Number,
        ShortDate = Date,
        TimeText = Time,
        ShortTimestamp = Timestamp,
    }
}
