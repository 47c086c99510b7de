/*
 * Runs one replica of a counter provider on a Spread group. Spread client events are posted into
 * an F# mailbox agent, and a receive loop folds each event into a new ProducerState and then
 * re-enters itself with that state. Connection events record this client's private group and join
 * "Provider". Membership changes elect or keep a leader and refresh the provider list, and regular
 * messages carry leader hand-over data, counter values and subscriber additions or removals. The
 * leader waits at most one second for an event and on timeout multicasts the next counter value as
 * a heartbeat, while each provider forwards values only to the subscribers whose names hash to its
 * own position in the provider list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

public static class Program
{
    /// <summary>
    /// Orders two states field by field and returns at the first non-zero result: sink, leader name
    /// (ordinal), counter, subscriber set, then provider array, using the default F# comparer. The
    /// group name is not compared here; CompareTo compares it first and calls this only when the
    /// groups tie.
    /// </summary>
    internal static int CompareStates(ProducerState left, ProducerState right)
    {
        int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FastFunc<Spread.SpreadMessage, Unit>>(LanguagePrimitives.FSharpComparer(), left.Sink, right.Sink);
        if (result != 0)
        {
            return result;
        }
        result = string.CompareOrdinal(left.LeaderName, right.LeaderName);
        if (result != 0)
        {
            return result;
        }
        // An explicit three-way compare rather than a subtraction, so for example int.MinValue
        // against 1 gives -1 instead of an overflowed positive difference.
        result = left.Counter < right.Counter ? -1 : (left.Counter > right.Counter ? 1 : 0);
        if (result != 0)
        {
            return result;
        }
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Set<string>>(LanguagePrimitives.FSharpComparer(), left.SubscriberNames, right.SubscriberNames);
        if (result != 0)
        {
            return result;
        }
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(LanguagePrimitives.FSharpComparer(), left.ProviderList, right.ProviderList);
    }

    /// <summary>
    /// Same field order as CompareStates, but the structural fields use the caller's comparer, so
    /// both CompareTo overloads rank states the same way under the default comparer.
    /// </summary>
    internal static int CompareStatesWithComparer(System.Collections.IComparer comp, ProducerState left, ProducerState right)
    {
        int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FastFunc<Spread.SpreadMessage, Unit>>(comp, left.Sink, right.Sink);
        if (result != 0)
        {
            return result;
        }
        result = string.CompareOrdinal(left.LeaderName, right.LeaderName);
        if (result != 0)
        {
            return result;
        }
        result = left.Counter < right.Counter ? -1 : (left.Counter > right.Counter ? 1 : 0);
        if (result != 0)
        {
            return result;
        }
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Set<string>>(comp, left.SubscriberNames, right.SubscriberNames);
        if (result != 0)
        {
            return result;
        }
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, left.ProviderList, right.ProviderList);
    }

    /// <summary>
    /// True only when a leader name is set and it equals this connection's own private group. The
    /// empty check matters because the initial state has both names empty, and it would otherwise
    /// count as leader and start heartbeats before any connection exists.
    /// </summary>
    public static bool isLeader(ProducerState s)
    {
        return !string.Equals(s.LeaderName, "") && string.Equals(s.LeaderName, s.PrivateGroup);
    }

    /// <summary>
    /// True when leader does not occur in members under F# structural equality. An empty leader
    /// name against an ordinary member list gives true, so a fresh provider adopts a leader on its
    /// first membership change.
    /// </summary>
    public static bool noKnownLeader<T>(T leader, IEnumerable<T> members)
    {
        return !SeqModule.exists<T>(new MemberMatcher<T>(leader), members);
    }

    /// <summary>
    /// Checks three cases in order: a lone joiner becomes leader, the current leader hands its
    /// state to a newcomer, and otherwise the first listed member is adopted if the recorded leader
    /// is absent. Any other change returns the state unchanged, and processEvent then replaces the
    /// provider list.
    /// </summary>
    internal static ProducerState handleMembership(ProducerState state, Spread.MembershipMessage change)
    {
        Spread.MembershipReason._Joined joined = change.Reason as Spread.MembershipReason._Joined;
        if (joined != null && SeqModule.length<string>(change.Members) == 1)
        {
            // We're the only member, set up default state
            return new ProducerState(state.PrivateGroup, state.Sink, joined.joined1, state.Counter, state.SubscriberNames, state.ProviderList);
        }
        if (joined != null && isLeader(state))
        {
            // We're already the leader, inform the newbie.
            MemoryStream ms = new MemoryStream();
            // Payload layout read back by the LeaderInfo case of handleMessage: a 4-byte counter,
            // a 4-byte subscriber count, then each name length-prefixed in ASCII. With counter 7
            // and subscribers {a, b} the fields are 7, 2, "a", "b"; the count comes first so the
            // reader knows how many strings follow.
            BinaryWriter bw = new BinaryWriter(ms, Encoding.ASCII);
            // Currently we serialise and deserialise the integer,
            // we could avoid this by using the obj parameter of
            // the RegularOuboundMessage
            bw.Write(state.Counter);
            bw.Write(SetModule.count<string>(state.SubscriberNames));
            SetModule.iter<string>(new WriteStringSink(bw), state.SubscriberNames);
            // Addressed only to the joining member's name, causally ordered and tagged LeaderInfo;
            // the leader's own state is returned unchanged.
            state.Sink.Invoke(new Spread.SpreadMessage._Data(
                new Spread.RegularOutbound(new string[] { joined.joined1 }, Spread.MessageFlags.Causal, (ushort)Spread.MessageKind.LeaderInfo, ms.ToArray())));
            return state;
        }
        // Also reached for joins seen by a non-leader in a larger group and for every other
        // membership reason. The leader changes only when its name is missing from the new list,
        // and each provider that receives the same list picks the same head.
        if (noKnownLeader<string>(state.LeaderName, change.Members))
        {
            // Look deterministic yet random
            return new ProducerState(state.PrivateGroup, state.Sink, SeqModule.hd<string>(change.Members), state.Counter, state.SubscriberNames, state.ProviderList);
        }
        return state;
    }

    /// <summary>
    /// Sends the state's counter to the subscribers this provider owns and returns the input
    /// unchanged, so a caller can reuse it. For example, with 3 providers and this group at index
    /// 1, a name hashing to 7 gives 7 % 3 = 1 and is sent to, while a name hashing to -5 gives -2,
    /// Abs 2, and is skipped.
    /// </summary>
    internal static T publish<T>(ProducerState state, T subscribers) where T : IEnumerable<string>
    {
        // Compute an array of subscribers to use
        // as the receiver of this message. This
        // should evenly distribute loads across the
        // replicas.
        int providerCount = state.ProviderList.Length;
        // This is -1 when this group is not in the list, and Abs never yields -1, so nothing is
        // sent in that case.
        int index = Array.IndexOf<string>(state.ProviderList, state.PrivateGroup);
        string[] subscribersToUse = SeqModule.to_array<string>(SeqModule.filter<string>(new ShardFilter(providerCount, index), subscribers));

        // No message is sent when this provider's share is empty.
        if (subscribersToUse.Length > 0)
        {
            // In principle we could just send through an empty Data
            // buffer, but putting something there at the moment to
            // fit in with the messageOnly setting of the sender below.
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms, Encoding.ASCII);
            // A 4-byte counter, read back by BitConverter.ToInt32 in the ValueUpdate case of
            // handleMessage.
            bw.Write(state.Counter);
            state.Sink.Invoke(new Spread.SpreadMessage._Data(
                new Spread.RegularOutbound(subscribersToUse, Spread.MessageFlags.Causal, (ushort)Spread.MessageKind.ValueUpdate, ms.ToArray())));
        }
        return subscribers;
    }

    /// <summary>
    /// Dispatches on the message's kind tag and returns Some in every case, so a data message never
    /// ends the loop; unknown kinds leave the state as it was.
    /// </summary>
    internal static Option<ProducerState> handleMessage(ProducerState state, Spread.RegularInbound msg)
    {
        switch ((Spread.MessageKind)msg.MessageType)
        {
            case Spread.MessageKind.LeaderInfo:
            {
                string sender = msg.Sender;
                BinaryReader br = new BinaryReader(new MemoryStream(msg.Data), Encoding.ASCII);
                // Fields are read in the order handleMembership wrote them. The sender becomes
                // leader, and its counter and subscriber set replace this provider's own, while
                // the provider list is kept.
                int value = br.ReadInt32();
                int subscCount = br.ReadInt32();
                // StringReader ignores the index and reads sequentially, so exactly subscCount
                // names are read in the order they were written.
                Set<string> subscribers = new Set<string>(SeqModule.init<string>(subscCount, new StringReader(br)));
                Console.WriteLine("Leader is {0}, state is {1} ({2} subscribers)", sender, value, subscCount);
                return new Option<ProducerState>(new ProducerState(state.PrivateGroup, state.Sink, sender, value, subscribers, state.ProviderList));
            }
            case Spread.MessageKind.ValueUpdate:
            {
                // Value updates are only taken once a leader is known
                if (!string.Equals(state.LeaderName, ""))
                {
                    // The counter is in the first four bytes, whether it came from publish or from
                    // a leader heartbeat.
                    int value = BitConverter.ToInt32(msg.Data, 0);
                    string role = isLeader(state) ? "Leader" : "Replica";
                    Console.WriteLine("{0}: {1}", role, value);
                    ProducerState updated = new ProducerState(state.PrivateGroup, state.Sink, state.LeaderName, value, state.SubscriberNames, state.ProviderList);
                    // Publishes from updated rather than state so subscribers receive the value
                    // just read; the subscriber set itself is not changed by this message.
                    publish<Set<string>>(updated, state.SubscriberNames);
                    return new Option<ProducerState>(updated);
                }
                return new Option<ProducerState>(state);
            }
            case Spread.MessageKind.AddSubscriber:
            {
                BinaryReader br = new BinaryReader(new MemoryStream(msg.Data), Encoding.ASCII);
                string subscriber = br.ReadString();
                // publish returns the singleton it was given whether or not this provider's share
                // included the new subscriber, so every provider adds the name to its subscribers.
                // Sending the current counter happens only on the provider that owns the subscriber.
                Set<string> added = publish<Set<string>>(state, SetModule.singleton<string>(subscriber));
                // Set union, so adding a name that is already present leaves the set as it was.
                return new Option<ProducerState>(new ProducerState(state.PrivateGroup, state.Sink, state.LeaderName, state.Counter, state.SubscriberNames + added, state.ProviderList));
            }
            case Spread.MessageKind.RemoveSubscriber:
            {
                BinaryReader br = new BinaryReader(new MemoryStream(msg.Data), Encoding.ASCII);
                string subscriber = br.ReadString();
                // Removing a name that is not in the set leaves the set as it was.
                return new Option<ProducerState>(new ProducerState(state.PrivateGroup, state.Sink, state.LeaderName, state.Counter, state.SubscriberNames.Remove(subscriber), state.ProviderList));
            }
            default:
                return new Option<ProducerState>(state);
        }
    }

    /// <summary>
    /// Maps one Spread event to the next state. It returns None (null) only for an event kind not
    /// matched below, and ReceiveContinuation then ends the loop.
    /// </summary>
    internal static Option<ProducerState> processEvent(ProducerState state, Spread.SpreadEvent msg)
    {
        Spread.SpreadEvent._Message message = msg as Spread.SpreadEvent._Message;
        if (message != null)
        {
            return handleMessage(state, message.message1);
        }

        Spread.SpreadEvent._Connection connection = msg as Spread.SpreadEvent._Connection;
        if (connection != null)
        {
            // The private group name is what isLeader compares against and what publish looks up
            // in the provider list; leader, counter and subscribers carry over from the previous
            // state.
            string groupName = connection.connection1;
            FastFunc<Spread.SpreadMessage, Unit> channel = connection.connection2;
            Console.Title = groupName;
            channel.Invoke(new Spread.SpreadMessage._Join("Provider"));
            return new Option<ProducerState>(new ProducerState(groupName, channel, state.LeaderName, state.Counter, state.SubscriberNames, state.ProviderList));
        }

        // Transitions leave the state unchanged.
        if (msg is Spread.SpreadEvent._Transition)
        {
            return new Option<ProducerState>(state);
        }

        Spread.SpreadEvent._MembershipChange membershipChange = msg as Spread.SpreadEvent._MembershipChange;
        if (membershipChange != null)
        {
            Spread.MembershipMessage change = membershipChange.membershipChange1;
            ProducerState updated = handleMembership(state, change);
            // The provider list is replaced after handleMembership runs, so the leader logic sees
            // the old list and later publish calls see the new member order.
            return new Option<ProducerState>(new ProducerState(updated.PrivateGroup, updated.Sink, updated.LeaderName, updated.Counter, updated.SubscriberNames, SeqModule.to_array<string>(change.Members)));
        }

        return null;
    }

    // We block until either a new event or the next heartbeat is due.
    internal static Async<Unit> ReceiveLoop(MailboxProcessor<Spread.SpreadEvent> inbox, ProducerState state)
    {
        // Delay defers ReceiveLoopStep until the workflow runs, so the heartbeat timeout is chosen
        // from this state on each pass.
        return ExtraTopLevelOperators.@async.Delay<Unit>(new ReceiveLoopStep(inbox, state));
    }

    internal static MailboxProcessor<Spread.SpreadEvent> startAgent(IPEndPoint endPoint)
    {
        // The agent starts with an empty state and a NullSink, and the real channel arrives with
        // the first Connection event. The mailbox is created before the client because the
        // client's callback posts into it.
        MailboxProcessor<Spread.SpreadEvent> events = MailboxProcessor<Spread.SpreadEvent>.Start(new AgentInitializer(), null);
        Spread.runClient(endPoint, true, null, new PostToMailbox(events));
        return events;
    }

    internal static string[] CommandLineArgs
    {
        get
        {
            return SpreadProvider.ConsoleLauncher.CommandLineArgs;
        }
    }

    internal class PostToMailbox : FastFunc<Spread.SpreadEvent, Unit>
    {
        public MailboxProcessor<Spread.SpreadEvent> events;

        internal PostToMailbox(MailboxProcessor<Spread.SpreadEvent> events)
        {
            this.events = events;
        }

        /// <summary>
        /// Queues the event without waiting; the receive loop takes events one at a time in arrival
        /// order.
        /// </summary>
        public override Unit Invoke(Spread.SpreadEvent info)
        {
            events.Post(info);
            return null;
        }
    }

    internal class AgentInitializer : FastFunc<MailboxProcessor<Spread.SpreadEvent>, Async<Unit>>
    {
        internal AgentInitializer()
        {
        }

        public override Async<Unit> Invoke(MailboxProcessor<Spread.SpreadEvent> inbox)
        {
            // Empty group and leader names, a zero counter, an empty subscriber set and an empty
            // provider array.
            return ReceiveLoop(inbox, new ProducerState("", new NullSink(), "", 0, SetModule.empty<string>(), ArrayModule.create<string>(0, string.Empty)));
        }
    }

    /// <summary>
    /// Discards every outgoing message; it is the channel until a Connection event supplies one.
    /// </summary>
    internal class NullSink : FastFunc<Spread.SpreadMessage, Unit>
    {
        internal NullSink()
        {
        }

        public override Unit Invoke(Spread.SpreadMessage value)
        {
            return null;
        }
    }

    internal class ReceiveLoopStep : FastFunc<Unit, Async<Unit>>
    {
        public MailboxProcessor<Spread.SpreadEvent> inbox;
        public ProducerState state;

        internal ReceiveLoopStep(MailboxProcessor<Spread.SpreadEvent> inbox, ProducerState state)
        {
            this.inbox = inbox;
            this.state = state;
        }

        public override Async<Unit> Invoke(Unit unitVar)
        {
            // If we are the leader, we have the limited
            // time to send a heartbeat signal.
            int timeToNextHeartbeat = isLeader(state) ? 1000 : -1;
            // A timeout of -1 waits without limit, so only the leader can time out, and a timeout
            // arrives as None.
            return ExtraTopLevelOperators.@async.Bind<Option<Spread.SpreadEvent>, Unit>(inbox.TryReceive(new Option<int>(timeToNextHeartbeat)), new ReceiveContinuation(inbox, state));
        }
    }

    internal class ReceiveContinuation : FastFunc<Option<Spread.SpreadEvent>, Async<Unit>>
    {
        public MailboxProcessor<Spread.SpreadEvent> inbox;
        public ProducerState state;

        internal ReceiveContinuation(MailboxProcessor<Spread.SpreadEvent> inbox, ProducerState state)
        {
            this.inbox = inbox;
            this.state = state;
        }

        public override Async<Unit> Invoke(Option<Spread.SpreadEvent> input)
        {
            // A null Option is None, meaning the leader's one-second wait ran out with no event.
            // The counter plus one goes to the whole Provider group, while this state keeps its
            // old counter, which advances only when a ValueUpdate is handled.
            if (input == null)
            {
                // Send the heartbeats (keeping our leader status)
                state.Sink.Invoke(new Spread.SpreadMessage._Data(
                    new Spread.RegularOutbound(new string[] { "Provider" }, Spread.MessageFlags.Causal, (ushort)Spread.MessageKind.ValueUpdate, BitConverter.GetBytes(state.Counter + 1))));
                // The recursive loop is returned, not bound, so no step waits on the next one.
                return ReceiveLoop(inbox, state);
            }
            Option<ProducerState> next = processEvent(state, input.Value);
            if (next == null)
            {
                // Zero completes the agent's body, so no later event is received.
                return ExtraTopLevelOperators.@async.Zero();
            }
            return ReceiveLoop(inbox, next.Value);
        }
    }

    internal class CompleteAfterEvent : FastFunc<Unit, Async<Unit>>
    {
        internal CompleteAfterEvent()
        {
        }

        public override Async<Unit> Invoke(Unit result)
        {
            // Returns an already completed workflow with a unit result.
            return ExtraTopLevelOperators.@async.Return<Unit>(null);
        }
    }

    internal class CompleteAfterTimeout : FastFunc<Unit, Async<Unit>>
    {
        internal CompleteAfterTimeout()
        {
        }

        public override Async<Unit> Invoke(Unit result)
        {
            // Returns an already completed workflow with a unit result.
            return ExtraTopLevelOperators.@async.Return<Unit>(null);
        }
    }

    internal class StringReader : FastFunc<int, string>
    {
        public BinaryReader Reader;

        internal StringReader(BinaryReader reader)
        {
            this.Reader = reader;
        }

        public override string Invoke(int index)
        {
            // The index is ignored, so each call reads the next length-prefixed string from the
            // shared reader.
            return Reader.ReadString();
        }
    }

    internal class ShardFilter : FastFunc<string, bool>
    {
        public int ProducerCount;
        public int idx;

        internal ShardFilter(int producerCount, int idx)
        {
            this.ProducerCount = producerCount;
            this.idx = idx;
        }

        public override bool Invoke(string s)
        {
            // The remainder keeps the sign of the hash, hence Abs; its magnitude is below
            // ProducerCount, so Abs cannot overflow even for int.MinValue.
            return Math.Abs(s.GetHashCode() % ProducerCount) == idx;
        }
    }

    internal class WriteStringSink : FastFunc<string, Unit>
    {
        public BinaryWriter Writer;

        internal WriteStringSink(BinaryWriter writer)
        {
            this.Writer = writer;
        }

        public override Unit Invoke(string value)
        {
            // BinaryWriter prefixes the string with its length, which ReadString on the receiving
            // side relies on.
            Writer.Write(value);
            return null;
        }
    }

    internal class MemberMatcher<T> : FastFunc<T, bool>
    {
        public T Target;

        internal MemberMatcher(T target)
        {
            this.Target = target;
        }

        public override bool Invoke(T membr)
        {
            // F# structural equality, so strings match by content.
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(membr, Target);
        }
    }

    /// <summary>
    /// A snapshot of one provider's view; the handlers above build a new instance rather than
    /// assigning fields. Equality covers all six fields, and ordering compares the group name first
    /// and then the rest through CompareStates.
    /// </summary>
    [Serializable]
    public sealed class ProducerState : Microsoft.FSharp.Core.IStructuralEquatable, IComparable, Microsoft.FSharp.Core.IStructuralComparable
    {
        internal string PrivateGroup;
        internal FastFunc<Spread.SpreadMessage, Unit> Sink;
        internal string LeaderName;
        internal int Counter;
        internal Set<string> SubscriberNames;
        internal string[] ProviderList;

        public string GroupName
        {
            get { return PrivateGroup; }
        }

        public FastFunc<Spread.SpreadMessage, Unit> Channel
        {
            get { return Sink; }
        }

        public string Leader
        {
            get { return LeaderName; }
        }

        public int Value
        {
            get { return Counter; }
        }

        public Set<string> Subscribers
        {
            get { return SubscriberNames; }
        }

        public string[] Providers
        {
            get { return ProviderList; }
        }

        public ProducerState(string groupName, FastFunc<Spread.SpreadMessage, Unit> channel, string leader, int value, Set<string> subscribers, string[] providers)
        {
            PrivateGroup = groupName;
            Sink = channel;
            LeaderName = leader;
            Counter = value;
            SubscriberNames = subscribers;
            ProviderList = providers;
        }

        public override int GetHashCode()
        {
            // Delegates to the comparer overload with the F# structural equality comparer.
            return GetHashCode(LanguagePrimitives.FSharpEqualityComparer());
        }

        public int CompareTo(ProducerState obj)
        {
            // The group name is compared first, with the remaining fields compared only on a tie.
            int result = string.CompareOrdinal(PrivateGroup, obj.PrivateGroup);
            if (result != 0)
            {
                return result;
            }
            return CompareStates(this, obj);
        }

        public int CompareTo(object obj)
        {
            // A non-ProducerState argument makes the cast throw InvalidCastException.
            return CompareTo((ProducerState)obj);
        }

        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            ProducerState other = (ProducerState)obj;
            int result = string.CompareOrdinal(PrivateGroup, other.PrivateGroup);
            if (result != 0)
            {
                return result;
            }
            return CompareStatesWithComparer(comp, this, other);
        }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            // Combines the fields in reverse declaration order. Each hashed field is also compared
            // in Equals, so equal states give equal hashes.
            int hash = 0;
            hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, ProviderList));
            hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Set<string>>(comp, SubscriberNames));
            hash = CombineHash(hash, Counter);
            hash = CombineHash(hash, LeaderName != null ? LeaderName.GetHashCode() : 0);
            hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FastFunc<Spread.SpreadMessage, Unit>>(comp, Sink));
            hash = CombineHash(hash, PrivateGroup != null ? PrivateGroup.GetHashCode() : 0);
            return hash;
        }

        private static int CombineHash(int hash, int value)
        {
            // Mixes value into hash with two shifts and a fixed added constant, and overflow wraps
            // in the default unchecked context. From hash 0 and value 5 the shifts give 0, so the
            // result is -1640531527 + 5 = -1640531522.
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            // A null or non-ProducerState argument returns false, as Equals(object) does.
            ProducerState other = obj as ProducerState;
            return other != null && string.Equals(PrivateGroup, other.PrivateGroup)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FastFunc<Spread.SpreadMessage, Unit>>(comp, Sink, other.Sink)
                && string.Equals(LeaderName, other.LeaderName)
                && Counter == other.Counter
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Set<string>>(comp, SubscriberNames, other.SubscriberNames)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, ProviderList, other.ProviderList);
        }

        public bool Equals(ProducerState obj)
        {
            // Fields are compared in declaration order, and evaluation stops at the first field
            // that differs.
            return string.Equals(PrivateGroup, obj.PrivateGroup)
                && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FastFunc<Spread.SpreadMessage, Unit>>(Sink, obj.Sink)
                && string.Equals(LeaderName, obj.LeaderName)
                && Counter == obj.Counter
                && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Set<string>>(SubscriberNames, obj.SubscriberNames)
                && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string[]>(ProviderList, obj.ProviderList);
        }

        public override bool Equals(object obj)
        {
            ProducerState other = obj as ProducerState;
            if (other == null)
            {
                return false;
            }
            return Equals(other);
        }
    }
}
