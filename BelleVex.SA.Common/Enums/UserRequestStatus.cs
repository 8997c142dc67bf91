/*
 * Values are implicit: Open and InProgress are 0, Rejected is 1 and Accepted is 2.
 */
namespace BelleVex.SA.Common.Enums;

using System;

[Flags]
public enum UserRequestStatus : byte
{
    Open,
    Rejected,
    Accepted,

    InProgress = Open,
}
