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

        private static string After(string screen, string command) => screen.Substring(screen.IndexOf("> " + command));

        private string LoggedIn(params string[] commands)
        {
            var all = new System.Collections.Generic.List<string> { "type User anna", "type Password snow1", "type Client demo", "tap Log in" };
            all.AddRange(commands);
            return Phone.Run(Phone.NewData(this.api.Url), false, all.ToArray());
        }

        [Fact]
        public void CustomersAreSearchedByNameAndFilteredByList()
        {
            string screen = LoggedIn("menu", "tap Customers", "type Search huber", "type Search", "tap All customers", "Emergency contacts");

            string list = After(screen, "tap Customers");
            Assert.Contains("Lena Huber", list.Substring(0, list.IndexOf("> type")));
            Assert.Contains("Tom Walker", list.Substring(0, list.IndexOf("> type")));
            string searched = After(screen, "type Search huber");
            Assert.DoesNotContain("Tom Walker", searched.Substring(0, searched.IndexOf("> type Search\n")));
            string emergency = After(screen, "Emergency contacts");
            Assert.Contains("Tom Walker", emergency);
            Assert.DoesNotContain("Lena Huber", emergency);
        }

        [Fact]
        public void CustomerDetailsCallTextMailAndCopyOrSayWhatIsMissing()
        {
            string screen = LoggedIn("menu", "tap Customers", "tap Lena Huber", "tap PhoneButtonIcon", "tap SMSButtonIcon", "tap CopyButtonIcon", "ok",
                "back", "tap Tom Walker", "tap SMSButtonIcon", "ok", "tap MailButtonIcon", "ok", "tap PhoneButtonIcon", "tap Customer data");

            Assert.Contains("[phone] call +43 660 1111111", After(screen, "tap Lena Huber"));
            Assert.Contains("[phone] SMS to +43 660 1111111", After(screen, "tap Lena Huber"));
            Assert.Contains("[alert] Copied to clipboard: +43 660 1111111", After(screen, "tap CopyButtonIcon"));
            Assert.Contains("[map: 0 pins]", After(screen, "tap Lena Huber"));
            Assert.Contains("[alert] Error: No mobile number", After(screen, "tap Tom Walker"));
            Assert.Contains("[alert] Error: No e-mail address", After(screen, "tap MailButtonIcon"));
            Assert.Contains("[phone] call +44 20 1234567", After(screen, "tap Tom Walker"));
            Assert.Contains("== UserRequestDetailsView ==", After(screen, "tap Customer data"));
        }

        [Fact]
        public void StaffListKeepsToTheAllowedTypesAndShowsDetails()
        {
            string screen = LoggedIn("menu", "tap Staff", "tap All", "All", "type Search kog", "tap Ben Kogler", "tap PhoneButtonIcon", "tap MailButtonIcon", "ok");

            Assert.Contains("[choose] All: All / Instructor", screen);
            string list = After(screen, "tap Staff");
            Assert.Contains("Anna Berg", list);
            Assert.DoesNotContain("Olga Office", list);
            Assert.DoesNotContain("Anna Berg", After(screen, "type Search kog").Substring(0, After(screen, "type Search kog").IndexOf("> tap Ben")));
            Assert.Contains("Snowboard instructor", After(screen, "tap Ben Kogler"));
            Assert.Contains("[phone] call +43 512 555555", After(screen, "tap PhoneButtonIcon"));
            Assert.Contains("[alert] Error: No e-mail address", After(screen, "tap MailButtonIcon"));
        }
    }
}
