/*
 * Starts and reaches the helper processes the tests run against. A FileMaker Data API process and
 * a back-end API process, both built under stubs, each pick a free port and report it on their
 * first output line. The device build runs once per call with commands on its standard input. An
 * HTTP relay can fail or delay chosen calls, and a factory gives an OdbcService for the local
 * database. Builds are found below the folder holding BelleVex.sln, taking the most recently
 * written match. Both process starters kill their process on Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using BelleVex.ODBC;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;

namespace BelleVex.Tests
{
    /// <summary>
    /// Starts stubs/FileMaker on a free port and gives DapiServices whose named client "Default"
    /// trusts its certificate.
    /// </summary>
    public sealed class FileMakerStandIn : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can kill the process.
        /// </summary>
        private readonly Process process;

        public string Host { get; }

        public DapiServiceRepository Repository { get; }

        public FileMakerStandIn()
        {
            string root = AppContext.BaseDirectory;
            // Walks up from the test binaries to the folder holding BelleVex.sln; if there is
            // none, the walk reaches a null path and Path.Combine throws.
            while (!File.Exists(Path.Combine(root, "BelleVex.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            string dll = Directory.GetFiles(Path.Combine(root, "stubs", "FileMaker", "bin"), "FileMaker.dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTime).First();
            string certificateFile = Path.Combine(Path.GetTempPath(), "bellevex-filemaker-" + Guid.NewGuid() + ".pem");
            // Port 0 lets the process choose a free port. It writes its certificate to the given
            // file and accepts the credentials that Service later logs in with.
            this.process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port 0 --cert \"{certificateFile}\" --user admin --password secret") { RedirectStandardOutput = true });
            this.Host = Regex.Match(this.process.StandardOutput.ReadLine() ?? "", @"127\.0\.0\.1:\d+").Value;

            var trusted = X509Certificate2.CreateFromPem(File.ReadAllText(certificateFile));
            var services = new ServiceCollection();
            // The handler accepts a server certificate only when its thumbprint equals that of the
            // certificate the process wrote, and nothing else is checked.
            services.AddHttpClient("Default").ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => certificate?.Thumbprint == trusted.Thumbprint,
            });
            this.Repository = new DapiServiceRepository(services.BuildServiceProvider().GetRequiredService<IHttpClientFactory>(), NullLogger<DapiServiceRepository>.Instance, NullLogger<DapiService>.Instance);
        }

        public DapiService Service(string password = "secret")
        {
            // Registers on every call as Demo and then fetches demo, so the lookup has to ignore
            // case for this to return the service.
            this.Repository.RegisterClient("Demo", this.Host, "bellevex", "admin", password);
            return this.Repository.GetForClient("demo");
        }

        public void Dispose()
        {
            this.process.Kill();
        }
    }

    /// <summary>
    /// Starts stubs/Api on a free port.
    /// </summary>
    public sealed class ApiStandIn : IDisposable
    {
        private readonly Process process;

        public string Url { get; }

        public ApiStandIn()
        {
            // Root is the same solution-folder search that Phone uses for the device build.
            string dll = Directory.GetFiles(Path.Combine(Root, "stubs", "Api", "bin"), "BelleVex.Api.dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTime).First();
            this.process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port 0") { RedirectStandardOutput = true });
            // If the first line holds no such URL, Url ends up empty.
            this.Url = Regex.Match(this.process.StandardOutput.ReadLine() ?? "", @"http://127\.0\.0\.1:\d+").Value;
        }

        public static string Root
        {
            get
            {
                string root = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(root, "BelleVex.sln")))
                {
                    root = Path.GetDirectoryName(root);
                }
                return root;
            }
        }

        /// <summary>
        /// A client logged in as the given user.
        /// </summary>
        public HttpClient As(string user, string password)
        {
            // Blocks on the login request, and the Token field of its JSON answer becomes the
            // bearer header for every later request of this client.
            var http = new HttpClient { BaseAddress = new Uri(this.Url) };
            var login = http.PostAsync("/authenticate", new StringContent($"{{\"Username\":\"{user}\",\"Password\":\"{password}\",\"Client\":\"demo\"}}", Encoding.UTF8, "application/json")).Result;
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)JsonNode.Parse(login.Content.ReadAsStringAsync().Result)["Token"]);
            return http;
        }

        /// <summary>
        /// The records of a set that belong to anna (U1).
        /// </summary>
        public JsonArray Stored(string set) => JsonNode.Parse(this.As("anna", "snow1").GetStringAsync($"/{set}/forInstructor/U1").Result).AsArray();

        public void Dispose()
        {
            this.process.Kill();
        }
    }

    /// <summary>
    /// Runs stubs/Device as its own process: the commands go to its input, and what the screen
    /// showed comes back. The app keeps its data in the given folder.
    /// </summary>
    public static class Phone
    {
        /// <summary>
        /// Makes a new, empty data folder per call. With a URL it writes preferences.json holding
        /// only ServiceUrl; without one no preferences are written, and the test must set the URL
        /// on screen.
        /// </summary>
        public static string NewData(string serviceUrl = null)
        {
            string folder = Path.Combine(Path.GetTempPath(), "bellevex-phone-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            if (serviceUrl != null)
            {
                File.WriteAllText(Path.Combine(folder, "preferences.json"), "{\"ServiceUrl\":\"" + serviceUrl + "\"}");
            }
            return folder;
        }

        /// <summary>
        /// What the screen showed from the given command on.
        /// </summary>
        public static string After(string screen, string command) => screen.Substring(screen.IndexOf("> " + command));

        /// <summary>
        /// Takes the output from a command's echo up to a later command's echo. Both must appear,
        /// with next after command, or IndexOf gives -1 and Substring throws.
        /// </summary>
        public static string Between(string screen, string command, string next) => After(screen, command).Substring(0, After(screen, command).IndexOf("> " + next));

        /// <summary>
        /// Prepends the four login steps for the demo client to the given commands.
        /// </summary>
        public static string LoggedIn(string data, string user, string password, params string[] commands) =>
            Run(data, false, new[] { "type User " + user, "type Password " + password, "type Client demo", "tap Log in" }.Concat(commands).ToArray());

        /// <summary>
        /// Without an action, all commands go out at once, followed by quit.
        /// </summary>
        public static string Run(string data, bool offline, params string[] commands) => Run(data, offline, commands, null);

        /// <summary>
        /// Runs the commands; with an action, it runs once the device has done them and waits for
        /// the next line, and the further commands follow. No binding may miss its property.
        /// </summary>
        public static string Run(string data, bool offline, string[] commands, Action then, params string[] further)
        {
            // Picks the most recently written device executable under stubs/Device/bin.
            string device = Directory.GetFiles(Path.Combine(ApiStandIn.Root, "stubs", "Device", "bin"), "BelleVex.Device", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTime).First();
            var start = new ProcessStartInfo(device) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            // The device keeps its data in BELLEVEX_APPDATA, so runs sharing a folder share stored
            // state; BELLEVEX_OFFLINE set to 1 starts it offline.
            start.Environment["BELLEVEX_APPDATA"] = data;
            if (offline)
            {
                start.Environment["BELLEVEX_OFFLINE"] = "1";
            }
            var process = Process.Start(start);
            var output = new StringBuilder();
            // Output lines arrive on another thread, so both reading and appending lock the
            // builder.
            string Shown() { lock (output) return output.ToString(); }
            // Each line is stored with a plain newline, and the null that marks the end of output
            // is skipped.
            process.OutputDataReceived += (sender, line) => { if (line.Data != null) lock (output) output.Append(line.Data).Append('\n'); };
            process.BeginOutputReadLine();
            // Drains standard error in the background so a full pipe cannot stall the device; it
            // is checked after exit.
            var errors = process.StandardError.ReadToEndAsync();
            foreach (string command in commands)
            {
                // Every command is written before the device reads any of them; After and Between
                // look for each one as "> " followed by the command.
                process.StandardInput.WriteLine(command);
            }
            if (then != null)
            {
                // An empty line is answered with the device's commands once it reads it.
                process.StandardInput.WriteLine();
                var waited = Stopwatch.StartNew();
                // Polls every 100 ms for up to two minutes; when that runs out, the action runs
                // anyway.
                while (!Shown().Contains("[device] commands:") && waited.Elapsed < TimeSpan.FromMinutes(2))
                {
                    System.Threading.Thread.Sleep(100);
                }
                then();
            }
            // quit is always sent last, and closing input after it leaves the device nothing more
            // to read.
            foreach (string command in further.Append("quit"))
            {
                process.StandardInput.WriteLine(command);
            }
            process.StandardInput.Close();
            // Waits up to two minutes; if that runs out, the output so far is returned. After a
            // timely exit, the untimed WaitForExit also waits for the redirected output to finish,
            // so trailing lines are not lost.
            if (process.WaitForExit(120000))
            {
                process.WaitForExit();
            }
            // Fails the test when the device's error output reports a property not found for a
            // binding.
            Xunit.Assert.Empty(errors.Result.Split('\n').Where(x => x.Contains("property not found")));
            return Shown();
        }
    }

    /// <summary>
    /// Passes every call on to the back end but answers 500 to a level rating after the first
    /// while Fail is set, and holds calls whose path starts with SlowPath for a second and a half.
    /// </summary>
    public sealed class BackEndProxy : IDisposable
    {
        /// <summary>
        /// Counts proxies made in this process, so each one gets its own port.
        /// </summary>
        private static int proxies;
        private readonly HttpListener listener = new HttpListener();
        private readonly HttpClient http = new HttpClient();
        private int ratings;

        public BackEndProxy(string target)
        {
            // Gives each test process a block of ten ports, for example process id 4321 with its
            // first proxy gets 20000 + 321 × 10 + 1 = 23211.
            int port = 20000 + Environment.ProcessId % 2000 * 10 + System.Threading.Interlocked.Increment(ref proxies);
            this.Url = $"http://127.0.0.1:{port}";
            this.listener.Prefixes.Add(this.Url + "/");
            this.listener.Start();
            // One background loop serves one request at a time, so a delayed call holds up every
            // call behind it.
            System.Threading.Tasks.Task.Run(() =>
            {
                while (this.listener.IsListening)
                {
                    var context = this.listener.GetContext();
                    // RawUrl starts with a slash and is appended to target as is, query included.
                    var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), target + context.Request.RawUrl);
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    // A non-empty body is forwarded as UTF-8 JSON whatever its original type, and
                    // Authorization is the only header carried over.
                    if (body.Length > 0)
                        request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                    if (context.Request.Headers["Authorization"] != null)
                        request.Headers.TryAddWithoutValidation("Authorization", context.Request.Headers["Authorization"]);
                    // ratings++ runs on every rating call before Fail is tested. So the first call
                    // passes, and each later one gets 500 while Fail is true. A refused call is
                    // never forwarded, and its body is not added to Levels.
                    if (context.Request.RawUrl.EndsWith("/levels/UpdateTicketLevel") && this.ratings++ > 0 && this.Fail)
                    {
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                        continue;
                    }
                    if (this.SlowPath != null && context.Request.RawUrl.StartsWith(this.SlowPath))
                        System.Threading.Thread.Sleep(1500);
                    var response = this.http.Send(request);
                    // Appends the bodies of forwarded rating calls with no separator.
                    if (context.Request.RawUrl.EndsWith("/levels/UpdateTicketLevel"))
                        this.Levels += body;
                    // Only the status code and body go back to the caller; response headers are
                    // not copied.
                    context.Response.StatusCode = (int)response.StatusCode;
                    byte[] answer = response.Content.ReadAsByteArrayAsync().Result;
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }

        /// <summary>
        /// Starts true, so a new proxy fails from the second rating on unless a test clears it.
        /// </summary>
        public bool Fail { get; set; } = true;

        /// <summary>
        /// Compared as a prefix of the raw URL; null turns the delay off.
        /// </summary>
        public string SlowPath { get; set; }

        public string Levels { get; private set; } = string.Empty;

        public void Dispose()
        {
            this.listener.Stop();
        }
    }

    /// <summary>
    /// Makes OdbcService instances for the local database.
    /// </summary>
    public static class OdbcStandIn
    {
        /// <summary>
        /// The database stubs/odbc/start.sh sets up; ODBCSYSINI must point at stubs/odbc.
        /// </summary>
        public static OdbcService Service()
        {
            return new OdbcService("Demo", "127.0.0.1", "bellevex", "postgres", "", null);
        }
    }
}
