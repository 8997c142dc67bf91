/*
 * Checks the SQL text and Data API JSON that FMMapper builds from attributed entity classes, with
 * no database involved. The statements are matched whole or in pieces, and fieldsets are parsed
 * back with Newtonsoft so the values can be read by field name. All three tests share one mapper
 * instance.
 */
using System;
using BelleVex.ODBC;
using BelleVex.SA.Common.Entities;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BelleVex.Tests
{
    public class FMMapperTests
    {
        private readonly FMMapper mapper = new FMMapper();

        [Fact]
        public void SelectListsEveryMappedFieldOfTheTable()
        {
            // Both sides of the key test are wrapped in LOWER, so the select finds a key in any
            // letter case. The expected column list is the order the mapper emits for ValueList,
            // so adding or reordering mapped properties changes this string.
            var sql = this.mapper.ComposeSelectSingleQuery<ValueList>("abc");

            Assert.Equal("SELECT \"STAWertelisten\".\"Flag_Essen_Restaurant\",\"STAWertelisten\".\"Flag_Essen_Zeit\",\"STAWertelisten\".\"Flag_Leistungsgruppe\","
                + "\"STAWertelisten\".\"Flag_Treffpunkt\",\"STAWertelisten\".\"Essen_Restaurant\",\"STAWertelisten\".\"Essen_Zeit\",\"STAWertelisten\".\"Leistungsgruppe\","
                + "\"STAWertelisten\".\"Leistungsgruppe_Kurzzeichen\",\"STAWertelisten\".\"Treffpunkt\",\"STAWertelisten\".\"UUID\" FROM \"STAWertelisten\" "
                + "WHERE LOWER(\"STAWertelisten\".\"UUID\")=LOWER('abc') FETCH FIRST ROW ONLY", sql);
        }

        [Fact]
        public void InsertAndUpdateLeaveOutTheFieldsTheServerOwns()
        {
            // IsAccepted is set to 1, yet the checks below show its column is missing from both
            // statements, so the mapper drops it by field rather than by whether a value is
            // present.
            var request = new UserRequest { UUID = "R1", Notes = "it's", IsAccepted = 1, IsAbsenceRecord = 1, AbsenceBegin = new DateTime(2026, 12, 24) };

            var insert = this.mapper.ComposeInsertQuery(new System.Collections.Generic.List<UserRequest> { request });
            var update = this.mapper.ComposeUpdateSingleQuery(request, "R1");

            Assert.StartsWith("INSERT INTO \"TEAMANFRA\" (\"Anmerkungen\",\"UUID_Mitarbeiter\",", insert);
            // The single quote in the notes is doubled, as SQL string literals need, and the unset
            // second column is written as an empty literal.
            Assert.Contains("VALUES ('it''s',''", insert);
            // Dates are written as year-month-day text wrapped in DATEVAL.
            Assert.Contains("DATEVAL('2026-12-24')", insert);
            Assert.StartsWith("UPDATE \"TEAMANFRA\" SET \"Anmerkungen\"='it''s',", update);
            Assert.EndsWith("WHERE LOWER(\"TEAMANFRA\".\"UUID\")=LOWER('R1')", update);
            foreach (var sql in new[] { insert, update })
            {
                Assert.DoesNotContain("Flag_Angenommen", sql);
                Assert.DoesNotContain("Flag_Abgelehnt", sql);
            }
        }

        [Fact]
        public void FieldsetIsDataApiJsonWithFileMakerFormats()
        {
            var item = new TimeRecordingTimeItem { UUID = "T1", Start = new TimeSpan(8, 0, 0), End = new TimeSpan(12, 30, 0), UserId = "U1" };

            // ComposeFieldset returns a JSON document with the values under fieldData.
            var fieldData = (JObject)JObject.Parse(this.mapper.ComposeFieldset(item, DbOperationTypes.Insert))["fieldData"];

            // TimeSpans are written as hh:mm:ss, and Typ gets a value although this item never set
            // one.
            Assert.Equal("08:00:00", (string)fieldData["Beginn"]);
            Assert.Equal("12:30:00", (string)fieldData["Ende"]);
            Assert.Equal("Arbeit", (string)fieldData["Typ"]);
            Assert.Equal("T1", (string)fieldData["UUID"]);
            // Quotes and backslashes survive JSON escaping unchanged, and a container value is
            // passed through as given, FILE prefix included.
            Assert.Equal("say \"hi\" \\ bye", (string)JObject.Parse(this.mapper.ComposeFieldset(new UserRequest { UUID = "R1", Notes = "say \"hi\" \\ bye" }, DbOperationTypes.Insert))["fieldData"]["Anmerkungen"]);
            Assert.Equal("FILE||abc", (string)JObject.Parse(this.mapper.ComposeFieldset(new Document { UUID = "D1", File = "FILE||abc" }, DbOperationTypes.Insert))["fieldData"]["Datei"]);
        }
    }
}
