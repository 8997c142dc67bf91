/*
 * Byte flags with one bit per request kind, so a request can combine kinds, as in Absence |
 * TicketData = 5.
 */
namespace BelleVex.SA.Common.Enums
{
    using System;

    [Flags]
    public enum UserRequestType : byte
    {
        None = 0,
        Absence = 1,
        TicketExtension = 2,
        TicketData = 4,
        CustomerData = 8,
        SkiRaceAdd = 16,
        SkiRaceRemove = 32,

        /// <summary>
        /// Each alias shares its target's bit, and All sets all six bits, giving 63.
        /// </summary>
        ChangeTicketData = TicketData,
        ChangeCustomerData = CustomerData,
        AddSkiRaceBookingRequest = SkiRaceAdd,
        RemoveSkiRaceBookingRequest = SkiRaceRemove,
        Abuchung = SkiRaceAdd,
        WListe = SkiRaceRemove,
        All = Absence | TicketExtension | TicketData | CustomerData | SkiRaceAdd | SkiRaceRemove,
    }
}
