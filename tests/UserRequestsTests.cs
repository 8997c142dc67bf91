/*
 * Checks user requests made from the app: an absence whose status the back end changes, change
 * requests opened from a customer and from a ticket, and ski race entries and withdrawals. Each
 * test uses its own ApiStandIn and reads back the requests stored under userrequests. There, flags
 * such as IsAbsenceRecord, IsCustomerDataRecord and IsSkiRaceChange are 1 for their kind.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace BelleVex.Tests
{
    public class UserRequestsTests
    {
        /// <summary>
        /// An absence is posted; while neither accepted nor rejected it can be saved again, once
        /// the back end accepts it, it shows so and can no longer be saved.
        /// </summary>
        [Fact]
        public void AbsenceIsRequestedAndFollowsItsStatus()
        {
            using var api = new ApiStandIn();
            string data = Phone.NewData(api.Url);
            string screen = Phone.LoggedIn(data, "anna", "snow1", "menu", "tap User requests", "tap PlusButtonIcon", "type editor Dentist", "tap Save");
            // Accepting R1 on the back end happens between the two runs, so only the second run on
            // the same data folder can show it.
            api.As("anna", "snow1").PutAsync("/userrequests/R1", new StringContent("{\"IsAccepted\":1}", Encoding.UTF8, "application/json")).Wait();
            string later = Phone.Run(data, false, "menu", "tap User requests", "tap " + System.DateTime.Today.AddDays(-3).ToString("dd.MM.yyyy"), "back", "tap " + System.DateTime.Today.ToString("dd.MM.yyyy"));

            Assert.Contains("[button Save]", Phone.After(screen, "tap PlusButtonIcon"));
            var posted = api.Stored("userrequests").Single(x => (string)x["Notes"] == "Dentist");
            Assert.Equal(1, (double)posted["IsAbsenceRecord"]);
            // Only the date part is compared, and the absence posted with no date typed begins
            // tomorrow.
            Assert.Equal(System.DateTime.Today.AddDays(1), System.DateTime.Parse((string)posted["AbsenceBegin"]).Date);
            string list = Phone.After(screen, "tap Save");
            // Today's entry is listed before the one from three days back, so the newest comes
            // first.
            Assert.True(list.IndexOf(System.DateTime.Today.ToString("dd.MM.yyyy")) < list.IndexOf(System.DateTime.Today.AddDays(-3).ToString("dd.MM.yyyy")));
            string accepted = Phone.Between(later, "tap " + System.DateTime.Today.AddDays(-3).ToString("dd.MM.yyyy"), "back");
            Assert.Contains("Accepted", accepted);
            Assert.DoesNotContain("[button Save]", accepted);
            // The entry posted today is neither accepted nor rejected, so Save is still there.
            Assert.Contains("[button Save]", Phone.After(later, "tap " + System.DateTime.Today.ToString("dd.MM.yyyy")));
        }

        [Fact]
        public void ChangeRequestsComePrefilledAndOnlySavedOnesAreSent()
        {
            using var api = new ApiStandIn();
            // The extend-time form opened from ticket 1001 is left with back, without Save.
            string screen = Phone.LoggedIn(Phone.NewData(api.Url), "anna", "snow1", "menu", "tap Customers", "tap Lena Huber", "tap Customer data", "tap Save",
                "back", "back", "tap Private bookings", "tap 1001", "tap ExtendTimeButtonIcon", "back");

            Assert.Contains("[entry Mobile 1]", Phone.After(screen, "tap Customer data"));
            var requests = api.Stored("userrequests");
            var customerData = requests.Single(x => (double?)x["IsCustomerDataRecord"] == 1);
            Assert.Equal("C1", (string)customerData["CustomerId"]);
            Assert.Equal(2, requests.Count);
        }

        [Fact]
        public void SkiRacesShowTheirAttendeesAndTakeLateEntriesAndWithdrawals()
        {
            using var api = new ApiStandIn();
            // TrashButtonIcon#2 withdraws the second listed attendee, the one the last assertion
            // looks for.
            string screen = Phone.LoggedIn(Phone.NewData(api.Url), "anna", "snow1", "menu", "tap Ski races", "tap Race slope", "tap AddCircleButtonIcon", "type Customer Mia Gruber", "tap Save",
                "tap TrashButtonIcon#2", "tap Save");

            string race = Phone.Between(screen, "tap Race slope", "tap AddCircleButtonIcon");
            Assert.Contains("Kids race", race);
            Assert.Contains("Lena Huber |  (00:52.31) | 1", race);
            // Attendees are listed by rank, 1 before 2.
            Assert.True(race.IndexOf("Lena Huber |  (00:52.31) | 1") < race.IndexOf("Tom Walker | 2"));
            Assert.Contains("Ski race late entry", Phone.After(screen, "tap AddCircleButtonIcon"));
            Assert.Contains("Ski race withdrawal", Phone.After(screen, "tap TrashButtonIcon#2"));
            // The late entry and the withdrawal are both stored as requests with IsSkiRaceChange
            // set to 1, and only the customer name tells them apart here.
            var races = api.Stored("userrequests").Where(x => (double?)x["IsSkiRaceChange"] == 1).ToList();
            Assert.Contains(races, x => (string)x["CustomerName"] == "Mia Gruber");
            Assert.Contains(races, x => (string)x["CustomerName"] == "Tom Walker");
        }
    }
}
