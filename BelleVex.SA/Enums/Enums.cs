/*
 * Holds the app's enumerations; Menu lists the main menu's entries.
 */
namespace BelleVex.SA.Enums
{
    public static class Enums
    {
        /// <summary>
        /// The entries of the main menu.
        /// </summary>
        public enum Menu
        {
            /// <summary>
            /// Values count up from 0 in this order, so Dashboard is 0 and Custom is 10.
            /// </summary>
            Dashboard,
            Tickets,
            TimeTracking,
            Calendar,
            SkiRaces,
            Staff,
            Customers,
            UserRequests,
            TeamNotifications,
            ExternalDocuments,
            Custom,
        }
    }
}
