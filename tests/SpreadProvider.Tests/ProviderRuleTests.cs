/*
 * Checks the provider rules without a daemon by calling handleMembership, handleMessage and
 * publish directly on ProducerState values that State builds. Each state gets its own Sink as
 * channel, so the messages a handler would send are recorded and can be inspected afterwards.
 * Message builds an inbound message to the "Provider" group whose payload is written with
 * BinaryWriter, the same encoding Subscribe uses. ServedBy computes which provider index serves
 * each subscriber name, so expected sharing can be compared with what each provider actually sent.
 * Assert.Same checks that a handler handed back its input state untouched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

/// <summary>The rules the providers' jobs rest on: election, the message kinds and sharing.</summary>
public class ProviderRuleTests
{
    /// <summary>
    /// Subclassing FastFunc lets the sink be passed where F# code expects a function; returning
    /// null is how F# represents unit.
    /// </summary>
    sealed class Sink : FastFunc<Spread.SpreadMessage, Unit>
    {
        internal readonly List<Spread.RegularOutbound> Sent = new List<Spread.RegularOutbound>();

        public override Unit Invoke(Spread.SpreadMessage message)
        {
            Sent.Add(message.Data1);
            return null;
        }
    }

    static Program.ProducerState State(string self, string leader, int value, string[] subscribers, params string[] providers)
    {
        // Subscribers become an F# Set, which keeps them sorted and without duplicates, so output
        // lists them in order whatever order they were given.
        return new Program.ProducerState(self, new Sink(), leader, value, new Set<string>(subscribers), providers);
    }

    static Sink SinkOf(Program.ProducerState state)
    {
        // The cast works only for states built by State, whose channel is always a Sink.
        return (Sink)state.Channel;
    }

    static Spread.MembershipMessage Change(Spread.MembershipReason reason, params string[] members)
    {
        return new Spread.MembershipMessage("Provider", members, reason);
    }

    static Spread.RegularInbound Message(string sender, Spread.MessageKind kind, Action<BinaryWriter> write)
    {
        MemoryStream data = new MemoryStream();
        write(new BinaryWriter(data, Encoding.ASCII));
        return new Spread.RegularInbound(sender, new[] { "Provider" }, (ushort)kind, data.ToArray(), true);
    }

    /// <summary>Subscriber names that provider index of count serves.</summary>
    static string[] ServedBy(int index, int count, IEnumerable<string> names)
    {
        // The remainder in C# takes the dividend's sign, so Abs is needed: a hash of -7 with two
        // providers gives -7 % 2 = -1, hence index 1.
        return names.Where(n => Math.Abs(n.GetHashCode() % count) == index).ToArray();
    }

    static readonly string[] Subscribers = Enumerable.Range(0, 10).Select(i => "#c" + i + "#d").ToArray();

    [Fact]
    public void HandleMembershipElectsOrInformsTheNewcomer()
    {
        // With no leader and itself as the only member, the provider elects itself.
        Program.ProducerState alone = State("#a#d", "", 0, new string[0]);
        Assert.Equal("#a#d", Program.handleMembership(alone, Change(Spread.MembershipReason.Joined("#a#d"), "#a#d")).Leader);

        // On a join the leader keeps its state and sends one LeaderInfo only to the newcomer:
        // counter 7, count 2, then the subscribers sorted although given as "#s2","#s1".
        Program.ProducerState leader = State("#a#d", "#a#d", 7, new[] { "#s2", "#s1" }, "#a#d");
        Assert.Same(leader, Program.handleMembership(leader, Change(Spread.MembershipReason.Joined("#b#d"), "#a#d", "#b#d")));
        Spread.RegularOutbound info = SinkOf(leader).Sent.Single();
        Assert.Equal(new[] { "#b#d" }, info.Groups);
        Assert.Equal((ushort)Spread.MessageKind.LeaderInfo, info.MessageType);
        BinaryReader reader = new BinaryReader(new MemoryStream(info.Data), Encoding.ASCII);
        Assert.Equal(new object[] { 7, 2, "#s1", "#s2" }, new object[] { reader.ReadInt32(), reader.ReadInt32(), reader.ReadString(), reader.ReadString() });

        Program.ProducerState newcomer = State("#b#d", "", 0, new string[0]);
        // A newcomer without a leader takes the first member listed in the membership change.
        Assert.Equal("#a#d", Program.handleMembership(newcomer, Change(Spread.MembershipReason.Joined("#b#d"), "#a#d", "#b#d")).Leader);
        Program.ProducerState follower = State("#b#d", "#a#d", 3, new string[0], "#a#d", "#b#d", "#c#d");
        // A follower seeing a non-leader leave changes nothing and sends nothing.
        Assert.Same(follower, Program.handleMembership(follower, Change(Spread.MembershipReason.Left("#c#d"), "#a#d", "#b#d")));
        Assert.Empty(SinkOf(follower).Sent);
    }

    [Fact]
    public void LeaderInfoReplacesLeaderCounterAndSubscribers()
    {
        using (Harness h = new Harness())
        {
            Program.ProducerState state = State("#b#d", "#a#d", 1, new[] { "#old" }, "#a#d", "#b#d");
            // handleMessage returns an F# option, and Value unwraps it; the payload is counter,
            // subscriber count, then each name.
            Program.ProducerState next = Program.handleMessage(state, Message("#x#d", Spread.MessageKind.LeaderInfo, w =>
            {
                w.Write(9);
                w.Write(2);
                w.Write("#s1");
                w.Write("#s2");
            })).Value;
            Assert.Equal("Leader is #x#d, state is 9 (2 subscribers)\n", h.Output);
            // The sender becomes leader even though it is not in the provider list, and "#old" is
            // dropped because the subscriber set is replaced.
            Assert.Equal(new object[] { "#x#d", 9, "#s1,#s2" }, new object[] { next.Leader, next.Value, string.Join(",", next.Subscribers) });
        }
    }

    [Fact]
    public void ValueUpdateIsPrintedAndForwardedOnceALeaderIsKnown()
    {
        using (Harness h = new Harness())
        {
            Program.ProducerState unled = State("#b#d", "", 0, Subscribers, "#a#d", "#b#d");
            Spread.RegularInbound update = Message("#a#d", Spread.MessageKind.ValueUpdate, w => w.Write(4));
            // While no leader is known an update is ignored: the same state comes back and nothing
            // is printed.
            Assert.Same(unled, Program.handleMessage(unled, update).Value);

            Program.ProducerState replica = State("#b#d", "#a#d", 3, Subscribers, "#a#d", "#b#d");
            Program.ProducerState next = Program.handleMessage(replica, update).Value;
            Assert.Equal(4, next.Value);
            // The leader handling the same update prints "Leader: 4", while the replica above
            // printed "Replica: 4".
            Program.handleMessage(State("#a#d", "#a#d", 3, new string[0], "#a#d"), update);
            Assert.Equal("Replica: 4\nLeader: 4\n", h.Output);
            Spread.RegularOutbound forwarded = SinkOf(replica).Sent.Single();
            // The replica is index 1 of two providers, so it forwards one message whose groups are
            // just the subscribers index 1 serves.
            Assert.Equal(ServedBy(1, 2, Subscribers), forwarded.Groups);
            Assert.Equal(new object[] { (ushort)Spread.MessageKind.ValueUpdate, 4 }, new object[] { forwarded.MessageType, BitConverter.ToInt32(forwarded.Data, 0) });
        }
    }

    [Fact]
    public void SubscribersAreAddedEverywhereAndGreetedByTheirProvider()
    {
        string name = Subscribers[0];
        // This index is the provider that must greet the new subscriber; both providers still add
        // it to their sets.
        int owner = Math.Abs(name.GetHashCode() % 2);
        string[] providers = { "#a#d", "#b#d" };
        foreach (int index in new[] { 0, 1 })
        {
            Program.ProducerState state = State(providers[index], "#a#d", 5, new[] { "#other" }, providers);
            Program.ProducerState added = Program.handleMessage(state, Message("#c#d", Spread.MessageKind.AddSubscriber, w => w.Write(name))).Value;
            Assert.Equal(new[] { "#other", name }.OrderBy(n => n, StringComparer.Ordinal), added.Subscribers);
            // Only the owner sends anything, one message addressed to the new subscriber's name.
            Assert.Equal(index == owner ? new[] { name } : new string[0], SinkOf(state).Sent.SelectMany(m => m.Groups));
            Program.ProducerState removed = Program.handleMessage(added, Message("#c#d", Spread.MessageKind.RemoveSubscriber, w => w.Write(name))).Value;
            Assert.Equal(new[] { "#other" }, removed.Subscribers);
        }
    }

    [Fact]
    public void PublishServesEachSubscriberFromExactlyOneProvider()
    {
        string[] providers = { "#a#d", "#b#d", "#c#d" };
        List<string> served = new List<string>();
        foreach (string provider in providers)
        {
            Program.ProducerState state = State(provider, "#a#d", 2, new string[0], providers);
            // publish returns the very list it was given and sends updates only to its share.
            Assert.Same(Subscribers, Program.publish(state, Subscribers));
            served.AddRange(SinkOf(state).Sent.SelectMany(m => m.Groups));
        }
        // Comparing the sorted lists shows each subscriber was served by exactly one of the three
        // providers, none twice and none missed.
        Assert.Equal(Subscribers.OrderBy(n => n), served.OrderBy(n => n));
        // A provider whose name is not in the provider list serves nobody and sends nothing.
        Program.ProducerState outsider = State("#z#d", "#a#d", 2, new string[0], providers);
        Program.publish(outsider, Subscribers);
        Assert.Empty(SinkOf(outsider).Sent);
    }
}
