using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The programs print to Console.Out, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh daemon stand-in on a free loopback port for one test, and everything the test's
/// programs print.
/// </summary>
internal sealed class Harness : IDisposable
{
    readonly TextWriter original = Console.Out;
    readonly Capture output = new Capture();
    internal readonly SpreadDaemon.Daemon Daemon = new SpreadDaemon.Daemon(0);

    internal Harness()
    {
        Console.SetOut(output);
    }

    internal IPEndPoint EndPoint
    {
        get { return new IPEndPoint(IPAddress.Loopback, Daemon.Port); }
    }

    internal string Output
    {
        get { return output.Text; }
    }

    internal int Count(string text)
    {
        return Regex.Matches(Output, Regex.Escape(text)).Count;
    }

    /// <summary>Waits up to ten seconds for the output to satisfy the condition.</summary>
    internal void WaitUntil(Func<string, bool> condition)
    {
        for (int waited = 0; !condition(Output); waited += 20)
        {
            Assert.True(waited < 10000, "Timed out; the output was:\n" + Output);
            Thread.Sleep(20);
        }
    }

    internal void WaitFor(string text, int times = 1)
    {
        WaitUntil(o => Count(text) >= times);
    }

    public void Dispose()
    {
        Daemon.Stop();
        Thread.Sleep(200);
        Console.SetOut(original);
    }

    sealed class Capture : TextWriter
    {
        readonly StringBuilder text = new StringBuilder();

        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }

        internal string Text
        {
            get { lock (text) return text.ToString(); }
        }

        public override void Write(char value)
        {
            lock (text) text.Append(value);
        }

        public override void Write(string value)
        {
            lock (text) text.Append(value);
        }

        public override void WriteLine(string value)
        {
            lock (text) text.Append(value).Append('\n');
        }
    }
}
