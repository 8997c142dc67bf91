/*
 * Keys for per-user settings, read through ISettingsService.GetUserConfiguration as a string or a
 * bool.
 */
namespace BelleVex.SA.Helpers
{
    public enum UserConfigurationKey
    {
        AllowedStaffTypes,
        CustomUrl,
        TimeRecordingTimeAccess,
        DisableTimeRecordingAfter,
        PersonsTomorrowEntryRequired
    }
}
