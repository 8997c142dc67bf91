/*
 * Plain holder pairing a name with raw byte content.
 */
namespace BelleVex.ODBC
{
    public class FMContainer
    {
        public string Name { get; set; }
        public byte[] Data { get; set; }
    }
}
