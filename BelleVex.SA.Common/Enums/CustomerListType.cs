/*
 * Byte flags for customer lists: All is 3, that is Partner | Emergency, and the ...Customer names
 * alias the single flags.
 */
namespace BelleVex.SA.Common.Enums
{
    using System;

    [Flags]
    public enum CustomerListType : byte
    {
        None = 0,
        Partner = 1,
        Emergency = 2,

        PartnerCustomer = Partner,
        EmergencyCustomer = Emergency,
        All = Partner | Emergency,
    }
}
