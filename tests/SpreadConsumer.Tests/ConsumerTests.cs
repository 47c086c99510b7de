/*
 * Tests the consumer program. A Peer joins group "Provider" as the provider. Each consumer started
 * by Subscribe sends that group an AddSubscriber message carrying its private name. The consumer
 * then prints type-1 messages sent to that name as "sender: value". handleMessage and processEvent
 * are also checked directly with a ConsumerState.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.FSharp.Core;
using Xunit;

public class ConsumerTests
{
    /// <summary>Starts a consumer and returns the private name it sends to a provider peer.</summary>
    static string Subscribe(Harness h, Peer provider)
    {
        Program.startAgent(h.EndPoint);
        // NextMessage skips the membership events caused by the consumer's join.
        Spread.RegularInbound request = provider.NextMessage();
        Assert.Equal((ushort)Spread.MessageKind.AddSubscriber, request.MessageType);
        Assert.Equal(new[] { "Provider" }, request.Groups);
        // The data is a BinaryReader string, a length prefix then ASCII, and it must equal the
        // sender, that is, the consumer's private group.
        string name = new BinaryReader(new MemoryStream(request.Data), Encoding.ASCII).ReadString();
        Assert.Equal(request.Sender, name);
        return name;
    }

    [Fact]
    public void LauncherWithoutAddressAndPortPrintsUsage()
    {
        using (Harness h = new Harness())
        {
            Bootstrap.Launcher.Run();
            Assert.Equal("Usage: FSpreadConsumer <idaddr> <port>\n", h.Output);
        }
    }

    [Fact]
    public void ConsumersSubscribeAndPrintValueUpdates()
    {
        using (Harness h = new Harness())
        {
            Peer provider = new Peer(h.EndPoint);
            provider.Join("Provider");
            string first = Subscribe(h, provider), second = Subscribe(h, provider);
            // Distinct private groups mean each update reaches only the consumer it is sent to.
            Assert.NotEqual(first, second);
            provider.SendTo(first, Spread.MessageKind.ValueUpdate, BitConverter.GetBytes(5));
            provider.SendTo(second, Spread.MessageKind.ValueUpdate, BitConverter.GetBytes(6));
            // Both texts are searched in the whole output, so the two consumers may print in
            // either order.
            h.WaitFor(provider.Name + ": 6\n");
            h.WaitFor(provider.Name + ": 5\n");
        }
    }

    [Fact]
    public void OnlyValueUpdatesArePrinted()
    {
        using (Harness h = new Harness())
        {
            Peer provider = new Peer(h.EndPoint);
            provider.Join("Provider");
            string consumer = Subscribe(h, provider);
            Peer console = new Peer(h.EndPoint);
            // RemoveSubscriber sent straight to the consumer prints nothing, so the exact output
            // below holds only the two updates.
            console.SendTo(consumer, Spread.MessageKind.RemoveSubscriber, new byte[4]);
            // What the console's "b <consumer> 4 2" sends: type 1, four zero bytes, twice.
            console.SendTo(consumer, Spread.MessageKind.ValueUpdate, new byte[4]);
            console.SendTo(consumer, Spread.MessageKind.ValueUpdate, new byte[4]);
            h.WaitFor(": 0\n", 2);
            // The printed name is the message's sender, here the second peer, not the provider.
            Assert.Equal(console.Name + ": 0\n" + console.Name + ": 0\n", h.Output);
        }
    }

    [Fact]
    public void HandleMessagePrintsTypeOneAndKeepsTheStateForAll()
    {
        using (Harness h = new Harness())
        {
            Program.ConsumerState state = new Program.ConsumerState("#c#d", null);
            Func<ushort, byte[], Program.ConsumerState> handle = (type, data) =>
                Program.handleMessage(state, new Spread.RegularInbound("#p#d", new[] { "#c#d" }, type, data, true)).Value;
            // Every type returns the same state. Only type 1 prints, reading four bytes as an int:
            // {5,0,0,0} gives 5.
            Assert.Same(state, handle(1, new byte[] { 5, 0, 0, 0 }));
            Assert.Same(state, handle(0, new byte[] { 6, 0, 0, 0 }));
            Assert.Same(state, handle(2, new byte[0]));
            Assert.Equal("#p#d: 5\n", h.Output);
            // Two bytes are too few for the value, and the read throws.
            Assert.Throws<EndOfStreamException>(() => handle(1, new byte[] { 5, 0 }));
        }
    }

    [Fact]
    public void ProcessEventEndsOnDisconnectionOrSelfLeave()
    {
        Program.ConsumerState state = new Program.ConsumerState("#c#d", null);
        // Membership changes and transitions keep the state, while disconnection and the
        // consumer's own leave return None.
        Assert.Same(state, Program.processEvent(state, Spread.SpreadEvent.MembershipChange(new Spread.MembershipMessage("g", new string[0], Spread.MembershipReason.Left("#x#d")))).Value);
        Assert.Same(state, Program.processEvent(state, Spread.SpreadEvent.Transition(new Spread.TransitionMessage("g", new Spread.GroupId(1, 2, 3)))).Value);
        Assert.Null(Program.processEvent(state, Spread.SpreadEvent.Disconnection(null)));
        Assert.Null(Program.processEvent(state, Spread.SpreadEvent.SelfLeave("g")));
    }
}
