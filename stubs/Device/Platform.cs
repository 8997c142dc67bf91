// Stands in for the phone's Xamarin.Forms platform: one UI loop that runs main-thread calls,
// timers and async continuations in turn, and the platform services Xamarin.Forms asks for.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BelleVex.Device
{
    /// <summary>
    /// The UI thread: runs posted work in order; Idle runs when nothing has been posted for a while.
    /// </summary>
    public sealed class UiLoop : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private Thread _thread;

        public bool IsUiThread => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state) => Invoke(() => d(state));

        /// <summary>
        /// Send queues the callback and returns at once, unlike the base SynchronizationContext,
        /// whose Send runs the callback before it returns.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public void Invoke(Action action)
        {
            if (!_queue.IsAddingCompleted)
            {
                _queue.Add(action);
            }
        }

        public void Quit() => _queue.CompleteAdding();

        public void Run(Action idle, TimeSpan idleAfter)
        {
            _thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            while (!_queue.IsCompleted)
            {
                if (_queue.TryTake(out Action action, idleAfter))
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("[device] unhandled: " + ex);
                    }
                }
                else
                {
                    idle();
                }
            }
        }
    }

    public sealed class PlatformServices : IPlatformServices
    {
        private readonly UiLoop _loop;

        public PlatformServices(UiLoop loop)
        {
            _loop = loop;
        }

        public bool IsInvokeRequired => !_loop.IsUiThread;

        public string RuntimePlatform => Xamarin.Forms.Device.Android;

        /// <summary>
        /// This is always Light here, whereas on a phone Xamarin.Forms reports the theme the system
        /// is set to.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _loop.Invoke(action);

        public Ticker CreateTicker() => new LoopTicker(_loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Large => 20,
            NamedSize.Title => 24,
            _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The cancellation token is not passed on, so a cancelled image load still completes its
        /// download here.
        /// </summary>
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => await new HttpClient().GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new Store(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "store"));

        /// <summary>
        /// This only writes the address to the console; on a phone the system opens the URI.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[phone] open {uri}");

        /// <summary>
        /// How many timers are due within two seconds; the screen waits for them before it
        /// takes the next command.
        /// </summary>
        public static int TimersDueSoon;

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            bool soon = interval <= TimeSpan.FromSeconds(2);
            if (soon) Interlocked.Increment(ref TimersDueSoon);
            timer = new Timer(_ => _loop.Invoke(() =>
            {
                if (soon) Interlocked.Decrement(ref TimersDueSoon);
                if (callback())
                {
                    if (soon) Interlocked.Increment(ref TimersDueSoon);
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => _loop.Quit();

        /// <summary>
        /// Every view measures 100 by 20 whatever the constraints, whereas the platform measures
        /// the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    /// <summary>
    /// Animation frames every 16 ms on the UI loop.
    /// </summary>
    public sealed class LoopTicker : Ticker
    {
        private readonly UiLoop _loop;
        private Timer _timer;

        public LoopTicker(UiLoop loop)
        {
            _loop = loop;
        }

        protected override void EnableTimer()
        {
            _timer = new Timer(_ => _loop.Invoke(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>
    /// The app's own files (Xamarin.Forms keeps its image cache there), in a folder.
    /// </summary>
    public sealed class Store : IIsolatedStorageFile
    {
        private readonly string _root;

        public Store(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        private string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    public sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public sealed class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }
}
