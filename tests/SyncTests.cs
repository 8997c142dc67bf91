/*
 * Drives the device app through two sync scenarios. A first run logs in and syncs. HTTP calls made
 * as the same user then change the back-end data, and a later run on the same data folder syncs
 * again. The assertions read both the screen transcript that Phone returns and the data the back
 * end holds afterwards, so the steps must run in this order.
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
    public class SyncTests : IClassFixture<ApiStandIn>
    {
        /// <summary>
        /// xUnit creates one instance per class through IClassFixture and gives it to both tests;
        /// the second test builds its own instead.
        /// </summary>
        private readonly ApiStandIn api;

        public SyncTests(ApiStandIn api)
        {
            this.api = api;
        }

        /// <summary>
        /// Changes and deletions come with the next sync, after the watermarks of the first; a
        /// local change the back end no longer knows (404 on PUT) is posted again.
        /// </summary>
        [Fact]
        public void NextSyncBringsChangesAndDeletionsAndPostsWhatTheBackEndLost()
        {
            string data = Phone.NewData(this.api.Url);
            Phone.Run(data, false, "type User anna", "type Password snow1", "type Client demo", "tap Log in");
            var http = this.api.As("anna", "snow1");
            // These three writes come after the login run, so the next sync has to fetch them as
            // changes made since that run.
            http.PostAsync("/teamnotifications", new StringContent("{\"Id\":\"N9\",\"ReceiverId\":\"U1\",\"SenderId\":\"U3\",\"Message\":\"Bring helmets\",\"Status\":\"OK\"}", Encoding.UTF8, "application/json")).Wait();
            http.PutAsync("/teamnotifications/N1", new StringContent("{\"Message\":\"Staff meeting moved to 18:00.\"}", Encoding.UTF8, "application/json")).Wait();
            http.DeleteAsync("/teamnotifications/N2").Wait();

            // Opening the new notification marks it read on the device, and that is the local
            // change the sync below has to carry.
            string screen = Phone.Run(data, false, "menu", "tap Team notifications", "tap Bring helmets");
            using var other = new ApiStandIn();
            // preferences.json holds the back-end URL as text. Pointing it at a fresh instance,
            // which never got N9, makes the sync's PUT of the read status fail there with 404.
            File.WriteAllText(Path.Combine(data, "preferences.json"), File.ReadAllText(Path.Combine(data, "preferences.json")).Replace(this.api.Url, other.Url));
            Phone.Run(data, false, "tap SyncIcon");
            var stored = JsonNode.Parse(other.As("anna", "snow1").GetStringAsync("/teamnotifications/forInstructor/U1").Result).AsArray();

            var list = Phone.After(screen, "tap Team notifications");
            Assert.Contains("Staff meeting moved to 18:00.", list);
            Assert.Contains("Bring helmets", list);
            Assert.DoesNotContain("New lift passes", list);
            Assert.Equal("Gelesen", (string)stored.Single(x => (string)x["Id"] == "N9")["Status"]);
        }

        /// <summary>
        /// What a sync fetched is no local change: a later change on the back end survives the
        /// device's next syncs.
        /// </summary>
        [Fact]
        public void ABackEndChangeAfterTheFetchSurvivesTheNextSyncs()
        {
            using var api = new ApiStandIn();
            var http = api.As("anna", "snow1");
            void Change(string message) => http.PutAsync("/teamnotifications/N2", new StringContent("{\"Message\":\"" + message + "\"}", Encoding.UTF8, "application/json")).Wait();
            string data = Phone.NewData(api.Url);
            Phone.LoggedIn(data, "anna", "snow1");
            Change("Lift passes are at the desk.");
            Phone.Run(data, false, "tap SyncIcon");
            // If the device counted the fetched message as its own change, one of the two syncs
            // below would push it back and overwrite this one.
            Change("Lift passes are at the office.");

            string screen = Phone.Run(data, false, "tap SyncIcon", "tap SyncIcon", "menu", "tap Team notifications");

            Assert.Equal("Lift passes are at the office.", (string)api.Stored("teamnotifications").Single(x => (string)x["Id"] == "N2")["Message"]);
            Assert.Contains("Lift passes are at the office.", Phone.After(screen, "tap Team notifications"));
        }
    }
}
