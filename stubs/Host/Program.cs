// Stands in for the phone host (Android): the console program that starts the app, shows each screen
// as text and reads the user's taps and typing from standard input, one command a line.
using System.Collections.Concurrent;

namespace PhoneHost;

static class Program
{
    const string Help = "commands: tap N | type N text | swipe N next|prev | back | answer accept|cancel|<text> | online | offline | screen | quit";

    static int Main(string[] args)
    {
        var dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".renvirel-host");
        bool offline = false, reset = false;
        for (var i = 0; i < args.Length; i++)
            switch (args[i])
            {
                case "--offline": offline = true; break;
                case "--reset": reset = true; break;
                case "--data" when i + 1 < args.Length: dataDir = args[++i]; break;
                default: Console.Error.WriteLine($"usage: host [--offline] [--reset] [--data DIR]\n{Help}"); return 2;
            }
        if (reset && Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
        Console.WriteLine($"[host] data folder {dataDir}{(offline ? ", offline" : "")}. {Help}");

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string l;
            while ((l = Console.ReadLine()) != null) lines.Add(l);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        var session = HostSession.Launch(dataDir, offline);
        string last = null;
        void Show(string screen)
        {
            if (screen == last) return;
            Console.WriteLine();
            Console.WriteLine(last = screen);
        }
        void Wait() { session.Settle(whileWaiting: () => Show(session.Render())); Show(session.Render()); }

        Show(session.Render());                                         // the first page, as the phone draws it at once
        Wait();
        while (true)
        {
            var seen = HostSession.Loop.LastActivity;
            if (!lines.TryTake(out var line, 200))
            {
                if (lines.IsCompleted) return 0;
                if (HostSession.Loop.LastActivity != seen) Wait();    // the app changed the screen by itself
                continue;
            }
            line = line.Trim();
            if (line.Length == 0) continue;
            Console.WriteLine($"> {line}");
            if (line == "quit") return 0;
            var said = session.Do(line);
            if (said != null) Console.WriteLine(said);
            last = null;                                               // show the screen after each command
            Wait();
        }
    }
}
