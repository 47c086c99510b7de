/*
 * A Spread client for tests that connects through Spread.runClient and queues every event it
 * receives, so a test can take them in arrival order, waiting at most ten seconds for each. The
 * constructor takes the first event as the Connection and keeps its private name and send
 * function. Join, NextMessage and SendTo all build on Next.
 */
using System.Collections.Concurrent;
using System.Net;
using Microsoft.FSharp.Core;
using Xunit;

/// <summary>A test's own Spread client, through the library's runClient, that keeps the events it gets.</summary>
internal sealed class Peer : FastFunc<Spread.SpreadEvent, Unit>
{
    readonly BlockingCollection<Spread.SpreadEvent> events = new BlockingCollection<Spread.SpreadEvent>();
    internal readonly string Name;
    internal readonly FastFunc<Spread.SpreadMessage, Unit> Send;

    internal Peer(IPEndPoint endPoint)
    {
        // This object is passed in as the event callback, so Invoke receives every event the
        // client produces.
        Spread.runClient(endPoint, true, null, this);
        // The cast throws if the first event is anything other than a Connection.
        Spread.SpreadEvent._Connection connection = (Spread.SpreadEvent._Connection)Next();
        Name = connection.connection1;
        Send = connection.connection2;
    }

    public override Unit Invoke(Spread.SpreadEvent e)
    {
        events.Add(e);
        return null;
    }

    internal Spread.SpreadEvent Next()
    {
        Spread.SpreadEvent e;
        Assert.True(events.TryTake(out e, 10000), "No event came within ten seconds.");
        return e;
    }

    internal Spread.RegularInbound NextMessage()
    {
        Spread.SpreadEvent e = Next();
        // Events that are not messages are dropped, and the call recurses until a message arrives
        // or Next's timeout assert fails.
        return e.IsMessage() ? e.Message1 : NextMessage();
    }

    internal void Join(string group)
    {
        Send.Invoke(Spread.SpreadMessage.Join(group));
        // Waits for the first membership change, whichever group it is for, and drops the events
        // before it.
        while (!Next().IsMembershipChange()) { }
    }

    internal void SendTo(string group, Spread.MessageKind kind, byte[] data)
    {
        // The kind becomes the ushort message type, and the message is always sent Causal to that
        // one group.
        Send.Invoke(Spread.SpreadMessage.Data(new Spread.RegularOutbound(new[] { group }, Spread.MessageFlags.Causal, (ushort)kind, data)));
    }
}
