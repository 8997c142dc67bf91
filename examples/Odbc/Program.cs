/*
 * Exercises the BelleVex.ODBC services from the command line, printing what each call returns. An
 * OdbcService inserts, reads, updates, queries and deletes ValueList rows. A DapiService from a
 * DapiServiceRepository then does the same for a UserRequest over HTTPS. Finally an FMRequirements
 * check runs against both services and prints its issues. The certificate file is read before any
 * Data API request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using BelleVex.ODBC;
using BelleVex.SA.Common.Entities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;

namespace BelleVex.Examples.Odbc
{
    /// <summary>
    /// Runs each job of BelleVex.ODBC once against the stand-ins: ODBC against the database that
    /// stubs/odbc/start.sh sets up, the Data API against stubs/FileMaker.
    /// Arguments: the Data API's host (127.0.0.1:port) and the certificate file it wrote.
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            string dapiHost = args.Length > 0 ? args[0] : "127.0.0.1:5443";
            string certificateFile = args.Length > 1 ? args[1] : System.IO.Path.Combine(System.IO.Path.GetTempPath(), "bellevex-filemaker.pem");

            // ODBC
            var odbc = new OdbcService("Demo", "127.0.0.1", "bellevex", "postgres", "", null);
            await odbc.Warmup();
            // Removing both keys first lets the example run again without the insert meeting rows
            // from an earlier run.
            await odbc.DeleteEntity<ValueList>("VL-1");
            await odbc.DeleteEntity<ValueList>("VL-2");
            var inserted = await odbc.InsertEntities(new List<ValueList>
            {
                new ValueList { UUID = "VL-1", FlagMealTime = 1, MealTime = "12:00" },
                new ValueList { UUID = "VL-2", FlagMeetingPoint = 1, MeetingPoint = "Valley station" },
            });
            Console.WriteLine($"ODBC insert: {inserted} rows");
            var all = await odbc.GetEntities<ValueList>();
            Console.WriteLine($"ODBC all: {all.Count} value lists: {string.Join(", ", all.Select(x => x.UUID + " " + x.MealTime + x.MeetingPoint))}");
            // Asked for in lower case although inserted as VL-2, so the printed meeting point
            // shows how this key lookup treats case.
            var one = await odbc.GetEntity<ValueList>("vl-2");
            Console.WriteLine($"ODBC by key vl-2: {one?.MeetingPoint}");
            one.MeetingPoint = "Mountain station";
            // Only MeetingPoint is named in the field list passed with the record and its key.
            Console.WriteLine($"ODBC update: {await odbc.UpdateEntity(one, one.UUID, new List<string> { nameof(ValueList.MeetingPoint) })} row");
            // Table and columns are named as the database holds them, in double quotes, which SQL
            // reads as exact identifiers.
            FMTable table = await odbc.GetEntities("SELECT \"UUID\", \"Treffpunkt\" FROM \"STAWertelisten\" WHERE \"Flag_Treffpunkt\" = 1");
            Console.WriteLine($"ODBC raw SQL: table {table.Name}, rows: {string.Join(", ", table.Records.Select(r => string.Join(" ", r.AsData)))}");
            Console.WriteLine($"ODBC delete VL-1: {await odbc.DeleteEntity<ValueList>("VL-1")} row, missing key: {(await odbc.GetEntity<ValueList>("VL-1")) == null}");
            odbc.CloseConnection();

            // Data API: the named client "Default" trusts the stand-in's certificate.
            var trusted = X509Certificate2.CreateFromPem(System.IO.File.ReadAllText(certificateFile));
            var services = new ServiceCollection();
            // Accepts the server's certificate only when its thumbprint equals that of the PEM
            // file; chain and policy errors are not consulted, and a missing certificate fails.
            services.AddHttpClient("Default").ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => certificate?.Thumbprint == trusted.Thumbprint,
            });
            var factory = services.BuildServiceProvider().GetRequiredService<IHttpClientFactory>();
            var repository = new DapiServiceRepository(factory, NullLogger<DapiServiceRepository>.Instance, NullLogger<DapiService>.Instance);
            repository.RegisterClient("Demo", dapiHost, "bellevex", "admin", "admin");
            // Registered as Demo but fetched as DEMO, so this call shows how the repository
            // matches client names.
            DapiService dapi = repository.GetForClient("DEMO");
            Console.WriteLine($"Data API token: {await dapi.EnsureToken()}");
            var request = await dapi.InsertEntity(new UserRequest { UUID = "UR-1", UserId = "U-7", IsAbsenceRecord = 1, AbsenceBegin = DateTime.Today.AddDays(1), Notes = "Dentist" });
            Console.WriteLine($"Data API insert: {request?.UUID} absence from {request?.AbsenceBegin:yyyy-MM-dd}");
            (UserRequest found, string recordId) = await dapi.GetEntity<UserRequest>("UR-1");
            Console.WriteLine($"Data API by key: record {recordId}, notes {found?.Notes}");
            found.Notes = "Dentist, morning only";
            Console.WriteLine($"Data API update: {(await dapi.UpdateEntity(found, recordId))?.Notes}");
            // U-7 is the UserId of the request inserted above, and no record here was given U-8,
            // so the two counts contrast a match with no match.
            var matches = await dapi.Find<UserRequest>(new Dictionary<string, string> { { "UUID_Mitarbeiter", "U-7" } }, 10);
            Console.WriteLine($"Data API find U-7: {matches.Count} match(es); find U-8: {(await dapi.Find<UserRequest>(new Dictionary<string, string> { { "UUID_Mitarbeiter", "U-8" } }, 10)).Count}");
            // The second delete of UR-1 prints what deleting an already removed record returns.
            Console.WriteLine($"Data API delete: {await dapi.DeleteEntity<UserRequest>("UR-1")}, again: {await dapi.DeleteEntity<UserRequest>("UR-1")}");

            // Requirements
            var requirements = new FMRequirements();
            requirements.TableRequirements.Add(new FMTableRequirement("STAWertelisten") { RequiredFields = new Dictionary<string, FMFieldType> { { "Treffpunkt", FMFieldType.Text }, { "Sortierung", FMFieldType.Number } } });
            requirements.LayoutRequirements.Add(new FMLayoutRequirement("TEAMANFRA_rest") { RequiredFields = new Dictionary<string, FMFieldType> { { "Abwesenheit_Beginn", FMFieldType.Date }, { "Anmerkungen", FMFieldType.Number } } });
            requirements.LayoutRequirements.Add(new FMLayoutRequirement("KUNDEN_rest") { RequiredFields = new Dictionary<string, FMFieldType>() });
            // CheckRequirements is given both services and yields issue texts, each printed on its
            // own line.
            foreach (string issue in await requirements.CheckRequirements(odbc, dapi))
            {
                Console.WriteLine("Requirement: " + issue);
            }
        }
    }
}
