using System;
using System.IO;
using System.Threading;

namespace BelleVex.Tests
{
    /// <summary>
    /// Starts the app once through the device's start, with its own data folder and no commands,
    /// and keeps what the screen showed.
    /// </summary>
    public sealed class PhoneFixture
    {
        public string Screen { get; }

        public PhoneFixture()
        {
            Environment.SetEnvironmentVariable("BELLEVEX_APPDATA", Path.Combine(Path.GetTempPath(), "bellevex-tests-" + Guid.NewGuid()));
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetIn(new StringReader(string.Empty));
            Console.SetOut(output);
            var phone = new Thread(() => BelleVex.Device.Program.Main(Array.Empty<string>()));
            phone.Start();
            phone.Join(TimeSpan.FromSeconds(60));
            Console.SetOut(stdout);
            this.Screen = output.ToString();
        }
    }
}
