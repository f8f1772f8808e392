// Stands in for the phone's UI thread and platform handlers: one thread that runs everything the app
// posts to the main thread, dispatcher timers, and handlers that only carry the MauiContext.
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Dispatching;

namespace PhoneHost;

public sealed class HostLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    public static HostLoop Instance { get; } = new();

    readonly BlockingCollection<Action> _queue = new();
    volatile bool _running;
    long _lastActivity = Environment.TickCount64;

    public Thread Thread { get; }
    /// <summary>Exceptions that escaped the app's code on the UI thread (on a phone the app would stop).</summary>
    public ConcurrentQueue<Exception> Errors { get; } = new();
    /// <summary>Tick count when the UI thread last finished something.</summary>
    public long LastActivity => Interlocked.Read(ref _lastActivity);
    public bool Busy => _running || _queue.Count > 0;

    HostLoop()
    {
        Thread = new Thread(Pump) { IsBackground = true, Name = "phone UI thread" };
        Thread.Start();
    }

    void Pump()
    {
        SetSynchronizationContext(this);
        foreach (var work in _queue.GetConsumingEnumerable())
        {
            _running = true;
            try { work(); }
            catch (Exception e)
            {
                Errors.Enqueue(e);
                Console.Error.WriteLine($"[host] unhandled exception in the app: {e}");
            }
            finally { _running = false; Interlocked.Exchange(ref _lastActivity, Environment.TickCount64); }
        }
    }

    public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));
    public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });
    public override SynchronizationContext CreateCopy() => this;

    /// <summary>Runs f on the UI thread and returns its result (awaits it if it is a task).</summary>
    public T Invoke<T>(Func<T> f)
    {
        if (Thread.CurrentThread == Thread) return f();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        _queue.Add(() => { try { done.SetResult(f()); } catch (Exception e) { done.SetException(e); } });
        return done.Task.GetAwaiter().GetResult();
    }

    /// <summary>Runs an async f on the UI thread and waits for it.</summary>
    public void Run(Func<Task> f) => Invoke<Task>(f).GetAwaiter().GetResult();

    // IDispatcher / IDispatcherProvider
    public bool IsDispatchRequired => Thread.CurrentThread != Thread;
    public bool Dispatch(Action action) { _queue.Add(action); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action) { _ = Task.Delay(delay).ContinueWith(_ => Dispatch(action)); return true; }
    public IDispatcherTimer CreateTimer() => new LoopTimer(this);
    public IDispatcher GetForCurrentThread() => this;

    sealed class LoopTimer : IDispatcherTimer
    {
        readonly HostLoop _loop;
        Timer _timer;
        public LoopTimer(HostLoop loop) => _loop = loop;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler Tick;
        public void Start()
        {
            Stop();
            _timer = new Timer(_ => _loop.Dispatch(() =>
            {
                if (!IsRunning) return;
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }
        public void Stop() { _timer?.Dispose(); _timer = null; }
    }
}

/// <summary>A platform handler with no platform view: it carries the MauiContext (Shell navigation,
/// pages from DI and alerts need it) and finishes stack navigation requests at once.</summary>
public sealed class StubHandler : IViewHandler
{
    public StubHandler(IMauiContext context) => MauiContext = context;
    public IMauiContext MauiContext { get; private set; }
    public IElement VirtualView { get; private set; }
    IView IViewHandler.VirtualView => VirtualView as IView;
    public object PlatformView => null;
    public bool HasContainer { get; set; }
    public object ContainerView => null;
    public void SetMauiContext(IMauiContext context) => MauiContext = context;
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void DisconnectHandler() => VirtualView = null;
    public Size GetDesiredSize(double w, double h) => Size.Zero;
    public void PlatformArrange(Rect frame) { }
    public void Invoke(string command, object args = null)
    {
        if (command == nameof(IStackNavigation.RequestNavigation) && VirtualView is IStackNavigation nav && args is NavigationRequest r)
            nav.NavigationFinished(r.NavigationStack);
    }
}

/// <summary>The app's services, plus the phone's answer to DisplayAlert/ActionSheet/Prompt
/// (MAUI looks these up as keyed services of the window's context).</summary>
sealed class HostServices : IServiceProvider, IKeyedServiceProvider, ISupportRequiredService
{
    readonly IServiceProvider _inner;
    readonly Dictionary<string, object> _answers;
    public HostServices(IServiceProvider inner, Dictionary<string, object> answers) { _inner = inner; _answers = answers; }
    public object GetService(Type type) => type == typeof(IServiceProvider) ? this : _inner.GetService(type);
    public object GetRequiredService(Type type) => _inner.GetRequiredService(type);
    public object GetKeyedService(Type type, object key) =>
        key is string k && _answers.TryGetValue(k, out var a) ? a : (_inner as IKeyedServiceProvider)?.GetKeyedService(type, key);
    public object GetRequiredKeyedService(Type type, object key) =>
        GetKeyedService(type, key) ?? throw new InvalidOperationException($"No keyed service {type} {key}");
}
