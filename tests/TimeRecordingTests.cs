/*
 * Records a working day in the time recording pages of the app and checks what lands on the back
 * end: time items, meals, taught tickets, and the locks for read-only access. The class has no
 * fixture, so each test builds its own ApiStandIn. After the run it reads the stored records by
 * table name.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace BelleVex.Tests
{
    public class TimeRecordingTests
    {
        [Fact]
        public void WorkingTimeAndMealsAreRecordedAndSaved()
        {
            using var api = new ApiStandIn();
            // The new time item starts as 08:00 to 12:00 without any time being typed.
            string screen = Phone.Run(Phone.NewData(api.Url), false, "type User anna", "type Password snow1", "type Client demo", "tap Log in",
                "tap Time recording", "tap AddCircleButtonIcon", "tap PlusButtonIcon", "tap Done", "type Meals 3", "type Gluten-free -2", "type Restaurant Valley Hut", "tap Save", "back");

            Assert.Contains("[time] 08:00", Phone.After(screen, "tap PlusButtonIcon"));
            Assert.Contains("[time] 12:00", Phone.After(screen, "tap PlusButtonIcon"));
            Assert.Contains("- Arbeit | 08:00 | 12:00", Phone.After(screen, "tap Done"));
            var recording = api.Stored("timerecordings").Single();
            // The record Id is the user id, an underscore and today's date as ddMMyy.
            Assert.Equal("U1_" + System.DateTime.Today.ToString("ddMMyy"), (string)recording["Id"]);
            Assert.Equal(3, (double)recording["MealsTotal"]);
            // A gluten-free count of -2 was typed. The stored value must be 0 or absent, and ?? 0
            // treats both the same.
            Assert.Equal(0, (double?)recording["MealsGlutenfree"] ?? 0);
            Assert.Equal("Valley Hut", (string)recording["MealsRestaurant"]);
            var time = api.Stored("timerecordingtimeitems").Single();
            // Times are stored with seconds, as hh:mm:ss strings.
            Assert.Equal(("08:00:00", "12:00:00", "Arbeit"), ((string)time["Start"], (string)time["End"], (string)time["ItemTypeString"]));
            Assert.Contains("1\nTime recording", Phone.After(screen, "back").Replace("\r", ""));
        }

        [Fact]
        public void TaughtTicketsAreLoggedOnceAndFilledFromTheTicket()
        {
            using var api = new ApiStandIn();
            // The ticket is entered twice, once as 10-01 and once as 1001, and then a
            // missing-ticket entry is added. These three additions must end as two stored items.
            string screen = Phone.Run(Phone.NewData(api.Url), false, "type User anna", "type Password snow1", "type Client demo", "tap Log in",
                "tap Time recording", "tap AddCircleButtonIcon", "tap PlusButtonIcon#2", "type Ticket 10-01", "tap AddCircleButtonIcon", "type Ticket 1001", "tap AddCircleButtonIcon", "tap Done",
                "tap Missing ticket", "ok", "tap Save");

            var items = api.Stored("timerecordingticketitems");
            var taught = items.Single(x => (string)x["TicketNumber"] == "1001");
            Assert.Equal(("Privat", "Offen", "Lena Huber"), ((string)taught["TicketType"], (string)taught["State"], (string)taught["CustomerName"]));
            // The missing-ticket entry is stored with ticket number "0".
            Assert.Single(items, x => (string)x["TicketNumber"] == "0");
            Assert.Equal(2, items.Count);
            Assert.Contains("P 1", Phone.After(screen, "tap Save"));
        }

        /// <summary>
        /// The TimeRecordingTimeAccess letters: "R" reads the times but neither adds nor deletes;
        /// and after DisableTimeRecordingAfter (00:00 for ben) the record can no longer be edited.
        /// </summary>
        [Fact]
        public void ReadOnlyAccessAndTheDisableTimeLockTheRecord()
        {
            using var api = new ApiStandIn();
            string screen = Phone.Run(Phone.NewData(api.Url), false, "type User ben", "type Password snow2", "type Client demo", "tap Log in",
                "tap Time recording", "tap AddCircleButtonIcon", "type Meals 2");

            string page = Phone.After(screen, "tap AddCircleButtonIcon");
            Assert.Contains("Times", page);
            // If no PlusButtonIcon line sits just above Meals, there is no add button for times
            // under read-only access.
            Assert.DoesNotContain("[button PlusButtonIcon]\nMeals", page.Replace("\r", ""));
            Assert.Contains("[button Missing ticket] (disabled)", page);
            Assert.Contains("[device] Meals is disabled", Phone.After(screen, "type Meals 2"));
            // The disabled field must have kept the 2 from reaching any stored record.
            Assert.Empty(api.Stored("timerecordings").Where(x => (double?)x["MealsTotal"] == 2));
        }
    }
}
