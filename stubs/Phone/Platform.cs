// Stand-in for the phone's Xamarin.Forms platform backend, which can't be had here: the main
// thread with its queue, Device.PlatformServices, Device.Info and the system resources. It does
// the platform's part that the app's code needs to run, and draws nothing.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>
    /// The main thread: a queue of work run one item at a time. Busy while an item runs, the queue
    /// holds work, an async void operation is in flight, or an HTTP request is out.
    /// </summary>
    sealed class MainThread : SynchronizationContext, IObserver<DiagnosticListener>, IObserver<System.Collections.Generic.KeyValuePair<string, object>>
    {
        readonly BlockingCollection<(SendOrPostCallback Work, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly IDisposable listeners;
        int asyncVoidInFlight;
        int httpInFlight;
        volatile bool running;

        public MainThread(Action afterEach, Action<Exception> crashed)
        {
            listeners = DiagnosticListener.AllListeners.Subscribe(this);
            Thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var item in queue.GetConsumingEnumerable())
                {
                    running = true;
                    try
                    {
                        item.Work(item.State);
                        afterEach();
                    }
                    catch (Exception e)
                    {
                        crashed(e);
                    }
                    running = false;
                }
            }) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public Thread Thread { get; }

        public bool Busy => running || queue.Count > 0 || asyncVoidInFlight > 0 || httpInFlight > 0;

        public override void Post(SendOrPostCallback d, object state)
        {
            if (!queue.IsAddingCompleted)
                queue.Add((d, state));
        }

        /// <summary>Runs the work on the main thread and waits for it; its exception comes back here.</summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            var done = new TaskCompletionSource<bool>();
            Post(_ =>
            {
                try
                {
                    d(state);
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            done.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// The base class returns a new context; here every copy is this one, so code holding a
        /// copy still posts to this queue.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;
        /// <summary>
        /// The base class ignores this; here it counts async void work in flight for Busy.
        /// </summary>
        public override void OperationStarted() => Interlocked.Increment(ref asyncVoidInFlight);
        public override void OperationCompleted() => Interlocked.Decrement(ref asyncVoidInFlight);

        public void Stop()
        {
            queue.CompleteAdding();
            listeners.Dispose();
        }

        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        void IObserver<System.Collections.Generic.KeyValuePair<string, object>>.OnNext(System.Collections.Generic.KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref httpInFlight);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref httpInFlight);
        }

        void IObserver<DiagnosticListener>.OnCompleted() { }
        void IObserver<DiagnosticListener>.OnError(Exception error) { }
        void IObserver<System.Collections.Generic.KeyValuePair<string, object>>.OnCompleted() { }
        void IObserver<System.Collections.Generic.KeyValuePair<string, object>>.OnError(Exception error) { }
    }

    sealed class PlatformServices : IPlatformServices
    {
        readonly MainThread main;
        readonly Action quit;
        readonly Func<bool> stopped;

        public PlatformServices(MainThread main, Action quit, Func<bool> stopped)
        {
            this.main = main;
            this.quit = quit;
            this.stopped = stopped;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != main.Thread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light here, whereas on a device this follows the system's dark mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => main.Post(_ => action(), null);

        /// <summary>Runs the callback on the main thread every interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Run(async () =>
            {
                bool again = true;
                // Unlike the real timer, which runs until the callback returns false, this one
                // also ends when the handset stops.
                while (again && !stopped())
                {
                    await Task.Delay(interval);
                    var tick = new TaskCompletionSource<bool>();
                    main.Post(_ =>
                    {
                        try
                        {
                            tick.SetResult(!stopped() && callback());
                        }
                        catch
                        {
                            tick.SetResult(false);
                            throw;
                        }
                    }, null);
                    again = await tick.Task;
                }
            });
        }

        public void QuitApplication() => quit();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        /// <summary>
        /// Every view measures 100 by 20 whatever its constraints, where a real backend measures
        /// the native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
        /// <summary>
        /// Every named size is 14 here, while a real backend returns a different font size for each
        /// NamedSize.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public Ticker CreateTicker() => new IdleTicker();

        public string GetHash(string input) => throw new NotSupportedException("no image cache on the phone stand-in");
        public string GetMD5Hash(string input) => throw new NotSupportedException("no image cache on the phone stand-in");
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("no image download on the phone stand-in");
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on the phone stand-in");
        public void OpenUriAction(Uri uri) => throw new NotSupportedException("no browser on the phone stand-in");
    }

    /// <summary>Nothing is drawn, so animations have no frames to tick.</summary>
    sealed class IdleTicker : Ticker
    {
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
    }

    sealed class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Empty, unlike a real platform, which supplies its system styles here.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
