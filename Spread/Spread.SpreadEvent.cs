/*
 * Implements structural hashing and equality for the SpreadEvent union, whose six cases are nested
 * subclasses holding readonly fields, and gives each case a debugger view that exposes those
 * fields as properties. It also begins the SpreadMessage union with its tag constants, a
 * runtime-type tag lookup and the Data and Join accessors and factories. GetHashCode and both
 * Equals overloads test the runtime case in a fixed order, then hash or compare only that case's
 * fields. Equals(object) type-tests and unboxes, then hands off to Equals(SpreadEvent). Each case
 * hash mixes a per-case number with the field hash, so equal payloads in different cases usually
 * hash apart.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

public static partial class Spread
{
  public abstract partial class SpreadEvent : IStructuralEquatable, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Hashes through the supplied comparer by testing the runtime case in turn. Each branch seeds
    /// num with that case's index, the same index its view records in CompilationMapping. It then
    /// folds in the field hash as seed + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)). These
    /// are plain int sums, so large field hashes wrap in the default unchecked context.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
      int num = 0;
      SpreadEvent spreadEvent = this;
      string text;
      if (spreadEvent is SpreadEvent._Disconnection)
      {
        SpreadEvent._Disconnection disconnection = (SpreadEvent._Disconnection) this;
        num = 1;
        // For case 1, (1 << 6) + (1 >> 2) = 64 + 0 = 64, so the result is -1640531527 + optionHash
        // + 64. The Option is hashed through the comparer-aware generic hash.
        num = -1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Option<Exception>>(comp, disconnection.disconnection1) + ((num << 6) + (num >> 2))));
        return num;
      }
      else if (spreadEvent is SpreadEvent._Message)
      {
        SpreadEvent._Message message = (SpreadEvent._Message) this;
        num = 2;
        // For case 2, (2 << 6) + (2 >> 2) = 128, so a Message and a Transition whose inner hashes
        // are equal still differ by 64.
        num = -1640531527 + ((message.message1.GetHashCode(comp) + ((num << 6) + (num >> 2))));
        return num;
      }
      else if (spreadEvent is SpreadEvent._Transition)
      {
        SpreadEvent._Transition transition = (SpreadEvent._Transition) this;
        num = 3;
        // For case 3, (3 << 6) + (3 >> 2) = 192 + 0 = 192 is added to the transition's
        // comparer-aware hash.
        num = -1640531527 + ((transition.transition1.GetHashCode(comp) + ((num << 6) + (num >> 2))));
        return num;
      }
      else if (spreadEvent is SpreadEvent._MembershipChange)
      {
        SpreadEvent._MembershipChange membershipChange = (SpreadEvent._MembershipChange) this;
        num = 4;
        // For case 4, (4 << 6) + (4 >> 2) = 256 + 1 = 257.
        num = -1640531527 + ((membershipChange.membershipChange1.GetHashCode(comp) + ((num << 6) + (num >> 2))));
        return num;
      }
      else if (spreadEvent is SpreadEvent._SelfLeave)
      {
        SpreadEvent._SelfLeave selfLeave = (SpreadEvent._SelfLeave) this;
        num = 5;
        // SelfLeave hashes its string with string.GetHashCode directly rather than through comp,
        // and a null string counts as 0. Case 5 adds (5 << 6) + (5 >> 2) = 320 + 1 = 321.
        int seed = -1640531527;
        text = selfLeave.selfLeave1;
        int textHash;
        if (text != null)
          textHash = text.GetHashCode();
        else
          textHash = 0;
        num = seed + ((textHash + ((num << 6) + (num >> 2))));
        return num;
      }
      // An instance that is none of the five tested cases is treated as a Connection. Any new case
      // therefore has to be tested above, or this cast throws.
      SpreadEvent._Connection connection = (SpreadEvent._Connection) this;
      // Connection's case index is 0, so the first mix adds 0: num becomes -1640531527 +
      // handlerHash.
      num = 0;
      int num1 = -1640531527;
      FastFunc<SpreadMessage, Unit> handler = connection.connection2;
      num = num1 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FastFunc<SpreadMessage, Unit>>(comp, handler) + ((num << 6) + (num >> 2))));
      // The second mix folds the name into the running value, so swapping the two steps would
      // change every Connection hash. A null name contributes 0.
      int num2 = -1640531527;
      text = connection.connection1;
      int num3;
      if (text != null)
        num3 = text.GetHashCode();
      else
        num3 = 0;
      num = num2 + ((num3 + ((num << 6) + (num >> 2))));
      return num;
    }

    /// <summary>
    /// Compares through the supplied comparer. The tags must match before any field is read, and
    /// the casts of other in each branch rely on that match.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
      // A null obj, or one that is not a SpreadEvent, is unequal.
      SpreadEvent other = obj as SpreadEvent;
      if (this == null)
        return false;
      else if (other == null)
        return false;
      else if (this.Tag != other.Tag)
        return false;
      SpreadEvent current = this;
      if (current is SpreadEvent._Disconnection)
      {
        SpreadEvent._Disconnection disconnection = (SpreadEvent._Disconnection) this;
        SpreadEvent._Disconnection otherDisconnection = (SpreadEvent._Disconnection) other;
        // The two Option fields are compared with comparer-aware generic equality, so the comparer
        // reaches the wrapped exceptions.
        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Option<Exception>>(comp, disconnection.disconnection1, otherDisconnection.disconnection1);
      }
      else if (current is SpreadEvent._Message)
      {
        SpreadEvent._Message message = (SpreadEvent._Message) this;
        SpreadEvent._Message otherMessage = (SpreadEvent._Message) other;
        RegularInbound inbound = message.message1;
        RegularInbound otherInbound = otherMessage.message1;
        // The same comparer is passed into the inner message's Equals, so custom equality flows
        // into nested structures.
        return inbound.Equals((object) otherInbound, comp);
      }
      else if (current is SpreadEvent._Transition)
      {
        SpreadEvent._Transition transition = (SpreadEvent._Transition) this;
        SpreadEvent._Transition otherTransition = (SpreadEvent._Transition) other;
        TransitionMessage transitionMessage = transition.transition1;
        TransitionMessage otherTransitionMessage = otherTransition.transition1;
        return transitionMessage.Equals((object) otherTransitionMessage, comp);
      }
      else if (current is SpreadEvent._MembershipChange)
      {
        SpreadEvent._MembershipChange membershipChange = (SpreadEvent._MembershipChange) this;
        SpreadEvent._MembershipChange otherMembershipChange = (SpreadEvent._MembershipChange) other;
        MembershipMessage membershipMessage = membershipChange.membershipChange1;
        MembershipMessage otherMembershipMessage = otherMembershipChange.membershipChange1;
        return membershipMessage.Equals((object) otherMembershipMessage, comp);
      }
      else if (current is SpreadEvent._SelfLeave)
      {
        SpreadEvent._SelfLeave selfLeave = (SpreadEvent._SelfLeave) this;
        SpreadEvent._SelfLeave otherSelfLeave = (SpreadEvent._SelfLeave) other;
        // Static string.Equals is ordinal and treats two nulls as equal; comp plays no part for
        // this case.
        return string.Equals(selfLeave.selfLeave1, otherSelfLeave.selfLeave1);
      }
      SpreadEvent._Connection connection = (SpreadEvent._Connection) this;
      SpreadEvent._Connection otherConnection = (SpreadEvent._Connection) other;
      // The names are compared first, so the handler comparison runs only when the names already
      // match.
      if (!string.Equals(connection.connection1, otherConnection.connection1))
        return false;
      FastFunc<SpreadMessage, Unit> handler = connection.connection2;
      FastFunc<SpreadMessage, Unit> otherHandler = otherConnection.connection2;
      return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FastFunc<SpreadMessage, Unit>>(comp, handler, otherHandler);
    }

    /// <summary>
    /// Same dispatch as the comparer overload but with default generic equality; Equals(object)
    /// routes here. When a case changes, both overloads and GetHashCode have to change together.
    /// </summary>
    public bool Equals(SpreadEvent obj)
    {
      if (this == null)
        return false;
      else if (obj == null)
        return false;
      else if (this.Tag != obj.Tag)
        return false;
      SpreadEvent current = this;
      if (current is SpreadEvent._Disconnection)
      {
        SpreadEvent._Disconnection disconnection = (SpreadEvent._Disconnection) this;
        SpreadEvent._Disconnection otherDisconnection = (SpreadEvent._Disconnection) obj;
        // Uses generic equality without a comparer, so two None values are equal.
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Option<Exception>>(disconnection.disconnection1, otherDisconnection.disconnection1);
      }
      else if (current is SpreadEvent._Message)
      {
        SpreadEvent._Message message = (SpreadEvent._Message) this;
        SpreadEvent._Message otherMessage = (SpreadEvent._Message) obj;
        // Calls the inner type's typed Equals rather than the comparer overload.
        return message.message1.Equals(otherMessage.message1);
      }
      else if (current is SpreadEvent._Transition)
      {
        SpreadEvent._Transition transition = (SpreadEvent._Transition) this;
        SpreadEvent._Transition otherTransition = (SpreadEvent._Transition) obj;
        return transition.transition1.Equals(otherTransition.transition1);
      }
      else if (current is SpreadEvent._MembershipChange)
      {
        SpreadEvent._MembershipChange membershipChange = (SpreadEvent._MembershipChange) this;
        SpreadEvent._MembershipChange otherMembershipChange = (SpreadEvent._MembershipChange) obj;
        return membershipChange.membershipChange1.Equals(otherMembershipChange.membershipChange1);
      }
      else if (current is SpreadEvent._SelfLeave)
      {
        SpreadEvent._SelfLeave selfLeave = (SpreadEvent._SelfLeave) this;
        SpreadEvent._SelfLeave otherSelfLeave = (SpreadEvent._SelfLeave) obj;
        // As in the comparer overload, this is an ordinal compare that accepts two nulls as equal.
        return string.Equals(selfLeave.selfLeave1, otherSelfLeave.selfLeave1);
      }
      SpreadEvent._Connection connection = (SpreadEvent._Connection) this;
      SpreadEvent._Connection otherConnection = (SpreadEvent._Connection) obj;
      if (!string.Equals(connection.connection1, otherConnection.connection1))
        return false;
      FastFunc<SpreadMessage, Unit> handler = connection.connection2;
      FastFunc<SpreadMessage, Unit> otherHandler = otherConnection.connection2;
      // Reached only when the names match. The handlers are then compared with default generic
      // equality on the function values.
      return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FastFunc<SpreadMessage, Unit>>(handler, otherHandler);
    }

    /// <summary>
    /// Anything that is not a SpreadEvent, null included, fails the type test and is unequal before
    /// any unboxing happens.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      if (!global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<SpreadEvent>(obj))
        return false;
      return this.Equals(global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<SpreadEvent>(obj));
    }

    /// <summary>
    /// Connection is case 0. It holds a name string and a callback over SpreadMessage, both
    /// readonly and set only by the constructor.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof (Spread.SpreadEvent.ConnectionView))]
    [DebuggerDisplay("{__DebugDisplay()}")]
    public class _Connection : SpreadEvent
    {
      /// <summary>
      /// Hidden from the raw debugger view; ConnectionView shows it as Connection1 instead.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public readonly string connection1;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public readonly FastFunc<SpreadMessage, Unit> connection2;

      [DebuggerNonUserCode]
      public _Connection(string connection1, FastFunc<SpreadMessage, Unit> connection2)
      {
        this.connection1 = connection1;
        this.connection2 = connection2;
      }
    }

    /// <summary>
    /// Disconnection is case 1 and carries an Option of Exception.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof (Spread.SpreadEvent.DisconnectionView))]
    [DebuggerDisplay("{__DebugDisplay()}")]
    public class _Disconnection : SpreadEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public readonly Option<Exception> disconnection1;

      [DebuggerNonUserCode]
      public _Disconnection(Option<Exception> disconnection1)
      {
        this.disconnection1 = disconnection1;
      }
    }

    /// <summary>
    /// Message is case 2 and wraps one RegularInbound.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof (Spread.SpreadEvent.MessageView))]
    [DebuggerDisplay("{__DebugDisplay()}")]
    public class _Message : SpreadEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public readonly RegularInbound message1;

      [DebuggerNonUserCode]
      public _Message(RegularInbound message1)
      {
        this.message1 = message1;
      }
    }

    /// <summary>
    /// Transition is case 3 and wraps one TransitionMessage.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof (Spread.SpreadEvent.TransitionView))]
    [DebuggerDisplay("{__DebugDisplay()}")]
    public class _Transition : SpreadEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public readonly TransitionMessage transition1;

      [DebuggerNonUserCode]
      public _Transition(TransitionMessage transition1)
      {
        this.transition1 = transition1;
      }
    }

    /// <summary>
    /// MembershipChange is case 4 and wraps one MembershipMessage.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof (Spread.SpreadEvent.MembershipChangeView))]
    [DebuggerDisplay("{__DebugDisplay()}")]
    public class _MembershipChange : SpreadEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public readonly MembershipMessage membershipChange1;

      [DebuggerNonUserCode]
      public _MembershipChange(MembershipMessage membershipChange1)
      {
        this.membershipChange1 = membershipChange1;
      }
    }

    /// <summary>
    /// SelfLeave is case 5. Its string may be null, which both hashing and equality accept.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof (Spread.SpreadEvent.SelfLeaveView))]
    [DebuggerDisplay("{__DebugDisplay()}")]
    public class _SelfLeave : SpreadEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public readonly string selfLeave1;

      [DebuggerNonUserCode]
      public _SelfLeave(string selfLeave1)
      {
        this.selfLeave1 = selfLeave1;
      }
    }

    /// <summary>
    /// Debugger proxy named by _Connection's DebuggerTypeProxy. It keeps the instance and exposes
    /// its two fields as properties.
    /// </summary>
    [SpecialName]
    internal class ConnectionView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private SpreadEvent._Connection _obj;

      [DebuggerNonUserCode]
      public ConnectionView(SpreadEvent._Connection obj)
      {
        this._obj = obj;
      }

      /// <summary>
      /// Records case 0, field 0, matching the first constructor argument.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 0, 0), DebuggerNonUserCode]
      public string Connection1
      {
        [DebuggerNonUserCode] get
        {
          return this._obj.connection1;
        }
      }

      /// <summary>
      /// Records case 0, field 1, the callback.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 0, 1), DebuggerNonUserCode]
      public FastFunc<SpreadMessage, Unit> Connection2
      {
        [DebuggerNonUserCode] get
        {
          return this._obj.connection2;
        }
      }
    }

    /// <summary>
    /// Proxy for _Disconnection, exposing its single field.
    /// </summary>
    [SpecialName]
    internal class DisconnectionView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private SpreadEvent._Disconnection _obj;

      [DebuggerNonUserCode]
      public DisconnectionView(SpreadEvent._Disconnection obj)
      {
        this._obj = obj;
      }

      /// <summary>
      /// Records case 1, field 0.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 1, 0), DebuggerNonUserCode]
      public Option<Exception> Disconnection1
      {
        [DebuggerNonUserCode] get
        {
          return this._obj.disconnection1;
        }
      }
    }

    /// <summary>
    /// Proxy for _Message, exposing the wrapped inbound message.
    /// </summary>
    [SpecialName]
    internal class MessageView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private SpreadEvent._Message _obj;

      [DebuggerNonUserCode]
      public MessageView(SpreadEvent._Message obj)
      {
        this._obj = obj;
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 2, 0), DebuggerNonUserCode]
      public RegularInbound Message1
      {
        [DebuggerNonUserCode] get
        {
          return this._obj.message1;
        }
      }
    }

    /// <summary>
    /// Proxy for _Transition.
    /// </summary>
    [SpecialName]
    internal class TransitionView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private SpreadEvent._Transition _obj;

      [DebuggerNonUserCode]
      public TransitionView(SpreadEvent._Transition obj)
      {
        this._obj = obj;
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 3, 0), DebuggerNonUserCode]
      public TransitionMessage Transition1
      {
        [DebuggerNonUserCode] get
        {
          return this._obj.transition1;
        }
      }
    }

    /// <summary>
    /// Proxy for _MembershipChange.
    /// </summary>
    [SpecialName]
    internal class MembershipChangeView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private SpreadEvent._MembershipChange _obj;

      [DebuggerNonUserCode]
      public MembershipChangeView(SpreadEvent._MembershipChange obj)
      {
        this._obj = obj;
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 4, 0), DebuggerNonUserCode]
      public MembershipMessage MembershipChange1
      {
        [DebuggerNonUserCode] get
        {
          return this._obj.membershipChange1;
        }
      }
    }

    /// <summary>
    /// Proxy for _SelfLeave. It returns the string as stored, null included.
    /// </summary>
    [SpecialName]
    internal class SelfLeaveView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private SpreadEvent._SelfLeave _obj;

      [DebuggerNonUserCode]
      public SelfLeaveView(SpreadEvent._SelfLeave obj)
      {
        this._obj = obj;
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 5, 0), DebuggerNonUserCode]
      public string SelfLeave1
      {
        [DebuggerNonUserCode] get
        {
          return this._obj.selfLeave1;
        }
      }
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay()}")]
  public abstract partial class SpreadMessage : IStructuralEquatable, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Tag numbers for the five SpreadMessage cases; the Tag property returns exactly these values.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const int tag_Data = 0;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const int tag_Join = 1;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const int tag_Leave = 2;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const int tag_Disconnect = 3;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const int tag_Kill = 4;
    /// <summary>
    /// Disconnect and Kill take no constructor arguments, so a single shared instance of each is
    /// created at type initialization.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly SpreadMessage Disconnect_uniq = new SpreadMessage._Disconnect();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly SpreadMessage Kill_uniq = new SpreadMessage._Kill();

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
      // Tests the runtime type from the highest tag down. Anything that is not Kill, Disconnect,
      // Leave or Join reports 0, the Data tag.
      [DebuggerNonUserCode] get
      {
        SpreadMessage spreadMessage = this;
        if (spreadMessage is SpreadMessage._Kill)
          return 4;
        else if (spreadMessage is SpreadMessage._Disconnect)
          return 3;
        else if (spreadMessage is SpreadMessage._Leave)
          return 2;
        else if (spreadMessage is SpreadMessage._Join)
          return 1;
        return 0;
      }
    }

    /// <summary>
    /// private protected allows subclassing only by derived types inside this assembly.
    /// </summary>
    [DebuggerNonUserCode]
    private protected SpreadMessage()
    {
    }

    [DebuggerNonUserCode]
    public bool IsData()
    {
      // A plain type test, so it is true only for _Data instances.
      return this is SpreadMessage._Data;
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 0, 0), DebuggerNonUserCode]
    public RegularOutbound Data1
    {
      [DebuggerNonUserCode] get
      {
        // The cast is unchecked, so reading Data1 on any other case throws InvalidCastException;
        // test IsData first.
        return ((SpreadMessage._Data) this).data1;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    public static SpreadMessage Data(RegularOutbound Data1)
    {
      // Each call allocates a new _Data around the given outbound message.
      return new SpreadMessage._Data(Data1);
    }

    [DebuggerNonUserCode]
    public bool IsJoin()
    {
      // True only for _Join instances.
      return this is SpreadMessage._Join;
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.Field, 1, 0), DebuggerNonUserCode]
    public string Join1
    {
      [DebuggerNonUserCode] get
      {
        // Like Data1, this casts unconditionally and throws on any case but Join; check IsJoin
        // first.
        return ((SpreadMessage._Join) this).join1;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public static SpreadMessage Join(string Join1)
    {
      // Allocates a new _Join carrying the given string as stored.
      return new SpreadMessage._Join(Join1);
    }
  }
}
