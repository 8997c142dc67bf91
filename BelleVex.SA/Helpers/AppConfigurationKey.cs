/*
 * Keys for app-level settings, read through ISettingsService.GetAppConfiguration as a string or a
 * bool.
 */
namespace BelleVex.SA.Helpers
{
    public enum AppConfigurationKey
    {
        ShowGroupTicketsInsteadOfGroups,
        HideTimeRecordingByTime,
        HideMapInCustomers,
        HideGroupTicketsInCalendar,
        ShowCalculatedMealsOnly,
        TicketDaysBack,
        TicketDaysForward
    }
}
