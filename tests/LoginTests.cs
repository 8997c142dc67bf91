/*
 * Drives the app's device process through Phone with typed commands and checks the text it
 * printed. All tests of the class share one back-end process that ApiStandIn starts through
 * IClassFixture. Each test makes its own data folder with Phone.NewData, and stored login state
 * carries over only where one test reuses that folder across runs. Phone.After cuts the output at
 * a command's echo, so each check sees only what came after it.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace BelleVex.Tests
{
    public class LoginTests : IClassFixture<ApiStandIn>
    {
        private readonly ApiStandIn api;

        public LoginTests(ApiStandIn api)
        {
            this.api = api;
        }

        [Fact]
        public void LoginRefusesWrongPasswordsAndOtherRolesAndLetsStaffIn()
        {
            // This run starts with no preferences file and sets the service URL on the settings
            // screen. Its three logins fail on a wrong password, fail for a user whose role is
            // refused, and then succeed. The client is typed only once, so it must stay filled for
            // the later attempts.
            string screen = Phone.Run(Phone.NewData(), false,
                "tap SettingsButtonIcon", "tap Service URL", "type entry " + this.api.Url, "tap Done", "tap BackButtonIcon",
                "type User anna", "type Password wrong", "type Client demo", "tap Log in",
                "type User office", "type Password desk1", "tap Log in",
                "type User anna", "type Password snow1", "tap Log in");

            Assert.Contains("Invalid client, user or password.", Phone.After(screen, "type Password wrong"));
            // After a failed login the password entry is shown empty, so the next attempt has to
            // type it again.
            Assert.Contains("[entry Password] \n", Phone.After(screen, "type Password wrong").Replace("\r", ""));
            Assert.Contains("Invalid client, user or password.", Phone.After(screen, "type Password desk1"));
            var home = Phone.After(screen, "type Password snow1");
            Assert.Contains("== HomeView ==", home);
            Assert.Contains("Anna Berg", home);
            Assert.Contains("Welcome to the season!", home);
        }

        [Fact]
        public void LoginWithoutBackEndFails()
        {
            // Nothing is expected to listen on port 9 of the loopback address, so the request
            // fails and the app shows its general failure message instead of the credentials
            // message.
            string screen = Phone.Run(Phone.NewData("http://127.0.0.1:9"), false, "type User anna", "type Password snow1", "type Client demo", "tap Log in");

            Assert.Contains("Login failed.", Phone.After(screen, "tap Log in"));
        }

        [Fact]
        public void ResumeSignsInAgainAndOfflineOnlyTheLastUserGetsIn()
        {
            string data = Phone.NewData(this.api.Url);
            // This run only logs in, leaving what the app stores about the login in the folder
            // that the next two runs reuse.
            Phone.Run(data, false, "type User anna", "type Password snow1", "type Client demo", "tap Log in");

            string resumed = Phone.Run(data, false);
            // With BELLEVEX_OFFLINE set, the same user gets in again from stored data and the
            // stored customers still show. The same user with another password is refused with the
            // offline message.
            string offline = Phone.Run(data, true, "menu", "tap Log off", "ok", "type User anna", "type Password snow1", "tap Log in",
                "menu", "tap Customers", "back", "menu", "tap Log off", "ok", "type User anna", "type Password other", "tap Log in");

            Assert.Contains("== HomeView ==", resumed);
            Assert.Contains("== HomeView ==", Phone.After(offline, "type Password snow1"));
            Assert.DoesNotContain("Your session has expired", offline);
            Assert.Contains("Lena Huber", Phone.After(offline, "tap Customers"));
            Assert.Contains("Offline: only the last user can log in", Phone.After(offline, "type Password other"));
        }

        [Fact]
        public void DashboardCountsTodayAndOpensTheScreens()
        {
            string data = Phone.NewData(this.api.Url);
            // Opens private bookings from its dashboard tile and customers from the menu, going
            // back to the dashboard each time, and ends with a sync from the home screen.
            string screen = Phone.Run(data, false, "type User anna", "type Password snow1", "type Client demo", "tap Log in",
                "tap Private bookings", "back", "menu", "tap Customers", "back", "tap SyncIcon");

            var home = Phone.After(screen, "tap Log in");
            // Each tile prints its count on the line above its label, and carriage returns are
            // removed so the checks hold for either line ending. The counts depend on what the
            // back end serves for this user today.
            Assert.Contains("1\nPrivate bookings", home.Replace("\r", ""));
            Assert.Contains("2\nGroup bookings", home.Replace("\r", ""));
            Assert.Contains("1\nTeam notifications", home.Replace("\r", ""));
            Assert.Contains("== TicketsView ==", Phone.After(screen, "tap Private bookings"));
            Assert.Contains("Lena Huber", Phone.After(screen, "tap Private bookings"));
            Assert.Contains("Dashboard", Phone.After(screen, "menu"));
            Assert.Contains("| Custom", Phone.After(screen, "menu"));
            Assert.Contains("== CustomersView ==", Phone.After(screen, "tap Customers"));
            Assert.Contains("== HomeView ==", Phone.After(screen, "tap SyncIcon"));
        }
    }
}
