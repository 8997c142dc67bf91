/*
 * Checks the private bookings day view, the group and ticket detail pages, and level ratings of
 * the logged-in app, mostly by slicing the screen transcript between step names with Phone.Between
 * and Phone.After. The last test routes the app through a BackEndProxy and switches its Fail flag
 * off between steps. It then looks at the level data the proxy recorded.
 */
using Xunit;

namespace BelleVex.Tests
{
    public class TicketsTests : IClassFixture<ApiStandIn>
    {
        private readonly ApiStandIn api;

        public TicketsTests(ApiStandIn api)
        {
            this.api = api;
        }

        /// <summary>
        /// A private ticket shows on each day one of its dates covers, in the order of the start.
        /// </summary>
        [Fact]
        public void MyDayShowsTheTicketsWhoseDatesCoverItAndTheGroups()
        {
            // Next moves to tomorrow and each PreviousButtonIcon#2 tap goes one day back, so the
            // transcript holds tomorrow, then today again, then yesterday.
            string screen = Phone.LoggedIn(Phone.NewData(this.api.Url), "anna", "snow1", "tap Private bookings", "tap NextButtonIcon", "tap PreviousButtonIcon#2", "tap PreviousButtonIcon#2");

            string today = Phone.Between(screen, "tap Private bookings", "tap NextButtonIcon");
            Assert.Contains("1001 | Lena Huber | 10:00 | 12:00", today);
            Assert.DoesNotContain("1004", today);
            Assert.Contains("Blue group | 09:00 | 11:00", today);
            string tomorrow = Phone.Between(screen, "tap NextButtonIcon", "tap PreviousButtonIcon#2");
            // Both tickets cover tomorrow, and the 10:00 start must come before the 14:00 one.
            Assert.True(tomorrow.IndexOf("1001 | Lena Huber | 10:00") < tomorrow.IndexOf("1004 | Tom Walker | 14:00"));
            // The step name repeats, so LastIndexOf picks the second tap, the one that leads to
            // yesterday, and takes the text from there to the end.
            string yesterday = screen.Substring(screen.LastIndexOf("> tap PreviousButtonIcon#2"));
            Assert.DoesNotContain("1001", yesterday);
        }

        [Fact]
        public void GroupParticipantsAreSortedByNameAndOpenTheirTicket()
        {
            string screen = Phone.LoggedIn(Phone.NewData(this.api.Url), "anna", "snow1", "tap Private bookings", "tap Blue group", "tap Tom Walker");

            string group = Phone.Between(screen, "tap Blue group", "tap Tom Walker");
            Assert.Contains("Beginners", group);
            Assert.Contains("Valley station", group);
            // Ticket 1003 is listed before 1002, so the order follows the names, not the numbers.
            Assert.True(group.IndexOf("1003 | Mia Gruber") < group.IndexOf("1002 | Tom Walker"));
            Assert.Contains("== TicketDetailsView ==", Phone.After(screen, "tap Tom Walker"));
            Assert.Contains("1002", Phone.After(screen, "tap Tom Walker"));
        }

        [Fact]
        public void TicketDetailsShowTheTicketTheCustomerAndTheLevelsDone()
        {
            string screen = Phone.LoggedIn(Phone.NewData(this.api.Url), "anna", "snow1", "tap Private bookings", "tap 1001", "tap SMSButtonIcon", "tap ExtendTimeButtonIcon");

            string details = Phone.Between(screen, "tap 1001", "tap SMSButtonIcon");
            Assert.Contains("Private lesson 2h", details);
            Assert.Contains("Hotel Alpenrose", details);
            Assert.Contains("09:45", details);
            Assert.Matches(@"\d / 2", details);
            // The ticket covers today through tomorrow, shown as two dd.MM.yyyy dates with a dash
            // line between them, joined by \n only.
            Assert.Contains($"{System.DateTime.Today:dd.MM.yyyy}\n-\n{System.DateTime.Today.AddDays(1):dd.MM.yyyy}", details);
            Assert.Contains("[phone] SMS to +43 660 1111111", Phone.After(screen, "tap SMSButtonIcon"));
            Assert.Contains("== UserRequestDetailsView ==", Phone.After(screen, "tap ExtendTimeButtonIcon"));
        }

        [Fact]
        public void RatingsAreSavedAndSentAndKeptWhenTheServerFails()
        {
            using var api = new ApiStandIn();
            // The app's data folder gets the proxy's URL, so its calls go through the proxy rather
            // than straight to api.
            using var proxy = new BackEndProxy(api.Url);
            // The rating that failed is sent with the next refresh of the list, before the ticket
            // tables are cleared.
            string screen = Phone.Run(Phone.NewData(proxy.Url), false, new[] { "type User anna", "type Password snow1", "type Client demo", "tap Log in",
                "tap Private bookings", "tap 1001", "tap Edit levels", "tap Parallel turns", "type rating 4", "tap Save", "back", "tap Edit levels", "tap Lift riding", "tap smileysad", "tap Save", "ok", "back" },
                () => proxy.Fail = false, "back", "refresh");

            Assert.Contains("| Parallel turns | [rating] 4", Phone.After(screen, "type rating 4"));
            // Cutting at the next "> tap Lift riding" marker limits the check to the page after
            // the first save, where one of two levels is done.
            Assert.Contains("1 / 2", Phone.After(screen, "tap Save").Substring(0, Phone.After(screen, "tap Save").IndexOf("> tap Lift riding")));
            Assert.Contains("[alert] Error: Sync failed:", Phone.After(screen, "tap smileysad"));
            Assert.Contains("Lift riding | [image smileysad_48.png]", Phone.After(screen, "ok"));
            Assert.Contains("2 / 2", Phone.After(screen, "ok"));
            // Both the number rating and the smiley-rated level L2 must appear in what the proxy
            // recorded once Fail was off.
            Assert.Contains("\"Rating\":4", proxy.Levels);
            Assert.Contains("\"LevelId\":\"L2\"", proxy.Levels);
        }
    }
}
