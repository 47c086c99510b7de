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
    [DebuggerNonUserCodeAttribute()]
    [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
    public string Leave1 { [DebuggerNonUserCodeAttribute()] get { return ((SpreadMessage._Leave)this).leave1; } }
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    public static SpreadMessage Leave(string Leave1) { return new _Leave(Leave1); }
    [DebuggerNonUserCodeAttribute()]
    public static SpreadMessage get_uniq_Disconnect() { return Disconnect_uniq; }
    [DebuggerNonUserCodeAttribute()]
    public bool IsDisconnect() { return this is _Disconnect; }
    [DebuggerNonUserCodeAttribute()]
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public static SpreadMessage Disconnect { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] get { return get_uniq_Disconnect(); } }
    [DebuggerNonUserCodeAttribute()]
    public static SpreadMessage get_uniq_Kill() { return Kill_uniq; }
    [DebuggerNonUserCodeAttribute()]
    public bool IsKill() { return this is _Kill; }
    [DebuggerNonUserCodeAttribute()]
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public static SpreadMessage Kill { [CompilationMapping(SourceConstructFlags.UnionCase, 4)] get { return get_uniq_Kill(); } }
    /// <summary>
    /// Builds the debugger text by formatting the value with F# structured printing; this is used
    /// only by DebuggerDisplay.
    /// </summary>
    [SpecialName()]
    internal object __DebugDisplay() { return new StringBuilder(ExtraTopLevelOperators.sprintf<FastFunc<SpreadMessage, string>>(new PrintfFormat<FastFunc<SpreadMessage, string>, Unit, string, string, string>("%+0.8A")).Invoke(this)); }
    [DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() { return this.GetHashCode(LanguagePrimitives.FSharpEqualityComparer()); }

    /// <summary>
    /// Case order for sorting is Data (0), Join (1), Leave (2), Disconnect (3), Kill (4); Data is
    /// the fallthrough, so any subclass not tested here also gets tag 0.
    /// </summary>
    private static int tag(SpreadMessage s) {
      if (s is _Kill) { return 4; }
      if (s is _Disconnect) { return 3; }
      if (s is _Leave) { return 2; }
      if (s is _Join) { return 1; }
      return 0;
    }

    /// <summary>
    /// Orders by case first, then by the case's payload. Group names compare ordinally, so "B"
    /// sorts before "a".
    /// </summary>
    public int CompareTo(SpreadMessage obj) { if (this != null) if (obj != null) {
      int ci, it;
      ci = tag(this);
      it = tag(obj);
      if (ci == it) {
        SpreadMessage s = this;
        if (s is _Data) {
          SpreadMessage._Data _dcolon;
          _dcolon = (SpreadMessage._Data)this;
          SpreadMessage._Data _suppk___;
          _suppk___ = (SpreadMessage._Data)obj;
          IComparer ct;
          RegularOutbound p1, p2;
          ct = LanguagePrimitives.FSharpComparer();
          p1 = _dcolon.data1;
          p2 = _suppk___.data1;
          return p1.CompareTo((object)p2, ct);
        }
        if (s is _Join) {
          SpreadMessage._Join _odot;
          _odot = (SpreadMessage._Join)this;
          SpreadMessage._Join _sopgz;
          _sopgz = (SpreadMessage._Join)obj;
          IComparer dj;
          string p3, p4;
          dj = LanguagePrimitives.FSharpComparer();
          p3 = _odot.join1;
          p4 = _sopgz.join1;
          return string.CompareOrdinal(p3, p4);
        }
        if (s is _Leave) {
          SpreadMessage._Leave _rNuhq;
          _rNuhq = (SpreadMessage._Leave)this;
          SpreadMessage._Leave _sog35s;
          _sog35s = (SpreadMessage._Leave)obj;
          IComparer dk;
          string p5, p6;
          dk = LanguagePrimitives.FSharpComparer();
          p5 = _rNuhq.leave1;
          p6 = _sog35s.leave1;
          return string.CompareOrdinal(p5, p6);
        }
        // Disconnect and Kill carry no fields, so two values of the same one of these cases always
        // compare equal.
        return 0;
      } else {
        // Different cases order by tag alone, so the result lies in -4..4; for example Join
        // against Kill gives 1 - 4 = -3, and any Join sorts before any Leave whatever their group
        // names.
        return ci - it;
      }
    } else {
      // The else binds to the inner test, so a null argument yields 1 and every non-null message
      // sorts after null.
      return 1;
    } else {
      return -1;
    }
    }
    /// <summary>
    /// A non-SpreadMessage argument throws InvalidCastException from the cast instead of returning
    /// a result.
    /// </summary>
    public int CompareTo(object obj) { return CompareTo((SpreadMessage)obj); }
    /// <summary>
    /// Same ordering as the typed overload, but a Data payload is compared with the supplied
    /// comparer rather than the default F# one.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) { SpreadMessage s0 = (SpreadMessage)obj; if (this != null) if (s0 != null) {
      int ci, it;
      ci = tag(this);
      it = tag(s0);
      if (ci == it) {
        SpreadMessage s = this;
        if (s is _Data) {
          SpreadMessage._Data _dcolon;
          _dcolon = (SpreadMessage._Data)this;
          SpreadMessage._Data _suppk___;
          _suppk___ = (SpreadMessage._Data)s0;
          RegularOutbound p1, p2;
          p1 = _dcolon.data1;
          p2 = _suppk___.data1;
          return p1.CompareTo((object)p2, comp);
        }
        if (s is _Join) {
          SpreadMessage._Join _odot;
          _odot = (SpreadMessage._Join)this;
          SpreadMessage._Join _sopgz;
          _sopgz = (SpreadMessage._Join)s0;
          string p3, p4;
          p3 = _odot.join1;
          p4 = _sopgz.join1;
          return string.CompareOrdinal(p3, p4);
        }
        if (s is _Leave) {
          SpreadMessage._Leave _rNuhq;
          _rNuhq = (SpreadMessage._Leave)this;
          SpreadMessage._Leave _sog35s;
          _sog35s = (SpreadMessage._Leave)s0;
          string p5, p6;
          p5 = _rNuhq.leave1;
          p6 = _sog35s.leave1;
          return string.CompareOrdinal(p5, p6);
        }
        return 0;
      } else {
        return ci - it;
      }
    } else {
      return 1;
    } else {
      return -1;
    }
    }
    /// <summary>
    /// Each case seeds its mix with its own tag, so equal payloads in different cases still hash
    /// apart. The mixing term for seed n is (n &lt;&lt; 6) + (n &gt;&gt; 2): Data adds 0, Join adds
    /// 64 and Leave adds 128 to -1640531527 plus the payload hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      int cg;
      cg = 0;
      SpreadMessage s = this;
      if (s is _Data) {
        SpreadMessage._Data _bMwy;
        _bMwy = (SpreadMessage._Data)this;
        cg = 0;
        cg = -1640531527 + (_bMwy.data1.GetHashCode(comp) + ((cg << 6) + (cg >> 2)));
      } else {
        if (s is _Join) {
          SpreadMessage._Join _bMwz;
          _bMwz = (SpreadMessage._Join)this;
          cg = 1;
          int _sop4a, cl;
          _sop4a = -1640531527;
          // A null group name hashes as 0, so Join(null) hashes to -1640531527 + 64.
          cl = _bMwz.join1 == null ? 0 : _bMwz.join1.GetHashCode();
          cg = _sop4a + (cl + ((cg << 6) + (cg >> 2)));
        } else {
          if (s is _Leave) {
            SpreadMessage._Leave _bMwA;
            _bMwA = (SpreadMessage._Leave)this;
            cg = 2;
            int _sop4k, cm;
            _sop4k = -1640531527;
            cm = _bMwA.leave1 == null ? 0 : _bMwA.leave1.GetHashCode();
            cg = _sop4k + (cm + ((cg << 6) + (cg >> 2)));
          } else {
            // Field-less cases hash to their tag alone: Disconnect is 3 and Kill is 4.
            if (s is _Disconnect) { cg = 3; } else { if (s is _Kill) { cg = 4; } }
          }
        }
      }
      return cg;
    }
    /// <summary>
    /// A null or non-SpreadMessage argument gives false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) { SpreadMessage s0 = obj as SpreadMessage; if (this != null) if (s0 != null) {
      int ci, it;
      ci = tag(this);
      it = tag(s0);
      if (ci == it) {
        SpreadMessage s = this;
        if (s is _Data) {
          SpreadMessage._Data _dcolon;
          _dcolon = (SpreadMessage._Data)this;
          SpreadMessage._Data _suppk___;
          _suppk___ = (SpreadMessage._Data)s0;
          RegularOutbound p1, p2;
          p1 = _dcolon.data1;
          p2 = _suppk___.data1;
          return p1.Equals((object)p2, comp);
        }
        if (s is _Join) {
          SpreadMessage._Join _odot;
          _odot = (SpreadMessage._Join)this;
          SpreadMessage._Join _sopgz;
          _sopgz = (SpreadMessage._Join)s0;
          string p3, p4;
          p3 = _odot.join1;
          p4 = _sopgz.join1;
          return string.Equals(p3, p4);
        }
        if (s is _Leave) {
          SpreadMessage._Leave _rNuhq;
          _rNuhq = (SpreadMessage._Leave)this;
          SpreadMessage._Leave _sog35s;
          _sog35s = (SpreadMessage._Leave)s0;
          string p5, p6;
          p5 = _rNuhq.leave1;
          p6 = _sog35s.leave1;
          return string.Equals(p5, p6);
        }
        // Same-case Disconnect or Kill values are equal because they carry no data.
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
    /// Strings match by ordinal equality, and two null group names count as equal.
    /// </summary>
    public bool Equals(SpreadMessage obj) { if (this != null) if (obj != null) {
      int ci, it;
      ci = tag(this);
      it = tag(obj);
      if (ci == it) {
        SpreadMessage s = this;
        if (s is _Data) {
          SpreadMessage._Data _dcolon;
          _dcolon = (SpreadMessage._Data)this;
          SpreadMessage._Data _suppk___;
          _suppk___ = (SpreadMessage._Data)obj;
          RegularOutbound p1, p2;
          p1 = _dcolon.data1;
          p2 = _suppk___.data1;
          return p1.Equals(p2);
        }
        if (s is _Join) {
          SpreadMessage._Join _odot;
          _odot = (SpreadMessage._Join)this;
          SpreadMessage._Join _sopgz;
          _sopgz = (SpreadMessage._Join)obj;
          string p3, p4;
          p3 = _odot.join1;
          p4 = _sopgz.join1;
          return string.Equals(p3, p4);
        }
        if (s is _Leave) {
          SpreadMessage._Leave _rNuhq;
          _rNuhq = (SpreadMessage._Leave)this;
          SpreadMessage._Leave _sog35s;
          _sog35s = (SpreadMessage._Leave)obj;
          string p5, p6;
          p5 = _rNuhq.leave1;
          p6 = _sog35s.leave1;
          return string.Equals(p5, p6);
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
    /// Returns false for null or any other type rather than throwing, unlike the IComparer-based
    /// overloads.
    /// </summary>
    public sealed override bool Equals(object obj) {
      if (!(obj is SpreadMessage)) { return false; }
      return this.Equals((SpreadMessage)obj);
    }
    [SerializableAttribute()]
    [SpecialName()]
    [DebuggerDisplayAttribute("{__DebugDisplay()}")]
    [DebuggerTypeProxy(typeof(DataDebugView))]
    public class _Data : SpreadMessage {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public readonly RegularOutbound data1;
      [DebuggerNonUserCodeAttribute()]
      public _Data(RegularOutbound data1) { this.data1 = data1; }
    }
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
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    internal readonly string groupName;
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    internal readonly IEnumerable<string> memberNames;
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    internal readonly MembershipReason reasonCode;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Group { get { return this.groupName; } }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public IEnumerable<string> Members { get { return this.memberNames; } }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public MembershipReason Reason { get { return this.reasonCode; } }
    /// <summary>
    /// Stores the members sequence as given, without copying it, so the record's equality and hash
    /// follow whatever that sequence yields when they are evaluated.
    /// </summary>
    public MembershipMessage(string group, IEnumerable<string> members, MembershipReason reason) { this.groupName = group; this.memberNames = members; this.reasonCode = reason; }
    [DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() { return this.GetHashCode(LanguagePrimitives.FSharpEqualityComparer()); }

    /// <summary>
    /// Orders by group name (ordinal), then by members using F# generic comparison, then by reason.
    /// Later fields are consulted only on a tie, so hashing and equality must keep to these same
    /// three fields.
    /// </summary>
    public int CompareTo(MembershipMessage obj) {
      IComparer dl;
      int c, d;
      dl = LanguagePrimitives.FSharpComparer();
      c = string.CompareOrdinal(this.groupName, obj.groupName);
      if (c < 0) {
        return c;
      }
      else if (c > 0) {
      return c;
      }
      else {
      // Members compare as F# values, not by reference, so two separately built rosters with equal
      // contents tie here.
      d = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<IEnumerable<string>>(LanguagePrimitives.FSharpComparer(), this.memberNames, obj.memberNames);
      if (d < 0) {
        return d;
      }
      else if (d > 0) {
      return d;
      }
      else {
      dl = LanguagePrimitives.FSharpComparer();
      return this.reasonCode.CompareTo((object)obj.reasonCode, dl);
      }
      }
    }
    /// <summary>
    /// A non-MembershipMessage argument throws InvalidCastException from the cast.
    /// </summary>
    public int CompareTo(object obj) { return CompareTo((MembershipMessage)obj); }
    /// <summary>
    /// Same field order as the typed overload, but members and reason use the supplied comparer.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) { MembershipMessage o = (MembershipMessage)obj; int ds, dt;
      ds = string.CompareOrdinal(this.groupName, o.groupName);
      if (ds < 0) {
        return ds;
      }
      else if (ds > 0) {
      return ds;
      }
      else {
      dt = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<IEnumerable<string>>(comp, this.memberNames, o.memberNames);
      if (dt < 0) {
        return dt;
      }
      else if (dt > 0) {
      return dt;
      }
      else {
      return this.reasonCode.CompareTo((object)o.reasonCode, comp);
      }
      }
    }
    /// <summary>
    /// Mixes the fields in reverse order: reason, then members, then group. The first step starts
    /// from 0, so it is -1640531527 plus the reason hash with no mixing term.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) { int bn; int dw;
      bn = 0;
      bn = -1640531527 + (this.reasonCode.GetHashCode(comp) + ((bn << 6) + (bn >> 2)));
      bn = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<IEnumerable<string>>(comp, this.memberNames) + ((bn << 6) + (bn >> 2)));
      int bn1;
      dw = -1640531527;
      // A null group contributes 0 to the hash, matching string.Equals treating two nulls as
      // equal.
      bn1 = this.groupName == null ? 0 : this.groupName.GetHashCode();
      bn = dw + (bn1 + ((bn << 6) + (bn >> 2)));
      return bn;
    }
    /// <summary>
    /// Field order matches CompareTo, and the first mismatch stops the checks. The members and
    /// reason checks use the supplied comparer.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
      MembershipMessage p1;
      bool dx, dz;
      p1 = obj as MembershipMessage;
      if (p1 == null) return false;
      dx = string.Equals(this.groupName, p1.groupName);
      if (dx) {
        dz = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<IEnumerable<string>>(comp, this.memberNames, p1.memberNames);
        if (dz) {
          return this.reasonCode.Equals((object)p1.reasonCode, comp);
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
    /// Uses default F# structural equality for members, so rosters that are equal element by
    /// element count as equal even when they are different objects.
    /// </summary>
    public bool Equals(MembershipMessage obj) { if (string.Equals(this.groupName, obj.groupName)) if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<IEnumerable<string>>(this.memberNames, obj.memberNames)) return this.reasonCode.Equals(obj.reasonCode); else return false; else return false; }
    /// <summary>
    /// Any object that is not a MembershipMessage, including null, is unequal rather than an error.
    /// </summary>
    public sealed override bool Equals(object obj) { if (!(obj is MembershipMessage)) return false; return this.Equals((MembershipMessage)obj); }
  }
}
