/*
 * Runs the client side of a Spread connection as chains of F# function objects composed with the
 * async builder. The connect handshake runs ReplyHandler, ReadAuthResponse, CheckAuthResult,
 * ReadVersionHeader, CheckProtocolVersion and FinishConnect in that order, each binding one read
 * or write on the same SocketStream and passing that stream to the next step. Outbound traffic
 * goes through a MailboxProcessor whose loop refers to itself through a lazy value: each turn
 * receives one SpreadMessage, writes its serialized form and forces the loop again, while
 * Disconnect and Kill end it. Inbound traffic runs a separate loop that reads a HEADER_SIZE header
 * from a NetworkStream and hands it to HeaderHandler with the event callback and the loop.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;

public static partial class Spread
{
  /// <summary>
  /// First handshake step. It receives the server's auth-list header and answers with a fixed
  /// 90-byte auth-method name. The name is "NULL" followed by zero bytes.
  /// </summary>
  [Serializable]
  internal class ReplyHandler : FastFunc<byte[], Async<Spread.SocketStream>>
  {
    public Spread.SocketStream stream;

    internal ReplyHandler(Spread.SocketStream stream)
    {
      this.stream = stream;
    }

    public override Async<Spread.SocketStream> Invoke(byte[] authListHeader)
    {
      // Only the first header byte is used. It gives the length of the server's auth reply that
      // ReadAuthResponse must read next.
      int authLen = authListHeader[0];
      // ArrayModule.create zero-fills all 90 bytes, so the four letters written below end up
      // null-padded to the full field width.
      byte[] authName = ArrayModule.create<byte>(90, (byte)0);
      authName[0] = (byte)'N';
      authName[1] = (byte)'U';
      authName[2] = (byte)'L';
      authName[3] = (byte)'L';
      // The write completes before the auth length is handed on, so the server sees the chosen
      // method before any reply is read.
      return ExtraTopLevelOperators.async.Bind<Unit, Spread.SocketStream>(CommonExtensions.AsyncWrite(this.stream, authName, null, null), new ReadAuthResponse(this.stream, authLen));
    }
  }
  /// <summary>
  /// Reads the server's answer to the auth choice. The read is authLen bytes plus one trailing
  /// result byte.
  /// </summary>
  [Serializable]
  internal class ReadAuthResponse : FastFunc<Unit, Async<Spread.SocketStream>>
  {
    public Spread.SocketStream stream;

    public int authLen;

    internal ReadAuthResponse(Spread.SocketStream stream, int authLen)
    {
      this.stream = stream;
      this.authLen = authLen;
    }

    public override Async<Spread.SocketStream> Invoke(Unit unitVar)
    {
      // For example, authLen 4 reads 5 bytes, and the result byte lands at index 4 for
      // CheckAuthResult.
      return ExtraTopLevelOperators.async.Bind<byte[], Spread.SocketStream>(CommonExtensions.AsyncRead(this.stream, 1 + this.authLen), new CheckAuthResult(this.stream, this.authLen));
    }
  }
  /// <summary>
  /// Inspects the byte at index authLen of the auth reply. Zero fails the whole async chain with
  /// FailureException; any other value moves on to the version check.
  /// </summary>
  [Serializable]
  internal class CheckAuthResult : FastFunc<byte[], Async<Spread.SocketStream>>
  {
    public Spread.SocketStream stream;

    public int authLen;

    internal CheckAuthResult(Spread.SocketStream stream, int authLen)
    {
      this.stream = stream;
      this.authLen = authLen;
    }

    public override Async<Spread.SocketStream> Invoke(byte[] authReply)
    {
      if (authReply[this.authLen] == 0)
      {
        throw new FailureException("Server refused connection.");
      }
      // Combine with Zero and Delay sequences the check above before the version read, so the read
      // starts only after the result byte is accepted.
      return ExtraTopLevelOperators.async.Combine<Spread.SocketStream>(ExtraTopLevelOperators.async.Zero(), ExtraTopLevelOperators.async.Delay<Spread.SocketStream>(new ReadVersionHeader(this.stream)));
    }
  }
  /// <summary>
  /// Reads exactly three bytes, taken as the server's major, minor and patch version numbers.
  /// </summary>
  [Serializable]
  internal class ReadVersionHeader : FastFunc<Unit, Async<Spread.SocketStream>>
  {
    public Spread.SocketStream stream;

    internal ReadVersionHeader(Spread.SocketStream stream)
    {
      this.stream = stream;
    }

    public override Async<Spread.SocketStream> Invoke(Unit unitVar)
    {
      return ExtraTopLevelOperators.async.Bind<byte[], Spread.SocketStream>(CommonExtensions.AsyncRead(this.stream, 3), new CheckProtocolVersion(this.stream));
    }
  }
  /// <summary>
  /// Packs the three version bytes into one decimal number and rejects anything below 30100.
  /// </summary>
  [Serializable]
  internal class CheckProtocolVersion : FastFunc<byte[], Async<Spread.SocketStream>>
  {
    public Spread.SocketStream stream;

    internal CheckProtocolVersion(Spread.SocketStream stream)
    {
      this.stream = stream;
    }

    public override Async<Spread.SocketStream> Invoke(byte[] versionBytes)
    {
      // For example, bytes 3, 17, 4 give 30000 + 1700 + 4 = 31704, which passes, while 3, 0, 9
      // give 30009 and fail.
      int version = 10000 * versionBytes[0] + 100 * versionBytes[1] + versionBytes[2];
      if (version < 30100)
      {
        throw new FailureException("Old spread version not supported.");
      }
      return ExtraTopLevelOperators.async.Combine<Spread.SocketStream>(ExtraTopLevelOperators.async.Zero(), ExtraTopLevelOperators.async.Delay<Spread.SocketStream>(new FinishConnect(this.stream)));
    }
  }
  /// <summary>
  /// Last handshake step. It returns the same stream that every earlier step used, now past auth
  /// and version checks.
  /// </summary>
  [Serializable]
  internal class FinishConnect : FastFunc<Unit, Async<Spread.SocketStream>>
  {
    public Spread.SocketStream stream;

    internal FinishConnect(Spread.SocketStream stream)
    {
      this.stream = stream;
    }

    public override Async<Spread.SocketStream> Invoke(Unit unitVar)
    {
      return ExtraTopLevelOperators.async.Return<Spread.SocketStream>(this.stream);
    }
  }
  /// <summary>
  /// Completes a pending socket connect. It returns null, which is how F# represents unit.
  /// </summary>
  internal class EndConnectFunc : FastFunc<IAsyncResult, Unit>
  {
    public Socket socket;

    internal EndConnectFunc(Socket socket)
    {
      this.socket = socket;
    }

    public override Unit Invoke(IAsyncResult result)
    {
      this.socket.EndConnect(result);
      return null;
    }
  }
  /// <summary>
  /// Unpacks an F# tuple of endpoint, callback and state and forwards them to Socket.BeginConnect.
  /// This lets the begin call be passed where a single-argument function is expected.
  /// </summary>
  internal class BeginConnectAdapter : FastFunc<Microsoft.FSharp.Core.Tuple<IPEndPoint, AsyncCallback, object>, IAsyncResult>
  {
    public Socket socket;

    internal BeginConnectAdapter(Socket socket)
    {
      this.socket = socket;
    }

    public override IAsyncResult Invoke(Microsoft.FSharp.Core.Tuple<IPEndPoint, AsyncCallback, object> args)
    {
      IPEndPoint endPoint = args.Item1;
      AsyncCallback callback = args.Item2;
      object state = args.Item3;
      return this.socket.BeginConnect(endPoint, callback, state);
    }
  }
  /// <summary>
  /// Posts one message to the mailbox without waiting, and returns null as unit.
  /// </summary>
  internal class PostToMailbox : FastFunc<Spread.SpreadMessage, Unit>
  {
    public MailboxProcessor<Spread.SpreadMessage> channel;

    internal PostToMailbox(MailboxProcessor<Spread.SpreadMessage> channel)
    {
      this.channel = channel;
    }

    public override Unit Invoke(Spread.SpreadMessage message)
    {
      this.channel.Post(message);
      return null;
    }
  }
  /// <summary>
  /// Builds the mailbox body, sharing the private group name and stream with every later step of
  /// the outbound loop.
  /// </summary>
  internal class MailboxLoopFactory : FastFunc<MailboxProcessor<Spread.SpreadMessage>, Async<Unit>>
  {
    public string thisGroup;

    public Spread.SocketStream stream;

    public byte[] privateGroup;

    internal MailboxLoopFactory(string thisGroup, Spread.SocketStream stream, byte[] privateGroup)
    {
      this.thisGroup = thisGroup;
      this.stream = stream;
      this.privateGroup = privateGroup;
    }

    public override Async<Unit> Invoke(MailboxProcessor<Spread.SpreadMessage> inbox)
    {
      // The loop must refer to itself. The body is created first with a null loop, the lazy is
      // built from the body, and only then is the body's field set.
      MailboxLoop loopBody = null;
      Microsoft.FSharp.Control.Lazy<Async<Unit>> loop = null;
      loopBody = new MailboxLoop(this.thisGroup, this.stream, this.privateGroup, inbox, loop);
      loop = Microsoft.FSharp.Control.Lazy<Async<Unit>>.Create(loopBody);
      // This assignment must precede Force. Otherwise every continuation copied from the body
      // would carry a null loop and fail when it tries to repeat.
      loopBody.loop = loop;
      return loop.Force();
    }
  }
  /// <summary>
  /// One turn of the outbound loop. Delay defers building the receive step until the async runs, so
  /// forcing the lazy does not receive a message.
  /// </summary>
  internal class MailboxLoop : FastFunc<Unit, Async<Unit>>
  {
    public string thisGroup;

    public Spread.SocketStream stream;

    public byte[] privateGroup;

    public MailboxProcessor<Spread.SpreadMessage> inbox;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Control.Lazy<Async<Unit>> loop;

    internal MailboxLoop(string thisGroup, Spread.SocketStream stream, byte[] privateGroup, MailboxProcessor<Spread.SpreadMessage> inbox, Microsoft.FSharp.Control.Lazy<Async<Unit>> loop)
    {
      this.thisGroup = thisGroup;
      this.stream = stream;
      this.privateGroup = privateGroup;
      this.inbox = inbox;
      this.loop = loop;
    }

    public override Async<Unit> Invoke(Unit unitVar)
    {
      return ExtraTopLevelOperators.async.Delay<Unit>(new MailboxReceiveStep(this.thisGroup, this.stream, this.privateGroup, this.inbox, this.loop));
    }
  }
  /// <summary>
  /// Waits for the next mailbox message and passes it, with the shared loop, to DispatchMessage.
  /// </summary>
  internal class MailboxReceiveStep : FastFunc<Unit, Async<Unit>>
  {
    public string thisGroup;

    public Spread.SocketStream stream;

    public byte[] privateGroup;

    public MailboxProcessor<Spread.SpreadMessage> inbox;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Control.Lazy<Async<Unit>> loop;

    internal MailboxReceiveStep(string thisGroup, Spread.SocketStream stream, byte[] privateGroup, MailboxProcessor<Spread.SpreadMessage> inbox, Microsoft.FSharp.Control.Lazy<Async<Unit>> loop)
    {
      this.thisGroup = thisGroup;
      this.stream = stream;
      this.privateGroup = privateGroup;
      this.inbox = inbox;
      this.loop = loop;
    }

    public override Async<Unit> Invoke(Unit unitVar)
    {
      // Receive is called with null for its timeout option, so it waits with no time limit.
      return ExtraTopLevelOperators.async.Bind<Spread.SpreadMessage, Unit>(this.inbox.Receive(null), new DispatchMessage(this.thisGroup, this.stream, this.privateGroup, this.loop));
    }
  }
  /// <summary>
  /// Turns one mailbox message into a Spread frame and writes it. The frame is built with the
  /// private group as sender.
  /// </summary>
  internal class DispatchMessage : FastFunc<Spread.SpreadMessage, Async<Unit>>
  {
    public string thisGroup;

    public Spread.SocketStream stream;

    public byte[] privateGroup;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Control.Lazy<Async<Unit>> loop;

    internal DispatchMessage(string thisGroup, Spread.SocketStream stream, byte[] privateGroup, Microsoft.FSharp.Control.Lazy<Async<Unit>> loop)
    {
      this.thisGroup = thisGroup;
      this.stream = stream;
      this.privateGroup = privateGroup;
      this.loop = loop;
    }

    public override Async<Unit> Invoke(Spread.SpreadMessage message)
    {
      byte[] array;
      // Join and Leave each send a frame holding one group name and an empty payload, then force
      // the loop to take the next message.
      if (message is Spread.SpreadMessage._Join)
      {
        Spread.SpreadMessage._Join joinMessage = (Spread.SpreadMessage._Join)message;
        string join = joinMessage.join1;
        array = Spread.SerializeMessage(this.privateGroup, Spread.MessageFlags.Join, 0, new string[]
        {
            join
        }, new byte[0]);
        return ExtraTopLevelOperators.async.Bind<Unit, Unit>(CommonExtensions.AsyncWrite(this.stream, array, new Option<int>(0), new Option<int>(array.Length)), new ContinueAfterJoin(this.loop));
      }
      if (message is Spread.SpreadMessage._Leave)
      {
        Spread.SpreadMessage._Leave leaveMessage = (Spread.SpreadMessage._Leave)message;
        string leave = leaveMessage.leave1;
        array = Spread.SerializeMessage(this.privateGroup, Spread.MessageFlags.Leave, 0, new string[]
        {
            leave
        }, new byte[0]);
        return ExtraTopLevelOperators.async.Bind<Unit, Unit>(CommonExtensions.AsyncWrite(this.stream, array, new Option<int>(0), new Option<int>(array.Length)), new ContinueAfterLeave(this.loop));
      }
      // Disconnect sends a Kill frame naming this connection's own group. Its continuation returns
      // unit without forcing the loop, so the mailbox stops reading.
      if (message is Spread.SpreadMessage._Disconnect)
      {
        array = Spread.SerializeMessage(this.privateGroup, Spread.MessageFlags.Kill, 0, new string[]
        {
            this.thisGroup
        }, new byte[0]);
        return ExtraTopLevelOperators.async.Bind<Unit, Unit>(CommonExtensions.AsyncWrite(this.stream, array, new Option<int>(0), new Option<int>(array.Length)), new CompleteAfterKill());
      }
      // Kill writes nothing. It closes the send side of the stream, discards any exception from
      // that, and also ends the loop.
      if (message is Spread.SpreadMessage._Kill)
      {
        return ExtraTopLevelOperators.async.TryWith<Unit>(ExtraTopLevelOperators.async.Delay<Unit>(new ShutdownStream(this.stream)), new SwallowException());
      }
      // Any other case is cast to _Data.
      Spread.SpreadMessage._Data dataMessage = (Spread.SpreadMessage._Data)message;
      Spread.RegularOutbound data = dataMessage.data1;
      string[] groups = data.GroupNames;
      switch (groups.Length)
      {
        // A data message with no target groups is dropped, and the loop goes straight to the next
        // message without writing.
        case 0:
          return this.loop.Force();

        default:
          // Data frames keep the caller's service flags, type code, group list and payload. The
          // write covers the whole array from offset 0.
          array = Spread.SerializeMessage(this.privateGroup, data.ServiceFlags, data.TypeCode, data.GroupNames, data.Payload);
          return ExtraTopLevelOperators.async.Bind<Unit, Unit>(CommonExtensions.AsyncWrite(this.stream, array, new Option<int>(0), new Option<int>(array.Length)), new ContinueAfterSend(this.loop));
      }
    }
  }
  /// <summary>
  /// Handler that discards the exception it gets and finishes with unit. It lets Kill complete even
  /// when shutdown fails.
  /// </summary>
  [Serializable]
  internal class SwallowException : FastFunc<Exception, Async<Unit>>
  {
    internal SwallowException()
    {
    }

    public override Async<Unit> Invoke(Exception ex)
    {
      return ExtraTopLevelOperators.async.Zero();
    }
  }
  /// <summary>
  /// Closes only the sending direction of the stream, so receiving can still go on.
  /// </summary>
  [Serializable]
  internal class ShutdownStream : FastFunc<Unit, Async<Unit>>
  {
    public Spread.SocketStream stream;

    internal ShutdownStream(Spread.SocketStream stream)
    {
      this.stream = stream;
    }

    public override Async<Unit> Invoke(Unit unitVar)
    {
      this.stream.Shutdown(SocketShutdown.Send);
      return ExtraTopLevelOperators.async.Zero();
    }
  }
  [Serializable]
  internal class CompleteAfterKill : FastFunc<Unit, Async<Unit>>
  {
    internal CompleteAfterKill()
    {
    }

    public override Async<Unit> Invoke(Unit unitVar)
    {
      return ExtraTopLevelOperators.async.Return<Unit>(null);
    }
  }
  /// <summary>
  /// Continuation after a Leave frame is written. It forces the shared lazy, which yields the same
  /// cached loop async each time.
  /// </summary>
  [Serializable]
  internal class ContinueAfterLeave : FastFunc<Unit, Async<Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Control.Lazy<Async<Unit>> loop;

    internal ContinueAfterLeave(Microsoft.FSharp.Control.Lazy<Async<Unit>> loop)
    {
      this.loop = loop;
    }

    public override Async<Unit> Invoke(Unit unitVar)
    {
      return this.loop.Force();
    }
  }
  [Serializable]
  internal class CompleteAfterLeave : FastFunc<Unit, Async<Unit>>
  {
    internal CompleteAfterLeave()
    {
    }

    public override Async<Unit> Invoke(Unit unitVar)
    {
      return ExtraTopLevelOperators.async.Return<Unit>(null);
    }
  }
  /// <summary>
  /// Continuation after a Join frame is written. It repeats the loop in the same way as after Leave
  /// and data.
  /// </summary>
  [Serializable]
  internal class ContinueAfterJoin : FastFunc<Unit, Async<Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Control.Lazy<Async<Unit>> loop;

    internal ContinueAfterJoin(Microsoft.FSharp.Control.Lazy<Async<Unit>> loop)
    {
      this.loop = loop;
    }

    public override Async<Unit> Invoke(Unit unitVar)
    {
      return this.loop.Force();
    }
  }
  [Serializable]
  internal class CompleteAfterJoin : FastFunc<Unit, Async<Unit>>
  {
    internal CompleteAfterJoin()
    {
    }

    public override Async<Unit> Invoke(Unit unitVar)
    {
      return ExtraTopLevelOperators.async.Return<Unit>(null);
    }
  }
  [Serializable]
  internal class CompleteEmptyData : FastFunc<Unit, Async<Unit>>
  {
    internal CompleteEmptyData()
    {
    }

    public override Async<Unit> Invoke(Unit unitVar)
    {
      return ExtraTopLevelOperators.async.Return<Unit>(null);
    }
  }
  /// <summary>
  /// Continuation after a data frame is written. It hands control back to the loop.
  /// </summary>
  [Serializable]
  internal class ContinueAfterSend : FastFunc<Unit, Async<Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Control.Lazy<Async<Unit>> loop;

    internal ContinueAfterSend(Microsoft.FSharp.Control.Lazy<Async<Unit>> loop)
    {
      this.loop = loop;
    }

    public override Async<Unit> Invoke(Unit unitVar)
    {
      return this.loop.Force();
    }
  }
  [Serializable]
  internal class CompleteAfterSend : FastFunc<Unit, Async<Unit>>
  {
    internal CompleteAfterSend()
    {
    }

    public override Async<Unit> Invoke(Unit unitVar)
    {
      return ExtraTopLevelOperators.async.Return<Unit>(null);
    }
  }
  /// <summary>
  /// Writes one group name as a fixed-width ASCII field.
  /// </summary>
  [Serializable]
  internal class GroupNameWriter : FastFunc<string, Unit>
  {
    public BinaryWriter writer;

    internal GroupNameWriter(BinaryWriter writer)
    {
      this.writer = writer;
    }

    public override Unit Invoke(string name)
    {
      // PadRight fills short names with null characters up to MAX_GROUP_NAME. A name already that
      // long or longer is written at its own length, and non-ASCII characters become '?'.
      this.writer.Write(Encoding.ASCII.GetBytes(name.PadRight(MAX_GROUP_NAME, '\0')));
      return null;
    }
  }
  /// <summary>
  /// One turn of the inbound loop. Delay defers each read until the async actually runs.
  /// </summary>
  internal class ReceiveLoop : FastFunc<Unit, Async<Unit>>
  {
    public NetworkStream stream;

    public FastFunc<Spread.SpreadEvent, Unit> callback;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Control.Lazy<Async<Unit>> loop;

    internal ReceiveLoop(NetworkStream stream, FastFunc<Spread.SpreadEvent, Unit> callback, Microsoft.FSharp.Control.Lazy<Async<Unit>> loop)
    {
      this.stream = stream;
      this.callback = callback;
      this.loop = loop;
    }

    public override Async<Unit> Invoke(Unit unitVar)
    {
      return ExtraTopLevelOperators.async.Delay<Unit>(new ReceiveLoopBody(this.stream, this.callback, this.loop));
    }
  }
  internal class ReceiveLoopBody : FastFunc<Unit, Async<Unit>>
  {
    public NetworkStream stream;

    public FastFunc<Spread.SpreadEvent, Unit> callback;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Control.Lazy<Async<Unit>> loop;

    internal ReceiveLoopBody(NetworkStream stream, FastFunc<Spread.SpreadEvent, Unit> callback, Microsoft.FSharp.Control.Lazy<Async<Unit>> loop)
    {
      this.stream = stream;
      this.callback = callback;
      this.loop = loop;
    }

    /// <summary>
    /// The header read and everything bound after it run inside TryWith, so exceptions from this
    /// turn go to RethrowInnerException.
    /// </summary>
    public override Async<Unit> Invoke(Unit unitVar)
    {
      return ExtraTopLevelOperators.async.TryWith<Unit>(ExtraTopLevelOperators.async.Delay<Unit>(new ReceiveHeaderStep(this.stream, this.callback, this.loop)), new RethrowInnerException());
    }
  }
  /// <summary>
  /// Sorts failures of a receive turn by whether they wrap an inner exception.
  /// </summary>
  [Serializable]
  internal class RethrowInnerException : FastFunc<Exception, Async<Unit>>
  {
    internal RethrowInnerException()
    {
    }

    public override Async<Unit> Invoke(Exception ex)
    {
      // An exception without an inner exception ends the receive loop quietly with unit. One that
      // wraps another is thrown again and fails the loop.
      if (ex.InnerException == null)
      {
        return ExtraTopLevelOperators.async.Zero();
      }
      throw ex;
    }
  }
  /// <summary>
  /// Reads exactly HEADER_SIZE bytes from the network stream. It then passes them, the callback and
  /// the loop to HeaderHandler.
  /// </summary>
  internal class ReceiveHeaderStep : FastFunc<Unit, Async<Unit>>
  {
    public NetworkStream stream;

    public FastFunc<Spread.SpreadEvent, Unit> callback;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Control.Lazy<Async<Unit>> loop;

    internal ReceiveHeaderStep(NetworkStream stream, FastFunc<Spread.SpreadEvent, Unit> callback, Microsoft.FSharp.Control.Lazy<Async<Unit>> loop)
    {
      this.stream = stream;
      this.callback = callback;
      this.loop = loop;
    }

    public override Async<Unit> Invoke(Unit unitVar)
    {
      return ExtraTopLevelOperators.async.Bind<byte[], Unit>(CommonExtensions.AsyncRead(this.stream, HEADER_SIZE), new HeaderHandler(this.stream, this.callback, this.loop));
    }
  }
  internal partial class HeaderHandler : FastFunc<byte[], Async<Unit>>
  {
    /// <summary>
    /// The network stream, event callback and self-referencing loop are carried over unchanged from
    /// ReceiveHeaderStep.
    /// </summary>
    public NetworkStream stream;

    public FastFunc<Spread.SpreadEvent, Unit> callback;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Control.Lazy<Async<Unit>> loop;

    internal HeaderHandler(NetworkStream stream, FastFunc<Spread.SpreadEvent, Unit> callback, Microsoft.FSharp.Control.Lazy<Async<Unit>> loop)
    {
      this.stream = stream;
      this.callback = callback;
      this.loop = loop;
    }
  }
}
