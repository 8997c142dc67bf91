// Stand-in for the app's back end: an HTTP API on 127.0.0.1 answering what the app calls, with
// its data in memory, seeded from seed.json ("@d" or "@dTHH:mm" there is a time d days from the
// day the stand-in starts). Tokens are HS256 JWTs with the claims userId, client and role, signed
// with a fixed key; all data is scoped by the token's client. Arguments: --port N (0 = a free one).
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

int port = args.Contains("--port") ? int.Parse(args[Array.IndexOf(args, "--port") + 1]) : 5080;
// One fixed key, so tokens stay valid across restarts of the stand-in.
var key = SHA256.HashData(Encoding.UTF8.GetBytes("bellevex back-end stand-in"));
var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))).AsObject();
Resolve(seed);
var sets = new ConcurrentDictionary<string, List<JsonObject>>(seed.Where(x => x.Key != "users").ToDictionary(x => x.Key, x => x.Value.AsArray().Select(r => r.AsObject()).ToList()));
var users = seed["users"].AsArray().Select(x => x.AsObject()).ToList();
// The field that names the instructor a record belongs to.
var owner = new Dictionary<string, string>
{
    ["timerecordings"] = "UserId", ["timerecordingticketitems"] = "UserId", ["timerecordingtimeitems"] = "UserId",
    ["userrequests"] = "UserId", ["teamnotifications"] = "ReceiverId", ["skiraces"] = "UserId", ["skiraceattendees"] = "UserId",
};
string[] writable = { "timerecordings", "timerecordingticketitems", "timerecordingtimeitems", "userrequests", "teamnotifications" };

var builder = WebApplication.CreateSlimBuilder(args);
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
var app = builder.Build();

app.MapPost("/authenticate", async (HttpRequest request) =>
{
    var login = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync())?.AsObject();
    var user = users.FirstOrDefault(u => Same(u["Username"], login?["Username"]) && Same(u["Client"], login?["Client"]) && (string)u["Password"] == (string)login?["Password"]);
    if (user == null)
        return Results.Unauthorized();
    return Results.Json(new JsonObject
    {
        ["Token"] = Token(user),
        ["Time"] = Now(),
        ["AppConfiguration"] = user["AppConfiguration"]?.ToJsonString() ?? "",
        ["UserConfiguration"] = user["UserConfiguration"]?.ToJsonString() ?? "",
    });
});

app.MapGet("/users/{client}/{userId}", (string client, string userId, HttpRequest request) =>
{
    var claims = Claims(request);
    if (claims == null || !Same(claims["client"], client))
        return Results.Unauthorized();
    var user = users.FirstOrDefault(u => Same(u["Client"], client) && (string)u["Id"] == userId);
    if (user == null)
        return Results.NotFound();
    var dto = user.DeepClone().AsObject();
    dto.Remove("Password");
    dto["UserConfiguration"] = user["UserConfiguration"]?.ToJsonString();
    dto.Remove("AppConfiguration");
    return Results.Json(dto);
});

// Changes and deletions after a time: ?modifiedAfter=T or ?deletedAfter=T.
app.MapGet("/{set}", (string set, HttpRequest request) => Scoped(request, set, (client, records) => Json(Since(records, request))));

app.MapGet("/{set}/forInstructor/{userId}", (string set, string userId, HttpRequest request) => Scoped(request, set, (client, records) =>
{
    if (set == "tickets")
        return Json(TicketsFor(client, userId, Time(request.Query["startDate"]), Time(request.Query["endDate"])));
    if (set == "groupassignments" || set == "dispositions")
        return Json(records.Where(r => (string)r["InstructorId"] == userId && Time(r["Date"]) >= Time(request.Query["startDate"]).Date && Time(r["Date"]) <= Time(request.Query["endDate"])));
    return Json(Since(records.Where(r => !owner.TryGetValue(set, out var field) || (string)r[field] == userId), request));
}));

app.MapGet("/tickets/byticketnumber/{number}", (string number, HttpRequest request) => Scoped(request, "tickets", (client, records) =>
{
    var ticket = records.FirstOrDefault(r => (string)r["TicketId"] == number && r["DeletedAt"] == null);
    return ticket == null ? Results.NotFound() : Results.Json(ticket);
}));

app.MapPost("/{set}", async (string set, HttpRequest request) => await Write(request, set, async (client, records) =>
{
    var record = await Body(request);
    record["Client"] = client;
    record["CreatedAt"] = Now();
    record["UpdatedAt"] = Now();
    record["DeletedAt"] = null;
    if (set == "timerecordingticketitems")
        FillFromTicket(client, record);
    lock (records)
    {
        records.RemoveAll(r => (string)r["Id"] == (string)record["Id"]);
        records.Add(record);
    }
    return Results.Json(record);
}));

app.MapPut("/{set}/{id}", async (string set, string id, HttpRequest request) => await Write(request, set, async (client, records) =>
{
    var stored = records.FirstOrDefault(r => (string)r["Id"] == id);
    if (stored == null)
        return Results.NotFound();
    foreach (var field in await Body(request))
        if (field.Key != "Id" && field.Key != "Client" && field.Key != "CreatedAt")
            stored[field.Key] = field.Value?.DeepClone();
    stored["UpdatedAt"] = Now();
    return Results.Json(stored);
}));

app.MapDelete("/{set}/{id}", (string set, string id, HttpRequest request) => Write(request, set, (client, records) =>
{
    var stored = records.FirstOrDefault(r => (string)r["Id"] == id);
    if (stored == null)
        return Task.FromResult(Results.NotFound());
    stored["DeletedAt"] = Now();
    return Task.FromResult(Results.Json(stored));
}));

// Rates a level of a ticket: TicketLevelChangeDto.
app.MapPut("/levels/UpdateTicketLevel", async (HttpRequest request) =>
{
    var change = await Body(request);
    return Scoped(request, "tickets", (client, records) => Level(records, change));
});

IResult Level(List<JsonObject> records, JsonObject change)
{
    var ticket = records.FirstOrDefault(r => (string)r["Id"] == (string)change["TicketId"]);
    var level = ticket?["Levels"]?.AsArray().Select(l => l.AsObject()).FirstOrDefault(l => (string)l["LevelId"] == (string)change["LevelId"]);
    if (level == null)
        return Results.NotFound();
    level["Rating"] = change["Rating"]?.DeepClone();
    level["State"] = change["State"]?.DeepClone();
    level["CompletionDate"] = change["CompletionDate"]?.DeepClone();
    ticket["UpdatedAt"] = Now();
    return Results.Json(level);
}

// The files that external documents point at.
app.MapGet("/files/{name}", (string name) =>
{
    string path = Path.Combine(AppContext.BaseDirectory, "files", Path.GetFileName(name));
    return File.Exists(path) ? Results.File(path, name.EndsWith(".pdf") ? "application/pdf" : "image/png") : Results.NotFound();
});

await app.StartAsync();
var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
// "{base}" in the seed is this stand-in's own address.
foreach (var record in sets.Values.SelectMany(x => x).Concat(users))
    foreach (var field in record.ToList())
        if (field.Value is JsonValue v && v.TryGetValue(out string s) && s.Contains("{base}"))
            record[field.Key] = s.Replace("{base}", address);
        else if (field.Value is JsonObject configuration)
            foreach (var entry in configuration.ToList())
                if (entry.Value is JsonValue c && c.TryGetValue(out string t) && t.Contains("{base}"))
                    configuration[entry.Key] = t.Replace("{base}", address);
Console.WriteLine($"Back-end stand-in on {address}");
await app.WaitForShutdownAsync();

IResult Scoped(HttpRequest request, string set, Func<string, List<JsonObject>, IResult> answer)
{
    var claims = Claims(request);
    if (claims == null)
        return Results.Unauthorized();
    string client = (string)claims["client"];
    return sets.TryGetValue(set, out var records) ? answer(client, records.Where(r => Same(r["Client"], client)).ToList()) : Results.NotFound();
}

async Task<IResult> Write(HttpRequest request, string set, Func<string, List<JsonObject>, Task<IResult>> answer)
{
    var claims = Claims(request);
    if (claims == null)
        return Results.Unauthorized();
    if (!writable.Contains(set))
        return Results.StatusCode(405);
    string client = (string)claims["client"];
    var records = sets[set];
    return await answer(client, records);
}

IEnumerable<JsonObject> Since(IEnumerable<JsonObject> records, HttpRequest request)
{
    if (request.Query.ContainsKey("deletedAfter"))
        return records.Where(r => r["DeletedAt"] != null && Time(r["DeletedAt"]) > Time(request.Query["deletedAfter"]));
    var after = request.Query.ContainsKey("modifiedAfter") ? Time(request.Query["modifiedAfter"]) : DateTime.MinValue;
    return records.Where(r => r["DeletedAt"] == null && Time(r["UpdatedAt"] ?? r["CreatedAt"]) > after);
}

IEnumerable<JsonObject> TicketsFor(string client, string userId, DateTime start, DateTime end)
{
    var groups = sets["groupassignments"].Where(g => Same(g["Client"], client) && (string)g["InstructorId"] == userId && g["DeletedAt"] == null
        && Time(g["Date"]) >= start.Date && Time(g["Date"]) <= end).Select(g => (string)g["ItemGroupId"]).ToHashSet();
    return sets["tickets"].Where(t => Same(t["Client"], client) && t["DeletedAt"] == null && (
        (t["Dates"]?.AsArray().Any(d => (string)d["InstructorId"] == userId && Time(d["Start"]) < end && Time(d["End"]) > start) ?? false)
        || groups.Contains((string)t["ItemGroupId"])));
}

void FillFromTicket(string client, JsonObject item)
{
    var ticket = sets["tickets"].FirstOrDefault(t => Same(t["Client"], client) && (string)t["TicketId"] == (string)item["TicketNumber"]);
    if (ticket == null)
        return;
    item["TicketType"] = ticket["IsPrivate"]?.ToString() is "true" or "1" ? "Privat" : "Gruppe";
    item["State"] = ticket["Status"]?.DeepClone();
    item["CustomerName"] = ticket["CustomerName"]?.DeepClone();
    item["TicketValidFrom"] = ticket["StartDate"]?.DeepClone();
    item["TicketValidUntil"] = ticket["EndDate"]?.DeepClone();
    item["IsValid"] = ticket["EndDate"] == null || Time(ticket["EndDate"]) >= DateTime.Today;
}

IResult Json(IEnumerable<JsonObject> records) => Results.Json(new JsonArray(records.Select(r => (JsonNode)r.DeepClone()).ToArray()));

async Task<JsonObject> Body(HttpRequest request) => JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()).AsObject();

static bool Same(JsonNode a, JsonNode b) => string.Equals((string)a, (string)b, StringComparison.OrdinalIgnoreCase);

// With milliseconds: the app asks for what came after a whole second, so a change made within the
// second of its last fetch still comes with the next one.
static string Now() => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);

static DateTime Time(object value) => value switch
{
    null => DateTime.MinValue,
    JsonNode node => Time(node.ToString()),
    _ => DateTime.Parse(value.ToString().TrimEnd('Z'), CultureInfo.InvariantCulture),
};

// "@d" and "@dTHH:mm" become times relative to today.
static void Resolve(JsonNode node)
{
    if (node is JsonObject o)
        foreach (var field in o.ToList())
            if (field.Value is JsonValue v && v.TryGetValue(out string s) && s.StartsWith('@'))
            {
                var parts = s[1..].Split('T');
                var time = DateTime.Today.AddDays(int.Parse(parts[0], CultureInfo.InvariantCulture));
                o[field.Key] = (parts.Length > 1 ? time + TimeSpan.Parse(parts[1], CultureInfo.InvariantCulture) : time).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            }
            else
                Resolve(field.Value);
    else if (node is JsonArray a)
        foreach (var item in a)
            Resolve(item);
}

string Token(JsonObject user)
{
    string Part(object o) => Convert.ToBase64String(Encoding.UTF8.GetBytes(System.Text.Json.JsonSerializer.Serialize(o))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    string unsigned = Part(new { alg = "HS256", typ = "JWT" }) + "." + Part(new Dictionary<string, object>
    {
        ["userId"] = (string)user["Id"], ["client"] = (string)user["Client"], ["role"] = (string)user["Role"],
        ["exp"] = DateTimeOffset.UtcNow.AddYears(1).ToUnixTimeSeconds(),
    });
    return unsigned + "." + Convert.ToBase64String(HMACSHA256.HashData(key, Encoding.ASCII.GetBytes(unsigned))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}

JsonObject Claims(HttpRequest request)
{
    string header = request.Headers.Authorization.ToString();
    var parts = header.StartsWith("Bearer ") ? header[7..].Split('.') : Array.Empty<string>();
    if (parts.Length != 3)
        return null;
    string signature = Convert.ToBase64String(HMACSHA256.HashData(key, Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    if (signature != parts[2])
        return null;
    string payload = parts[1].Replace('-', '+').Replace('_', '/');
    var claims = JsonNode.Parse(Convert.FromBase64String(payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '='))).AsObject();
    return DateTimeOffset.FromUnixTimeSeconds((long)claims["exp"]) > DateTimeOffset.UtcNow ? claims : null;
}
