using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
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
        private readonly Process process;

        public string Host { get; }

        public DapiServiceRepository Repository { get; }

        public FileMakerStandIn()
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "BelleVex.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            string dll = Directory.GetFiles(Path.Combine(root, "stubs", "FileMaker", "bin"), "FileMaker.dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTime).First();
            string certificateFile = Path.Combine(Path.GetTempPath(), "bellevex-filemaker-" + Guid.NewGuid() + ".pem");
            this.process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port 0 --cert \"{certificateFile}\" --user admin --password secret") { RedirectStandardOutput = true });
            this.Host = Regex.Match(this.process.StandardOutput.ReadLine() ?? "", @"127\.0\.0\.1:\d+").Value;

            var trusted = X509Certificate2.CreateFromPem(File.ReadAllText(certificateFile));
            var services = new ServiceCollection();
            services.AddHttpClient("Default").ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => certificate?.Thumbprint == trusted.Thumbprint,
            });
            this.Repository = new DapiServiceRepository(services.BuildServiceProvider().GetRequiredService<IHttpClientFactory>(), NullLogger<DapiServiceRepository>.Instance, NullLogger<DapiService>.Instance);
        }

        public DapiService Service(string password = "secret")
        {
            this.Repository.RegisterClient("Demo", this.Host, "bellevex", "admin", password);
            return this.Repository.GetForClient("demo");
        }

        public void Dispose()
        {
            this.process.Kill();
        }
    }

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
