// Stands in for the Android platform of Xamarin.Forms (Forms.Init): the main thread, timers, the animation ticker,
// named sizes, system resources and the application properties store, for running the app headless on this machine.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using XDevice = Xamarin.Forms.Device;

namespace Quasarel.TextDevice
{
    /// <summary>The device's main thread: runs posted work one item at a time, in order; async continuations come back to it.</summary>
    public sealed class UiThread : SynchronizationContext
    {
        public static readonly UiThread Context = new UiThread();
        static readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        static Thread thread;
        static int running;

        /// <summary>Called with what the app throws on the main thread (Android would stop the app).</summary>
        public static Action<Exception> Crashed = e => Console.Error.WriteLine("[plantage] " + e);

        public static bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>No work queued or running.</summary>
        public static bool IsIdle => queue.Count == 0 && Volatile.Read(ref running) == 0;

        internal static void Start()
        {
            thread = new Thread(() =>
            {
                SetSynchronizationContext(Context);
                foreach (var (callback, state) in queue.GetConsumingEnumerable())
                {
                    Volatile.Write(ref running, 1);
                    try { callback(state); }
                    catch (Exception e) { Crashed(e); }
                    finally { Volatile.Write(ref running, 0); }
                }
            }) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the action on the main thread and waits for it (not for the async work it starts).</summary>
        public static void Run(Action action)
        {
            if (IsCurrent) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Context.Post(_ => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
                done.Wait();
            }
            if (error != null) throw new TargetInvocationException(error);
        }

        public static T Run<T>(Func<T> func)
        {
            T result = default;
            Run(() => { result = func(); });
            return result;
        }
    }

    /// <summary>Xamarin.Forms' platform services as the Android head gives them.</summary>
    public sealed class Platform : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        /// <summary>What the app handed to the rest of the phone (addresses opened, texts shared), in order.</summary>
        public static readonly List<string> Outside = new List<string>();

        /// <summary>What the device does with an opened address (Device.OpenUri, Launcher); the host may replace it.</summary>
        public static Action<Uri> OpenUri = uri => Hand("ouvre: " + uri);

        public static void Hand(string what)
        {
            lock (Outside) Outside.Add(what);
        }

        static bool started;

        /// <summary>Set when the app asks to quit.</summary>
        public static bool Quit;

        /// <summary>Does what Forms.Init does on Android: the platform, the main thread, the services Forms needs.</summary>
        public static void Init()
        {
            if (started) return;
            started = true;
            UiThread.Start();
            XDevice.PlatformServices = new Platform();
            XDevice.Info = new Screen();
            XDevice.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(new FrameTicker());
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            EssentialsHost.Open = uri => OpenUri(uri);
            EssentialsHost.Shared = r => Hand("partage: " + string.Join(" | ", new[] { r.Title, r.Text, r.Uri }.Where(t => t != null)));
            CameraView.Sensor = (lens, flash) => (DeviceServices.Photo == null ? null : File.ReadAllBytes(DeviceServices.Photo), 0);
        }

        public bool IsInvokeRequired => !UiThread.IsCurrent;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => XDevice.Android;

        public void BeginInvokeOnMainThread(Action action) => UiThread.Context.Post(_ => action(), null);

        public Ticker CreateTicker() => new FrameTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        // Android's sizes in dp (Forms' Android platform).
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FileStore(Path.Combine(DeviceServices.FilesDir, "images"));

        public void OpenUriAction(Uri uri) => OpenUri(uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => Quit = true;

        // Forms lays out only views a renderer enabled; the text device enables none.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        /// <summary>A 411 x 731 dp phone screen.</summary>
        sealed class Screen : Xamarin.Forms.Internals.DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(411, 731);
            public override double ScalingFactor => 2.625;
        }
    }

    /// <summary>The app's own storage (Forms keeps downloaded images there): files under one folder.</summary>
    sealed class FileStore : IIsolatedStorageFile
    {
        readonly string root;
        public FileStore(string root) { this.root = root; }
        string At(string path) => Path.Combine(root, path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(At(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(At(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(At(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(At(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(At(path), mode, access, share));
    }

    /// <summary>Ticks animations at 60 frames a second on the main thread, so they run and end.</summary>
    sealed class FrameTicker : Ticker
    {
        Timer timer;
        int pending;

        protected override void EnableTimer()
        {
            timer = timer ?? new Timer(_ =>
            {
                if (Interlocked.Exchange(ref pending, 1) == 0)
                    UiThread.Context.Post(__ => { pending = 0; SendSignals(-1); }, null);
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties kept as Android keeps them: a DataContract file in the app's private folder.</summary>
    public sealed class PropertiesStore : IDeserializer
    {
        static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        /// <summary>In the app's data folder, so each install (each QUASAREL_DATA) has its own.</summary>
        public static string FilePath => Path.Combine(DeviceServices.FilesDir, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(FilePath)) return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
            using (FileStream stream = File.OpenRead(FilePath))
                return Task.FromResult((IDictionary<string, object>)serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (FileStream stream = File.Create(FilePath))
                serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }
}
