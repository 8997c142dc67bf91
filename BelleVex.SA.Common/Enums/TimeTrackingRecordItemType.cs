/*
 * Byte values follow declaration order: Time 0, Project 1, Ticket 2.
 */
namespace BelleVex.SA.Common.Enums;

public enum TimeTrackingRecordItemType : byte
{
    Time,
    Project,
    Ticket,
}
