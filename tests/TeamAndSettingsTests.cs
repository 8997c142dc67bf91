/*
 * Runs the logged-in app through the menu pages for team notifications, documents, the custom
 * page, settings and about. It checks the screen transcript, the files in the data folder and,
 * where a test writes, the records held by the back end. Tests that change back-end data create
 * their own ApiStandIn; the rest share the class fixture.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace BelleVex.Tests
{
    public class TeamAndSettingsTests : IClassFixture<ApiStandIn>
    {
        private readonly ApiStandIn api;

        public TeamAndSettingsTests(ApiStandIn api)
        {
            this.api = api;
        }

        [Fact]
        public void NotificationsAreReadAndAnswered()
        {
            // This is a separate back end, so the answer written here is read back with Stored and
            // doesn't reach the class fixture.
            using var api = new ApiStandIn();
            string screen = Phone.LoggedIn(Phone.NewData(api.Url), "anna", "snow1", "menu", "tap Team notifications", "tap Staff meeting", "type Your answer I will be there", "tap SaveCircleButtonIcon", "back");

            string list = Phone.After(screen, "tap Team notifications");
            Assert.True(list.IndexOf("Staff meeting") < list.IndexOf("New lift passes"));
            Assert.Contains("Gelesen", Phone.After(screen, "tap Staff meeting"));
            // The count shown just above the menu label must drop to 0 once the answered
            // notification is read. Removing \r lets the check hold with either line ending.
            Assert.Contains("0\nTeam notifications", Phone.After(screen, "back").Replace("\r", ""));
            var answered = api.Stored("teamnotifications").Single(x => (string)x["Id"] == "N1");
            Assert.Equal(("Antwort", "I will be there"), ((string)answered["Status"], (string)answered["Answer"]));
        }

        [Fact]
        public void PullToRefreshBringsTheBackEndsChange()
        {
            using var api = new ApiStandIn();
            // This overload runs the first steps, then the action, then the rest. The PUT
            // therefore lands while the list is already on screen, and only the refresh can show
            // it.
            string screen = Phone.Run(Phone.NewData(api.Url), false, new[] { "type User anna", "type Password snow1", "type Client demo", "tap Log in", "menu", "tap Team notifications" },
                () => api.As("anna", "snow1").PutAsync("/teamnotifications/N2", new StringContent("{\"Message\":\"Lift passes are at the office.\"}", Encoding.UTF8, "application/json")).Wait(), "refresh");

            Assert.DoesNotContain("Lift passes are at the office.", Phone.Between(screen, "tap Team notifications", "refresh"));
            Assert.Contains("Lift passes are at the office.", Phone.After(screen, "refresh"));
        }

        [Fact]
        public void DocumentsAreDownloadedOnceAndShown()
        {
            string data = Phone.NewData(this.api.Url);
            string screen = Phone.LoggedIn(data, "anna", "snow1", "menu", "tap Documents", "tap Safety rules", "back", "tap Slope map");

            // Files go to the Download folder under the data folder, named by document id and file
            // name. The PDF path must be shown, the image path too, and the file must exist on
            // disk.
            Assert.Contains("PDF: " + Path.Combine(data, "Download", "E1_rules.pdf") + " (", Phone.After(screen, "tap Safety rules"));
            Assert.Contains("[image " + Path.Combine(data, "Download", "E2_map.png") + " (", Phone.After(screen, "tap Slope map"));
            Assert.True(File.Exists(Path.Combine(data, "Download", "E1_rules.pdf")));
        }

        [Fact]
        public void OnlyAUserWithACustomUrlGetsTheCustomPage()
        {
            string anna = Phone.LoggedIn(Phone.NewData(this.api.Url), "anna", "snow1", "menu", "tap Custom");
            string ben = Phone.LoggedIn(Phone.NewData(this.api.Url), "ben", "snow2", "menu");

            Assert.Contains("[web " + this.api.Url + "/files/custom.html]", Phone.After(anna, "tap Custom"));
            // The regex needs a line ending right after "| Custom", so a "| Customers" entry
            // doesn't count as the custom page.
            Assert.DoesNotMatch(@"\| Custom\r?\n", Phone.After(ben, "menu"));
        }

        [Fact]
        public void SettingsKeepThePushChoiceSendTheLogsAndClearTheData()
        {
            string data = Phone.NewData(this.api.Url);
            // Clear data comes before opening Customers, so the customer list must still load
            // after the clear.
            string screen = Phone.LoggedIn(data, "anna", "snow1", "menu", "tap Settings", "tap [switch off]", "tap Send logs", "tap Clear data", "tap BackButtonIcon", "tap Customers");

            // The push choice is stored as a string, in quotes.
            Assert.Contains("\"PushEnabled\":\"True\"", File.ReadAllText(Path.Combine(data, "preferences.json")));
            Assert.Contains("[phone] mail to : Logs demo / anna; attached: " + Path.Combine(data, "logs", "BelleVex.Device.log"), Phone.After(screen, "tap Send logs"));
            Assert.Contains("Lena Huber", Phone.After(screen, "tap Customers"));
        }

        [Fact]
        public void AboutShowsTheAppAndItsVersion()
        {
            string screen = Phone.LoggedIn(Phone.NewData(this.api.Url), "anna", "snow1", "menu", "tap About");

            Assert.Contains("Staff App", Phone.After(screen, "tap About"));
            Assert.Contains("Version 1.0", Phone.After(screen, "tap About"));
        }
    }
}
