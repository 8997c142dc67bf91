namespace BelleVex.ODBC
{
    /// <summary>
    /// The FileMaker field types. Text, Number, Date, Time, Timestamp and Container are the names
    /// the Data API reports for a field (compared without regard to case); CharacterStr,
    /// NumberDouble, ShortDate, TimeText and ShortTimestamp are the names the entities use for the
    /// same types and share their values. Of names that share a value, ToString gives the one the
    /// runtime's lookup lands on, which depends on the order of declaration: this order makes it
    /// the Data API's name for each of the six values.
    /// </summary>
    public enum FMFieldType
    {
        CharacterStr = 0,
        Number = 1,
        ShortDate = 2,
        Time = 3,
        Timestamp = 4,
        Container = 5,

        Text = CharacterStr,
        NumberDouble = Number,
        Date = ShortDate,
        TimeText = Time,
        ShortTimestamp = Timestamp,
    }
}
