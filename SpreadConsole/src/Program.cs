/*
 * Runs a console client that sends typed commands to a Spread group-messaging daemon and prints
 * the events the daemon sends back. startAgent starts a MailboxProcessor, then calls
 * Spread.runClient with an EventForwarder, so typed command lines and daemon events reach the
 * agent through one Input queue. The agent loop takes one Input at a time. processEvent turns an
 * event into the next agentState, or into None, which ends the loop. runCommand turns a line into
 * SpreadMessage values sent through the state's outbox. The outbox is NullChannel, which drops
 * everything, until a connection event brings the real channel and the private group name.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Net;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Compatibility;
using Microsoft.FSharp.Text;

/// <summary>
/// Holds the agent's command parser, its event printer, its receive loop and the function objects
/// and types that loop uses.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class Program {
  /// <summary>
  /// Parses one typed line and sends at most one kind of request through the current outbox. Words
  /// are split on single spaces. "j g" joins g, "l g" leaves g, "s g n" sends one n-byte message to
  /// g, "b g n c" sends the same message c times, "d" disconnects and "k" stops. An unknown word, a
  /// command missing arguments, and a size or count that is not a number or a negative size are
  /// ignored without output.
  /// </summary>
  internal static void runCommand(Program.agentState state, string cmd) {
    // Splits on the space character only, so tabs stay inside a word and "j\tg" is read as one
    // unknown word.
    FSharpList<string> words = Microsoft.FSharp.Compatibility.String.split(FSharpList<char>.Cons(' ', FSharpList<char>.Empty)).Invoke(cmd);
    // An empty word list sends nothing; the method then just falls through to its end.
    if (!words.IsEmpty) {
      FSharpList<string> rest = words.Tail;
      // The commands are matched by the exact first word, case-sensitively, so "J g" is ignored.
      // Words after the needed arguments are not read.
      if (string.Equals(words.Head, "j")) {
        if (!rest.IsEmpty) {
          string group = rest.Head;
          // The join is only queued through the outbox; the daemon's answer arrives later as a
          // membership event through processEvent.
          state.outbox.Invoke(new Spread.SpreadMessage._Join(group));
          return ;
        }
      } else {
        if (string.Equals(words.Head, "l")) {
          if (!rest.IsEmpty) {
            string group = rest.Head;
            state.outbox.Invoke(new Spread.SpreadMessage._Leave(group));
            return ;
          }
        } else {
          if (string.Equals(words.Head, "s")) {
            if (!rest.IsEmpty) {
              FSharpList<string> sizeArgs = rest.Tail;
              if (!sizeArgs.IsEmpty) {
                string group = rest.Head;
                // The payload is n zero bytes; only its size matters. A size that is not a number,
                // or is negative, is ignored like a missing argument, so the agent loop goes on.
                int size;
                if (!int.TryParse(sizeArgs.Head, out size) || size < 0) return ;
                byte[] bytes = ArrayModule.create<byte>(size, 0);
                // The message goes to one group with Causal ordering and message type 0. Type 0 is
                // the one type processEvent prints on receipt.
                state.outbox.Invoke(new Spread.SpreadMessage._Data(new Spread.RegularOutbound(new string[] { group }, Spread.MessageFlags.Causal, 0, bytes)));
                return ;
              }
            }
          } else {
            if (string.Equals(words.Head, "b")) {
              if (!rest.IsEmpty) {
                FSharpList<string> sizeArgs = rest.Tail;
                if (!sizeArgs.IsEmpty) {
                  FSharpList<string> countArgs = sizeArgs.Tail;
                  if (!countArgs.IsEmpty) {
                    string group = rest.Head;
                    int size, n;
                    // A count that is not a number drops the whole command. A zero or negative
                    // count passes this check, but then the loop below sends nothing.
                    if (!int.TryParse(sizeArgs.Head, out size) || size < 0 || !int.TryParse(countArgs.Head, out n)) return ;
                    byte[] bytes = ArrayModule.create<byte>(size, 0);
                    // One message object is built once and posted n times. It uses message type 1,
                    // so received copies of it are not printed by processEvent. For example, "b g
                    // 10 3" posts the same 10-byte message three times.
                    Spread.SpreadMessage bulkMessage = new Spread.SpreadMessage._Data(new Spread.RegularOutbound(new string[] { group }, Spread.MessageFlags.Causal, 1, bytes));
                    for (int count = 1; count <= n; count++) {
                      state.outbox.Invoke(bulkMessage);
                    }

                    return ;
                  }
                }
              }
            } else {
              if (string.Equals(words.Head, "d")) {
                // Disconnect and Kill need no arguments, so "d extra" still disconnects.
                state.outbox.Invoke(Spread.SpreadMessage.Disconnect);
                return ;
              } else {
                if (string.Equals(words.Head, "k")) {
                  state.outbox.Invoke(Spread.SpreadMessage.Kill);
                  return ;
                }
              }
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Maps one daemon event to the agent's next state. Connection gives a new state, and
  /// disconnection gives None, which stops the agent loop. Every other known event prints a line
  /// and keeps the current state.
  /// </summary>
  internal static Option<Program.agentState> processEvent(Program.agentState state, Spread.SpreadEvent msg) {
    Spread.SpreadEvent._Disconnection disconnectionEvent = msg as Spread.SpreadEvent._Disconnection;
    // A disconnection always returns None, with or without an error, so the agent stops after this
    // event.
    if (disconnectionEvent != null) {
      Option<Exception> disconnection = disconnectionEvent.disconnection1;
      // A null Option is None, which here means the disconnection carried no exception.
      if (disconnection == null) {
        PrintfFormat<Unit, TextWriter, Unit, Unit, Unit> format = new PrintfFormat<Unit, TextWriter, Unit, Unit, Unit>("Disconnected.");
        Microsoft.FSharp.Text.Printf.fprintfn<Unit>(Console.Out, format);
        return null;
      }

      Exception value = disconnection._value;
      PrintfFormat<FastFunc<string, Unit>, TextWriter, Unit, Unit, string> errorFormat = new PrintfFormat<FastFunc<string, Unit>, TextWriter, Unit, Unit, string>("Disconnected - %s.");
      Microsoft.FSharp.Text.Printf.fprintfn<FastFunc<string, Unit>>(Console.Out, errorFormat).Invoke(value.Message);
      return null;
    }

    // Connection is the only event that replaces the state. The private group name and the real
    // send channel replace the empty name and NullChannel that the agent starts with.
    Spread.SpreadEvent._Connection connectionEvent = msg as Spread.SpreadEvent._Connection;
    if (connectionEvent != null) {
      string group = connectionEvent.connection1;
      FastFunc<Spread.SpreadMessage, Unit> channel = connectionEvent.connection2;
      PrintfFormat<FastFunc<string, Unit>, TextWriter, Unit, Unit, string> format = new PrintfFormat<FastFunc<string, Unit>, TextWriter, Unit, Unit, string>("Connected. Private group is %s.");
      Microsoft.FSharp.Text.Printf.fprintfn<FastFunc<string, Unit>>(Console.Out, format).Invoke(group);
      return new Option<Program.agentState>(new Program.agentState(group, channel));
    }

    // Transition events are printed and do not change the state.
    Spread.SpreadEvent._Transition transitionEvent = msg as Spread.SpreadEvent._Transition;
    if (transitionEvent != null) {
      Spread.TransitionMessage transition = transitionEvent.transition1;
      PrintfFormat<FastFunc<string, FastFunc<int, FastFunc<int, FastFunc<int, Unit>>>>, TextWriter, Unit, Unit, Microsoft.FSharp.Core.Tuple<string, int, int, int>> format = new PrintfFormat<FastFunc<string, FastFunc<int, FastFunc<int, FastFunc<int, Unit>>>>, TextWriter, Unit, Unit, Microsoft.FSharp.Core.Tuple<string, int, int, int>>("Transition for %s. (%d,%d,%d)");
      // The three numbers printed are the ProcessId, Timestamp and Index of the group id, in that
      // order.
      Microsoft.FSharp.Text.Printf.fprintfn<FastFunc<string, FastFunc<int, FastFunc<int, FastFunc<int, Unit>>>>>(Console.Out, format).Invoke(transition.Group).Invoke(transition.Gid.ProcessId).Invoke(transition.Gid.Timestamp).Invoke(transition.Gid.Index);
      return new Option<Program.agentState>(state);
    }

    Spread.SpreadEvent._MembershipChange membershipEvent = msg as Spread.SpreadEvent._MembershipChange;
    if (membershipEvent != null) {
      Spread.MembershipMessage membershipChange = membershipEvent.membershipChange1;
      PrintfFormat<Unit, TextWriter, Unit, Unit, Unit> format = new PrintfFormat<Unit, TextWriter, Unit, Unit, Unit>("Membership change.");
      Microsoft.FSharp.Text.Printf.fprintfn<Unit>(Console.Out, format);
      // Counts the Members sequence, so the printed count is how many members the event lists.
      int length = SeqModule.length<string>(membershipChange.Members);
      PrintfFormat<FastFunc<string, FastFunc<int, Unit>>, TextWriter, Unit, Unit, Microsoft.FSharp.Core.Tuple<string, int>> groupFormat = new PrintfFormat<FastFunc<string, FastFunc<int, Unit>>, TextWriter, Unit, Unit, Microsoft.FSharp.Core.Tuple<string, int>>("  Group: %s has %d members.");
      Microsoft.FSharp.Text.Printf.fprintfn<FastFunc<string, FastFunc<int, Unit>>>(Console.Out, groupFormat).Invoke(membershipChange.Group).Invoke(length);
      return new Option<Program.agentState>(state);
    }

    // A self-leave event prints the group it names. The state is kept, since it holds only the
    // private group and the channel.
    Spread.SpreadEvent._SelfLeave selfLeaveEvent = msg as Spread.SpreadEvent._SelfLeave;
    if (selfLeaveEvent != null) {
      string leave = selfLeaveEvent.selfLeave1;
      PrintfFormat<FastFunc<string, Unit>, TextWriter, Unit, Unit, string> format = new PrintfFormat<FastFunc<string, Unit>, TextWriter, Unit, Unit, string>("Left group %s.");
      Microsoft.FSharp.Text.Printf.fprintfn<FastFunc<string, Unit>>(Console.Out, format).Invoke(leave);
      return new Option<Program.agentState>(state);
    }

    Spread.SpreadEvent._Message messageEvent = msg as Spread.SpreadEvent._Message;
    if (messageEvent != null) {
      Spread.RegularInbound message = messageEvent.message1;
      // Only type-0 messages, the type the "s" command sends, are printed. Other types are
      // received without output, but the state is still returned.
      if (message.MessageType == 0) {
        PrintfFormat<FastFunc<int, FastFunc<string, FastFunc<string, Unit>>>, TextWriter, Unit, Unit, Microsoft.FSharp.Core.Tuple<int, string, string>> format = new PrintfFormat<FastFunc<int, FastFunc<string, FastFunc<string, Unit>>>, TextWriter, Unit, Unit, Microsoft.FSharp.Core.Tuple<int, string, string>>("Message: Received %d bytes from %s to %s ");
        // Prints the payload length in bytes, not its content, and the target groups joined by
        // single spaces.
        Microsoft.FSharp.Text.Printf.fprintfn<FastFunc<int, FastFunc<string, FastFunc<string, Unit>>>>(Console.Out, format).Invoke(message.Data.Length).Invoke(message.Sender).Invoke(string.Join(" ", SeqModule.to_array<string>(message.Groups)));
      }

      return new Option<Program.agentState>(state);
    }

    // An event of any case not matched above raises a match failure out of the agent loop.
    throw new MatchFailureException("C:\\Dev\\Scratch\\FSpread\\FSpreadConsole\\Program.fs", 43, 4);
  }

  /// <summary>
  /// Delay defers the work, so nothing is received until the async workflow is run by the mailbox.
  /// </summary>
  internal static Async<Unit> CreateAgentLoop(MailboxProcessor<Program.Input> inbox, Program.agentState state) {
    return ExtraTopLevelOperators.@async.Delay<Unit>(new Program.ReceiveLoop(inbox, state));
  }

  /// <summary>
  /// Starts the agent first, then the client. Events from runClient are posted into a mailbox that
  /// already runs. The returned mailbox is where commands must be posted.
  /// </summary>
  internal static MailboxProcessor<Program.Input> startAgent(IPEndPoint endPoint) {
    MailboxProcessor<Program.Input> inbox = MailboxProcessor<Program.Input>.Start(new Program.AgentStarter(), null);
    // The true flag and the null argument are passed through to runClient as they stand. Every
    // event it raises is wrapped as Input._Event and queued with the commands.
    Spread.runClient(endPoint, true, null, new Program.EventForwarder(inbox));
    return inbox;
  }

  /// <summary>
  /// Exposes the argument array held by SpreadConsole.Bootstrap.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Value)]
  internal static string[] CommandLineArgs {
    get {
      return SpreadConsole.Bootstrap.CommandLineArgs;
    }
  }

  /// <summary>
  /// Reads console lines and posts each as a command until an empty line or the end of input is
  /// read. Passes the first line in as an argument; later lines come from Console.ReadLine.
  /// </summary>
  internal class ConsoleInputLoop : FastFunc<string, Unit> {
    public MailboxProcessor<Program.Input> Commands;

    internal ConsoleInputLoop(MailboxProcessor<Program.Input> commands) {
      this.Commands = commands;
    }

    public override Unit Invoke(string input) {
      while (true) {
        // An empty line, or the null that ReadLine returns at end of input, turns into a "k"
        // command, so ending input stops the daemon connection before this loop returns.
        if (string.IsNullOrEmpty(input)) {
          Commands.Post(new Program.Input._Command("k"));
          return null;
        }

        // Post only queues the line, so the agent parses it later on its own thread. This loop
        // goes straight back to a blocking ReadLine.
        Commands.Post(new Program.Input._Command(input));
        input = Console.ReadLine();
      }
    }
  }

  /// <summary>
  /// Adapts the client's event callback to the mailbox. Daemon events and typed commands are then
  /// handled one at a time, in arrival order, by the same loop.
  /// </summary>
  internal class EventForwarder : FastFunc<Spread.SpreadEvent, Unit> {
    public MailboxProcessor<Program.Input> commands;

    internal EventForwarder(MailboxProcessor<Program.Input> commands) {
      this.commands = commands;
    }

    public override Unit Invoke(Spread.SpreadEvent evt) {
      commands.Post(new Program.Input._Event(evt));
      return null;
    }
  }

  /// <summary>
  /// The mailbox body: it starts the loop with an empty group name and a channel that discards
  /// messages.
  /// </summary>
  [Serializable]
  internal class AgentStarter : FastFunc<MailboxProcessor<Program.Input>, Async<Unit>> {
    internal AgentStarter() {
    }

    public override Async<Unit> Invoke(MailboxProcessor<Program.Input> inbox) {
      // Until a Connection event arrives, every command goes to NullChannel and has no effect, and
      // it prints nothing.
      return Program.CreateAgentLoop(inbox, new Program.agentState("", new Program.NullChannel()));
    }
  }

  /// <summary>
  /// A send function that ignores its message. It serves as the outbox before any connection
  /// exists.
  /// </summary>
  [Serializable]
  internal class NullChannel : FastFunc<Spread.SpreadMessage, Unit> {
    internal NullChannel() {
    }

    public override Unit Invoke(Spread.SpreadMessage value) {
      return null;
    }
  }

  /// <summary>
  /// One step of the agent loop: it waits for the next Input and hands it, together with the
  /// current state, to InputHandler.
  /// </summary>
  internal class ReceiveLoop : FastFunc<Unit, Async<Unit>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public MailboxProcessor<Program.Input> inbox;
    public Program.agentState state;

    internal ReceiveLoop(MailboxProcessor<Program.Input> inbox, Program.agentState state) {
      this.inbox = inbox;
      this.state = state;
    }

    public override Async<Unit> Invoke(Unit unitVar) {
      // Passing null for the timeout makes Receive wait with no time limit. The loop therefore
      // blocks here while no input is queued.
      return ExtraTopLevelOperators.@async.Bind<Program.Input, Unit>(inbox.Receive(null), new Program.InputHandler(inbox, state));
    }
  }

  /// <summary>
  /// Handles one Input and returns the rest of the loop. Events may change the state; commands
  /// never do.
  /// </summary>
  internal class InputHandler : FastFunc<Program.Input, Async<Unit>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public MailboxProcessor<Program.Input> inbox;
    public Program.agentState state;

    internal InputHandler(MailboxProcessor<Program.Input> inbox, Program.agentState state) {
      this.inbox = inbox;
      this.state = state;
    }

    public override Async<Unit> Invoke(Program.Input input) {
      Program.Input._Event eventInput = input as Program.Input._Event;
      if (eventInput != null) {
        // Each loop turn handles one input and then returns CreateAgentLoop with the next state, so
        // no turn waits on the next one, and the agent's state lives only in this recursion and
        // never in a mutable field.
        Spread.SpreadEvent e = eventInput.event1;
        Option<Program.agentState> nextState = Program.processEvent(state, e);
        // After None the handler returns an empty workflow and does not recurse, so the mailbox
        // body finishes. Inputs posted later are queued but never read.
        if (nextState == null) {
          return ExtraTopLevelOperators.@async.Zero();
        }

        return Program.CreateAgentLoop(inbox, nextState._value);
      }

      // Input has only the Command and Event cases, so whatever is not an event is a command here.
      Program.Input._Command commandInput = (Program.Input._Command)input;
      string line = commandInput.command1;
      // Commands are run with the current state and only send messages, so the same state is
      // passed to the next turn.
      Program.runCommand(state, line);
      return Program.CreateAgentLoop(inbox, state);
    }
  }

  /// <summary>
  /// Completes at once with unit.
  /// </summary>
  [Serializable]
  internal class CommandContinuation : FastFunc<Unit, Async<Unit>> {
    internal CommandContinuation() {
    }

    public override Async<Unit> Invoke(Unit unitVar) {
      return ExtraTopLevelOperators.@async.Return<Unit>(null);
    }
  }

  /// <summary>
  /// Completes at once with unit, like CommandContinuation.
  /// </summary>
  [Serializable]
  internal class EventContinuation : FastFunc<Unit, Async<Unit>> {
    internal EventContinuation() {
    }

    public override Async<Unit> Invoke(Unit unitVar) {
      return ExtraTopLevelOperators.@async.Return<Unit>(null);
    }
  }

  /// <summary>
  /// The two kinds of agent input: a raw command line or a daemon event. Equality, ordering and
  /// hashing compare the case first and then that case's field.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay()}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public abstract class Input : Microsoft.FSharp.Core.IStructuralEquatable, IComparable, Microsoft.FSharp.Core.IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const int tag_Command = 0;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const int tag_Event = 1;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public int Tag {
      [DebuggerNonUserCode]
      get {
        int result;
        if (this is Program.Input._Event)
          result = tag_Event;
        else
          result = tag_Command;
        return result;
      }
    }

    [DebuggerNonUserCode]
    private protected Input() {
    }

    [DebuggerNonUserCode]
    public bool IsCommand() {
      return this is Program.Input._Command;
    }

    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
    public string Command1 {
      [DebuggerNonUserCode]
      get {
        return ((Program.Input._Command)this).command1;
      }
    }

    /// <summary>
    /// Builds the Command case from the given line; the Event factory below does the same for
    /// events.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    public static Program.Input Command(string Command1) {
      return new Program.Input._Command(Command1);
    }

    [DebuggerNonUserCode]
    public bool IsEvent() {
      return this is Program.Input._Event;
    }

    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
    public Spread.SpreadEvent Event1 {
      [DebuggerNonUserCode]
      get {
        return ((Program.Input._Event)this).event1;
      }
    }

    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public static Program.Input Event(Spread.SpreadEvent Event1) {
      return new Program.Input._Event(Event1);
    }

    [SpecialName]
    internal object __DebugDisplay() {
      // Renders the value with F# structured formatting for the debugger's display of this object.
      return new StringBuilder(ExtraTopLevelOperators.sprintf<FastFunc<Program.Input, string>>(new PrintfFormat<FastFunc<Program.Input, string>, Unit, string, string, string>("%+0.8A")).Invoke(this));
    }

    [DebuggerNonUserCode]
    public override int GetHashCode() {
      return GetHashCode(LanguagePrimitives.FSharpEqualityComparer());
    }

    /// <summary>
    /// Orders Command before Event. Two commands compare by ordinal string order of their lines,
    /// and two events by the event's own comparison with the F# comparer.
    /// </summary>
    public int CompareTo(Program.Input obj) {
      if (this != null) {
        if (obj != null) {
          IComparer comp;
          int thisUnionTag;
          if (this is Program.Input._Event)
            thisUnionTag = tag_Event;
          else
            thisUnionTag = tag_Command;
          int otherUnionTag;
          if (obj is Program.Input._Event)
            otherUnionTag = tag_Event;
          else
            otherUnionTag = tag_Command;
          if (thisUnionTag == otherUnionTag) {
            if (this is Program.Input._Command) {
              Program.Input._Command thisCommand = (Program.Input._Command)this;
              Program.Input._Command otherCommand = (Program.Input._Command)obj;
              comp = LanguagePrimitives.FSharpComparer();
              return string.CompareOrdinal(thisCommand.command1, otherCommand.command1);
            }

            Program.Input._Event thisEvent = (Program.Input._Event)this;
            Program.Input._Event otherEvent = (Program.Input._Event)obj;
            comp = LanguagePrimitives.FSharpComparer();
            return thisEvent.event1.CompareTo((object)otherEvent.event1, comp);
          }

          // Different cases compare by tag difference. For example, Command against Event gives 0
          // - 1 = -1.
          return thisUnionTag - otherUnionTag;
        }

        // A null other value makes this one compare as greater.
        return 1;
      }

      return -1;
    }

    public int CompareTo(object obj) {
      return CompareTo((Program.Input)obj);
    }

    /// <summary>
    /// Like CompareTo(Input), but the events are compared with the given comparer. A non-Input
    /// argument fails at the cast.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
      Program.Input that = (Program.Input)obj;
      if (this != null) {
        if (that != null) {
          int thisUnionTag;
          if (this is Program.Input._Event)
            thisUnionTag = tag_Event;
          else
            thisUnionTag = tag_Command;
          int otherUnionTag;
          if (that is Program.Input._Event)
            otherUnionTag = tag_Event;
          else
            otherUnionTag = tag_Command;
          if (thisUnionTag == otherUnionTag) {
            if (this is Program.Input._Command) {
              Program.Input._Command thisCommand = (Program.Input._Command)this;
              Program.Input._Command otherCommand = (Program.Input._Command)that;
              return string.CompareOrdinal(thisCommand.command1, otherCommand.command1);
            }

            Program.Input._Event thisEvent = (Program.Input._Event)this;
            Program.Input._Event otherEvent = (Program.Input._Event)that;
            return thisEvent.event1.CompareTo((object)otherEvent.event1, comp);
          }

          return thisUnionTag - otherUnionTag;
        }

        return 1;
      }

      return -1;
    }

    /// <summary>
    /// Hashes the case tag mixed with the field's hash and a fixed seed. A null command line hashes
    /// its field as 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      int tag = 0;
      if (this is Program.Input._Command) {
        Program.Input._Command thisCommand = (Program.Input._Command)this;
        tag = 0;
        int seed = -1640531527;
        string command = thisCommand.command1;
        int commandHash;
        if (command == null)
          commandHash = 0;
        else
          commandHash = command.GetHashCode();
        // With tag 0 the shift term is 0, so a command's hash is the seed plus its string's hash.
        tag = seed + (commandHash + ((tag << 6) + (tag >> 2)));
        return tag;
      }

      Program.Input._Event thisEvent = (Program.Input._Event)this;
      tag = 1;
      // With tag 1 the shift term is (1 << 6) + (1 >> 2) = 64, so an event's hash is the seed plus
      // its event hash plus 64.
      tag = -1640531527 + (thisEvent.event1.GetHashCode(comp) + ((tag << 6) + (tag >> 2)));
      return tag;
    }

    /// <summary>
    /// True only for another Input of the same case with an equal field. Events are compared with
    /// the given comparer, and a non-Input gives false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
      Program.Input that = obj as Program.Input;
      if (this != null) {
        if (that != null) {
          int thisUnionTag;
          if (this is Program.Input._Event)
            thisUnionTag = tag_Event;
          else
            thisUnionTag = tag_Command;
          int otherUnionTag;
          if (that is Program.Input._Event)
            otherUnionTag = tag_Event;
          else
            otherUnionTag = tag_Command;
          if (thisUnionTag == otherUnionTag) {
            if (this is Program.Input._Command) {
              Program.Input._Command thisCommand = (Program.Input._Command)this;
              Program.Input._Command otherCommand = (Program.Input._Command)that;
              return string.Equals(thisCommand.command1, otherCommand.command1);
            }

            Program.Input._Event thisEvent = (Program.Input._Event)this;
            Program.Input._Event otherEvent = (Program.Input._Event)that;
            return thisEvent.event1.Equals((object)otherEvent.event1, comp);
          }

          // Values of different cases are never equal.
          return false;
        }

        return false;
      }

      return false;
    }

    public bool Equals(Program.Input obj) {
      if (this != null) {
        if (obj != null) {
          int thisUnionTag;
          if (this is Program.Input._Event)
            thisUnionTag = tag_Event;
          else
            thisUnionTag = tag_Command;
          int otherUnionTag;
          if (obj is Program.Input._Event)
            otherUnionTag = tag_Event;
          else
            otherUnionTag = tag_Command;
          if (thisUnionTag == otherUnionTag) {
            if (this is Program.Input._Command) {
              Program.Input._Command thisCommand = (Program.Input._Command)this;
              Program.Input._Command otherCommand = (Program.Input._Command)obj;
              return string.Equals(thisCommand.command1, otherCommand.command1);
            }

            Program.Input._Event thisEvent = (Program.Input._Event)this;
            Program.Input._Event otherEvent = (Program.Input._Event)obj;
            return thisEvent.event1.Equals(otherEvent.event1);
          }

          return false;
        }

        return false;
      }

      return false;
    }

    /// <summary>
    /// A non-Input argument gives false before the typed Equals is called.
    /// </summary>
    public sealed override bool Equals(object obj) {
      Program.Input that;
      if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<Program.Input>(obj))
        return false;
      else
        that = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Program.Input>(obj);
      return Equals(that);
    }

    /// <summary>
    /// Command case: holds the raw console line, unparsed until runCommand reads it.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(Program.Input.CommandDebugProxy))]
    [DebuggerDisplay("{__DebugDisplay()}")]
    public class _Command : Program.Input {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public readonly string command1;

      [DebuggerNonUserCode]
      public _Command(string command1) {
        this.command1 = command1;
      }
    }

    /// <summary>
    /// Event case: holds one SpreadEvent as the client reported it.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(Program.Input.EventDebugProxy))]
    [DebuggerDisplay("{__DebugDisplay()}")]
    public class _Event : Program.Input {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public readonly Spread.SpreadEvent event1;

      [DebuggerNonUserCode]
      public _Event(Spread.SpreadEvent event1) {
        this.event1 = event1;
      }
    }

    /// <summary>
    /// Shows the command line as Command1 when the value is inspected in a debugger, and
    /// EventDebugProxy does the same for Event1.
    /// </summary>
    [SpecialName]
    internal class CommandDebugProxy {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private Program.Input._Command _obj;

      [DebuggerNonUserCode]
      public CommandDebugProxy(Program.Input._Command obj) {
        _obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      public string Command1 {
        [DebuggerNonUserCode]
        get {
          return _obj.command1;
        }
      }
    }

    [SpecialName]
    internal class EventDebugProxy {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private Program.Input._Event _obj;

      [DebuggerNonUserCode]
      public EventDebugProxy(Program.Input._Event obj) {
        _obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      public Spread.SpreadEvent Event1 {
        [DebuggerNonUserCode]
        get {
          return _obj.event1;
        }
      }
    }
  }

  /// <summary>
  /// The agent's whole state: the private group name and the function that sends messages to the
  /// daemon. A new instance is built on connection and not changed after that.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  internal sealed class agentState : Microsoft.FSharp.Core.IStructuralEquatable, IComparable, Microsoft.FSharp.Core.IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string groupName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FastFunc<Spread.SpreadMessage, Unit> outbox;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    internal string MyGroup {
      get {
        return groupName;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    internal FastFunc<Spread.SpreadMessage, Unit> Channel {
      get {
        return outbox;
      }
    }

    internal agentState(string myGroup, FastFunc<Spread.SpreadMessage, Unit> channel) {
      this.groupName = myGroup;
      this.outbox = channel;
    }

    [DebuggerNonUserCode]
    public override int GetHashCode() {
      return GetHashCode(LanguagePrimitives.FSharpEqualityComparer());
    }

    /// <summary>
    /// Orders by ordinal group name first. Only when the names match are the outbox functions
    /// compared with the generic F# comparison.
    /// </summary>
    internal int CompareTo(Program.agentState obj) {
      IComparer comparer = LanguagePrimitives.FSharpComparer();
      int num = string.CompareOrdinal(groupName, obj.groupName);
      if (num < 0)
        return num;
      else if (num > 0)
        return num;
      else
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FastFunc<Spread.SpreadMessage, Unit>>(LanguagePrimitives.FSharpComparer(), outbox, obj.outbox);
    }

    public int CompareTo(object obj) {
      return CompareTo((Program.agentState)obj);
    }

    public int CompareTo(object obj, IComparer comp) {
      Program.agentState that = (Program.agentState)obj;
      int groupOrder = string.CompareOrdinal(groupName, that.groupName);
      if (groupOrder < 0)
        return groupOrder;
      else
        if (groupOrder > 0)
        return groupOrder;
      else
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FastFunc<Spread.SpreadMessage, Unit>>(comp, outbox, that.outbox);
    }

    /// <summary>
    /// Mixes the channel's hash into an accumulator first and then the group name's hash, each step
    /// with the same seed. A null group name hashes as 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      int tag = 0;
      int seed = -1640531527;
      FastFunc<Spread.SpreadMessage, Unit> channel = outbox;
      // The accumulator starts at 0, so after this step it is the seed plus the channel hash.
      tag = seed + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FastFunc<Spread.SpreadMessage, Unit>>(comp, channel) + ((tag << 6) + (tag >> 2)));
      string group = groupName;
      int groupHash;
      if (group == null)
        groupHash = 0;
      else
        groupHash = group.GetHashCode();
      // The group's hash is added to the seed and the shifted accumulator. The channel's hash only
      // reaches the result through that shift.
      return seed + (groupHash + ((tag << 6) + (tag >> 2)));
    }

    /// <summary>
    /// Equal only for another agentState with the same group name and an outbox that is equal under
    /// the given comparer. Anything else gives false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
      Program.agentState that = obj as Program.agentState;
      if (that == null) return false;
      if (string.Equals(groupName, that.groupName)) {
        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FastFunc<Spread.SpreadMessage, Unit>>(comp, outbox, that.outbox);
      }

      return false;
    }

    /// <summary>
    /// Compares group names first, and compares the outboxes only when the names match.
    /// </summary>
    internal bool Equals(Program.agentState obj) {
      if (string.Equals(groupName, obj.groupName)) {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FastFunc<Spread.SpreadMessage, Unit>>(outbox, obj.outbox);
      }

      return false;
    }

    /// <summary>
    /// A non-agentState argument gives false before the typed Equals is called.
    /// </summary>
    public sealed override bool Equals(object obj) {
      Program.agentState that;
      if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<Program.agentState>(obj))
        return false;
      else
        that = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Program.agentState>(obj);
      return Equals(that);
    }
  }
}
