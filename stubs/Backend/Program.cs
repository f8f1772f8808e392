// Stands in for the organisation's backend: starts the replacement server and waits.
// Listens on http://127.0.0.1:5199 unless --urls names another address.
var urlIndex = Array.IndexOf(args, "--urls");
var url = urlIndex >= 0 && urlIndex + 1 < args.Length ? args[urlIndex + 1] : "http://127.0.0.1:5199";
var app = await Backend.BackendServer.StartAsync(url);
Console.WriteLine($"Backend listening on {url}");
await app.WaitForShutdownAsync();
