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

        private static string After(string screen, string command) => screen.Substring(screen.IndexOf("> " + command));

        private static string Login(string data, string user, string password, params string[] commands) =>
            Phone.Run(data, false, new[] { "type User " + user, "type Password " + password, "type Client demo", "tap Log in" }.Concat(commands).ToArray());

        [Fact]
        public void NotificationsAreReadAndAnswered()
        {
            using var api = new ApiStandIn();
            string screen = Login(Phone.NewData(api.Url), "anna", "snow1", "menu", "tap Team notifications", "tap Staff meeting", "type Your answer I will be there", "tap SaveCircleButtonIcon", "back");

            string list = After(screen, "tap Team notifications");
            Assert.True(list.IndexOf("Staff meeting") < list.IndexOf("New lift passes"));
            Assert.Contains("Gelesen", After(screen, "tap Staff meeting"));
            Assert.Contains("0\nTeam notifications", After(screen, "back").Replace("\r", ""));
            var http = new HttpClient { BaseAddress = new System.Uri(api.Url) };
            var login = http.PostAsync("/authenticate", new StringContent("{\"Username\":\"anna\",\"Password\":\"snow1\",\"Client\":\"demo\"}", Encoding.UTF8, "application/json")).Result;
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)JsonNode.Parse(login.Content.ReadAsStringAsync().Result)["Token"]);
            var answered = JsonNode.Parse(http.GetStringAsync("/teamnotifications/forInstructor/U1").Result).AsArray().Single(x => (string)x["Id"] == "N1");
            Assert.Equal(("Antwort", "I will be there"), ((string)answered["Status"], (string)answered["Answer"]));
        }

        [Fact]
        public void DocumentsAreDownloadedOnceAndShown()
        {
            string data = Phone.NewData(this.api.Url);
            string screen = Login(data, "anna", "snow1", "menu", "tap Documents", "tap Safety rules", "back", "tap Slope map");

            Assert.Contains("PDF: " + Path.Combine(data, "Download", "rules.pdf") + " (", After(screen, "tap Safety rules"));
            Assert.Contains("[image " + Path.Combine(data, "Download", "map.png") + " (", After(screen, "tap Slope map"));
            Assert.True(File.Exists(Path.Combine(data, "Download", "rules.pdf")));
        }

        [Fact]
        public void OnlyAUserWithACustomUrlGetsTheCustomPage()
        {
            string anna = Login(Phone.NewData(this.api.Url), "anna", "snow1", "menu", "tap Custom");
            string ben = Login(Phone.NewData(this.api.Url), "ben", "snow2", "menu");

            Assert.Contains("[web " + this.api.Url + "/files/custom.html]", After(anna, "tap Custom"));
            Assert.DoesNotMatch(@"\| Custom\r?\n", After(ben, "menu"));
        }

        [Fact]
        public void SettingsKeepThePushChoiceSendTheLogsAndClearTheData()
        {
            string data = Phone.NewData(this.api.Url);
            string screen = Login(data, "anna", "snow1", "menu", "tap Settings", "tap [switch off]", "tap Send logs", "tap Clear data", "tap BackButtonIcon", "tap Customers");

            Assert.Contains("\"PushEnabled\":\"True\"", File.ReadAllText(Path.Combine(data, "preferences.json")));
            Assert.Contains("[phone] mail to : Logs demo / anna; attached: " + Path.Combine(data, "logs", "BelleVex.Device.log"), After(screen, "tap Send logs"));
            Assert.Contains("Lena Huber", After(screen, "tap Customers"));
        }

        [Fact]
        public void AboutShowsTheAppAndItsVersion()
        {
            string screen = Login(Phone.NewData(this.api.Url), "anna", "snow1", "menu", "tap About");

            Assert.Contains("Staff App", After(screen, "tap About"));
            Assert.Contains("Version 1.0", After(screen, "tap About"));
        }
    }
}
