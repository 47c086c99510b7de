/*
 * Defines a closed set of Spread connection messages and a membership record, both with F#-style
 * structural ordering, equality and hashing. SpreadMessage has five cases, each a nested subclass:
 * an outbound data payload, joining a named group, leaving a named group, disconnect, and kill.
 * The base class provides the predicates, factories and field accessors. Ordering and equality
 * first classify both messages with tag, and compare payloads only when the kinds match.
 * MembershipMessage is an immutable record of group, roster and reason, compared field by field in
 * that order. The nested debug view classes and __DebugDisplay control how values appear in the
 * debugger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Text;

/// <summary>A module containing Spread.NET library wrapper code</summary>
public static partial class Spread {
  /// <summary>A discriminated union describing messages sent to a Spread connection</summary>
  public abstract partial class SpreadMessage : 
    Microsoft.FSharp.Core.IStructuralEquatable, 
    IComparable, 
    Microsoft.FSharp.Core.IStructuralComparable {
    [DebuggerNonUserCodeAttribute()]
    public bool IsLeave() { return this is _Leave; }
    /// <summary>
    /// Leave1 casts this to _Leave, so reading it on any other case throws InvalidCastException;
    /// check IsLeave first.
    /// </summary>
    [DebuggerNonUserCodeAttribute()]
    [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
    public string Leave1 { [DebuggerNonUserCodeAttribute()] get { return ((SpreadMessage._Leave)this).leave1; } }
    /// <summary>
    /// Allocates a new _Leave on each call and stores the group string as given, null included.
    /// Ordinal comparison ranks a null group below every string, and a null group contributes 0 to
    /// the hash.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    public static SpreadMessage Leave(string Leave1) { return new _Leave(Leave1); }
    /// <summary>
    /// Returns the stored Disconnect_uniq instance instead of allocating. Equality does not depend
    /// on it being shared, because Equals treats any two values with tag 3 as equal.
    /// </summary>
    [DebuggerNonUserCodeAttribute()]
    public static SpreadMessage get_uniq_Disconnect() { return Disconnect_uniq; }
    [DebuggerNonUserCodeAttribute()]
    public bool IsDisconnect() { return this is _Disconnect; }
    [DebuggerNonUserCodeAttribute()]
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public static SpreadMessage Disconnect { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] get { return get_uniq_Disconnect(); } }
    /// <summary>
    /// Same pattern as Disconnect: a stored shared instance, and tag 4 for comparisons.
    /// </summary>
    [DebuggerNonUserCodeAttribute()]
    public static SpreadMessage get_uniq_Kill() { return Kill_uniq; }
    [DebuggerNonUserCodeAttribute()]
    public bool IsKill() { return this is _Kill; }
    [DebuggerNonUserCodeAttribute()]
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public static SpreadMessage Kill { [CompilationMapping(SourceConstructFlags.UnionCase, 4)] get { return get_uniq_Kill(); } }
    /// <summary>
    /// Renders this value with F# sprintf structured formatting ("%+0.8A") and wraps the text in a
    /// StringBuilder. Each case's DebuggerDisplayAttribute calls this method, so the debugger shows
    /// the formatted union value rather than the nested type name.
    /// </summary>
    [SpecialName()]
    internal object __DebugDisplay() { return new StringBuilder(ExtraTopLevelOperators.sprintf<FastFunc<SpreadMessage, string>>(new PrintfFormat<FastFunc<SpreadMessage, string>, Unit, string, string, string>("%+0.8A")).Invoke(this)); }
    /// <summary>
    /// Routes the plain override through the structural hash with the default F# equality comparer,
    /// so both hashing paths give the same value.
    /// </summary>
    [DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() { return this.GetHashCode(LanguagePrimitives.FSharpEqualityComparer()); }

    /// <summary>
    /// Gives each case its ordinal: Join 1, Leave 2, Disconnect 3, Kill 4. Data is not tested, so
    /// it falls through to 0, as would any other subclass. CompareTo orders differing cases by
    /// these numbers, so changing them changes sort order.
    /// </summary>
    private static int tag(SpreadMessage s) {
      if (s is _Kill) { return 4; }
      if (s is _Disconnect) { return 3; }
      if (s is _Leave) { return 2; }
      if (s is _Join) { return 1; }
      return 0;
    }

    /// <summary>
    /// Orders first by case tag, then by payload within the same case. For Data it builds a fresh
    /// F# comparer for the payload. Example: Join("b") against Leave("a") gives 1 - 2 = -1, so
    /// every Join sorts before every Leave regardless of group names.
    /// </summary>
    public int CompareTo(SpreadMessage obj) { if (this != null) if (obj != null) {
      int thisTag, otherTag;
      thisTag = tag(this);
      otherTag = tag(obj);
      if (thisTag == otherTag) {
        SpreadMessage s = this;
        if (s is _Data) {
          SpreadMessage._Data thisData;
          thisData = (SpreadMessage._Data)this;
          SpreadMessage._Data otherData;
          otherData = (SpreadMessage._Data)obj;
          IComparer comparer;
          RegularOutbound thisOutbound, otherOutbound;
          comparer = LanguagePrimitives.FSharpComparer();
          thisOutbound = thisData.data1;
          otherOutbound = otherData.data1;
          return thisOutbound.CompareTo((object)otherOutbound, comparer);
        }
        // Group names compare ordinally by UTF-16 code unit, so "B" sorts before "a" and the
        // current culture has no effect.
        if (s is _Join) {
          SpreadMessage._Join thisJoin;
          thisJoin = (SpreadMessage._Join)this;
          SpreadMessage._Join otherJoin;
          otherJoin = (SpreadMessage._Join)obj;
          string thisGroup, otherGroup;
          thisGroup = thisJoin.join1;
          otherGroup = otherJoin.join1;
          return string.CompareOrdinal(thisGroup, otherGroup);
        }
        if (s is _Leave) {
          SpreadMessage._Leave thisLeave;
          thisLeave = (SpreadMessage._Leave)this;
          SpreadMessage._Leave otherLeave;
          otherLeave = (SpreadMessage._Leave)obj;
          string thisGroup, otherGroup;
          thisGroup = thisLeave.leave1;
          otherGroup = otherLeave.leave1;
          return string.CompareOrdinal(thisGroup, otherGroup);
        }
        // Disconnect and Kill carry no data, so a matching tag alone means the two values are
        // equal.
        return 0;
      } else {
        // Tags lie in 0..4, so the difference stays within -4..4; callers should rely only on its
        // sign.
        return thisTag - otherTag;
      }
    } else {
      // Reached when obj is null, so any message sorts after null.
      return 1;
    } else {
      return -1;
    }
    }
    /// <summary>
    /// The cast throws InvalidCastException for an argument of another type; a null argument passes
    /// the cast and yields 1.
    /// </summary>
    public int CompareTo(object obj) { return CompareTo((SpreadMessage)obj); }
    /// <summary>
    /// Applies the same ordering as CompareTo(SpreadMessage), but Data payloads use the caller's
    /// comparer. Join and Leave still compare ordinally and ignore comp.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) { SpreadMessage other = (SpreadMessage)obj; if (this != null) if (other != null) {
      int thisTag, otherTag;
      thisTag = tag(this);
      otherTag = tag(other);
      if (thisTag == otherTag) {
        SpreadMessage s = this;
        if (s is _Data) {
          SpreadMessage._Data thisData;
          thisData = (SpreadMessage._Data)this;
          SpreadMessage._Data otherData;
          otherData = (SpreadMessage._Data)other;
          RegularOutbound thisOutbound, otherOutbound;
          thisOutbound = thisData.data1;
          otherOutbound = otherData.data1;
          return thisOutbound.CompareTo((object)otherOutbound, comp);
        }
        if (s is _Join) {
          SpreadMessage._Join thisJoin;
          thisJoin = (SpreadMessage._Join)this;
          SpreadMessage._Join otherJoin;
          otherJoin = (SpreadMessage._Join)other;
          string thisGroup, otherGroup;
          thisGroup = thisJoin.join1;
          otherGroup = otherJoin.join1;
          return string.CompareOrdinal(thisGroup, otherGroup);
        }
        if (s is _Leave) {
          SpreadMessage._Leave thisLeave;
          thisLeave = (SpreadMessage._Leave)this;
          SpreadMessage._Leave otherLeave;
          otherLeave = (SpreadMessage._Leave)other;
          string thisGroup, otherGroup;
          thisGroup = thisLeave.leave1;
          otherGroup = otherLeave.leave1;
          return string.CompareOrdinal(thisGroup, otherGroup);
        }
        return 0;
      } else {
        return thisTag - otherTag;
      }
    } else {
      return 1;
    } else {
      return -1;
    }
    }
    /// <summary>
    /// Hashes by case. Data mixes its payload hash with the seed. Join and Leave start from their
    /// tag and mix in the group string's hash. Disconnect and Kill hash to their bare tags.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      int hash;
      hash = 0;
      SpreadMessage s = this;
      if (s is _Data) {
        SpreadMessage._Data data;
        data = (SpreadMessage._Data)this;
        hash = 0;
        // hash is 0 here, so both shift terms vanish and the result is the seed plus the payload
        // hash; int arithmetic wraps on overflow.
        hash = -1640531527 + (data.data1.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      } else {
        if (s is _Join) {
          SpreadMessage._Join join;
          join = (SpreadMessage._Join)this;
          hash = 1;
          int seed, groupHash;
          seed = -1640531527;
          groupHash = join.join1 == null ? 0 : join.join1.GetHashCode();
          // With hash = 1, (1 << 6) + (1 >> 2) = 64, so a Join hashes to seed + groupHash + 64.
          // The string's own GetHashCode is used, not comp.
          hash = seed + (groupHash + ((hash << 6) + (hash >> 2)));
        } else {
          if (s is _Leave) {
            SpreadMessage._Leave leave;
            leave = (SpreadMessage._Leave)this;
            hash = 2;
            int seed, groupHash;
            seed = -1640531527;
            groupHash = leave.leave1 == null ? 0 : leave.leave1.GetHashCode();
            // With hash = 2 the shift term is 128 + 0 = 128, so a Join and a Leave on the same
            // group get hashes 64 apart.
            hash = seed + (groupHash + ((hash << 6) + (hash >> 2)));
          } else {
            // Every Disconnect shares hash 3 and every Kill shares hash 4, which matches Equals
            // treating same-tag payload-free values as equal.
            if (s is _Disconnect) { hash = 3; } else { if (s is _Kill) { hash = 4; } }
          }
        }
      }
      return hash;
    }
    /// <summary>
    /// A null or non-SpreadMessage argument gives false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) { SpreadMessage other = obj as SpreadMessage; if (this != null) if (other != null) {
      // Tags are compared before any cast, so each cast below runs only when both values are the
      // same case.
      int thisTag, otherTag;
      thisTag = tag(this);
      otherTag = tag(other);
      if (thisTag == otherTag) {
        SpreadMessage s = this;
        if (s is _Data) {
          SpreadMessage._Data thisData;
          thisData = (SpreadMessage._Data)this;
          SpreadMessage._Data otherData;
          otherData = (SpreadMessage._Data)other;
          RegularOutbound thisOutbound, otherOutbound;
          thisOutbound = thisData.data1;
          otherOutbound = otherData.data1;
          // Data equality passes comp through to RegularOutbound's structural Equals.
          return thisOutbound.Equals((object)otherOutbound, comp);
        }
        if (s is _Join) {
          SpreadMessage._Join thisJoin;
          thisJoin = (SpreadMessage._Join)this;
          SpreadMessage._Join otherJoin;
          otherJoin = (SpreadMessage._Join)other;
          string thisGroup, otherGroup;
          thisGroup = thisJoin.join1;
          otherGroup = otherJoin.join1;
          return string.Equals(thisGroup, otherGroup);
        }
        if (s is _Leave) {
          SpreadMessage._Leave thisLeave;
          thisLeave = (SpreadMessage._Leave)this;
          SpreadMessage._Leave otherLeave;
          otherLeave = (SpreadMessage._Leave)other;
          string thisGroup, otherGroup;
          thisGroup = thisLeave.leave1;
          otherGroup = otherLeave.leave1;
          return string.Equals(thisGroup, otherGroup);
        }
        // A tag match with no payload to check means Disconnect or Kill, which are always equal to
        // their own kind.
        return true;
      } else {
        return false;
      }
    } else {
      return false;
    } else {
      return false;
    }
    }
    /// <summary>
    /// Follows the same structure as the comparer overload, but Data payloads use
    /// RegularOutbound.Equals without a comparer. A null argument gives false.
    /// </summary>
    public bool Equals(SpreadMessage obj) { if (this != null) if (obj != null) {
      int thisTag, otherTag;
      thisTag = tag(this);
      otherTag = tag(obj);
      if (thisTag == otherTag) {
        SpreadMessage s = this;
        if (s is _Data) {
          SpreadMessage._Data thisData;
          thisData = (SpreadMessage._Data)this;
          SpreadMessage._Data otherData;
          otherData = (SpreadMessage._Data)obj;
          RegularOutbound thisOutbound, otherOutbound;
          thisOutbound = thisData.data1;
          otherOutbound = otherData.data1;
          return thisOutbound.Equals(otherOutbound);
        }
        if (s is _Join) {
          SpreadMessage._Join thisJoin;
          thisJoin = (SpreadMessage._Join)this;
          SpreadMessage._Join otherJoin;
          otherJoin = (SpreadMessage._Join)obj;
          string thisGroup, otherGroup;
          thisGroup = thisJoin.join1;
          otherGroup = otherJoin.join1;
          return string.Equals(thisGroup, otherGroup);
        }
        if (s is _Leave) {
          SpreadMessage._Leave thisLeave;
          thisLeave = (SpreadMessage._Leave)this;
          SpreadMessage._Leave otherLeave;
          otherLeave = (SpreadMessage._Leave)obj;
          string thisGroup, otherGroup;
          thisGroup = thisLeave.leave1;
          otherGroup = otherLeave.leave1;
          return string.Equals(thisGroup, otherGroup);
        }
        return true;
      } else {
        return false;
      }
    } else {
      return false;
    } else {
      return false;
    }
    }
    /// <summary>
    /// The is test rejects null and other types before the cast. Being sealed, this override cannot
    /// be replaced by a case subclass.
    /// </summary>
    public sealed override bool Equals(object obj) {
      if (!(obj is SpreadMessage)) { return false; }
      return this.Equals((SpreadMessage)obj);
    }
    /// <summary>
    /// Data case, tag 0 and therefore first in ordering; it wraps one RegularOutbound payload.
    /// </summary>
    [SerializableAttribute()]
    [SpecialName()]
    [DebuggerDisplayAttribute("{__DebugDisplay()}")]
    [DebuggerTypeProxy(typeof(DataDebugView))]
    public class _Data : SpreadMessage {
      /// <summary>
      /// Hidden from direct debugger browsing; the debugger shows it through DataDebugView.Data1
      /// instead.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public readonly RegularOutbound data1;
      [DebuggerNonUserCodeAttribute()]
      public _Data(RegularOutbound data1) { this.data1 = data1; }
    }
    /// <summary>
    /// Join case, tag 1, holding the name of the group to join.
    /// </summary>
    [SerializableAttribute()]
    [SpecialName()]
    [DebuggerDisplayAttribute("{__DebugDisplay()}")]
    [DebuggerTypeProxy(typeof(JoinDebugView))]
    public class _Join : SpreadMessage {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public readonly string join1;
      [DebuggerNonUserCodeAttribute()]
      public _Join(string join1) { this.join1 = join1; }
    }
    /// <summary>
    /// Leave case, tag 2, holding the name of the group to leave.
    /// </summary>
    [SerializableAttribute()]
    [SpecialName()]
    [DebuggerDisplayAttribute("{__DebugDisplay()}")]
    [DebuggerTypeProxy(typeof(LeaveDebugView))]
    public class _Leave : SpreadMessage {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public readonly string leave1;
      [DebuggerNonUserCodeAttribute()]
      public _Leave(string leave1) { this.leave1 = leave1; }
    }
    /// <summary>
    /// Disconnect has no fields, so all its instances are interchangeable under Equals, CompareTo
    /// and GetHashCode.
    /// </summary>
    [SerializableAttribute()]
    [SpecialName()]
    [DebuggerDisplayAttribute("{__DebugDisplay()}")]
    [DebuggerTypeProxy(typeof(DisconnectDebugView))]
    public class _Disconnect : SpreadMessage {
      [DebuggerNonUserCodeAttribute()]
      public _Disconnect() {}
    }
    [SerializableAttribute()]
    [SpecialName()]
    [DebuggerDisplayAttribute("{__DebugDisplay()}")]
    [DebuggerTypeProxy(typeof(KillDebugView))]
    public class _Kill : SpreadMessage {
      [DebuggerNonUserCodeAttribute()]
      public _Kill() {}
    }
    /// <summary>
    /// The debugger displays these proxies when a case is expanded. Each proxy exposes the case's
    /// hidden readonly field as a named property; the Disconnect and Kill views expose nothing.
    /// </summary>
    [SpecialName()]
    internal class DataDebugView {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      private readonly _Data _obj;
      [DebuggerNonUserCodeAttribute()]
      public DataDebugView(_Data obj) { _obj = obj; }
      [DebuggerNonUserCodeAttribute()]
      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      public RegularOutbound Data1 { get { return _obj.data1; } }
    }
    [SpecialName()]
    internal class JoinDebugView {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      private readonly _Join _obj;
      [DebuggerNonUserCodeAttribute()]
      public JoinDebugView(_Join obj) { _obj = obj; }
      [DebuggerNonUserCodeAttribute()]
      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      public string Join1 { get { return _obj.join1; } }
    }
    [SpecialName()]
    internal class LeaveDebugView {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      private readonly _Leave _obj;
      [DebuggerNonUserCodeAttribute()]
      public LeaveDebugView(_Leave obj) { _obj = obj; }
      [DebuggerNonUserCodeAttribute()]
      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      public string Leave1 { get { return _obj.leave1; } }
    }
    [SpecialName()]
    internal class DisconnectDebugView {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      private readonly _Disconnect _obj;
      [DebuggerNonUserCodeAttribute()]
      public DisconnectDebugView(_Disconnect obj) { _obj = obj; }
    }
    [SpecialName()]
    internal class KillDebugView {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      private readonly _Kill _obj;
      [DebuggerNonUserCodeAttribute()]
      public KillDebugView(_Kill obj) { _obj = obj; }
    }
  }
  /// <summary>A record containing information about a SpreadConnection MembershipMessage</summary>
  /// <param name="Group">the Spread group from which this message originated</param>
  /// <param name="Members">the Spread group's roster</param>
  /// <param name="Reason">the reason for the membership change</param>
  [CompilationMapping(SourceConstructFlags.RecordType)]
  [Serializable()]
  public sealed class MembershipMessage : 
    Microsoft.FSharp.Core.IStructuralEquatable, 
    IComparable, 
    Microsoft.FSharp.Core.IStructuralComparable {
    /// <summary>
    /// Name of the originating group, the first key in ordering and equality.
    /// </summary>
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    internal readonly string groupName;
    /// <summary>
    /// The roster, stored exactly as passed to the constructor without copying. It is compared,
    /// equated and hashed through F# generic structural primitives.
    /// </summary>
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    internal readonly IEnumerable<string> memberNames;
    /// <summary>
    /// Reason for the change, the last key consulted in ordering and equality.
    /// </summary>
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    internal readonly MembershipReason reasonCode;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Group { get { return this.groupName; } }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public IEnumerable<string> Members { get { return this.memberNames; } }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public MembershipReason Reason { get { return this.reasonCode; } }
    /// <summary>
    /// Assigns all three fields without validation, so null values are accepted as given.
    /// </summary>
    public MembershipMessage(string group, IEnumerable<string> members, MembershipReason reason) { this.groupName = group; this.memberNames = members; this.reasonCode = reason; }
    [DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() { return this.GetHashCode(LanguagePrimitives.FSharpEqualityComparer()); }

    /// <summary>
    /// Produces a lexicographic order: group ordinally, then roster through F# generic comparison,
    /// then reason. A later field is consulted only when the earlier ones tie. For example, groups
    /// "a" and "b" return a negative result without looking at members. obj must be non-null,
    /// because obj.groupName is read directly.
    /// </summary>
    public int CompareTo(MembershipMessage obj) {
      IComparer comparer;
      int c, d;
      c = string.CompareOrdinal(this.groupName, obj.groupName);
      if (c < 0) {
        return c;
      }
      else if (c > 0) {
      return c;
      }
      else {
      d = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<IEnumerable<string>>(LanguagePrimitives.FSharpComparer(), this.memberNames, obj.memberNames);
      if (d < 0) {
        return d;
      }
      else if (d > 0) {
      return d;
      }
      else {
      comparer = LanguagePrimitives.FSharpComparer();
      return this.reasonCode.CompareTo((object)obj.reasonCode, comparer);
      }
      }
    }
    /// <summary>
    /// The cast throws InvalidCastException for a non-MembershipMessage argument.
    /// </summary>
    public int CompareTo(object obj) { return CompareTo((MembershipMessage)obj); }
    /// <summary>
    /// Uses the same field order as the typed CompareTo, but the roster and reason use the caller's
    /// comparer. The group comparison stays ordinal.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) { MembershipMessage o = (MembershipMessage)obj; int groupOrder, membersOrder;
      groupOrder = string.CompareOrdinal(this.groupName, o.groupName);
      if (groupOrder < 0) {
        return groupOrder;
      }
      else if (groupOrder > 0) {
      return groupOrder;
      }
      else {
      membersOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<IEnumerable<string>>(comp, this.memberNames, o.memberNames);
      if (membersOrder < 0) {
        return membersOrder;
      }
      else if (membersOrder > 0) {
      return membersOrder;
      }
      else {
      return this.reasonCode.CompareTo((object)o.reasonCode, comp);
      }
      }
    }
    /// <summary>
    /// Folds the fields in reverse declaration order (reason, members, group). Each step computes
    /// hash = seed + fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt; 2) with wrapping int
    /// arithmetic. Reordering the steps changes every resulting hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) { int hash; int seed;
      hash = 0;
      // Starting from 0, the shift term is 0, so this step yields the seed plus the reason's hash.
      hash = -1640531527 + (this.reasonCode.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<IEnumerable<string>>(comp, this.memberNames) + ((hash << 6) + (hash >> 2)));
      int groupHash;
      seed = -1640531527;
      groupHash = this.groupName == null ? 0 : this.groupName.GetHashCode();
      // The group uses string.GetHashCode rather than comp, and a null group contributes 0.
      hash = seed + (groupHash + ((hash << 6) + (hash >> 2)));
      return hash;
    }
    /// <summary>
    /// Checks the fields in the same order as CompareTo and stops at the first mismatch: group by
    /// ordinal equality, roster via comp, then reason via comp. The as cast makes a null or foreign
    /// argument return false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
      MembershipMessage other;
      bool sameGroup, sameMembers;
      other = obj as MembershipMessage;
      if (other == null) return false;
      sameGroup = string.Equals(this.groupName, other.groupName);
      if (sameGroup) {
        sameMembers = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<IEnumerable<string>>(comp, this.memberNames, other.memberNames);
        if (sameMembers) {
          return this.reasonCode.Equals((object)other.reasonCode, comp);
        }
        else {
        return false;
        }
      }
      else {
      return false;
      }
    }
    /// <summary>
    /// Runs the same three checks without a comparer: the roster through default F# generic
    /// equality, the reason through its own Equals. obj must be non-null, because obj.groupName is
    /// read directly.
    /// </summary>
    public bool Equals(MembershipMessage obj) { if (string.Equals(this.groupName, obj.groupName)) if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<IEnumerable<string>>(this.memberNames, obj.memberNames)) return this.reasonCode.Equals(obj.reasonCode); else return false; else return false; }
    /// <summary>
    /// Rejects null and other types before delegating to the typed Equals.
    /// </summary>
    public sealed override bool Equals(object obj) { if (!(obj is MembershipMessage)) return false; return this.Equals((MembershipMessage)obj); }
  }
}
