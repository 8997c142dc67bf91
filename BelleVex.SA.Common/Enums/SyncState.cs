/*
 * Synced is 0 and the default; NewEntity, Deleted and Changed alias the three Remotely values.
 */
namespace BelleVex.SA.Common.Enums;

public enum SyncState
{
    Synced = 0,
    RemotelyCreated = 1,
    RemotelyDeleted = 2,
    RemotelyChanged = 3,

    NewEntity = RemotelyCreated,
    Deleted = RemotelyDeleted,
    Changed = RemotelyChanged,
}
