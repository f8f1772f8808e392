// Stands in for the phone host (Android): the console program that starts the app.
namespace PhoneHost;

static class Program
{
    static int Main(string[] args) => 0;   // the host loop comes in the next commit
}
