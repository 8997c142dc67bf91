/*
 * Formats dates as fixed-pattern strings, optionally shifted by an offset first.
 */
using System;

namespace BelleVex.SA.Helpers
{
    public static class Extensions
    {
        public static String ToStringDate(this System.DateTime value, TimeSpan serverOffset)
        {
            // For example, 10:00 with a two-hour offset gives "...T12:00:00Z"; the Z is literal
            // text.
            return value.Add(serverOffset).ToString("yyyy-MM-ddTHH:mm:ssZ");
        }
        public static String ToStringDate(this System.DateTime value)
        {
            return value.ToStringDate(TimeSpan.Zero);
        }
    }
}
