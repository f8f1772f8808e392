// Stands in for the phone host (Android): starts the app as Android does (dispatcher, device services,
// window, handlers), answers alerts from the user, shows the screen as text and delivers taps and typing.
using System.Diagnostics.Metrics;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;

namespace PhoneHost;

/// <summary>An alert, action sheet or prompt the app is waiting on; the user answers it.</summary>
public sealed class PendingAlert
{
    public string Kind { get; init; }          // "alert", "action sheet" or "prompt"
    public string Title { get; init; }
    public string Message { get; init; }
    public string Accept { get; init; }
    public string Cancel { get; init; }
    public string Destruction { get; init; }
    public string[] Buttons { get; init; } = Array.Empty<string>();
    public string Placeholder { get; init; }
    public string InitialValue { get; init; }
    internal readonly TaskCompletionSource<string> Answer = new(TaskCreationOptions.RunContinuationsAsynchronously);
}

public sealed partial class HostSession
{
    public static HostLoop Loop => HostLoop.Instance;
    static int _httpActive;
    static readonly MeterListener Http = StartHttpMeter();

    public MauiApp MauiApp { get; private set; }
    public Application App { get; private set; }
    public Window Window { get; private set; }
    public Shell Shell => Window?.Page as Shell;
    /// <summary>The page on screen (under any popup or alert).</summary>
    public Page CurrentPage => Loop.Invoke(TopPage);
    /// <summary>Alerts waiting for an answer, oldest first (the first one is on screen).</summary>
    public List<PendingAlert> Alerts { get; } = new();

    HostSession() { }

    /// <summary>Starts the app as the phone does and waits until it settles.</summary>
    public static HostSession Start(string dataDir, bool offline = false)
    {
        var s = Launch(dataDir, offline);
        s.Settle();
        return s;
    }

    /// <summary>Starts the app and returns at once (the host program shows each screen as it comes).</summary>
    public static HostSession Launch(string dataDir, bool offline = false)
    {
        var s = new HostSession { _poolBaseline = PoolBusy() };
        DeviceServices.Install(dataDir, offline);
        Loop.Invoke(() => { s.Boot(); return 0; });
        return s;
    }

    void Boot()
    {
        foreach (var p in Popup.OpenPopups.ToList()) p.Close();    // a fresh start shows no popup of an earlier one
        DispatcherProvider.SetCurrent(Loop);                      // before Build: MAUI bridges MainThread to it
        MauiApp = RENVIREL.MauiProgram.CreateMauiApp();
        App = (Application)MauiApp.Services.GetRequiredService<IApplication>();
        var answers = new Dictionary<string, object>
        {
            ["Microsoft.Maui.Controls.DisplayAlert"] = new Func<Page, AlertArguments, Task<bool>>(async (_, a) =>
                await Ask(new() { Kind = "alert", Title = a.Title, Message = a.Message, Accept = a.Accept, Cancel = a.Cancel }) != null),
            ["Microsoft.Maui.Controls.DisplayActionSheet"] = new Func<Page, ActionSheetArguments, Task<string>>((_, a) =>
                Ask(new() { Kind = "action sheet", Title = a.Title, Cancel = a.Cancel, Destruction = a.Destruction, Buttons = a.Buttons?.ToArray() ?? Array.Empty<string>() })),
            ["Microsoft.Maui.Controls.DisplayPrompt"] = new Func<Page, PromptArguments, Task<string>>((_, a) =>
                Ask(new() { Kind = "prompt", Title = a.Title, Message = a.Message, Accept = a.Accept, Cancel = a.Cancel, Placeholder = a.Placeholder, InitialValue = a.InitialValue })),
        };
        var context = new MauiContext(new HostServices(MauiApp.Services.CreateScope().ServiceProvider, answers));
        App.Handler = new StubHandler(new MauiContext(MauiApp.Services));
        App.PageAppearing += (_, p) => p.Handler ??= new StubHandler(context);
        Window = (Window)((IApplication)App).CreateWindow(null);
        Window.Handler = new StubHandler(context);
        Window.Page.Handler = new StubHandler(context);            // after the window's: the window subscribes to alerts now
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();
        ((IWindow)Window).Resumed();
        if (Shell is Shell shell)
        {
            // Only platform renderers create ShellContent pages; the host does it for the one shown.
            void Realise() => (shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.GetOrCreateContent();
            shell.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Shell.CurrentState)) Loop.Dispatch(Realise); };
            Realise();
        }
    }

    Task<string> Ask(PendingAlert alert)
    {
        Alerts.Add(alert);
        return alert.Answer.Task;
    }

    static MeterListener StartHttpMeter()
    {
        var l = new MeterListener();
        l.InstrumentPublished = (i, listener) => { if (i.Name == "http.client.active_requests") listener.EnableMeasurementEvents(i); };
        l.SetMeasurementEventCallback<long>((_, delta, _, _) => Interlocked.Add(ref _httpActive, (int)delta));
        l.Start();
        return l;
    }

    /// <summary>Waits until the app is quiet: nothing on the UI thread, no web request and no
    /// background work for quietMs (at most maxMs). Call it from any thread but the UI thread.</summary>
    public void Settle(int quietMs = 400, int maxMs = 30000, Action whileWaiting = null)
    {
        GC.KeepAlive(Http);
        var start = Environment.TickCount64;
        long quietSince = start, shown = 0;
        while (Environment.TickCount64 - start < maxMs)
        {
            var now = Environment.TickCount64;
            if (Loop.Busy || _httpActive > 0 || ThreadPool.PendingWorkItemCount > 0 || PoolBusy() > _poolBaseline) quietSince = now;
            quietSince = Math.Max(quietSince, Loop.LastActivity);
            if (now - quietSince >= quietMs) return;
            if (whileWaiting != null && now - Loop.LastActivity >= 100 && Loop.LastActivity > shown && !Loop.Busy)
            {
                whileWaiting();
                shown = Loop.LastActivity;
            }
            Thread.Sleep(20);
        }
    }

    int _poolBaseline;                                            // pool threads the process keeps busy without the app

    static int PoolBusy()
    {
        ThreadPool.GetMaxThreads(out var max, out _);
        ThreadPool.GetAvailableThreads(out var free, out _);
        return max - free;
    }

    /// <summary>The screen as text, once the app has settled.</summary>
    public string Screen()
    {
        Settle();
        return Render();
    }

    /// <summary>The screen as text now, without waiting.</summary>
    public string Render() => Loop.Invoke(RenderScreen);

    /// <summary>Runs one typed command (tap N, type N text, swipe N next|prev, back, answer ..., screen,
    /// online, offline) and returns what it printed followed by the new screen.</summary>
    public string Command(string line)
    {
        var said = Do(line);
        var screen = Screen();
        return string.IsNullOrEmpty(said) ? screen : said + Environment.NewLine + screen;
    }

    /// <summary>Runs a command once the app is quiet and returns its message (null if none).</summary>
    internal string Do(string line)
    {
        Settle();
        return Loop.Invoke(() => { RenderScreen(); return Execute(line.Trim()); });   // numbers as on the screen now
    }

    /// <summary>Runs f on the UI thread (for tests: read or drive the app's objects).</summary>
    public T OnUi<T>(Func<T> f) => Loop.Invoke(f);
}
