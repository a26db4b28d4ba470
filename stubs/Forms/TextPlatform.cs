// Stand-in for the Xamarin.Forms platform part (the Android renderers): device services, timers and system resources for a text screen.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.TextScreen
{
    /// <summary>
    /// Init sets up Forms for a run with no device: it installs one main thread, platform services,
    /// a phone idiom, left-to-right flow, an empty system resource dictionary and a ticker that
    /// never starts. Any later call returns at once because MainThread is already set.
    /// </summary>
    public static class TextPlatform
    {
        public static MainThread MainThread { get; private set; }

        /// <summary>Sets up Forms the way a platform's Forms.Init does; safe to call more than once.</summary>
        public static void Init()
        {
            if (MainThread != null)
            {
                return;
            }
            MainThread = new MainThread();
            Device.PlatformServices = new PlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Ticker.SetDefault(new ImmediateTicker());
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>No frames are drawn here, so animations jump to their end.</summary>
        private class ImmediateTicker : Ticker
        {
            public override bool SystemEnabled => false;

            protected override void DisableTimer()
            {
            }

            protected override void EnableTimer()
            {
            }
        }

        private class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !MainThread.IsCurrent;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// This is always Light, whereas Forms on Android reads the theme from the device's
            /// night-mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => MainThread.BeginInvoke(action);

            public Ticker CreateTicker() => new ImmediateTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 12;
                    case NamedSize.Medium: return 16;
                    case NamedSize.Large: return 20;
                    case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var client = new HttpClient())
                {
                    return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
                }
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore();

            /// <summary>
            /// This only prints the address to the screen, where Forms on Android would open it in
            /// another app.
            /// </summary>
            public void OpenUriAction(Uri uri) => Screen.Print("open " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => MainThread.BeginInvoke(() =>
                {
                    if (!callback())
                    {
                        timer.Dispose();
                    }
                }), null, interval, interval);
            }

            public void QuitApplication() => Screen.Print("quit");

            /// <summary>Text takes 8 units a character and one line; other views 40 by 40.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as InputView)?.GetValue(Entry.TextProperty) as string;
                return new SizeRequest(text == null ? new Size(40, 40) : new Size(Math.Min(8 * text.Length, widthConstraint), 20));
            }
        }

        /// <summary>The app's own file store (image sources cache there): a folder of this machine's temp folder.</summary>
        private class FolderStore : IIsolatedStorageFile
        {
            private static readonly string root = Path.Combine(Path.GetTempPath(), "Xamarin.Forms.TextScreen");

            private static string Full(string path) => Path.Combine(root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }
    }
}
