/*
 * Reads one Spread message at a time from a network stream as a chain of F# async continuations,
 * turns it into a SpreadEvent and hands it to a callback. HeaderHandler receives the header bytes,
 * evens out their byte order and defers to BodyReader. BodyReader checks the counts and reads the
 * group-name block. PayloadReader then reads the data block, and EventDispatcher builds and
 * delivers the event before returning the shared loop so the next message is read. Each step
 * copies the stream, callback, loop and header forward, so no step keeps state between messages.
 * SpreadEvent is the closed union of event kinds, compared first by case and then by payload.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

public static partial class Spread
{
    internal partial class HeaderHandler : FastFunc<byte[], Async<Unit>>
    {
        public override Async<Unit> Invoke(byte[] header)
        {
            // The ENDIAN_TYPE bits of the type field, read in this machine's order, decide the
            // byte order. When they are missing, the type, group-count and data-length fields go
            // through flipInt32 before BodyReader reads them. endianMatch travels down the chain
            // so eventFromBuffer can treat the remaining fields the same way.
            bool endianMatch = (BitConverter.ToInt32(header, OFFSET_TYPE) & ENDIAN_TYPE) == ENDIAN_TYPE;
            AsyncBuilder builder = ExtraTopLevelOperators.@async;
            if (!endianMatch)
            {
                flipInt32(header, OFFSET_TYPE);
                flipInt32(header, OFFSET_NUM_GROUPS);
                flipInt32(header, OFFSET_DATA_LEN);
            }
            // Delay means BodyReader runs only when the returned async is started, not while this
            // header is being handled.
            return builder.Combine<Unit>(builder.Zero(), builder.Delay<Unit>(new BodyReader(stream, callback, loop, header, endianMatch)));
        }
    }

    /// <summary>
    /// Second step: turns the normalized header into lengths and starts the read of the group-name
    /// block.
    /// </summary>
    internal class BodyReader : FastFunc<Unit, Async<Unit>>
    {
        public NetworkStream stream;
        public FastFunc<SpreadEvent, Unit> callback;
        public Microsoft.FSharp.Control.Lazy<Async<Unit>> loop;
        public byte[] header;
        public bool endianMatch;

        internal BodyReader(NetworkStream stream, FastFunc<SpreadEvent, Unit> callback, Microsoft.FSharp.Control.Lazy<Async<Unit>> loop, byte[] header, bool endianMatch)
        {
            this.stream = stream;
            this.callback = callback;
            this.loop = loop;
            this.header = header;
            this.endianMatch = endianMatch;
        }

        public override Async<Unit> Invoke(Unit unitVar)
        {
            MessageFlags serviceType = (MessageFlags)BitConverter.ToInt32(header, OFFSET_TYPE);
            int numGroups = BitConverter.ToInt32(header, OFFSET_NUM_GROUPS);
            int dataLength = BitConverter.ToInt32(header, OFFSET_DATA_LEN);
            // This bound keeps numGroups * MAX_GROUP_NAME within int range, so groupsLength below
            // cannot overflow or go negative. At numGroups = int.MaxValue / MAX_GROUP_NAME the
            // product is still at most int.MaxValue, and one more group is rejected.
            if (numGroups < 0 || numGroups > int.MaxValue / MAX_GROUP_NAME)
            {
                throw new System.IO.InvalidDataException("Invalid group count in message header: " + numGroups);
            }
            // A negative length would reach AsyncRead in PayloadReader, so it is rejected here
            // while the header is still at hand.
            if (dataLength < 0)
            {
                throw new System.IO.InvalidDataException("Invalid data length in message header: " + dataLength);
            }
            int groupsLength = numGroups * MAX_GROUP_NAME;
            // The group block is read before the data block because that is the order the two
            // blocks follow the header in the stream.
            return ExtraTopLevelOperators.@async.Bind<byte[], Unit>(
                Microsoft.FSharp.Control.CommonExtensions.AsyncRead(stream, groupsLength),
                new PayloadReader(stream, callback, loop, header, endianMatch, serviceType, dataLength));
        }
    }

    /// <summary>
    /// Third step: holds everything decoded so far while the group names arrive, then reads the
    /// payload.
    /// </summary>
    internal class PayloadReader : FastFunc<byte[], Async<Unit>>
    {
        public NetworkStream stream;
        public FastFunc<SpreadEvent, Unit> callback;
        public Microsoft.FSharp.Control.Lazy<Async<Unit>> loop;
        public byte[] header;
        public bool endianMatch;
        public MessageFlags serviceType;
        public int dataLength;

        internal PayloadReader(NetworkStream stream, FastFunc<SpreadEvent, Unit> callback, Microsoft.FSharp.Control.Lazy<Async<Unit>> loop, byte[] header, bool endianMatch, MessageFlags serviceType, int dataLength)
        {
            this.stream = stream;
            this.callback = callback;
            this.loop = loop;
            this.header = header;
            this.endianMatch = endianMatch;
            this.serviceType = serviceType;
            this.dataLength = dataLength;
        }

        public override Async<Unit> Invoke(byte[] groups)
        {
            // dataLength bytes are read right after the group block, and both buffers go to
            // EventDispatcher together.
            return ExtraTopLevelOperators.@async.Bind<byte[], Unit>(
                Microsoft.FSharp.Control.CommonExtensions.AsyncRead(stream, dataLength),
                new EventDispatcher(callback, loop, header, endianMatch, serviceType, groups));
        }
    }

    /// <summary>
    /// Last step for one message: it has all four parts (header, byte-order flag, groups, data) and
    /// closes the cycle.
    /// </summary>
    internal class EventDispatcher : FastFunc<byte[], Async<Unit>>
    {
        public FastFunc<SpreadEvent, Unit> callback;
        public Microsoft.FSharp.Control.Lazy<Async<Unit>> loop;
        public byte[] header;
        public bool endianMatch;
        public MessageFlags serviceType;
        public byte[] groups;

        internal EventDispatcher(FastFunc<SpreadEvent, Unit> callback, Microsoft.FSharp.Control.Lazy<Async<Unit>> loop, byte[] header, bool endianMatch, MessageFlags serviceType, byte[] groups)
        {
            this.callback = callback;
            this.loop = loop;
            this.header = header;
            this.endianMatch = endianMatch;
            this.serviceType = serviceType;
            this.groups = groups;
        }

        public override Async<Unit> Invoke(byte[] data)
        {
            // The callback runs inline on the receive path, so the next message is not read until
            // it returns. An exception it throws fails the whole receive async.
            callback.Invoke(eventFromBuffer(serviceType, endianMatch, header, groups, data));
            // loop is lazy, so every dispatcher forces the same receive computation, which starts
            // over at the next header instead of building a new one each time.
            return loop.Force();
        }
    }

    /// <summary>
    /// Continuation that ends the chain with a completed async carrying unit. The null passed to
    /// Return is the Unit value.
    /// </summary>
    internal class LoopTerminator : FastFunc<Unit, Async<Unit>>
    {
        internal LoopTerminator()
        {
        }

        public override Async<Unit> Invoke(Unit result)
        {
            return ExtraTopLevelOperators.@async.Return<Unit>(null);
        }
    }

    /// <summary>
    /// NetworkStream keeps its Socket property protected, so this subclass is the way to reach
    /// Shutdown, for example to close one direction while still reading.
    /// </summary>
    public class SocketStream : NetworkStream
    {
        public SocketStream(Socket socket) : base(socket)
        {
        }

        public void Shutdown(SocketShutdown how)
        {
            base.Socket.Shutdown(how);
        }
    }

    [DebuggerDisplay("{__DebugDisplay()}")]
    public abstract partial class SpreadEvent : Microsoft.FSharp.Core.IStructuralEquatable, IComparable, Microsoft.FSharp.Core.IStructuralComparable
    {
        /// <summary>
        /// Tag numbers set the order between different cases in CompareTo, so renumbering them
        /// changes how events sort.
        /// </summary>
        public const int tag_Connection = 0;
        public const int tag_Disconnection = 1;
        public const int tag_Message = 2;
        public const int tag_Transition = 3;
        public const int tag_MembershipChange = 4;
        public const int tag_SelfLeave = 5;

        /// <summary>
        /// The cases are tested from last to first; anything that matches none of them is taken to
        /// be Connection.
        /// </summary>
        public int Tag
        {
            get
            {
                if (this is _SelfLeave) return tag_SelfLeave;
                if (this is _MembershipChange) return tag_MembershipChange;
                if (this is _Transition) return tag_Transition;
                if (this is _Message) return tag_Message;
                if (this is _Disconnection) return tag_Disconnection;
                return tag_Connection;
            }
        }

        /// <summary>
        /// private protected lets only derived classes in this assembly subclass it, which keeps
        /// the set of cases closed.
        /// </summary>
        private protected SpreadEvent()
        {
        }

        public bool IsConnection()
        {
            return this is _Connection;
        }

        /// <summary>
        /// Like the other case accessors, this casts this object and throws InvalidCastException
        /// when it holds a different case.
        /// </summary>
        public string Connection1
        {
            get { return ((_Connection)this).connection1; }
        }

        public FastFunc<SpreadMessage, Unit> Connection2
        {
            get { return ((_Connection)this).connection2; }
        }

        public static SpreadEvent Connection(string Connection1, FastFunc<SpreadMessage, Unit> Connection2)
        {
            return new _Connection(Connection1, Connection2);
        }

        public bool IsDisconnection()
        {
            return this is _Disconnection;
        }

        public Option<Exception> Disconnection1
        {
            get { return ((_Disconnection)this).disconnection1; }
        }

        public static SpreadEvent Disconnection(Option<Exception> Disconnection1)
        {
            return new _Disconnection(Disconnection1);
        }

        public bool IsMessage()
        {
            return this is _Message;
        }

        public RegularInbound Message1
        {
            get { return ((_Message)this).message1; }
        }

        public static SpreadEvent Message(RegularInbound Message1)
        {
            return new _Message(Message1);
        }

        public bool IsTransition()
        {
            return this is _Transition;
        }

        public TransitionMessage Transition1
        {
            get { return ((_Transition)this).transition1; }
        }

        public static SpreadEvent Transition(TransitionMessage Transition1)
        {
            return new _Transition(Transition1);
        }

        public bool IsMembershipChange()
        {
            return this is _MembershipChange;
        }

        public MembershipMessage MembershipChange1
        {
            get { return ((_MembershipChange)this).membershipChange1; }
        }

        public static SpreadEvent MembershipChange(MembershipMessage MembershipChange1)
        {
            return new _MembershipChange(MembershipChange1);
        }

        public bool IsSelfLeave()
        {
            return this is _SelfLeave;
        }

        public string SelfLeave1
        {
            get { return ((_SelfLeave)this).selfLeave1; }
        }

        public static SpreadEvent SelfLeave(string SelfLeave1)
        {
            return new _SelfLeave(SelfLeave1);
        }

        internal object __DebugDisplay()
        {
            // %+0.8A prints the value in F# structural form for the debugger view.
            var format = new Microsoft.FSharp.Text.PrintfFormat<FastFunc<SpreadEvent, string>, Unit, string, string, string>("%+0.8A");
            return new StringBuilder(ExtraTopLevelOperators.sprintf<FastFunc<SpreadEvent, string>>(format).Invoke(this));
        }

        /// <summary>
        /// Hashing goes through the comparer-taking overload with the F# structural equality
        /// comparer, so the hash follows the payload values.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.FSharpEqualityComparer());
        }

        public int CompareTo(SpreadEvent obj)
        {
            return CompareTo((object)obj, LanguagePrimitives.FSharpComparer());
        }

        /// <summary>
        /// The cast throws InvalidCastException for an argument that is not a SpreadEvent; null
        /// passes through and sorts below this event.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SpreadEvent)obj);
        }

        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            SpreadEvent other = (SpreadEvent)obj;
            // Any event sorts after null.
            if (other == null)
            {
                return 1;
            }
            int thisTag = Tag;
            int otherTag = other.Tag;
            if (thisTag != otherTag)
            {
                // Different cases compare by tag alone, for example Message (2) against SelfLeave
                // (5) gives -3.
                return thisTag - otherTag;
            }
            switch (thisTag)
            {
                case tag_Disconnection:
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Option<Exception>>(
                        comp, ((_Disconnection)this).disconnection1, ((_Disconnection)other).disconnection1);
                case tag_Message:
                    return ((_Message)this).message1.CompareTo((object)((_Message)other).message1, comp);
                case tag_Transition:
                    return ((_Transition)this).transition1.CompareTo((object)((_Transition)other).transition1, comp);
                case tag_MembershipChange:
                    return ((_MembershipChange)this).membershipChange1.CompareTo((object)((_MembershipChange)other).membershipChange1, comp);
                case tag_SelfLeave:
                    // SelfLeave names are compared ordinally, by UTF-16 code units, regardless of
                    // culture.
                    return string.CompareOrdinal(((_SelfLeave)this).selfLeave1, ((_SelfLeave)other).selfLeave1);
                default:
                    {
                        _Connection self = (_Connection)this;
                        _Connection that = (_Connection)other;
                        // Connection compares the name string first; the callback value decides
                        // only when the names are equal.
                        int result = string.CompareOrdinal(self.connection1, that.connection1);
                        if (result != 0)
                        {
                            return result;
                        }
                        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FastFunc<SpreadMessage, Unit>>(
                            comp, self.connection2, that.connection2);
                    }
            }
        }
    }
}
