/*
 * Runs a group-messaging client over TCP: it connects, sends a handshake of version bytes and an
 * optional name, reads back the private name the server assigns, then runs a send mailbox
 * alongside a receive loop. Received header, group and body buffers go through eventFromBuffer,
 * which uses ClassifyServiceType to choose an event kind and the parse helpers to pull 32-byte
 * group names and endian-corrected integers out of the buffers. SerializeMessage lays out outgoing
 * messages with the endian marker set in their type words. The connection sequence is a chain of
 * small function objects, each binding the next async step, and results reach the caller through
 * the callback given to runClient.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;

public static partial class Spread {
  /// <summary>
  /// The three version bytes are the first bytes SendConnectRequest writes in the handshake, in
  /// major, minor, patch order.
  /// </summary>
  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const byte SPREAD_MAJOR_VERSION = 4;
  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const byte SPREAD_MINOR_VERSION = 0;
  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const byte SPREAD_PATCH_VERSION = 0;
  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const int MAX_PROC_NAME  = 20;
  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const int MAX_PRIVATE_NAME  = 10;
  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const int MAX_GROUP_NAME = 32;
  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const int MAX_AUTH_NAME  = 30;
  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const int MAX_AUTH_METHODS = 3;

  /// <summary>
  /// Twelve 4-byte words: the type word at 0, the 32-byte sender slot from 4 to 36, then the group
  /// count at 36, the hint at 40 and the data length at 44, for 48 bytes in all.
  /// </summary>
  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const int HEADER_SIZE = 48;

  /// <summary>
  /// Bits 31 and 7 form the endian marker. SerializeMessage clears these two bits in each type word
  /// before OR-ing this value in, so the marker is set whatever flags the caller passes.
  /// </summary>
  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const int ENDIAN_TYPE = unchecked((int) 0x80000080);

  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const int ARCH_ENDIAN = unchecked((int) 0x80000080);

  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const int OFFSET_TYPE = 0 /* 0 * 4 */;

  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const int OFFSET_SENDER = 4 /*  1 * 4 */;

  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const int OFFSET_NUM_GROUPS  = 36 /* 9 * 4 */;
  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const int OFFSET_HINT = 40 /* 10 * 4 */;
  [Literal]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal const int OFFSET_DATA_LEN = 44 /* 11 * 4 */;

  /// <summary>
  /// Reverses four bytes in place, so bytes 01 02 03 04 become 04 03 02 01. Callers use it before
  /// BitConverter.ToInt32 when the sender's byte order differs from this machine's.
  /// </summary>
  internal static void flipInt32(byte[] buffer, int offset) {
    byte b0 = buffer[offset];
    byte b1 = buffer[offset + 1];
    byte b2 = buffer[offset + 2];
    byte b3 = buffer[offset + 3];
    buffer[offset] = b3;
    buffer[offset + 1] = b2;
    buffer[offset + 2] = b1;
    buffer[offset + 3] = b0;
  }

  /// <summary>
  /// The order of checks decides overlapping flags: Regular wins over everything, and within
  /// Membership, Transition wins over RegMembership, which wins over CausedByLeave. Membership with
  /// none of those three, or neither Regular nor Membership, throws. eventFromBuffer maps choices 1
  /// to 4 to a regular message, a membership change, a transition and a self-leave.
  /// </summary>
  public static Choice<Unit,Unit,Unit,Unit> ClassifyServiceType(MessageFlags st) {
    MessageFlags masked;
    if ((masked = (st & MessageFlags.Regular)) != MessageFlags.None) 
      return Choice<Unit,Unit,Unit,Unit>.NewChoice1Of4(null);
    else {
    if ((masked = (st & MessageFlags.Membership)) != MessageFlags.None) {
      if ((st & MessageFlags.Transition) == MessageFlags.Transition)
        return Choice<Unit,Unit,Unit,Unit>.NewChoice3Of4(null);
      else {
      if ((masked = (st & MessageFlags.RegMembership)) != MessageFlags.None) 
        return Choice<Unit,Unit,Unit,Unit>.NewChoice2Of4(null);
      else {
      if ((st & MessageFlags.CausedByLeave) == MessageFlags.CausedByLeave)
        return Choice<Unit,Unit,Unit,Unit>.NewChoice4Of4(null);
      else 
        throw new FailureException("Unknown service type");
      }
      }
    }
    else 
      throw new FailureException("Unknown service type");
    }
  }

  internal static string parseGroup(byte[] buffer, int offset) {
    // A name fills a fixed MAX_GROUP_NAME-byte slot and ends at its first NUL.
    string name = Encoding.ASCII.GetString(buffer, offset, MAX_GROUP_NAME);
    int end = name.IndexOf('\0');
    return end < 0 ? name : name.Substring(0, end);
  }

  internal static GroupId parseGroupId(byte[] buffer, int offset, bool sameEndian) {
    // Like the count fields in parseChangeset, the three ints are swapped in place.
    if (!sameEndian) {
      // Because the swap happens in the buffer, parsing the same bytes a second time with
      // sameEndian false would swap them back to the wrong order.
      flipInt32(buffer, offset);
      flipInt32(buffer, offset + 4);
      flipInt32(buffer, offset + 8);
    }
    return new GroupId(BitConverter.ToInt32(buffer, offset), BitConverter.ToInt32(buffer, offset + 4), BitConverter.ToInt32(buffer, offset + 8));
  }

  internal static ushort parseMessageType(byte[] hdr, int offset, bool endianMatch) {
    // The inverse of SerializeMessage: the type sits in bits 8..23, outside the endian marker.
    if (!endianMatch)
      flipInt32(hdr, offset);
    // Example: a word of 0x80012380 masked with 0x00FFFF00 gives 0x00012300, and shifting right by
    // 8 gives type 0x0123.
    return (ushort)((BitConverter.ToInt32(hdr, offset) & 16776960) >> 8);
  }

  internal static string[] parseGroups(byte[] buffer, int offset, int numGroups) {
    // The count is checked before the array is allocated, so a negative or huge value read from
    // the wire fails here and not in the allocation.
    if (numGroups < 0 || numGroups > (buffer.Length - offset) / MAX_GROUP_NAME + 1)
      throw new FailureException("Invalid group count");
    string[] topGroups = ArrayModule.create<string>(numGroups, (string)null);
    int last;
    int i = 0;
    last = numGroups - 1;
    if ((last >= i))
      {
        // The do-while is guarded by last >= i, so a count of zero returns an empty array without
        // reading the buffer. Name i is read from offset + i * 32.
        do {
          topGroups[i] = Spread.parseGroup(buffer, offset + i * MAX_GROUP_NAME);
          i = i + 1;
        } while ((i != (last + 1)));
      }
    return topGroups;
  }

  internal static ChangeSet parseChangeset(byte[] buffer, int offset, bool sameEndian) {
    GroupId id = Spread.parseGroupId(buffer, offset, sameEndian);
    if (!sameEndian) {
      flipInt32(buffer, offset + 12);
      flipInt32(buffer, offset + 16);
    }
    // The count and error words sit after the 12 GroupId bytes and are read only after the
    // optional swap above, which is why the flips come first.
    int numChanges = BitConverter.ToInt32(buffer, offset + 12);
    int errors = BitConverter.ToInt32(buffer, offset + 16);
    // This caps the count at one entry per 4 bytes. Each entry actually takes at least 4 bytes
    // from offset+20, and 32 more for each name, so a count within this cap can still run past
    // the end of the buffer.
    if (numChanges < 0 || numChanges > (buffer.Length - offset) / 4)
      throw new FailureException("Invalid change count");
    string[][] changes = new string[numChanges][];
    int last;
    int i = 0;
    last = numChanges - 1;
    // The change entries start after a 20-byte prefix: 12 bytes read by parseGroupId, then the
    // change count and the error word. Each entry is a 4-byte group count followed by that many
    // 32-byte names, so each entry starts where the names of the one before it end.
    int messOffset = offset + 20;
    if ((last >= i))
      {
        do {
          if (!sameEndian)
            flipInt32(buffer, messOffset);
          int numMessGroups = BitConverter.ToInt32(buffer, messOffset);
          changes[i] = Spread.parseGroups(buffer, messOffset + 4, numMessGroups);
          // Example: with offset 0 and a first entry holding 1 group, that entry starts at 20, its
          // name at 24, and the next entry's count starts at 20 + 4 + 32 = 56.
          messOffset = messOffset + 4 + numMessGroups * MAX_GROUP_NAME;
          i = i + 1;
        } while ((i != (last + 1)));
      }
    return new ChangeSet(id, errors, changes);
  }

  /// <summary>
  /// Joined, Left and Disconnected carry only the first name of the first change entry, while a
  /// network cause carries the whole change set. The cause flags are tested in a fixed order, so a
  /// join flag takes precedence if several are set, and a message with none of them throws.
  /// </summary>
  internal static SpreadEvent BuildMembershipEvent(MessageFlags stype, bool endianMatch, byte[] hdr, byte[] groups, byte[] body, Unit unitVar) {
    string sender = Spread.parseGroup(hdr, OFFSET_SENDER);
    int nGroups = BitConverter.ToInt32(hdr, OFFSET_NUM_GROUPS);
    string[] topGroups = Spread.parseGroups(groups, 0, nGroups);
    ChangeSet changeSet = Spread.parseChangeset(body, 0, endianMatch);
    if ((stype & MessageFlags.CausedByJoin) == MessageFlags.CausedByJoin)
      return SpreadEvent.MembershipChange(new MembershipMessage(sender, 
        topGroups, 
        MembershipReason.Joined(changeSet.MemberTable[0][0])));
    else if ((stype & MessageFlags.CausedByLeave) == MessageFlags.CausedByLeave)
      return SpreadEvent.MembershipChange(new MembershipMessage(sender, 
        topGroups, 
        MembershipReason.Left(changeSet.MemberTable[0][0])));
    else if ((stype & MessageFlags.CausedByDisconnect) == MessageFlags.CausedByDisconnect)
      return SpreadEvent.MembershipChange(new MembershipMessage(sender, 
        topGroups, 
        MembershipReason.Disconnected(changeSet.MemberTable[0][0])));
    else if ((stype & MessageFlags.CausedByNetwork) == MessageFlags.CausedByNetwork)
      return SpreadEvent.MembershipChange(new MembershipMessage(sender, 
        topGroups, 
        MembershipReason.Partition(changeSet)));
    else
      throw new FailureException("Not a valid regular membership message");
  }

  internal static SpreadEvent eventFromBuffer(MessageFlags stype, bool endianMatch, byte[] hdr, byte[] groups, byte[] body) {
    Choice<Unit,Unit,Unit,Unit> patternInput = Spread.ClassifyServiceType(stype);
    // Transitions are handled in the outer else: their body starts with a GroupId and there is no
    // group list to parse. Self-leave needs only the sender name from the header.
    if (!patternInput.IsChoice3Of4)
      if (patternInput.IsChoice4Of4) 
        return SpreadEvent.SelfLeave(Spread.parseGroup(hdr, OFFSET_SENDER));
      else if (patternInput.IsChoice2Of4) 
        return Spread.BuildMembershipEvent(stype, endianMatch, hdr, groups, body, (Unit)null);
      else {
      // Regular messages keep the body as received and pass endianMatch along, so the receiver of
      // the event can still interpret the payload's byte order.
      string sender = Spread.parseGroup(hdr, OFFSET_SENDER);
      int nGroups = BitConverter.ToInt32(hdr, OFFSET_NUM_GROUPS);
      string[] topGroups = Spread.parseGroups(groups, 0, nGroups);
      // OFFSET_HINT is the header word where SerializeMessage writes the message type.
      ushort mtype = Spread.parseMessageType(hdr, OFFSET_HINT, endianMatch);
      return SpreadEvent.Message(new RegularInbound(sender, 
        topGroups, 
        mtype, 
        body, 
        endianMatch));
      }
    else {
    string sender = Spread.parseGroup(hdr, OFFSET_SENDER);
    GroupId id = Spread.parseGroupId(body, 0, endianMatch);
    return SpreadEvent.Transition(new TransitionMessage(sender, 
        id));
    }
  }

  internal static Async<Unit> runRecv(NetworkStream stream, FastFunc<SpreadEvent,Unit> callback) {
    Microsoft.FSharp.Control.Lazy<Async<Unit>> loop = default(Microsoft.FSharp.Control.Lazy<Async<Unit>>);
    // The loop needs a reference to the Lazy that wraps it, but that Lazy cannot exist before the
    // function it wraps. So ReceiveLoop is built with the default value, the Lazy is created
    // around it, and the next statement stores the Lazy into the object's loop field before Force
    // is called.
    FastFunc<Unit,Async<Unit>> receiveLoop = new ReceiveLoop(stream, callback, loop);
    loop = Microsoft.FSharp.Control.Lazy<Async<Unit>>.Create(receiveLoop);
    ((ReceiveLoop)receiveLoop).loop = loop;
    return loop.Force();
  }

  internal static byte[] SerializeMessage(byte[] privateGroup, MessageFlags serviceType, ushort messageType, string[] groups, byte[] data) {
    MemoryStream stream = new MemoryStream();
    BinaryWriter writer = new BinaryWriter(stream);
    // BinaryWriter writes integers little-endian. Masking with 0x7FFFFF7F clears bits 31 and 7
    // before the marker 0x80000080 is OR-ed in.
    writer.Write(((int)serviceType) & 2147483519 | ENDIAN_TYPE);
    writer.Write(privateGroup);
    writer.Write(groups.Length);
    // Example: message type 5 becomes 5 << 8 = 0x500, which survives both masks, and OR-ing the
    // marker gives the word 0x80000580. parseMessageType reverses this.
    writer.Write(((int) (16776960 & (messageType << 8))) & 2147483519 | ENDIAN_TYPE);
    writer.Write(data.Length);
    // Group names go after the fixed fields and before the payload, in the order given in groups.
    ArrayModule.iter<string>(new GroupNameWriter(writer), groups);
    writer.Write(data);
    return stream.ToArray();
  }

  internal static FastFunc<SpreadMessage,Unit> runSend(string thisGroup, SocketStream stream) {
    // The private name is padded with NULs to the 32-byte slot that SerializeMessage writes as the
    // sender field, and it is encoded once here, not per message.
    byte[] encodedGroup = Encoding.ASCII.GetBytes(thisGroup.PadRight(MAX_GROUP_NAME, '\0'));
    // Callers get a function that posts to the started mailbox rather than the mailbox itself.
    // KillSendChannel uses that function to post Kill when the receive side ends.
    MailboxProcessor<SpreadMessage> mailbox = MailboxProcessor<SpreadMessage>.Start(new MailboxLoopFactory(thisGroup, stream, encodedGroup), null);
    return new PostToMailbox(mailbox);
  }

  internal static Async<Unit> ConnectSocket(Socket socket, IPEndPoint endPoint) {
    // Wraps the socket's Begin/End connect pair as an async step, so connecting does not block a
    // thread.
    return Async.BuildPrimitive<IPEndPoint,Unit>(endPoint, new BeginConnectAdapter(socket), new EndConnectFunc(socket));
  }

  internal static Async<SocketStream> connect(IPEndPoint endPoint, bool groupMembership, Option<string> name) {
    // Delay means no socket is created until the returned async runs, and each run creates a new
    // socket.
    return ExtraTopLevelOperators.@async.Delay<SocketStream>(new CreateSocketStep(endPoint, groupMembership, name));
  }

  internal static Async<string> readPrivateName(NetworkStream stream) {
    return ExtraTopLevelOperators.@async.Delay<string>(new ReadNameDelay(stream));
  }

  public static void runClient(IPEndPoint endPoint, bool groupMembership, Option<string> name, FastFunc<SpreadEvent,Unit> callback) {
    // Starts the client without waiting: runClient returns at once, and connection, messages and
    // disconnection are reported only through the callback.
    Async.Start(ExtraTopLevelOperators.@async.Delay<Unit>(new ClientLoop(endPoint, groupMembership, name, callback)));
  }

  /// <summary>
  /// Top of the client chain: any exception raised by connecting, the handshake, or the receive
  /// loop is caught by DisconnectHandler and reported as a disconnection carrying that exception.
  /// </summary>
  [Serializable]
  internal class ClientLoop : FastFunc<Unit,Async<Unit>> {
    public IPEndPoint endPoint;
    public bool groupMembership;
    public Option<string> name;
    public FastFunc<SpreadEvent,Unit> callback;
    internal ClientLoop(IPEndPoint endPoint, bool groupMembership, Option<string> name, FastFunc<SpreadEvent,Unit> callback) {
      this.endPoint=endPoint;this.groupMembership=groupMembership;this.name=name;this.callback=callback;
    }
    public override Async<Unit> Invoke(Unit unitVar) {
      return ExtraTopLevelOperators.@async.TryWith<Unit>(ExtraTopLevelOperators.@async.Delay<Unit>(new ConnectStep(endPoint, groupMembership, name, callback)), new DisconnectHandler(callback));
    }
  }

  [Serializable]
  internal class DisconnectHandler : FastFunc<Exception,Async<Unit>> {
    public FastFunc<SpreadEvent,Unit> callback;
    internal DisconnectHandler(FastFunc<SpreadEvent,Unit> callback) {
      this.callback=callback;
    }
    public override Async<Unit> Invoke(Exception error) {
      // Wrapping error in an Option gives a Disconnection with a cause, unlike NotifyDisconnect,
      // which reports one without a cause after a normal end.
      SpreadEvent event1 = SpreadEvent.Disconnection(new Option<Exception>(error));
      callback.Invoke(event1);
      return ExtraTopLevelOperators.@async.Zero();
    }
  }

  [Serializable]
  internal class ConnectStep : FastFunc<Unit,Async<Unit>> {
    public IPEndPoint endPoint;
    public bool groupMembership;
    public Option<string> name;
    public FastFunc<SpreadEvent,Unit> callback;
    internal ConnectStep(IPEndPoint endPoint, bool groupMembership, Option<string> name, FastFunc<SpreadEvent,Unit> callback) {
      this.endPoint=endPoint;this.groupMembership=groupMembership;this.name=name;this.callback=callback;
    }
    public override Async<Unit> Invoke(Unit unitVar) {
      // Step one of the chain: connect and send the handshake, then pass the resulting stream to
      // the step that reads the private name.
      return ExtraTopLevelOperators.@async.Bind<SocketStream,Unit>(Spread.connect(endPoint, groupMembership, name), new ReadNameStep(callback));
    }
  }

  [Serializable]
  internal class ReadNameStep : FastFunc<SocketStream,Async<Unit>> {
    public FastFunc<SpreadEvent,Unit> callback;
    internal ReadNameStep(FastFunc<SpreadEvent,Unit> callback) {
      this.callback=callback;
    }
    public override Async<Unit> Invoke(SocketStream stream) {
      // The name comes from the same stream that carried the handshake, so this read must finish
      // before the send and receive sides start using the stream.
      return ExtraTopLevelOperators.@async.Bind<string,Unit>(Spread.readPrivateName(stream), new ConnectionStep(callback, stream));
    }
  }

  [Serializable]
  internal class ConnectionStep : FastFunc<string,Async<Unit>> {
    public FastFunc<SpreadEvent,Unit> callback;
    public SocketStream stream;
    internal ConnectionStep(FastFunc<SpreadEvent,Unit> callback, SocketStream stream) {
      this.callback=callback;this.stream=stream;
    }
    public override Async<Unit> Invoke(string privateName) {
      // The send side is started before the Connection event fires, so the callback can send
      // through the channel it receives.
      FastFunc<SpreadMessage,Unit> sendChannel = Spread.runSend(privateName, stream);
      SpreadEvent event1 = SpreadEvent.Connection(privateName, sendChannel);
      callback.Invoke(event1);
      // TryFinally posts Kill to the send mailbox whether the receive loop ends normally or by
      // exception. On a normal end NotifyDisconnect runs inside the try, so the callback sees
      // Disconnection before Kill is posted.
      return ExtraTopLevelOperators.@async.TryFinally<Unit>(ExtraTopLevelOperators.@async.Delay<Unit>(new ReceiveStep(callback, stream)), new KillSendChannel(sendChannel));
    }
  }

  [Serializable]
  internal class KillSendChannel : FastFunc<Unit,Unit> {
    public FastFunc<SpreadMessage,Unit> sendChannel;
    internal KillSendChannel(FastFunc<SpreadMessage,Unit> sendChannel) {
      this.sendChannel=sendChannel;
    }
    public override Unit Invoke(Unit unitVar) {
      return sendChannel.Invoke(SpreadMessage.Kill);
    }
  }

  [Serializable]
  internal class ReceiveStep : FastFunc<Unit,Async<Unit>> {
    public FastFunc<SpreadEvent,Unit> callback;
    public SocketStream stream;
    internal ReceiveStep(FastFunc<SpreadEvent,Unit> callback, SocketStream stream) {
      this.callback=callback;this.stream=stream;
    }
    public override Async<Unit> Invoke(Unit unitVar) {
      // NotifyDisconnect runs only when runRecv finishes without an exception; an exception skips
      // it and reaches DisconnectHandler.
      return ExtraTopLevelOperators.@async.Bind<Unit,Unit>(Spread.runRecv(stream, callback), new NotifyDisconnect(callback));
    }
  }

  [Serializable]
  internal class NotifyDisconnect : FastFunc<Unit,Async<Unit>> {
    public FastFunc<SpreadEvent,Unit> callback;
    internal NotifyDisconnect(FastFunc<SpreadEvent,Unit> callback) {
      this.callback=callback;
    }
    public override Async<Unit> Invoke(Unit unitVar) {
      // A null Option is None, so this Disconnection carries no exception.
      SpreadEvent event1 = SpreadEvent.Disconnection((Option<Exception>)null);
      callback.Invoke(event1);
      return ExtraTopLevelOperators.@async.Zero();
    }
  }

  internal class ReadNameDelay : FastFunc<Unit,Async<string>> {
    public NetworkStream stream;
    internal ReadNameDelay(NetworkStream stream) {
      this.stream=stream;
    }
    public override Async<string> Invoke(Unit unitVar) {
      // The name is length-prefixed: one byte gives the length, so a name can be at most 255
      // bytes.
      return ExtraTopLevelOperators.@async.Bind<byte[],string>(CommonExtensions.AsyncRead(stream, 1), new ReadNameBody(stream));
    }
  }

  internal class ReadNameBody : FastFunc<byte[],Async<string>> {
    public NetworkStream stream;
    internal ReadNameBody(NetworkStream stream) {
      this.stream=stream;
    }
    public override Async<string> Invoke(byte[] lengthPrefix) {
      // The length byte read before is used directly as the byte count for the name.
      return ExtraTopLevelOperators.@async.Bind<byte[],string>(CommonExtensions.AsyncRead(stream, lengthPrefix[0]), new DecodeName());
    }
  }

  [Serializable]
  internal class DecodeName : FastFunc<byte[],Async<string>> {
    internal DecodeName() {
    }
    public override Async<string> Invoke(byte[] nameBytes) {
      // The name bytes are decoded as ASCII with no trimming.
      return ExtraTopLevelOperators.@async.Return<string>(Encoding.ASCII.GetString(nameBytes));
    }
  }

  [Serializable]
  internal class CreateSocketStep : FastFunc<Unit,Async<SocketStream>> {
    public IPEndPoint endPoint;
    public bool groupMembership;
    public Option<string> name;
    internal CreateSocketStep(IPEndPoint endPoint, bool groupMembership, Option<string> name) {
      this.endPoint=endPoint;this.groupMembership=groupMembership;this.name=name;
    }
    public override Async<SocketStream> Invoke(Unit unitVar) {
      // An IPv4 TCP socket. NoDelay turns off Nagle's algorithm, so small writes such as the
      // handshake go out without waiting to be coalesced.
      Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
      socket.NoDelay=true;
      return ExtraTopLevelOperators.@async.Bind<Unit,SocketStream>(Spread.ConnectSocket(socket, endPoint), new SendConnectRequest(groupMembership, name, socket));
    }
  }

  internal class SendConnectRequest : FastFunc<Unit,Async<SocketStream>> {
    public bool groupMembership;
    public Option<string> name;
    public Socket socket;
    internal SendConnectRequest(bool groupMembership, Option<string> name, Socket socket) {
      this.groupMembership=groupMembership;this.name=name;this.socket=socket;
    }
    public override Async<SocketStream> Invoke(Unit unitVar) {
      // The stream wraps the already connected socket. The handshake is built in memory first, so
      // it goes out in one write.
      SocketStream stream = new SocketStream(socket);
      MemoryStream ms = new MemoryStream();
      // The handshake starts with the protocol version bytes, followed by the group-membership flag.
      ms.WriteByte(SPREAD_MAJOR_VERSION);
      ms.WriteByte(SPREAD_MINOR_VERSION);
      ms.WriteByte(SPREAD_PATCH_VERSION);
      ms.WriteByte(groupMembership ? (byte)1 : (byte)0);
      Async<Unit> nameWritten;
      // A null Option is None: a zero length byte with no name bytes after it.
      if (name == null) {
        ms.WriteByte((byte)0);
        nameWritten = ExtraTopLevelOperators.@async.Zero();
      } else {
        byte[] nameBytes = Encoding.ASCII.GetBytes(name.Value);
        int length = nameBytes.Length;
        // Example: with membership on and name "bob", the request is 04 00 00 01 03 followed by
        // the three letters, eight bytes in all.
        ms.WriteByte((byte)length);
        ms.Write(nameBytes, 0, length);
        nameWritten = ExtraTopLevelOperators.@async.Zero();
      }
      // Both branches yield an empty step, so Combine just runs it and then sends the buffered
      // request.
      return ExtraTopLevelOperators.@async.Combine<SocketStream>(nameWritten, ExtraTopLevelOperators.@async.Delay<SocketStream>(new WriteRequestStep(stream, ms)));
    }
  }

  [Serializable]
  internal class WriteRequestStep : FastFunc<Unit,Async<SocketStream>> {
    public SocketStream stream;
    public MemoryStream ms;
    internal WriteRequestStep(SocketStream stream, MemoryStream ms) {
      this.stream=stream;this.ms=ms;
    }
    public override Async<SocketStream> Invoke(Unit unitVar) {
      // GetBuffer returns the stream's backing array, which can be longer than the data written,
      // so the count is taken from ms.Length.
      return ExtraTopLevelOperators.@async.Bind<Unit,SocketStream>(CommonExtensions.AsyncWrite(stream, ms.GetBuffer(), new Option<int>(0), new Option<int>((int) ms.Length)), new ReadReplyStep(stream));
    }
  }

  [Serializable]
  internal class ReadReplyStep : FastFunc<Unit,Async<SocketStream>> {
    public SocketStream stream;
    internal ReadReplyStep(SocketStream stream) {
      this.stream=stream;
    }
    public override Async<SocketStream> Invoke(Unit unitVar) {
      // The server's reply starts with a single byte, which ReplyHandler receives together with
      // the stream it goes on to return.
      return ExtraTopLevelOperators.@async.Bind<byte[],SocketStream>(CommonExtensions.AsyncRead(stream, 1), new ReplyHandler(stream));
    }
  }
}
