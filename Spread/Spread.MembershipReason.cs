/*
 * Defines a closed set of four membership-change reasons and a record that pairs a group name with
 * a GroupId. The Joined, Left and Disconnected cases each carry a string, and the Partition case
 * carries a ChangeSet. Callers build values with the static factory methods, tell cases apart with
 * Tag or the Is* methods, and read the payload through the property named after the case.
 * Equality, ordering and hashing are structural. Cases sort first by tag in the order Joined,
 * Left, Disconnected, Partition, and then by payload. Strings compare ordinally, while ChangeSet
 * and GroupId use their own comparer-aware methods.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Text;
using IComparer = System.Collections.IComparer;
using IEqualityComparer = System.Collections.IEqualityComparer;

public static partial class Spread
{
  /// <summary>
  /// Abstract base of the four nested case classes. Each instance is exactly one case, and its
  /// payload is fixed when it is constructed.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay()}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public abstract class MembershipReason : IStructuralComparable, IComparable, IStructuralEquatable
  {
    /// <summary>
    /// These tag values also set the order between cases, because both CompareTo overloads return
    /// the difference of two tags. Renumbering them changes how mixed cases sort.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const int tag_Joined = 0;
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const int tag_Left = 1;
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const int tag_Disconnected = 2;
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const int tag_Partition = 3;

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
      [DebuggerNonUserCode]
      get
      {
        MembershipReason membershipReason = this;
        // The tests run from Partition down to Left and fall back to 0. A _Disconnected instance
        // gives 2, and a _Joined or any other subclass gives 0.
        return ((!(membershipReason is MembershipReason._Partition)) ? ((!(membershipReason is MembershipReason._Disconnected)) ? ((!(membershipReason is MembershipReason._Left)) ? 0 : 1) : 2) : 3);
      }
    }

    /// <summary>
    /// Only subclasses declared in the same assembly can call this, such as the four nested case
    /// classes that the factory methods create.
    /// </summary>
    [DebuggerNonUserCode]
    private protected MembershipReason()
    {
    }

    [DebuggerNonUserCode]
    public bool IsJoined()
    {
      return this is MembershipReason._Joined;
    }

    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
    public string Joined1
    {
      [DebuggerNonUserCode]
      get
      {
        // This getter casts this to _Joined, so reading it on any other case throws
        // InvalidCastException. Check IsJoined or Tag first. Left1, Disconnected1 and Partition1
        // behave the same way for their own cases.
        return ((MembershipReason._Joined)this).joined1;
      }
    }

    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    public static MembershipReason Joined(string Joined1)
    {
      // A null string is accepted and stored as it is. Hashing treats it as 0, string.Equals
      // treats two nulls as equal, and ordinal comparison sorts null before any string.
      return new MembershipReason._Joined(Joined1);
    }

    [DebuggerNonUserCode]
    public bool IsLeft()
    {
      return this is MembershipReason._Left;
    }

    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
    public string Left1
    {
      [DebuggerNonUserCode]
      get
      {
        return ((MembershipReason._Left)this).left1;
      }
    }

    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public static MembershipReason Left(string Left1)
    {
      return new MembershipReason._Left(Left1);
    }

    [DebuggerNonUserCode]
    public bool IsDisconnected()
    {
      return this is MembershipReason._Disconnected;
    }

    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
    public string Disconnected1
    {
      [DebuggerNonUserCode]
      get
      {
        return ((MembershipReason._Disconnected)this).disconnected1;
      }
    }

    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    public static MembershipReason Disconnected(string Disconnected1)
    {
      return new MembershipReason._Disconnected(Disconnected1);
    }

    [DebuggerNonUserCode]
    public bool IsPartition()
    {
      return this is MembershipReason._Partition;
    }

    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
    public ChangeSet Partition1
    {
      [DebuggerNonUserCode]
      get
      {
        return ((MembershipReason._Partition)this).partition1;
      }
    }

    [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
    public static MembershipReason Partition(ChangeSet Partition1)
    {
      // The ChangeSet is stored by reference as passed. Comparison, equality and hashing later
      // delegate to its own methods.
      return new MembershipReason._Partition(Partition1);
    }

    [SpecialName]
    internal object __DebugDisplay()
    {
      // Used only by the DebuggerDisplay attribute. It formats the whole value with F# sprintf and
      // the format string shown, so the debugger shows the case and its payload.
      return new StringBuilder(ExtraTopLevelOperators.sprintf<FastFunc<MembershipReason, string>>(new PrintfFormat<FastFunc<MembershipReason, string>, Unit, string, string, string>("%+0.8A")).Invoke(this)).ToString();
    }

    [DebuggerNonUserCode]
    public override int GetHashCode()
    {
      // The F# structural comparer passed here reaches only the Partition payload. String payloads
      // are always hashed with string.GetHashCode.
      return this.GetHashCode(LanguagePrimitives.FSharpEqualityComparer());
    }

    public int CompareTo(MembershipReason obj)
    {
      // A null obj makes the instance compare greater, returning 1.
      if ((object)this != null)
      {
        if (obj != null)
        {
          // Tags are worked out the same way as the Tag property, so cases are ordered Joined <
          // Left < Disconnected < Partition before any payload is looked at.
          int thisTag = (this is MembershipReason._Partition) ? 3 : ((!(this is MembershipReason._Disconnected)) ? ((!(this is MembershipReason._Left)) ? 0 : 1) : 2);
          int otherTag = (obj is MembershipReason._Partition) ? 3 : ((!(obj is MembershipReason._Disconnected)) ? ((!(obj is MembershipReason._Left)) ? 0 : 1) : 2);
          if (thisTag == otherTag)
          {
            MembershipReason membershipReason = this;
            if (membershipReason is MembershipReason._Left)
            {
              MembershipReason._Left left = (MembershipReason._Left)this;
              MembershipReason._Left left2 = (MembershipReason._Left)obj;
              // Ordinal comparison is by character code and ignores culture. For example, "B"
              // sorts before "a".
              return string.CompareOrdinal(left.left1, left2.left1);
            }
            if (membershipReason is MembershipReason._Disconnected)
            {
              MembershipReason._Disconnected disconnected = (MembershipReason._Disconnected)this;
              MembershipReason._Disconnected disconnected2 = (MembershipReason._Disconnected)obj;
              return string.CompareOrdinal(disconnected.disconnected1, disconnected2.disconnected1);
            }
            if (membershipReason is MembershipReason._Partition)
            {
              MembershipReason._Partition partition = (MembershipReason._Partition)this;
              MembershipReason._Partition partition2 = (MembershipReason._Partition)obj;
              // This overload has no comparer of its own, so it uses the default F# comparer for
              // the ChangeSet.
              IComparer comparer = LanguagePrimitives.FSharpComparer();
              ChangeSet changeSet = partition.partition1;
              ChangeSet changeSet2 = partition2.partition1;
              return changeSet.CompareTo(changeSet2, comparer);
            }
            MembershipReason._Joined joined = (MembershipReason._Joined)this;
            MembershipReason._Joined joined2 = (MembershipReason._Joined)obj;
            return string.CompareOrdinal(joined.joined1, joined2.joined1);
          }
          // For example, a Left (1) compared with a Partition (3) returns -2. Callers should test
          // only the sign.
          return thisTag - otherTag;
        }
        return 1;
      }
      return -1;
    }

    public int CompareTo(object obj)
    {
      // This is a direct cast, so a non-MembershipReason argument throws InvalidCastException. A
      // null argument goes on to the typed overload and yields 1.
      return this.CompareTo((MembershipReason)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
      // Unlike Equals, this uses a hard cast, so an argument of another type throws instead of
      // comparing unequal.
      MembershipReason membershipReason = (MembershipReason)obj;
      if (this != null)
      {
        if (membershipReason != null)
        {
          int thisTag = (this is MembershipReason._Partition) ? 3 : ((!(this is MembershipReason._Disconnected)) ? ((!(this is MembershipReason._Left)) ? 0 : 1) : 2);
          int otherTag = (membershipReason is MembershipReason._Partition) ? 3 : ((!(membershipReason is MembershipReason._Disconnected)) ? ((!(membershipReason is MembershipReason._Left)) ? 0 : 1) : 2);
          if (thisTag == otherTag)
          {
            MembershipReason membershipReason2 = this;
            if (membershipReason2 is MembershipReason._Left)
            {
              MembershipReason._Left left = (MembershipReason._Left)this;
              MembershipReason._Left left2 = (MembershipReason._Left)membershipReason;
              return string.CompareOrdinal(left.left1, left2.left1);
            }
            if (membershipReason2 is MembershipReason._Disconnected)
            {
              MembershipReason._Disconnected disconnected = (MembershipReason._Disconnected)this;
              MembershipReason._Disconnected disconnected2 = (MembershipReason._Disconnected)membershipReason;
              return string.CompareOrdinal(disconnected.disconnected1, disconnected2.disconnected1);
            }
            if (membershipReason2 is MembershipReason._Partition)
            {
              MembershipReason._Partition partition = (MembershipReason._Partition)this;
              MembershipReason._Partition partition2 = (MembershipReason._Partition)membershipReason;
              ChangeSet changeSet = partition.partition1;
              ChangeSet changeSet2 = partition2.partition1;
              // The supplied comparer is used only here. The string cases above ignore it and
              // always compare ordinally.
              return changeSet.CompareTo(changeSet2, comp);
            }
            MembershipReason._Joined joined = (MembershipReason._Joined)this;
            MembershipReason._Joined joined2 = (MembershipReason._Joined)membershipReason;
            return string.CompareOrdinal(joined.joined1, joined2.joined1);
          }
          return thisTag - otherTag;
        }
        return 1;
      }
      return -1;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      // Each case mixes its payload hash with its tag as C + (payloadHash + ((tag << 6) + (tag >>
      // 2))), where C is the constant shown. This keeps the same payload in different cases from
      // colliding.
      int num = 0;
      MembershipReason membershipReason = this;
      if (!(membershipReason is MembershipReason._Joined))
      {
        if (!(membershipReason is MembershipReason._Left))
        {
          if (!(membershipReason is MembershipReason._Disconnected))
          {
            if (!(membershipReason is MembershipReason._Partition))
            {
              // Reached only by a subclass outside the four cases, which gets hash 0.
              return num;
            }
            MembershipReason._Partition partition = (MembershipReason._Partition)this;
            num = 3;
            // With tag 3 the mixing term is (3 << 6) + (3 >> 2) = 192 + 0 = 192, added to the
            // ChangeSet hash taken with comp.
            return -1640531527 + (partition.partition1.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          }
          MembershipReason._Disconnected disconnected = (MembershipReason._Disconnected)this;
          num = 2;
          int num2 = -1640531527;
          string text = disconnected.disconnected1;
          int num3;
          if (text != null)
          {
            num3 = text.GetHashCode();
          }
          else
          {
            num3 = 0;
          }
          // With tag 2 the term is 128, so Disconnected(null) hashes to -1640531527 + 128 =
          // -1640531399.
          return num2 + (num3 + ((num << 6) + (num >> 2)));
        }
        MembershipReason._Left left = (MembershipReason._Left)this;
        num = 1;
        int num4 = -1640531527;
        string text2 = left.left1;
        int num5;
        if (text2 != null)
        {
          num5 = text2.GetHashCode();
        }
        else
        {
          num5 = 0;
        }
        // With tag 1 the term is 64 + 0 = 64, so Left(null) hashes to -1640531463.
        return num4 + (num5 + ((num << 6) + (num >> 2)));
      }
      MembershipReason._Joined joined = (MembershipReason._Joined)this;
      num = 0;
      int num6 = -1640531527;
      string text3 = joined.joined1;
      int num7;
      if (text3 != null)
      {
        num7 = text3.GetHashCode();
      }
      else
      {
        num7 = 0;
      }
      // With tag 0 the term is 0, so Joined(null) hashes to exactly -1640531527.
      return num6 + (num7 + ((num << 6) + (num >> 2)));
    }

    /// <summary>
    /// Returns false for null, for an obj of another type or for a different case.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      // The as-cast turns an argument of another type into null, so this overload returns false
      // rather than throwing.
      MembershipReason membershipReason = obj as MembershipReason;
      if (this != null)
      {
        if (membershipReason != null)
        {
          int thisTag = (this is MembershipReason._Partition) ? 3 : ((!(this is MembershipReason._Disconnected)) ? ((!(this is MembershipReason._Left)) ? 0 : 1) : 2);
          int otherTag = (membershipReason is MembershipReason._Partition) ? 3 : ((!(membershipReason is MembershipReason._Disconnected)) ? ((!(membershipReason is MembershipReason._Left)) ? 0 : 1) : 2);
          if (thisTag == otherTag)
          {
            MembershipReason membershipReason2 = this;
            if (membershipReason2 is MembershipReason._Left)
            {
              MembershipReason._Left left = (MembershipReason._Left)this;
              MembershipReason._Left left2 = (MembershipReason._Left)membershipReason;
              return string.Equals(left.left1, left2.left1);
            }
            if (membershipReason2 is MembershipReason._Disconnected)
            {
              MembershipReason._Disconnected disconnected = (MembershipReason._Disconnected)this;
              MembershipReason._Disconnected disconnected2 = (MembershipReason._Disconnected)membershipReason;
              return string.Equals(disconnected.disconnected1, disconnected2.disconnected1);
            }
            if (membershipReason2 is MembershipReason._Partition)
            {
              MembershipReason._Partition partition = (MembershipReason._Partition)this;
              MembershipReason._Partition partition2 = (MembershipReason._Partition)membershipReason;
              ChangeSet changeSet = partition.partition1;
              ChangeSet changeSet2 = partition2.partition1;
              // The comparer reaches only the ChangeSet. String payloads use string.Equals, which
              // is ordinal and treats two nulls as equal.
              return changeSet.Equals(changeSet2, comp);
            }
            MembershipReason._Joined joined = (MembershipReason._Joined)this;
            MembershipReason._Joined joined2 = (MembershipReason._Joined)membershipReason;
            return string.Equals(joined.joined1, joined2.joined1);
          }
          return false;
        }
        return false;
      }
      return false;
    }

    public bool Equals(MembershipReason obj)
    {
      if ((object)this != null)
      {
        if (obj != null)
        {
          int thisTag = (this is MembershipReason._Partition) ? 3 : ((!(this is MembershipReason._Disconnected)) ? ((!(this is MembershipReason._Left)) ? 0 : 1) : 2);
          int otherTag = (obj is MembershipReason._Partition) ? 3 : ((!(obj is MembershipReason._Disconnected)) ? ((!(obj is MembershipReason._Left)) ? 0 : 1) : 2);
          if (thisTag == otherTag)
          {
            MembershipReason membershipReason = this;
            if (membershipReason is MembershipReason._Left)
            {
              MembershipReason._Left left = (MembershipReason._Left)this;
              MembershipReason._Left left2 = (MembershipReason._Left)obj;
              return string.Equals(left.left1, left2.left1);
            }
            if (membershipReason is MembershipReason._Disconnected)
            {
              MembershipReason._Disconnected disconnected = (MembershipReason._Disconnected)this;
              MembershipReason._Disconnected disconnected2 = (MembershipReason._Disconnected)obj;
              return string.Equals(disconnected.disconnected1, disconnected2.disconnected1);
            }
            if (membershipReason is MembershipReason._Partition)
            {
              MembershipReason._Partition partition = (MembershipReason._Partition)this;
              MembershipReason._Partition partition2 = (MembershipReason._Partition)obj;
              // This overload calls ChangeSet's single-argument Equals, not the comparer-taking
              // one used by Equals(object, IEqualityComparer).
              return partition.partition1.Equals(partition2.partition1);
            }
            MembershipReason._Joined joined = (MembershipReason._Joined)this;
            MembershipReason._Joined joined2 = (MembershipReason._Joined)obj;
            return string.Equals(joined.joined1, joined2.joined1);
          }
          return false;
        }
        return false;
      }
      return false;
    }

    public sealed override bool Equals(object obj)
    {
      // The type test means any object that is not a MembershipReason returns false before the
      // unbox could fail.
      if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<MembershipReason>(obj))
      {
        return false;
      }
      return this.Equals(LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<MembershipReason>(obj));
    }

    /// <summary>
    /// Case class for tag 0. Its string payload is readonly and is set once by the constructor.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(MembershipReason.JoinedDebugView))]
    [DebuggerDisplay("{__DebugDisplay()}")]
    public class _Joined : MembershipReason
    {
      /// <summary>
      /// This field is read directly by CompareTo, Equals and GetHashCode, so they never go through
      /// the casting Joined1 property.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public readonly string joined1;

      [DebuggerNonUserCode]
      public _Joined(string joined1)
      {
        this.joined1 = joined1;
      }
    }

    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(MembershipReason.LeftDebugView))]
    [DebuggerDisplay("{__DebugDisplay()}")]
    public class _Left : MembershipReason
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public readonly string left1;

      [DebuggerNonUserCode]
      public _Left(string left1)
      {
        this.left1 = left1;
      }
    }

    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(MembershipReason.DisconnectedDebugView))]
    [DebuggerDisplay("{__DebugDisplay()}")]
    public class _Disconnected : MembershipReason
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public readonly string disconnected1;

      [DebuggerNonUserCode]
      public _Disconnected(string disconnected1)
      {
        this.disconnected1 = disconnected1;
      }
    }

    /// <summary>
    /// Case class for tag 3. It is the only case whose comparison, equality and hashing delegate to
    /// another type.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(MembershipReason.PartitionDebugView))]
    [DebuggerDisplay("{__DebugDisplay()}")]
    public class _Partition : MembershipReason
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public readonly ChangeSet partition1;

      [DebuggerNonUserCode]
      public _Partition(ChangeSet partition1)
      {
        this.partition1 = partition1;
      }
    }

    /// <summary>
    /// The DebuggerTypeProxy on _Joined points here, so the debugger shows the payload under the
    /// name Joined1 instead of the hidden field. The other three DebugView classes do the same for
    /// their cases.
    /// </summary>
    [SpecialName]
    internal class JoinedDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private MembershipReason._Joined _obj;

      [DebuggerNonUserCode]
      public JoinedDebugView(MembershipReason._Joined obj)
      {
        this._obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      public string Joined1
      {
        [DebuggerNonUserCode]
        get
        {
          return this._obj.joined1;
        }
      }
    }

    [SpecialName]
    internal class LeftDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private MembershipReason._Left _obj;

      [DebuggerNonUserCode]
      public LeftDebugView(MembershipReason._Left obj)
      {
        this._obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      public string Left1
      {
        [DebuggerNonUserCode]
        get
        {
          return this._obj.left1;
        }
      }
    }

    [SpecialName]
    internal class DisconnectedDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private MembershipReason._Disconnected _obj;

      [DebuggerNonUserCode]
      public DisconnectedDebugView(MembershipReason._Disconnected obj)
      {
        this._obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      public string Disconnected1
      {
        [DebuggerNonUserCode]
        get
        {
          return this._obj.disconnected1;
        }
      }
    }

    [SpecialName]
    internal class PartitionDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private MembershipReason._Partition _obj;

      [DebuggerNonUserCode]
      public PartitionDebugView(MembershipReason._Partition obj)
      {
        this._obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
      public ChangeSet Partition1
      {
        [DebuggerNonUserCode]
        get
        {
          return this._obj.partition1;
        }
      }
    }
  }
  
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed partial class TransitionMessage : IStructuralComparable, IComparable, IStructuralEquatable
  {
    /// <summary>
    /// The group name is the primary sort key in CompareTo and is mixed last in GetHashCode.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string GroupName;
    
    /// <summary>
    /// The GroupId is the secondary sort key and is used only when the group names are ordinally
    /// equal.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal GroupId Origin;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Group
    {
      get
      {
        return this.GroupName;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public GroupId Gid
    {
      get
      {
        return this.Origin;
      }
    }

    /// <summary>
    /// Both values are stored without checks. A null group hashes as 0 and sorts before any name
    /// under ordinal comparison.
    /// </summary>
    public TransitionMessage(string group, GroupId gid)
    {
      this.GroupName = group;
      this.Origin = gid;
    }

    [DebuggerNonUserCode]
    public override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.FSharpEqualityComparer());
    }

    public int CompareTo(TransitionMessage obj)
    {
      // obj must be non-null, because its GroupName is read directly and a null argument throws
      // NullReferenceException.
      IComparer comparer = LanguagePrimitives.FSharpComparer();
      int num2;
      // num and num2 hold the same ordinal result, and any nonzero result is returned as it is.
      // For example, "alpha" against "beta" returns a negative value without looking at Origin.
      int num = num2 = string.CompareOrdinal(this.GroupName, obj.GroupName);
      if (num2 < 0)
      {
        return num;
      }
      if (num > 0)
      {
        return num;
      }
      // The default F# comparer is fetched again here. Only GroupId uses it, because names are
      // always compared ordinally.
      comparer = LanguagePrimitives.FSharpComparer();
      GroupId groupId = this.Origin;
      GroupId value = obj.Origin;
      return groupId.CompareTo(value, comparer);
    }

    public int CompareTo(object obj)
    {
      return this.CompareTo((TransitionMessage)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
      // This is a hard cast, so a non-TransitionMessage argument throws. The supplied comparer is
      // passed only to GroupId.CompareTo.
      TransitionMessage transitionMessage = (TransitionMessage)obj;
      int num2;
      int num = num2 = string.CompareOrdinal(this.GroupName, transitionMessage.GroupName);
      if (num2 < 0)
      {
        return num;
      }
      if (num > 0)
      {
        return num;
      }
      GroupId groupId = this.Origin;
      GroupId value = transitionMessage.Origin;
      return groupId.CompareTo(value, comp);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      int num = 0;
      // First step: num becomes C + originHash, because (0 << 6) + (0 >> 2) is 0. That result is
      // then shifted and mixed into the name hash on the return line.
      num = -1640531527 + (this.Origin.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      int num2 = -1640531527;
      string text = this.GroupName;
      int num3;
      if (text != null)
      {
        num3 = text.GetHashCode();
      }
      else
      {
        num3 = 0;
      }
      // Final step: C + (nameHash + ((num << 6) + (num >> 2))). Here a null name contributes 0,
      // and num carries the Origin hash from the first step.
      return num2 + (num3 + ((num << 6) + (num >> 2)));
    }
  }
}
