/*
 * Runs the Data API service against FileMakerStandIn. It does an insert, get, update, find and
 * delete round trip, forty deletes at once, client lookup and login, and a requirements check
 * whose issues must equal an exact list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BelleVex.ODBC;
using BelleVex.SA.Common.Entities;
using Xunit;

namespace BelleVex.Tests
{
    public class DapiServiceTests : IClassFixture<FileMakerStandIn>
    {
        private readonly FileMakerStandIn fileMaker;

        public DapiServiceTests(FileMakerStandIn fileMaker)
        {
            this.fileMaker = fileMaker;
        }

        [Fact]
        public async Task InsertsFindsUpdatesAndDeletesRecords()
        {
            // The Data API's dates read the same whatever the culture's calendar.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            var dapi = this.fileMaker.Service();
            // GUID-based keys keep each run's records apart from any others in FileMakerStandIn;
            // "N" gives 32 hex digits without hyphens.
            string key = "UR-" + Guid.NewGuid();
            string user = "U-" + Guid.NewGuid().ToString("N");

            // Under th-TH, whose default calendar is Thai Buddhist, 2026 would format as 2569, so
            // the AbsenceBegin check fails if dates go through the current culture.
            var inserted = await dapi.InsertEntity(new UserRequest { UUID = key, UserId = user, IsAbsenceRecord = 1, AbsenceBegin = new DateTime(2026, 12, 24), Notes = "Dentist" });
            (UserRequest found, string recordId) = await dapi.GetEntity<UserRequest>(key);
            found.Notes = "Dentist, morning";
            var updated = await dapi.UpdateEntity(found, recordId);
            // Find takes field-to-value pairs and a limit of 10; its results are keyed by record
            // id, which must equal the id GetEntity returned.
            var matches = await dapi.Find<UserRequest>(new Dictionary<string, string> { { "UUID_Mitarbeiter", user } }, 10);

            Assert.Equal(new DateTime(2026, 12, 24), inserted.AbsenceBegin);
            Assert.Equal("Dentist, morning", updated.Notes);
            Assert.Equal(recordId, matches.Single().Key);
            // After a delete, GetEntity gives (null, ""), a second delete reports 0 records and
            // Find gives an empty result rather than failing.
            Assert.Equal(1, await dapi.DeleteEntity<UserRequest>(key));
            Assert.Equal((null, ""), await dapi.GetEntity<UserRequest>(key));
            Assert.Equal(0, await dapi.DeleteEntity<UserRequest>(key));
            Assert.Empty(await dapi.Find<UserRequest>(new Dictionary<string, string> { { "UUID_Mitarbeiter", user } }, 10));
        }

        [Fact]
        public async Task ManyDeletesAtOnceDoNotWaitForEachOther()
        {
            var dapi = this.fileMaker.Service();
            var keys = Enumerable.Range(0, 40).Select(i => "VL-" + Guid.NewGuid()).ToList();
            foreach (string key in keys)
            {
                await dapi.InsertEntity(new ValueList { UUID = key });
            }

            // All 40 deletes start before any is awaited; WhenAny with a 20-second delay makes the
            // test fail instead of hang if they have not all finished.
            var deletes = Task.WhenAll(keys.Select(key => dapi.DeleteEntity<ValueList>(key)));

            Assert.Same(deletes, await Task.WhenAny(deletes, Task.Delay(TimeSpan.FromSeconds(20))));
            // Result does not block, since deletes has completed; each delete must report one
            // record.
            Assert.All(deletes.Result, x => Assert.Equal(1, x));
        }

        [Fact]
        public async Task RepositoryFindsClientsWithoutRegardToCaseAndLoginNeedsThePassword()
        {
            // GetForClient("DEMO") must return the very service the fixture gives. xUnit's
            // Assert.Throws<Exception> requires exactly that type, not a subclass.
            Assert.Same(this.fileMaker.Service(), this.fileMaker.Repository.GetForClient("DEMO"));
            Assert.Throws<Exception>(() => this.fileMaker.Repository.GetForClient("other"));
            // EnsureToken gives true with the fixture's password and false, not an exception, for
            // "wrong".
            Assert.True(await this.fileMaker.Service().EnsureToken());
            Assert.False(await this.fileMaker.Service("wrong").EnsureToken());
        }

        [Fact]
        public async Task RequirementsReportWhatTheDatabaseLacks()
        {
            var requirements = new FMRequirements();
            requirements.TableRequirements.Add(new FMTableRequirement("STAWertelisten") { RequiredFields = new Dictionary<string, FMFieldType> { { "Treffpunkt", FMFieldType.Text }, { "Flag_Treffpunkt", FMFieldType.Number }, { "Sortierung", FMFieldType.Number }, { "UUID", FMFieldType.Date } } });
            requirements.TableRequirements.Add(new FMTableRequirement("KUNDEN") { RequiredFields = new Dictionary<string, FMFieldType> { { "UUID", FMFieldType.Text } } });
            requirements.LayoutRequirements.Add(new FMLayoutRequirement("TEAMANFRA_rest") { RequiredFields = new Dictionary<string, FMFieldType> { { "UUID", FMFieldType.Text }, { "Flag_Abgelehnt", FMFieldType.Number }, { "Abwesenheit_Beginn", FMFieldType.Date }, { "Anmerkungen", FMFieldType.Number }, { "Sortierung", FMFieldType.Text } } });
            requirements.LayoutRequirements.Add(new FMLayoutRequirement("LEISTUZEI_rest") { RequiredFields = new Dictionary<string, FMFieldType> { { "Beginn", FMFieldType.Time } } });
            requirements.LayoutRequirements.Add(new FMLayoutRequirement("KUNDEN_rest") { RequiredFields = new Dictionary<string, FMFieldType>() });

            // Expected messages follow the order in which tables, layouts and fields were added.
            // Matching fields such as Treffpunkt or Beginn add nothing, layout types appear in
            // lowercase ('text'), and KUNDEN_rest is reported missing although it requires no
            // fields.
            var issues = await requirements.CheckRequirements(OdbcStandIn.Service(), this.fileMaker.Service());

            Assert.Equal(new[]
            {
                "Field 'Sortierung' is missing in table 'STAWertelisten'",
                "Field 'UUID' in table 'STAWertelisten' should be of type 'Date' but is 'Text'",
                "Field 'UUID' is missing in table 'KUNDEN'",
                "Field 'Anmerkungen' on layout 'TEAMANFRA_rest' should be of type 'Number' but is 'text'",
                "Field 'Sortierung' is missing on layout 'TEAMANFRA_rest'",
                "Layout 'KUNDEN_rest' is missing",
            }, issues);
        }
    }
}
