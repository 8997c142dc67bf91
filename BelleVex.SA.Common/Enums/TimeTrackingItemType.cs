/*
 * Byte values follow declaration order, from None = 0 to Vacation = 6.
 */
namespace BelleVex.SA.Common.Enums
{
    public enum TimeTrackingItemType : byte
    {
        None,
        Work,
        SpecialWork,
        Holiday,
        Ill,
        CompensatoryTime,
        Vacation,
    }
}
