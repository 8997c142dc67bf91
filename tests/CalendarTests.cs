/*
 * Logs in through Phone against ApiStandIn, opens the calendar, one appointment and its info
 * button, and checks the listed rows and what each tap shows.
 */
using Xunit;

namespace BelleVex.Tests
{
    public class CalendarTests : IClassFixture<ApiStandIn>
    {
        private readonly ApiStandIn api;

        public CalendarTests(ApiStandIn api)
        {
            this.api = api;
        }

        [Fact]
        public void CalendarListsMyTicketsGroupsAndDispositionsButNotTheRoughOnes()
        {
            string screen = Phone.Run(Phone.NewData(this.api.Url), false, "type User anna", "type Password snow1", "type Client demo", "tap Log in",
                "menu", "tap Calendar", "tap Lena Huber", "tap InfoButtonIcon");

            // Rows follow the calendar's text form: day.month, start-end, then title. The expected
            // dates are therefore built from today and tomorrow, and Lift duty's row also ends
            // with its colour as ARGB hex.
            string today = System.DateTime.Today.ToString("dd.MM.");
            string calendar = Phone.After(screen, "tap Calendar");
            Assert.Contains(today + " 09:00-11:00 Blue group", calendar);
            Assert.Contains(today + " 10:00-12:00 Lena Huber", calendar);
            Assert.Contains(today + " 13:00-14:00 Lift duty (#FF3A7ABE)", calendar);
            Assert.Contains(System.DateTime.Today.AddDays(1).ToString("dd.MM.") + " 14:00-15:00 Tom Walker", calendar);
            Assert.DoesNotContain("Rough plan", calendar);
            Assert.Contains("Meeting point: Valley station", Phone.After(screen, "tap Lena Huber"));
            Assert.Contains("== TicketDetailsView ==", Phone.After(screen, "tap InfoButtonIcon"));
        }
    }
}
