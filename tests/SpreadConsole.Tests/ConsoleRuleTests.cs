/*
 * Tests the console's pure pieces and the Spread library's wire format without a daemon.
 * runCommand records into an Outbox, processEvent prints into a Harness, and ClassifyServiceType,
 * SerializeMessage, the parse functions and eventFromBuffer are checked directly. A raw
 * TcpListener peer plays the server side of the handshake. Ints and Names build wire bytes: 32-bit
 * ints in either byte order, and names padded with NULs to 32 bytes each.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.FSharp.Core;
using Xunit;
using Flags = Spread.MessageFlags;

/// <summary>The rules the console's jobs rest on: command parsing, event printing and the wire format.</summary>
public class ConsoleRuleTests
{
    /// <summary>
    /// Used as the agent state's channel so that sends are recorded rather than put on a socket.
    /// </summary>
    sealed class Outbox : FastFunc<Spread.SpreadMessage, Unit>
    {
        internal readonly List<Spread.SpreadMessage> Sent = new List<Spread.SpreadMessage>();

        public override Unit Invoke(Spread.SpreadMessage message)
        {
            Sent.Add(message);
            return null;
        }
    }

    static List<Spread.SpreadMessage> Run(string line)
    {
        Outbox outbox = new Outbox();
        Program.runCommand(new Program.agentState("#me#d", outbox), line);
        return outbox.Sent;
    }

    static Spread.SpreadMessage Data(ushort type, int size)
    {
        return Spread.SpreadMessage.Data(new Spread.RegularOutbound(new[] { "g" }, Flags.Causal, type, new byte[size]));
    }

    static byte[] Ints(bool bigEndian, params int[] values)
    {
        // Reversing each value's four bytes flips them from BitConverter's order. On a
        // little-endian machine, true gives big-endian.
        return values.SelectMany(v => bigEndian ? BitConverter.GetBytes(v).Reverse() : BitConverter.GetBytes(v)).ToArray();
    }

    static byte[] Names(params string[] names)
    {
        return names.SelectMany(n => Encoding.ASCII.GetBytes(n.PadRight(32, '\0'))).ToArray();
    }

    [Fact]
    public void RunCommandSendsOneRequestPerCommand()
    {
        // Words after the ones a command needs are ignored, as "extra" and "now" show.
        Assert.Equal(new[] { Spread.SpreadMessage.Join("g") }, Run("j g extra"));
        Assert.Equal(new[] { Spread.SpreadMessage.Leave("g") }, Run("l g"));
        Assert.Equal(new[] { Data(0, 3) }, Run("s g 3"));
        List<Spread.SpreadMessage> bulk = Run("b g 2 3");
        // "b g 2 3" means size 2, count 3: three type-1 messages of two bytes each.
        Assert.Equal(new[] { Data(1, 2), Data(1, 2), Data(1, 2) }, bulk);
        // Bulk sends one message object repeatedly rather than building a new one each time.
        Assert.Same(bulk[0], bulk[2]);
        Assert.Equal(new[] { Spread.SpreadMessage.Disconnect }, Run("d"));
        Assert.Equal(new[] { Spread.SpreadMessage.Kill }, Run("k now"));
    }

    [Fact]
    public void RunCommandIgnoresMissingArgumentsAndBadNumbers()
    {
        // Each line lacks an argument, names an unknown command, has a non-number or negative
        // number, or asks for zero copies. None of them sends anything.
        foreach (string line in new[] { "", "j", "l", "s g", "b g 2", "b g 2 0", "x g", "s g many", "s g -1", "b g -1 2", "b g 2 x" })
            Assert.Empty(Run(line));
        // Single spaces split the words, so a doubled space gives an empty group name.
        Assert.Equal(new[] { Spread.SpreadMessage.Join("") }, Run("j  g"));
    }

    [Fact]
    public void ProcessEventPrintsEachEventAndEndsOnDisconnection()
    {
        using (Harness h = new Harness())
        {
            Program.agentState state = new Program.agentState("", new Outbox());
            Outbox outbox = new Outbox();
            // processEvent returns an option, and Connection gives a new state carrying the
            // event's group name and channel.
            Program.agentState connected = Program.processEvent(state, Spread.SpreadEvent.Connection("#a#d", outbox)).Value;
            Assert.Equal("#a#d", connected.MyGroup);
            Assert.Same(outbox, connected.Channel);
            Spread.SpreadEvent[] kept =
            {
                Spread.SpreadEvent.Transition(new Spread.TransitionMessage("g", new Spread.GroupId(1, 2, 3))),
                Spread.SpreadEvent.MembershipChange(new Spread.MembershipMessage("g", new[] { "#a#d", "#b#d" }, Spread.MembershipReason.Joined("#b#d"))),
                Spread.SpreadEvent.SelfLeave("g"),
                Spread.SpreadEvent.Message(new Spread.RegularInbound("#b#d", new[] { "g", "h" }, 0, new byte[7], true)),
                Spread.SpreadEvent.Message(new Spread.RegularInbound("#b#d", new[] { "g" }, 1, new byte[7], true)),
            };
            // All of these return the very same state and only print. The type-1 message prints
            // nothing, so only the type-0 one appears, with each group followed by a space.
            foreach (Spread.SpreadEvent e in kept)
                Assert.Same(state, Program.processEvent(state, e).Value);
            // Disconnection returns None, which ends the agent. With an exception, " - " and its
            // message are added after "Disconnected".
            Assert.Null(Program.processEvent(state, Spread.SpreadEvent.Disconnection(null)));
            Assert.Null(Program.processEvent(state, Spread.SpreadEvent.Disconnection(new Option<Exception>(new IOException("reset")))));
            Assert.Equal("Connected. Private group is #a#d.\nTransition for g. (1,2,3)\nMembership change.\n  Group: g has 2 members.\n"
                + "Left group g.\nMessage: Received 7 bytes from #b#d to g h \nDisconnected.\nDisconnected - reset.\n", h.Output);
        }
    }

    [Fact]
    public void ClassifyServiceTypeTakesRegularThenTransitionThenMembershipThenSelfLeave()
    {
        // Maps the four-way Choice to 1 to 4: regular, membership, transition and self-leave.
        Func<Flags, int> kind = f =>
        {
            Choice<Unit, Unit, Unit, Unit> c = Spread.ClassifyServiceType(f);
            return c.IsChoice2Of4 ? 2 : c.IsChoice3Of4 ? 3 : c.IsChoice4Of4 ? 4 : 1;
        };
        // The regular-message flag wins even when membership bits are also set.
        Assert.Equal(1, kind(Flags.Agreed | Flags.RegMembership | Flags.CausedByJoin));
        // Transition is checked before regular membership.
        Assert.Equal(3, kind(Flags.Transition | Flags.RegMembership));
        Assert.Equal(2, kind(Flags.RegMembership | Flags.CausedByLeave));
        // Caused-by-leave without regular membership is the client's own leave, not someone
        // else's.
        Assert.Equal(4, kind(Flags.CausedByLeave));
        // Flag sets that match no kind fail with F#'s FailureException.
        Assert.Throws<FailureException>(() => kind(Flags.CausedByJoin));
        Assert.Throws<FailureException>(() => kind(Flags.SelfDiscard | Flags.Join));
    }

    [Fact]
    public void SerializeMessageWritesTheHeaderThatTheReceiverParses()
    {
        // Layout traced: a 4-byte service word, the sender name at 4, then three ints at 36. These
        // are the group count 2, a hint word holding the message type, and the data length 2. Two
        // 32-byte names follow from 48 to 112, and the data starts at 112.
        byte[] m = Spread.SerializeMessage(Names("#a#d"), Flags.Causal | Flags.SelfDiscard, 0x0102, new[] { "g", "h" }, new byte[] { 9, 8 });
        Assert.Equal(Ints(false, unchecked((int)0x800000C8)), m.Take(4));
        Assert.Equal("#a#d", Spread.parseGroup(m, 4));
        Assert.Equal(Ints(false, 2, unchecked((int)0x80010280), 2), m.Skip(36).Take(12));
        Assert.Equal(0x0102, Spread.parseMessageType(m, 40, true));
        Assert.Equal(new[] { "g", "h" }, Spread.parseGroups(m, 48, 2));
        Assert.Equal(new byte[] { 9, 8 }, m.Skip(112));
        // The same hint word from a sender of the other byte order.
        Array.Reverse(m, 40, 4);
        Assert.Equal(0x0102, Spread.parseMessageType(m, 40, false));
    }

    [Fact]
    public void ParseGroupsAndChangesetCheckCountsAndByteOrder()
    {
        byte[] names = Names("g", "h");
        // A count of zero gives no names. A negative count, or 4 names where the buffer holds 2,
        // throws.
        Assert.Empty(Spread.parseGroups(names, 0, 0));
        Assert.Throws<FailureException>(() => Spread.parseGroups(names, 0, -1));
        Assert.Throws<FailureException>(() => Spread.parseGroups(names, 0, 4));
        // Each change entry holds its own count of names, so the second starts after the first's two.
        byte[] swapped = Ints(true, 1, 2, 3, 2, 5, 2).Concat(Names("#a#d", "#b#d")).Concat(Ints(true, 1)).Concat(Names("#c#d")).ToArray();
        // Trace: group id (1,2,3), entry count 2, then 5, then entry one with 2 names and entry
        // two with 1. The ints are reversed, so false is passed.
        Spread.ChangeSet changes = Spread.parseChangeset(swapped, 0, false);
        Assert.Equal(new Spread.ChangeSet(new Spread.GroupId(1, 2, 3), 5, new[] { new[] { "#a#d", "#b#d" }, new[] { "#c#d" } }), changes);
        // An entry count of 6 with one int left fails, and so does a count of -1.
        Assert.Throws<FailureException>(() => Spread.parseChangeset(Ints(false, 1, 2, 3, 6, 0), 0, true));
        Assert.Throws<FailureException>(() => Spread.parseChangeset(Ints(false, 1, 2, 3, -1, 0), 0, true));
    }

    [Fact]
    public void EventFromBufferBuildsEachEventKind()
    {
        // Only the first 48 bytes are kept. The name at 4 becomes the event's group, and the hint
        // word supplies type 7.
        byte[] header = Spread.SerializeMessage(Names("g"), Flags.Agreed, 7, new[] { "#a#d", "#b#d" }, new byte[0]).Take(48).ToArray();
        byte[] members = Names("#a#d", "#b#d");
        // Change body: group id (1,2,3), one entry, 0, then an entry holding only "#b#d".
        Func<byte[]> change = () => Ints(false, 1, 2, 3, 1, 0, 1).Concat(Names("#b#d")).ToArray();
        Func<Flags, Spread.MembershipReason> reason = f =>
            ((Spread.SpreadEvent._MembershipChange)Spread.eventFromBuffer(Flags.RegMembership | f, true, header, members, change())).membershipChange1.Reason;
        Assert.Equal(new Spread.MembershipMessage("g", new[] { "#a#d", "#b#d" }, Spread.MembershipReason.Joined("#b#d")),
            Spread.eventFromBuffer(Flags.RegMembership | Flags.CausedByJoin, true, header, members, change()).MembershipChange1);
        Assert.Equal(Spread.MembershipReason.Left("#b#d"), reason(Flags.CausedByLeave));
        Assert.Equal(Spread.MembershipReason.Disconnected("#b#d"), reason(Flags.CausedByDisconnect));
        Assert.Equal(Spread.MembershipReason.Partition(Spread.parseChangeset(change(), 0, true)), reason(Flags.CausedByNetwork));
        // Regular membership with no cause flag throws.
        Assert.Throws<FailureException>(() => reason(Flags.None));
        // Caused-by-leave alone gives SelfLeave for the header's group, and the buffers are not
        // read.
        Assert.Equal(Spread.SpreadEvent.SelfLeave("g"), Spread.eventFromBuffer(Flags.CausedByLeave, true, header, new byte[0], new byte[0]));
        // A transition reads its group id from three ints in the body.
        Assert.Equal(Spread.SpreadEvent.Transition(new Spread.TransitionMessage("g", new Spread.GroupId(4, 5, 6))),
            Spread.eventFromBuffer(Flags.Transition, true, header, new byte[0], Ints(false, 4, 5, 6)));
        // A regular message takes its groups from the members buffer and its data from the body.
        Assert.Equal(Spread.SpreadEvent.Message(new Spread.RegularInbound("g", new[] { "#a#d", "#b#d" }, 7, new byte[] { 1 }, true)),
            Spread.eventFromBuffer(Flags.Agreed, true, header, members, new byte[] { 1 }));
    }

    /// <summary>A raw peer on loopback that answers the handshake with the given result and version.</summary>
    static string Handshake(byte result, params byte[] version)
    {
        using (Harness h = new Harness())
        {
            TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            // The agent connects to this listener as if it were the daemon, so the test writes the
            // server's replies by hand.
            Program.startAgent((IPEndPoint)peer.LocalEndpoint);
            using (TcpClient connection = peer.AcceptTcpClient())
            {
                NetworkStream stream = connection.GetStream();
                // This reads the client's 5-byte opening and replies with a byte 4 followed by the
                // four letters. It then reads 90 more bytes before writing the result and version.
                Read(stream, 5);
                stream.Write(new byte[] { 4, (byte)'N', (byte)'U', (byte)'L', (byte)'L' }, 0, 5);
                Read(stream, 90);
                stream.WriteByte(result);
                stream.Write(version, 0, version.Length);
                // The connection ends with one printed line, so its newline marks the end.
                h.WaitFor("\n");
            }
            peer.Stop();
            return h.Output;
        }
    }

    static void Read(Stream stream, int count)
    {
        // The bytes go into a scratch buffer and are discarded; only the count consumed matters.
        for (int read = 0; read < count; read += stream.Read(new byte[count], 0, count - read)) { }
    }

    [Fact]
    public void HandshakeRefusalsEndTheConnection()
    {
        // The doubled period is the exception message's own period plus the one the console adds
        // after it, as in "Disconnected - reset.".
        Assert.Equal("Disconnected - Server refused connection..\n", Handshake(0));
        Assert.Equal("Disconnected - Old spread version not supported..\n", Handshake(1, 3, 0, 99));
    }
}
