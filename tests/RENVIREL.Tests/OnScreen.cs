// Taps what the host prints on its screen, as a user taps what a phone shows.
using PhoneHost;
using Xunit;

namespace RENVIREL.Tests;

static class OnScreen
{
    /// <summary>
    /// Taps the numbered thing that shows the text: from the n-th line holding it (0 = first) on, the first
    /// such line that is numbered or sits inside a numbered line above it (less indented).
    /// </summary>
    public static string Tap(HostSession session, string text, int occurrence = 0)
    {
        var lines = session.Screen().Split('\n');
        var found = lines.Select((l, i) => (l, i)).Where(x => x.l.Contains(text)).Select(x => x.i).ToList();
        Assert.True(found.Count > occurrence, $"'{text}' is not on the screen:\n{string.Join('\n', lines)}");
        static int Indent(string l) => l.Length - l.TrimStart().Length;
        foreach (var at in found.Skip(occurrence))
            for (int j = at; j >= 0; j--)
            {
                var line = lines[j].TrimStart();
                if (line.StartsWith('[') && (j == at || Indent(lines[j]) < Indent(lines[at])))
                    return session.Command("tap " + line[1..line.IndexOf(']')]);
            }
        throw new InvalidOperationException($"nothing to tap for '{text}'");
    }
}
