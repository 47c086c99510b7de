/*
 * Runs a console client that connects to a Spread endpoint given on the command line, subscribes
 * to a provider, and prints each integer value update it receives. Launcher.Run parses the address
 * and port, then startAgent starts a mailbox agent and gives Spread.runClient a forwarder that
 * posts every SpreadEvent into that agent's queue. The agent takes one event at a time, passes it
 * with the current ConsumerState to processEvent, and loops again with whatever state comes back;
 * a null result ends the loop. The state starts with an empty name and a channel that ignores
 * messages, and is replaced when a connection event arrives.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Text;

[CompilationMapping(SourceConstructFlags.Module)]
public static class Program
{
    /// <summary>
    /// Pairs the private name from the connection event with the channel used to send outbound
    /// Spread messages. Equality, ordering and hashing all look at the group name first and the
    /// channel second.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ConsumerState : Microsoft.FSharp.Core.IStructuralEquatable, IComparable, Microsoft.FSharp.Core.IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string groupName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FastFunc<Spread.SpreadMessage, Unit> channel;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string GroupName
        {
            get
            {
                return groupName;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FastFunc<Spread.SpreadMessage, Unit> Channel
        {
            get
            {
                return channel;
            }
        }

        public ConsumerState(string groupName, FastFunc<Spread.SpreadMessage, Unit> channel)
        {
            this.groupName = groupName;
            this.channel = channel;
        }

        [DebuggerNonUserCode]
        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.FSharpEqualityComparer());
        }

        /// <summary>
        /// Orders by ordinal string comparison of the group names, and compares channels with the
        /// F# generic comparer only when the names tie. For example, "a" against "b" returns a
        /// negative value without touching either channel.
        /// </summary>
        public int CompareTo(ConsumerState obj)
        {
            int order = default(int);
            IComparer comparer = default(IComparer);
            order = string.CompareOrdinal(groupName, obj.groupName);
            if (order < 0)
            {
                return order;
            }
            else
            {
                if (order > 0)
                {
                    return order;
                }
                else
                {
                    comparer = LanguagePrimitives.FSharpComparer();
                    FastFunc<Spread.SpreadMessage, Unit> thisChannel = channel;
                    FastFunc<Spread.SpreadMessage, Unit> otherChannel = obj.channel;
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FastFunc<Spread.SpreadMessage, Unit>>(comparer, thisChannel, otherChannel);
                }
            }
        }

        public int CompareTo(object obj)
        {
            return CompareTo((ConsumerState)obj);
        }

        /// <summary>
        /// Uses the same name-then-channel ordering as CompareTo(ConsumerState), but compares the
        /// channels with the caller's comparer instead of the default F# comparer.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            ConsumerState other = (ConsumerState)obj;
            int order = string.CompareOrdinal(groupName, other.groupName);
            if (order < 0)
            {
                return order;
            }
            else
            {
                if (order > 0)
                {
                    return order;
                }
                else
                {
                    FastFunc<Spread.SpreadMessage, Unit> thisChannel = channel;
                    FastFunc<Spread.SpreadMessage, Unit> otherChannel = other.channel;
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FastFunc<Spread.SpreadMessage, Unit>>(comp, thisChannel, otherChannel);
                }
            }
        }

        /// <summary>
        /// Folds the channel's hash in first and the name's hash second, using the same mixing step
        /// each time. Because hash starts at 0, the first step gives seed + hash(channel). The
        /// second step gives seed + nameHash + (h &lt;&lt; 6) + (h &gt;&gt; 2), where h is the
        /// first result. A null group name adds 0 instead of calling GetHashCode.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            int seed = -1640531527;
            FastFunc<Spread.SpreadMessage, Unit> binding = channel;
            hash = seed + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FastFunc<Spread.SpreadMessage, Unit>>(comp, binding) + ((hash << 6) + (hash >> 2)));
            seed = -1640531527;
            string nameBinding = groupName;
            int retval;
            if (nameBinding != null)
            {
                retval = nameBinding.GetHashCode();
            }
            else
            {
                retval = default(int);
            }
            hash = seed + (retval + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// Returns false for null or any object that is not a ConsumerState. The names are compared
        /// with string ==, which compares values, and the channels are compared through the
        /// supplied comparer.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            ConsumerState other = obj as ConsumerState;
            if (other == null)
                return false;
            if ((groupName == other.groupName))
            {
                FastFunc<Spread.SpreadMessage, Unit> thisChannel = channel;
                FastFunc<Spread.SpreadMessage, Unit> otherChannel = other.channel;
                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FastFunc<Spread.SpreadMessage, Unit>>(comp, thisChannel, otherChannel);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same name check as Equals(object, IEqualityComparer), but compares the channels
        /// with default generic equality rather than a comparer passed in.
        /// </summary>
        public bool Equals(ConsumerState obj)
        {
            if ((groupName == obj.groupName))
            {
                FastFunc<Spread.SpreadMessage, Unit> thisChannel = channel;
                FastFunc<Spread.SpreadMessage, Unit> otherChannel = obj.channel;
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FastFunc<Spread.SpreadMessage, Unit>>(thisChannel, otherChannel);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks the runtime type before unboxing, so a different type gives false instead of a
        /// cast exception.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<ConsumerState>(obj))
            {
                return false;
            }
            return Equals(LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<ConsumerState>(obj));
        }
    }

    /// <summary>
    /// Acts only on ValueUpdate messages. It reads a little-endian 32-bit integer from the start of
    /// the payload and prints "sender: value". For example, payload bytes 2A 00 00 00 from sender
    /// "prov" print "prov: 42". Every other type code is ignored. The state always comes back
    /// unchanged and wrapped, so no inbound message can end the loop.
    /// </summary>
    internal static Option<TState> handleMessage<TState>(TState state, Spread.RegularInbound msg)
    {
        switch (msg.TypeCode)
        {
            case (ushort)Spread.MessageKind.ValueUpdate:
                // A payload shorter than four bytes makes ReadInt32 throw EndOfStreamException.
                // Only the first four bytes are read; any extra bytes are not looked at.
                BinaryReader reader = new BinaryReader(new MemoryStream(msg.Payload), Encoding.ASCII);
                int i = reader.ReadInt32();
                PrintfFormat<FastFunc<string, FastFunc<int, Unit>>, TextWriter, Unit, Unit, Microsoft.FSharp.Core.Tuple<string, int>> fmt = new PrintfFormat<FastFunc<string, FastFunc<int, Unit>>, TextWriter, Unit, Unit, Microsoft.FSharp.Core.Tuple<string, int>>("%s: %d");
                FastFunc<string, int>.InvokeFast<Unit>(Printf.fprintfn<FastFunc<string, FastFunc<int, Unit>>>(Console.Out, fmt), msg.SenderName, i);
                break;
        }
        return new Option<TState>(state);
    }

    /// <summary>
    /// A connection event carries the client's private name and its send channel. Handling it
    /// titles the console, sends an AddSubscriber request to the "Provider" group, and returns a
    /// new state holding that name and channel. Inbound messages go to handleMessage. Transition
    /// and membership-change events keep the current state.
    /// </summary>
    internal static Option<ConsumerState> processEvent(ConsumerState state, Spread.SpreadEvent msg)
    {
        if (msg is Spread.SpreadEvent._Connection)
        {
            Spread.SpreadEvent._Connection _connection = (Spread.SpreadEvent._Connection)msg;
            string privateName = _connection.connection1;
            FastFunc<Spread.SpreadMessage, Unit> channel = _connection.connection2;
            Console.Title = privateName;
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream, Encoding.ASCII);
            // BinaryWriter writes the string with a length prefix followed by its ASCII bytes, so
            // the receiver must read it back with the same length-prefixed format.
            writer.Write(privateName);
            // The request is addressed only to "Provider" and sent with Causal ordering. Its
            // payload is the bytes written so far, which is just the private name.
            channel.Invoke(new Spread.SpreadMessage._Data(new Spread.RegularOutbound(new string[] { "Provider" }, Spread.MessageFlags.Causal, (ushort)Spread.MessageKind.AddSubscriber, stream.ToArray())));
            return new Option<ConsumerState>(new ConsumerState(privateName, channel));
        }
        if (msg is Spread.SpreadEvent._Message)
        {
            Spread.SpreadEvent._Message _message = (Spread.SpreadEvent._Message)msg;
            return handleMessage<ConsumerState>(state, _message.message1);
        }
        if (msg is Spread.SpreadEvent._Transition || msg is Spread.SpreadEvent._MembershipChange)
        {
            return new Option<ConsumerState>(state);
        }
        // Any other event kind yields null, which EventStep treats as the signal to stop the loop.
        return null;
    }

    /// <summary>
    /// Builds a delayed computation, so nothing is received until the agent runs it. Each run
    /// handles exactly one event and then builds the next loop step.
    /// </summary>
    internal static Async<Unit> ConsumeLoop(MailboxProcessor<Spread.SpreadEvent> inbox, ConsumerState state)
    {
        return ExtraTopLevelOperators.async.Delay<Unit>(new ReceiveStep(inbox, state));
    }

    /// <summary>
    /// The agent starts before the client, so events that runClient forwards have a running queue
    /// to land in. The caller ignores the returned agent.
    /// </summary>
    internal static MailboxProcessor<Spread.SpreadEvent> startAgent(IPEndPoint endPoint)
    {
        MailboxProcessor<Spread.SpreadEvent> events = MailboxProcessor<Spread.SpreadEvent>.Start(new ConsumerStarter(), null);
        Spread.runClient(endPoint, true, null, new EventForwarder(events));
        return events;
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static string[] CommandLineArgs
    {
        get
        {
            // Reads the array that Launcher.Run stores. It is null until Run assigns it.
            return Bootstrap.Launcher.commandLineArgs;
        }
    }

    /// <summary>
    /// Adapts the client's event callback into a mailbox Post. Events are therefore queued and
    /// processed one at a time by the agent loop rather than inside the callback.
    /// </summary>
    internal class EventForwarder : FastFunc<Spread.SpreadEvent, Unit>
    {
        public MailboxProcessor<Spread.SpreadEvent> events;
        internal EventForwarder(MailboxProcessor<Spread.SpreadEvent> events)
        {
            this.events = events;
        }
        public override Unit Invoke(Spread.SpreadEvent spreadEvent)
        {
            events.Post(spreadEvent);
            return null;
        }
    }

    [Serializable]
    internal class ConsumerStarter : FastFunc<MailboxProcessor<Spread.SpreadEvent>, Async<Unit>>
    {
        internal ConsumerStarter()
        {
        }
        /// <summary>
        /// The initial state has an empty name and a channel that ignores every message. This state
        /// is replaced once processEvent sees a connection event.
        /// </summary>
        public override Async<Unit> Invoke(MailboxProcessor<Spread.SpreadEvent> inbox)
        {
            return Program.ConsumeLoop(inbox, new ConsumerState("", new NullChannel()));
        }
    }

    [Serializable]
    internal class NullChannel : FastFunc<Spread.SpreadMessage, Unit>
    {
        internal NullChannel()
        {
        }
        public override Unit Invoke(Spread.SpreadMessage value)
        {
            return null;
        }
    }

    /// <summary>
    /// Waits for the next queued event, passing no timeout, and then hands that event to an
    /// EventStep that carries the same inbox and state.
    /// </summary>
    internal class ReceiveStep : FastFunc<Unit, Async<Unit>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public MailboxProcessor<Spread.SpreadEvent> inbox;
        public ConsumerState state;
        internal ReceiveStep(MailboxProcessor<Spread.SpreadEvent> inbox, ConsumerState state)
        {
            this.inbox = inbox;
            this.state = state;
        }
        public override Async<Unit> Invoke(Unit unitVar)
        {
            return ExtraTopLevelOperators.async.Bind<Spread.SpreadEvent, Unit>(inbox.Receive(null), new EventStep(inbox, state));
        }
    }

    internal class EventStep : FastFunc<Spread.SpreadEvent, Async<Unit>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public MailboxProcessor<Spread.SpreadEvent> inbox;
        public ConsumerState state;
        internal EventStep(MailboxProcessor<Spread.SpreadEvent> inbox, ConsumerState state)
        {
            this.inbox = inbox;
            this.state = state;
        }
        /// <summary>
        /// The state stored in this step is never changed. A new state reaches only the next
        /// ConsumeLoop, so each event sees the state left by the event before it.
        /// </summary>
        public override Async<Unit> Invoke(Spread.SpreadEvent spreadEvent)
        {
            Option<ConsumerState> matchValue = Program.processEvent(this.state, spreadEvent);
            if (matchValue == null)
            {
                return ExtraTopLevelOperators.async.Zero();
            }
            else
            {
                ConsumerState st = matchValue.Value;
                // The recursive ConsumeLoop is returned as this step's result, so each received
                // message becomes a new async step. This keeps the loop from growing the stack one
                // frame per message, or the heap one waiting step per message.
                return Program.ConsumeLoop(this.inbox, st);
            }
        }
    }

    [Serializable]
    internal class CompletionStep : FastFunc<Unit, Async<Unit>>
    {
        internal CompletionStep()
        {
        }
        public override Async<Unit> Invoke(Unit result)
        {
            return ExtraTopLevelOperators.async.Return<Unit>(null);
        }
    }
}

namespace Bootstrap
{
    internal static class Launcher
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static string[] commandLineArgs;

        public static void Main() { Run(); }

        public static void Run()
        {
            // Must run before anything reads Program.CommandLineArgs, because that property only
            // returns this field.
            commandLineArgs = Environment.GetCommandLineArgs();
            if (Program.CommandLineArgs != null && Program.CommandLineArgs.Length == 3)
            {
                string port = Program.CommandLineArgs[2];
                string address = Program.CommandLineArgs[1];
                // IPAddress.Parse throws on text that is not an IP address, and IPEndPoint throws
                // if the port is outside 0 to 65535.
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(address), Microsoft.FSharp.Compatibility.Int32Module.of_string(port));
                Program.startAgent(endPoint);
                // Blocks the main thread so the process stays alive while the agent and client
                // work; pressing Enter lets Main return.
                Console.ReadLine();
            }
            else
            {
                // Any other argument count prints this usage line, and the program exits without
                // connecting.
                PrintfFormat<Unit, TextWriter, Unit, Unit, Unit> fmt = new PrintfFormat<Unit, TextWriter, Unit, Unit, Unit>("Usage: FSpreadConsumer <idaddr> <port>");
                Printf.fprintfn<Unit>(Console.Out, fmt);
            }
        }
    }
}
