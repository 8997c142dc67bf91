/*
 * Drives the customers and staff screens through Phone against ApiStandIn and checks the screen
 * text that follows given steps. It covers search and list filters, single rows when refreshes
 * overlap a load, call, SMS, mail and copy actions with their error alerts, and the staff type
 * filter.
 */
using Xunit;

namespace BelleVex.Tests
{
    public class CustomersStaffTests : IClassFixture<ApiStandIn>
    {
        private readonly ApiStandIn api;

        public CustomersStaffTests(ApiStandIn api)
        {
            this.api = api;
        }

        [Fact]
        public void CustomersAreSearchedByNameAndFilteredByList()
        {
            string screen = Phone.LoggedIn(Phone.NewData(this.api.Url), "anna", "snow1", "menu", "tap Customers", "type Search huber", "type Search", "tap All customers", "Emergency contacts");

            string list = Phone.After(screen, "tap Customers");
            // Cutting at the next "> type" step keeps only the list shown before anything was
            // searched.
            Assert.Contains("Lena Huber", list.Substring(0, list.IndexOf("> type")));
            Assert.Contains("Tom Walker", list.Substring(0, list.IndexOf("> type")));
            string searched = Phone.After(screen, "type Search huber");
            // The trailing newline makes the cut stop at the step that clears the search, not at
            // "> type Search huber", which starts with the same text.
            Assert.DoesNotContain("Tom Walker", searched.Substring(0, searched.IndexOf("> type Search\n")));
            string emergency = Phone.After(screen, "Emergency contacts");
            Assert.Contains("Tom Walker", emergency);
            Assert.DoesNotContain("Lena Huber", emergency);
        }

        [Fact]
        public void RefreshesWhileALoadRunsDoNotListTheCustomersTwice()
        {
            // SlowPath names /customers, the load the three refreshes overlap; the last argument
            // sleeps 5000 ms before the screen is read.
            using var proxy = new BackEndProxy(this.api.Url) { SlowPath = "/customers" };
            string screen = Phone.Run(Phone.NewData(proxy.Url), false, new[] { "type User anna", "type Password snow1", "type Client demo", "tap Log in", "menu", "tap Customers", "refresh", "refresh", "refresh" },
                () => System.Threading.Thread.Sleep(5000));

            // Only the last CustomersView screen counts, and Lena Huber must appear in it exactly
            // once.
            string last = screen.Substring(screen.LastIndexOf("== CustomersView =="));
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(last, "Lena Huber"));
        }

        [Fact]
        public void CustomerDetailsCallTextMailAndCopyOrSayWhatIsMissing()
        {
            string screen = Phone.LoggedIn(Phone.NewData(this.api.Url), "anna", "snow1", "menu", "tap Customers", "tap Lena Huber", "tap PhoneButtonIcon", "tap SMSButtonIcon", "tap CopyButtonIcon", "ok",
                "back", "tap Tom Walker", "tap SMSButtonIcon", "ok", "tap MailButtonIcon", "ok", "tap PhoneButtonIcon", "tap Customer data", "back", "back", "tap Mia Gruber");

            // Lena has a mobile number for call, SMS and copy. Tom has neither mobile nor e-mail,
            // so those taps give error alerts that each "ok" dismisses, while his call goes to +44
            // 20 1234567. Mia's map has no pins.
            Assert.Contains("[phone] call +43 660 1111111", Phone.After(screen, "tap Lena Huber"));
            Assert.Contains("[phone] SMS to +43 660 1111111", Phone.After(screen, "tap Lena Huber"));
            Assert.Contains("[alert] Copied to clipboard: +43 660 1111111", Phone.After(screen, "tap CopyButtonIcon"));
            Assert.Contains("[map: 1 pins: Lena Huber]", Phone.Between(screen, "tap Lena Huber", "tap PhoneButtonIcon"));
            Assert.Contains("[map: 0 pins]", Phone.After(screen, "tap Mia Gruber"));
            Assert.Contains("[alert] Error: No mobile number", Phone.After(screen, "tap Tom Walker"));
            Assert.Contains("[alert] Error: No e-mail address", Phone.After(screen, "tap MailButtonIcon"));
            Assert.Contains("[phone] call +44 20 1234567", Phone.After(screen, "tap Tom Walker"));
            Assert.Contains("== UserRequestDetailsView ==", Phone.After(screen, "tap Customer data"));
        }

        [Fact]
        public void StaffListKeepsToTheAllowedTypesAndShowsDetails()
        {
            string screen = Phone.LoggedIn(Phone.NewData(this.api.Url), "anna", "snow1", "menu", "tap Staff", "tap All", "All", "type Search kog", "tap Ben Kogler", "tap PhoneButtonIcon", "tap MailButtonIcon", "ok");

            // The type chooser offers only All and Instructor, and Olga Office must stay out of
            // the staff list.
            Assert.Contains("[choose] All: All / Instructor", screen);
            string list = Phone.After(screen, "tap Staff");
            Assert.Contains("Anna Berg", list);
            Assert.DoesNotContain("Olga Office", list);
            Assert.DoesNotContain("Anna Berg", Phone.After(screen, "type Search kog").Substring(0, Phone.After(screen, "type Search kog").IndexOf("> tap Ben")));
            Assert.Contains("Snowboard instructor", Phone.After(screen, "tap Ben Kogler"));
            Assert.Contains("[phone] call +43 512 555555", Phone.After(screen, "tap PhoneButtonIcon"));
            Assert.Contains("[alert] Error: No e-mail address", Phone.After(screen, "tap MailButtonIcon"));
        }
    }
}
