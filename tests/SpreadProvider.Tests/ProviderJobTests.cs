/*
 * Checks the providers end to end: each test starts providers with Program.startAgent on the
 * harness endpoint, waits on what they print, and joins as consumers through Peer. Relay sits
 * between one provider and the daemon, so a test can drop that provider's connection while another
 * provider keeps running. Follow must run before any Subscribe, because its pattern requires the
 * leader to report zero subscribers. Subscribe sends the same AddSubscriber payload that the rule
 * tests build by hand.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>The providers' jobs, each provider started by Program.startAgent against the daemon stand-in.</summary>
public class ProviderJobTests
{
    /// <summary>A loopback relay to the daemon that the test can cut, as when a provider's process ends.</summary>
    sealed class Relay
    {
        /// <summary>
        /// Port 0 makes the operating system pick a free port, which EndPoint reports once Start
        /// has run.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly TcpClient outside = new TcpClient();
        TcpClient inside;

        internal Relay(IPEndPoint daemon)
        {
            listener.Start();
            // Only one connection is accepted, and the daemon connection opens only after the
            // provider has connected; then one pump thread copies each direction.
            new Thread(() =>
            {
                inside = listener.AcceptTcpClient();
                outside.Connect(daemon);
                Pump(inside, outside);
                Pump(outside, inside);
            }) { IsBackground = true }.Start();
        }

        internal IPEndPoint EndPoint
        {
            get { return (IPEndPoint)listener.LocalEndpoint; }
        }

        static void Pump(TcpClient from, TcpClient to)
        {
            new Thread(() =>
            {
                // CopyTo ends at end of stream or throws once Cut closes a socket; either way the
                // pump thread just finishes.
                try { from.GetStream().CopyTo(to.GetStream()); }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        internal void Cut()
        {
            // Closing both sockets lets the daemon and the provider each see the connection drop.
            outside.Close();
            inside.Close();
            listener.Stop();
        }
    }

    /// <summary>Starts a second provider and returns the first one's name from the LeaderInfo it prints.</summary>
    static string Follow(Harness h, IPEndPoint endPoint)
    {
        Program.startAgent(endPoint);
        h.WaitFor("Leader is ");
        // For "Leader is #a#d, state is 5 (0 subscribers)\n" group 1 is the leader's name and
        // group 2 is 5.
        Match info = Regex.Match(h.Output, @"Leader is (\S+), state is (\d+) \(0 subscribers\)\n");
        Assert.True(info.Success, h.Output);
        // With state 5 the follower must print "Replica: 6", which shows it took the leader's
        // counter and then replicated the next update.
        h.WaitFor("Replica: " + (int.Parse(info.Groups[2].Value) + 1) + "\n");
        return info.Groups[1].Value;
    }

    /// <summary>A consumer's subscription, as SpreadConsumer sends it.</summary>
    static Peer Subscribe(Harness h)
    {
        Peer consumer = new Peer(h.EndPoint);
        MemoryStream name = new MemoryStream();
        // BinaryWriter.Write(string) writes a length prefix and then the ASCII bytes, the form
        // BinaryReader.ReadString reads back.
        new BinaryWriter(name, Encoding.ASCII).Write(consumer.Name);
        consumer.SendTo("Provider", Spread.MessageKind.AddSubscriber, name.ToArray());
        return consumer;
    }

    static int Value(Spread.RegularInbound update)
    {
        Assert.Equal((ushort)Spread.MessageKind.ValueUpdate, update.MessageType);
        return BitConverter.ToInt32(update.Data, 0);
    }

    [Fact]
    public void LauncherWithoutAddressAndPortPrintsUsage()
    {
        using (Harness h = new Harness())
        {
            SpreadProvider.ConsoleLauncher.Run();
            Assert.Equal("Usage: FSpreadProvider <idaddr> <port>\n", h.Output);
        }
    }

    [Fact]
    public void OnlyProviderLeadsAndCounts()
    {
        using (Harness h = new Harness())
        {
            Program.startAgent(h.EndPoint);
            // A lone provider elects itself and counts, so its first two lines are Leader: 1 and
            // Leader: 2.
            h.WaitFor("Leader: 2\n");
            Assert.StartsWith("Leader: 1\nLeader: 2\n", h.Output);
        }
    }

    [Fact]
    public void SecondProviderLearnsTheStateAndReplicatesIt()
    {
        using (Harness h = new Harness())
        {
            Program.startAgent(h.EndPoint);
            h.WaitFor("Leader: 1\n");
            Follow(h, h.EndPoint);
            // Only the newcomer is sent a LeaderInfo, so exactly one such line is printed.
            Assert.Equal(1, h.Count("Leader is "));
        }
    }

    [Fact]
    public void EachConsumerIsServedByOneProvider()
    {
        using (Harness h = new Harness())
        {
            Program.startAgent(h.EndPoint);
            h.WaitFor("Leader: 1\n");
            string leader = Follow(h, h.EndPoint);
            // ToList makes all four consumers subscribe before any of them reads a message.
            foreach (Peer consumer in Enumerable.Range(0, 4).Select(i => Subscribe(h)).ToList())
            {
                Spread.RegularInbound[] updates = { consumer.NextMessage(), consumer.NextMessage(), consumer.NextMessage() };
                Assert.Single(updates.Select(u => u.Sender).Distinct());
                // The providers are listed in join order, and the hash decides the position.
                Assert.Equal(Math.Abs(consumer.Name.GetHashCode() % 2) == 0, updates[0].Sender == leader);
                Assert.True(Value(updates[0]) < Value(updates[1]) && Value(updates[1]) < Value(updates[2]));
            }
        }
    }

    [Fact]
    public void ReplicaTakesOverWhenTheLeaderStops()
    {
        using (Harness h = new Harness())
        {
            Relay relay = new Relay(h.EndPoint);
            // Only the first provider goes through the relay, so Cut disconnects the leader and
            // leaves the follower connected directly.
            Program.startAgent(relay.EndPoint);
            h.WaitFor("Leader: 1\n");
            string leader = Follow(h, h.EndPoint);
            Peer consumer = Subscribe(h);
            consumer.NextMessage();
            relay.Cut();
            // The output length at the cut marks where new output starts; two later "Leader: "
            // lines mean the former replica has taken over and counted.
            int cut = h.Output.Length;
            h.WaitUntil(o => Regex.Matches(o.Substring(cut), "Leader: ").Count >= 2);
            Spread.RegularInbound update;
            // Updates already sent by the old leader are skipped until the first one from the new
            // sender.
            while ((update = consumer.NextMessage()).Sender == leader) { }
            int value = Value(update);
            // The next value must be exactly one greater, so counting continues across the
            // takeover without a gap or repeat.
            Assert.Equal(value + 1, Value(consumer.NextMessage()));
        }
    }
}
