/*
 * Runs OdbcService against the database that OdbcStandIn connects to. It covers insert, load,
 * update and delete by key, dates and fields the server keeps, raw SQL, and container values. Each
 * test builds its key from a new Guid, so rows from other tests or earlier runs in the shared
 * tables neither collide nor change the results. Document is a small entity on the Dokumente table
 * with one container field, also used by the FMMapper tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BelleVex.ODBC;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Common.Enums;
using Xunit;

namespace BelleVex.Tests
{
    /// <summary>
    /// FMTable names the table and each FMField gives a column name with its FileMaker type; the
    /// mapper builds its column lists from these.
    /// </summary>
    [FMTable("Dokumente")]
    public class Document
    {
        [FMField("UUID", FMFieldType.Text)]
        public string UUID { get; set; }

        [FMField("Datei", FMFieldType.Container)]
        public string File { get; set; }
    }

    public class OdbcServiceTests
    {
        [Fact]
        public async Task InsertsLoadsUpdatesAndDeletesByKey()
        {
            var odbc = OdbcStandIn.Service();
            string key = "VL-" + Guid.NewGuid();
            await odbc.Warmup();

            Assert.Equal(1, await odbc.InsertEntities(new List<ValueList> { new ValueList { UUID = key, FlagMeetingPoint = 1, MeetingPoint = "Valley" } }));
            Assert.Contains(await odbc.GetEntities<ValueList>(), x => x.UUID == key && x.MeetingPoint == "Valley" && x.FlagMeetingPoint == 1);

            // Loads with the key in lower case, so the lookup has to ignore letter case to find
            // the row.
            var loaded = await odbc.GetEntity<ValueList>(key.ToLower());
            loaded.MeetingPoint = "Summit";
            loaded.FlagMeetingPoint = 0;
            // Only MeetingPoint is in the list of fields to write, so the change to
            // FlagMeetingPoint is dropped and the stored flag stays 1, as the check below shows.
            Assert.Equal(1, await odbc.UpdateEntity(loaded, key, new List<string> { nameof(ValueList.MeetingPoint) }));
            var updated = await odbc.GetEntity<ValueList>(key);
            Assert.Equal(("Summit", 1d), (updated.MeetingPoint, updated.FlagMeetingPoint));

            Assert.Equal(1, await odbc.DeleteEntity<ValueList>(key));
            Assert.Null(await odbc.GetEntity<ValueList>(key));
            // Deleting a key that is already gone returns 0 rows instead of throwing.
            Assert.Equal(0, await odbc.DeleteEntity<ValueList>(key));
            odbc.CloseConnection();
        }

        [Fact]
        public async Task DatesTravelAndServerOwnedFieldsAreNotWritten()
        {
            var odbc = OdbcStandIn.Service();
            string key = "UR-" + Guid.NewGuid();
            // PostgreSQL takes no '' for an empty date as FileMaker does, so only set fields are
            // written.
            var written = new List<string> { "UUID", "IsAbsenceRecord", "AbsenceBegin", "IsAccepted", "IsRejected" };
            await odbc.InsertEntities(new List<UserRequest> { new UserRequest { UUID = key, IsAbsenceRecord = 1, AbsenceBegin = new DateTime(2026, 12, 24), IsAccepted = 1 } }, written);
            // With a null entity and a null field list, the last argument is run as the statement,
            // setting the rejection flag directly in the table.
            await odbc.UpdateEntity<UserRequest>(null, key, null, $"UPDATE \"TEAMANFRA\" SET \"Flag_Abgelehnt\" = 1 WHERE \"UUID\" = '{key}'");

            var loaded = await odbc.GetEntity<UserRequest>(key);
            loaded.IsRejected = 0;
            await odbc.UpdateEntity(loaded, key, written);
            var stored = await odbc.GetEntity<UserRequest>(key);

            Assert.Equal(new DateTime(2026, 12, 24), stored.AbsenceBegin);
            Assert.Null(stored.IsAccepted);
            Assert.Equal(1, stored.IsRejected);
            // Status is derived from the flags and gives Rejected when IsRejected is 1.
            Assert.Equal(UserRequestStatus.Rejected, stored.Status);
        }

        [Fact]
        public async Task RawSqlGivesTheRowsOfTheTableItNames()
        {
            var odbc = OdbcStandIn.Service();
            string key = "VL-" + Guid.NewGuid();
            await odbc.InsertEntities(new List<ValueList> { new ValueList { UUID = key, FlagMealTime = 1, MealTime = "12:30" } });

            // Raw SQL returns an FMTable named after the table in the FROM clause, with each row's
            // values in select order.
            FMTable table = await odbc.GetEntities($"SELECT \"UUID\", \"Essen_Zeit\" FROM \"STAWertelisten\" WHERE \"UUID\" = '{key}'");

            Assert.Equal("STAWertelisten", table.Name);
            Assert.Equal(new object[] { key, "12:30" }, table.Records.Single().AsData);
            // Numeric columns that the driver reports as decimal or integer are numbers too.
            FMTable counted = await odbc.GetEntities("SELECT COUNT(*), CAST(1.5 AS numeric) FROM \"STAWertelisten\"");
            Assert.All(counted.Records.Single().Values, x => Assert.Equal(FMFieldType.Number, x.Field.DataType));
            // A table that does not exist makes the call throw instead of returning an empty
            // result.
            await Assert.ThrowsAnyAsync<Exception>(() => odbc.GetEntities("SELECT * FROM \"Missing\""));
        }

        [Fact]
        public async Task ContainerContentsAreBoundToPutAs()
        {
            var odbc = OdbcStandIn.Service();
            string key = "D-" + Guid.NewGuid();
            // The contents include a single quote, which would have to be escaped if the bytes
            // were written into the statement text.
            byte[] contents = Encoding.UTF8.GetBytes("%PDF-1.4 it's a file");

            // Container values go in as FILE|| followed by Base64, and reading the column returns
            // the raw bytes. So the reversed bytes of the update are what come back.
            await odbc.InsertEntities(new List<Document> { new Document { UUID = key, File = "FILE||" + Convert.ToBase64String(contents) } });
            await odbc.UpdateEntity(new Document { File = "FILE||" + Convert.ToBase64String(contents.Reverse().ToArray()) }, key, new List<string> { nameof(Document.File) });
            FMTable table = await odbc.GetEntities($"SELECT \"Datei\" FROM \"Dokumente\" WHERE \"UUID\" = '{key}'");

            Assert.Equal(contents.Reverse().ToArray(), table.Records.Single().Values[0].FieldValue);
        }
    }
}
