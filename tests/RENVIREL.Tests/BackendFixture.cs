// Starts the replacement backend (stubs/Backend) in this process once for all tests, or uses the
// one already listening on the address the app's settings name.
using System.Net.Sockets;

namespace RENVIREL.Tests;

public static class BackendFixture
{
    static readonly Lazy<Task> Started = new(async () =>
    {
        try
        {
            using var probe = new TcpClient();
            await probe.ConnectAsync("127.0.0.1", 5199);
        }
        catch (SocketException)
        {
            await Backend.BackendServer.StartAsync("http://127.0.0.1:5199");
        }
    });

    public static Task EnsureStartedAsync() => Started.Value;
}
