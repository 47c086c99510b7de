/*
 * Defines the immutable message and group records used by the Spread messaging layer, plus two
 * enums for service flags and message kinds. Each of RegularInbound, RegularOutbound, ChangeSet
 * and GroupId stores its constructor arguments in readonly internal fields and exposes them
 * through read-only properties. These four types implement F#-style structural equality, ordering
 * and hashing by walking their fields in a fixed order, using either a supplied comparer or the
 * default F# comparer. RegularInbound's ordering is split: CompareTo handles the sender, and the
 * shared static CompareAfterSender finishes the remaining fields. TransitionMessage only
 * contributes equality here, comparing GroupName and then Origin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using HashCompare = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

public static partial class Spread
{
    public sealed partial class TransitionMessage: Microsoft.FSharp.Core.IStructuralEquatable, IComparable, Microsoft.FSharp.Core.IStructuralComparable
    {
        /// <summary>
        /// False when obj is not a TransitionMessage. GroupName is checked first, so Origin is compared
        /// only when the tags match.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The as cast yields null both for a null obj and for another type, so both cases fail
            // the check below.
            TransitionMessage c = obj as TransitionMessage;
            if (c == null)
                return false;
            // The static String.Equals compares ordinally and treats two null names as equal, so
            // Origin is still compared when both GroupName values are null.
            if (String.Equals(this.GroupName, c.GroupName))
                return this.Origin.Equals(c.Origin, comp);
            else
                return false;
        }

        /// <summary>
        /// obj must not be null, because its GroupName is read directly. Origin is compared with
        /// its own Equals, without a comparer.
        /// </summary>
        public bool Equals(TransitionMessage obj)
        {
            if (String.Equals(this.GroupName, obj.GroupName))
                return this.Origin.Equals(obj.Origin);
            else
                return false;
        }

        /// <summary>
        /// The type test runs first, so a null or foreign obj returns false instead of reaching the
        /// typed overload, which would dereference it.
        /// </summary>
        public sealed override bool Equals(object obj) {
            return
                obj is TransitionMessage
                && this.Equals(((TransitionMessage)obj));
        }
    }

    /// <summary>
    /// A received message: its sender, target groups, type code, payload and an endian flag. The
    /// constructor stores the caller's references for groups and data, so changing those objects
    /// later changes what Groups and Data return, and also changes equality and hash results.
    /// </summary>
    [Serializable]
    public sealed class RegularInbound: Microsoft.FSharp.Core.IStructuralEquatable, IComparable, Microsoft.FSharp.Core.IStructuralComparable
    {
        public string Sender
        {
            get {
                return this.SenderName;
            }
        }

        internal readonly string SenderName;

        public IEnumerable<string> Groups
        {
            get {
                return this.GroupList;
            }
        }

        internal readonly IEnumerable<string> GroupList;

        public ushort MessageType
        {
            get {
                return this.TypeCode;
            }
        }

        internal readonly ushort TypeCode;

        public byte[] Data
        {
            get {
                return this.Payload;
            }
        }

        internal readonly byte[] Payload;

        public bool SameEndian
        {
            get {
                return this.EndianMatch;
            }
        }

        /// <summary>
        /// EndianMatch is the last key in ordering, and bool.CompareTo sorts false before true.
        /// </summary>
        internal readonly bool EndianMatch;

        public RegularInbound(string sender, IEnumerable<string> groups, ushort messageType, byte[] data, bool sameEndian)
        {
            this.SenderName = sender;
            this.GroupList = groups;
            this.TypeCode = messageType;
            this.Payload = data;
            this.EndianMatch = sameEndian;
        }

        /// <summary>
        /// Senders are ordered with ordinal comparison, which is culture-independent. A negative
        /// result returns at once, and every other result, zero or positive, is passed on to CompareAfterSender.
        /// </summary>
        public int CompareTo(RegularInbound obj)
        {
            int num;
            // An ordinal comparison orders by character code. For example, "B" sorts before "a",
            // because 'B' (66) is lower than 'a' (97).
            num = string.CompareOrdinal(this.SenderName, obj.SenderName);
            int x;
            if (num < 0)
                x = num;
            else
                x = Spread.CompareAfterSender(this, obj, num, null);
            return x;
        }

        public int CompareTo(object obj)
        {
            // obj must be a RegularInbound. Another type throws InvalidCastException, and null
            // throws once SenderName is read.
            return this.CompareTo((RegularInbound)obj);
        }

        /// <summary>
        /// Same shape as CompareTo(RegularInbound), but the supplied comparer goes to CompareAfterSender.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            RegularInbound b = (RegularInbound)obj;
            int num = string.CompareOrdinal(this.SenderName, b.SenderName);
            int x;
            if (num < 0)
                x = num;
            else
                x = Spread.CompareAfterSender(comp, this, b, num, null);
            return x;
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            // Fields are folded into the hash in reverse declaration order, so the sender is mixed
            // in last. At each step, the previous value is shifted left by 6 and arithmetically
            // right by 2, the field hash is added, and then the constant is added. Overflow wraps
            // in the default unchecked context. Because num starts at 0, the first step gives just
            // the constant plus the EndianMatch term (1 or 0).
            num = -1640531527 + ((this.EndianMatch ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, this.Payload) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<ushort>(comp, this.TypeCode) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<IEnumerable<string>>(comp, this.GroupList) + ((num << 6) + (num >> 2)));
            string s = this.SenderName;
            // A null sender contributes 0. A non-null sender uses string.GetHashCode directly and
            // ignores comp.
            num = -1640531527 + (((object)s == null ? 0 : s.GetHashCode()) + ((num << 6) + (num >> 2)));
            return num;
        }

        [DebuggerNonUserCode]
        public override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.FSharpEqualityComparer());
        }

        /// <summary>
        /// False when obj is of another type. Fields are checked in declaration order and the
        /// first mismatch returns false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Unlike the typed overload, this one accepts null and foreign objects and returns
            // false for them.
            RegularInbound c = obj as RegularInbound;
            if (c == null)
                return false;
            if (!String.Equals(this.SenderName, c.SenderName))
                return false;
            // Groups and payload go through F#'s generic equality under comp, which compares byte
            // arrays element by element rather than by reference.
            if (!HashCompare.GenericEqualityWithComparerIntrinsic<IEnumerable<string>>(comp, this.GroupList, c.GroupList))
                return false;
            if (this.TypeCode != c.TypeCode)
                return false;
            if (!HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, this.Payload, c.Payload))
                return false;
            return this.EndianMatch == c.EndianMatch;
        }

        public bool Equals(RegularInbound obj)
        {
            if (!String.Equals(this.SenderName, obj.SenderName))
                return false;
            // Same field order as the comparer overload, but with F#'s default generic equality.
            // obj must not be null.
            if (!HashCompare.GenericEqualityIntrinsic<IEnumerable<string>>(this.GroupList, obj.GroupList))
                return false;
            if (this.TypeCode != obj.TypeCode)
                return false;
            if (!HashCompare.GenericEqualityIntrinsic<byte[]>(this.Payload, obj.Payload))
                return false;
            return this.EndianMatch == obj.EndianMatch;
        }

        public sealed override bool Equals(object obj) {
            return
                obj is RegularInbound
                && this.Equals(((RegularInbound)obj));
        }
    }

    /// <summary>
    /// The rest of RegularInbound.CompareTo once the senders are compared: a positive result
    /// stands, a tie goes on through the fields in declaration order.
    /// </summary>
    internal static int CompareAfterSender(RegularInbound a, RegularInbound b, int num, Unit unitVar)
    {
        // Supplies the default F# comparer, so the typed CompareTo and the comparer overload order
        // records the same way.
        return Spread.CompareAfterSender(LanguagePrimitives.FSharpComparer(), a, b, num, unitVar);
    }

    internal static int CompareAfterSender(IComparer comp, RegularInbound a, RegularInbound b, int num, Unit unitVar)
    {
        // num carries the ordinal sender comparison. The shown callers only pass zero or positive
        // values, so a positive value is returned as is and zero falls through to the later
        // fields.
        if (num > 0)
            return num;
        num = HashCompare.GenericComparisonWithComparerIntrinsic<IEnumerable<string>>(comp, a.GroupList, b.GroupList);
        if (num != 0)
            return num;
        // Only the sign of this result matters. Type codes are compared numerically.
        num = a.TypeCode.CompareTo(b.TypeCode);
        if (num != 0)
            return num;
        num = HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(comp, a.Payload, b.Payload);
        if (num != 0)
            return num;
        return a.EndianMatch.CompareTo(b.EndianMatch);
    }

    /// <summary>
    /// An outgoing message: target group names, service flags, type code and payload, with no
    /// sender. The arrays are kept by reference, as in RegularInbound.
    /// </summary>
    [Serializable]
    public sealed class RegularOutbound: Microsoft.FSharp.Core.IStructuralEquatable, IComparable, Microsoft.FSharp.Core.IStructuralComparable
    {
        public string[] Groups
        {
            get {
                return this.GroupNames;
            }
        }

        internal readonly string[] GroupNames;

        public MessageFlags ServiceType
        {
            get {
                return this.ServiceFlags;
            }
        }

        internal readonly MessageFlags ServiceFlags;

        public ushort MessageType
        {
            get {
                return this.TypeCode;
            }
        }

        internal readonly ushort TypeCode;

        public byte[] Data
        {
            get {
                return this.Payload;
            }
        }

        internal readonly byte[] Payload;

        public RegularOutbound(string[] groups, MessageFlags serviceType, ushort messageType, byte[] data)
        {
            this.GroupNames = groups;
            this.ServiceFlags = serviceType;
            this.TypeCode = messageType;
            this.Payload = data;
        }

        public int CompareTo(RegularOutbound obj)
        {
            // The ordering keys are the group array, then the flags, then the type code, then the
            // payload. The group arrays are compared by the default F# comparer.
            int num = HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(LanguagePrimitives.FSharpComparer(), this.GroupNames, obj.GroupNames);
            int num1;
            if (num < 0)
                num1 = num;
            else if (num > 0)
            {
                num1 = num;
            }
            else
            {
                // Flags are compared by their numeric value. For example, Reliable (2) against
                // Fifo (4) gives -1, which is returned without looking at the type codes.
                num = this.ServiceFlags < obj.ServiceFlags ? -1 : (this.ServiceFlags > obj.ServiceFlags ? 1 : 0);
                // This nested conditional keeps a nonzero flag result. Only when the flags tie
                // does it fall back to the three-way type code comparison.
                num1 = num >= 0 ? (num <= 0 ? (this.TypeCode < obj.TypeCode ? -1 : (this.TypeCode > obj.TypeCode ? 1 : 0)) : num) : num;
            }
            // The payload is compared only when groups, flags and type code all tie.
            return num1 != 0 ? num1 : HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(LanguagePrimitives.FSharpComparer(), this.Payload, obj.Payload);
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((RegularOutbound)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            RegularOutbound b = (RegularOutbound)obj;
            // The same order as CompareTo(RegularOutbound), but every generic comparison uses
            // comp.
            int num = HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, this.GroupNames, b.GroupNames);
            int num1;
            if (num < 0)
                num1 = num;
            else if (num > 0)
            {
                num1 = num;
            }
            else
            {
                num = this.ServiceFlags < b.ServiceFlags ? -1 : (this.ServiceFlags > b.ServiceFlags ? 1 : 0);
                num1 = num >= 0 ? (num <= 0 ? (this.TypeCode < b.TypeCode ? -1 : (this.TypeCode > b.TypeCode ? 1 : 0)) : num) : num;
            }
            return num1 != 0 ? num1 : HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(comp, this.Payload, b.Payload);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            // The fold runs in reverse declaration order, so the payload goes in first and the
            // group array goes in last.
            num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, this.Payload) + ((num << 6) + (num >> 2)));
            // The type code and flags are boxed into comp.GetHashCode, so comp decides their hash.
            num = -1640531527 + (comp.GetHashCode(this.TypeCode) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (comp.GetHashCode(this.ServiceFlags) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, this.GroupNames) + ((num << 6) + (num >> 2)));
            return num;
        }

        [DebuggerNonUserCode]
        public override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.FSharpEqualityComparer());
        }

        /// <summary>
        /// False when obj is of another type. The group array is checked first.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            RegularOutbound c = obj as RegularOutbound;
            if (c == null)
                return false;
            // The group arrays are checked first and the payload last, so a difference in groups
            // avoids the payload comparison.
            if (!HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, this.GroupNames, c.GroupNames))
                return false;
            if (this.ServiceFlags != c.ServiceFlags)
                return false;
            if (this.TypeCode != c.TypeCode)
                return false;
            return HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, this.Payload, c.Payload);
        }

        public bool Equals(RegularOutbound obj)
        {
            // F#'s default generic equality compares the group array and payload element by
            // element. obj must not be null.
            if (!HashCompare.GenericEqualityIntrinsic<string[]>(this.GroupNames, obj.GroupNames))
                return false;
            if (this.ServiceFlags != obj.ServiceFlags)
                return false;
            if (this.TypeCode != obj.TypeCode)
                return false;
            return HashCompare.GenericEqualityIntrinsic<byte[]>(this.Payload, obj.Payload);
        }

        public sealed override bool Equals(object obj) {
            return
                obj is RegularOutbound
                && this.Equals(((RegularOutbound)obj));
        }
    }

    /// <summary>
    /// A membership snapshot: the group's GroupId, the local member's index and a jagged table of
    /// member names. The constructor does not check that the index is in range or that the table is
    /// non-empty.
    /// </summary>
    [Serializable]
    public sealed class ChangeSet: Microsoft.FSharp.Core.IStructuralEquatable, IComparable, Microsoft.FSharp.Core.IStructuralComparable
    {
        internal readonly GroupId GroupKey;
        internal readonly int LocalIndex;
        /// <summary>
        /// MemberTable is a jagged array, so each inner array can have a different length.
        /// </summary>
        internal readonly string[][] MemberTable;

        public GroupId Gid
        {
            get {
                return this.GroupKey;
            }
        }

        public int IndexOfLocalGroup
        {
            get {
                return this.LocalIndex;
            }
        }

        public string[][] GroupMembers
        {
            get {
                return this.MemberTable;
            }
        }

        public ChangeSet(GroupId gid, int indexOfLocalGroup, string[][] groupMembers)
        {
            this.GroupKey = gid;
            this.LocalIndex = indexOfLocalGroup;
            this.MemberTable = groupMembers;
        }

        public int CompareTo(ChangeSet obj)
        {
            int num;
            IComparer comp = LanguagePrimitives.FSharpComparer();
            // Gid is ordered first through GroupId.CompareTo with the F# comparer. A null Gid on
            // this side throws.
            num = this.Gid.CompareTo(obj.Gid, comp);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            else {
                // The local index is compared only when the GroupIds are equal.
                num = comp.Compare(this.IndexOfLocalGroup, obj.IndexOfLocalGroup);
            }
            // The jagged member tables decide only when both the GroupId and the index tie. They
            // are compared with a fresh default F# comparer.
            return num < 0 ? num : (num > 0 ? num : LanguagePrimitives.FSharpComparer().Compare(this.GroupMembers, obj.GroupMembers));
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((ChangeSet)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            ChangeSet b = (ChangeSet)obj;
            int num;
            num = this.Gid.CompareTo(b.Gid, comp);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            else {
                num = comp.Compare(this.IndexOfLocalGroup, b.IndexOfLocalGroup);
            }
            // Same order as the typed overload, but comp is used for the index and the member
            // table as well.
            return num < 0 ? num : (num > 0 ? num : comp.Compare(this.GroupMembers, b.GroupMembers));
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            // The member table goes in first and Gid last, which reverses the order used by
            // equality and comparison.
            num = -1640531527 + (comp.GetHashCode(this.GroupMembers) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (comp.GetHashCode(this.IndexOfLocalGroup) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (comp.GetHashCode(this.Gid) + ((num << 6) + (num >> 2)));
            return num;
        }

        [DebuggerNonUserCode]
        public override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.FSharpEqualityComparer());
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            ChangeSet c = obj as ChangeSet;
            if (c == null)
                return false;
            if (!this.Gid.Equals(c.Gid, comp))
                return false;
            if (this.IndexOfLocalGroup != c.IndexOfLocalGroup)
                return false;
            // comp decides how the two jagged tables match. This is reached only after the GroupId
            // and index are equal.
            return comp.Equals(this.GroupMembers, c.GroupMembers);
        }

        public bool Equals(ChangeSet obj)
        {
            if (!this.Gid.Equals(obj.Gid))
                return false;
            if (this.IndexOfLocalGroup != obj.IndexOfLocalGroup)
                return false;
            // F# generic equality compares the jagged tables one inner array at a time. obj must
            // not be null.
            return HashCompare.GenericEqualityIntrinsic<string[][]>(this.GroupMembers, obj.GroupMembers);
        }

        public sealed override bool Equals(object obj) {
            return
                obj is ChangeSet
                && this.Equals(((ChangeSet)obj));
        }
    }

    /// <summary>
    /// Identifies a group by process id, timestamp and index, all plain ints. Records are ordered
    /// by process id first and index last.
    /// </summary>
    [Serializable]
    public sealed class GroupId: Microsoft.FSharp.Core.IStructuralEquatable, IComparable, Microsoft.FSharp.Core.IStructuralComparable
    {
        internal readonly int ProcessNo;
        internal readonly int Epoch;
        internal readonly int Sequence;

        public int ProcessId
        {
            get {
                return this.ProcessNo;
            }
        }

        public int Timestamp
        {
            get {
                return this.Epoch;
            }
        }

        public int Index
        {
            get {
                return this.Sequence;
            }
        }

        public GroupId(int processId, int timestamp, int index)
        {
            this.ProcessNo = processId;
            this.Epoch = timestamp;
            this.Sequence = index;
        }

        public int CompareTo(GroupId obj)
        {
            int num;
            IComparer comp = LanguagePrimitives.FSharpComparer();
            // The process id decides first, then the timestamp, then the index. For example, (1,
            // 9, 9) sorts before (2, 0, 0).
            num = comp.Compare(this.ProcessId, obj.ProcessId);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            else {
                num = comp.Compare(this.Timestamp, obj.Timestamp);
            }
            return num < 0 ? num : (num > 0 ? num : LanguagePrimitives.FSharpComparer().Compare(this.Index, obj.Index));
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((GroupId)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            GroupId b = (GroupId)obj;
            int num;
            // comp is not consulted here. Plain int.CompareTo gives the same order as the typed
            // overload.
            num = this.ProcessId.CompareTo(b.ProcessId);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            else {
                num = this.Timestamp.CompareTo(b.Timestamp);
            }
            return num < 0 ? num : (num > 0 ? num : this.Index.CompareTo(b.Index));
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            // The index goes in first and the process id last, the reverse of the comparison
            // order.
            num = -1640531527 + (comp.GetHashCode(this.Index) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (comp.GetHashCode(this.Timestamp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (comp.GetHashCode(this.ProcessId) + ((num << 6) + (num >> 2)));
            return num;
        }

        [DebuggerNonUserCode]
        public override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.FSharpEqualityComparer());
        }

        /// <summary>
        /// False when obj is not a GroupId. The comparer is not used because all fields are ints.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            GroupId c = obj as GroupId;
            if (c == null)
                return false;
            if (this.ProcessId != c.ProcessId)
                return false;
            if (this.Timestamp != c.Timestamp)
                return false;
            // The fields are compared in the same order as CompareTo, and the first mismatch
            // returns false.
            return this.Index == c.Index;
        }

        public bool Equals(GroupId obj)
        {
            if (this.ProcessId != obj.ProcessId)
                return false;
            if (this.Timestamp != obj.Timestamp)
                return false;
            return this.Index == obj.Index;
        }

        public sealed override bool Equals(object obj) {
            return
                obj is GroupId
                && this.Equals(((GroupId)obj));
        }
    }

    /// <summary>
    /// Bit flags: the low six bits are service levels, and the higher bits mark membership causes
    /// and control messages.
    /// </summary>
    [Flags()]
    [Serializable()]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public enum MessageFlags
    {
        /// <summary>
        /// The zero value, so a default-initialized MessageFlags is None.
        /// </summary>
        None = 0,
        Unreliable = 1,
        Reliable = 2,
        Fifo = 4,
        Causal = 8,
        Agreed = 16,
        Safe = 32,
        /// <summary>
        /// The union of the six service bits: 1+2+4+8+16+32 = 63.
        /// </summary>
        Regular = 63,
        /// <summary>
        /// Sets bits 8 through 23 (16777215 minus 255). This covers every membership and control
        /// flag below, but not SelfDiscard (64).
        /// </summary>
        NotRegular = 16776960,
        /// <summary>
        /// Bit 6 lies outside both Regular and NotRegular, so testing for either group never
        /// matches it.
        /// </summary>
        SelfDiscard = 64,
        RegMembership = 4096,
        Transition = 8192,
        CausedByJoin = 256,
        CausedByLeave = 512,
        CausedByDisconnect = 1024,
        CausedByNetwork = 2048,
        /// <summary>
        /// The union of the four cause bits with RegMembership and Transition:
        /// 256+512+1024+2048+4096+8192 = 16128.
        /// </summary>
        Membership = 16128,
        Join = 65536,
        Leave = 131072,
        Kill = 262144,
        Groups = 524288,
        Reject = 1048576,
    }

    /// <summary>
    /// The message type codes that the providers and consumers exchange.
    /// </summary>
    [Serializable()]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public enum MessageKind
    {
        /// <summary>
        /// LeaderInfo is 0, so it is the value of a default-initialized MessageKind.
        /// </summary>
        LeaderInfo = 0,
        ValueUpdate = 1,
        AddSubscriber = 2,
        RemoveSubscriber = 3,
    }
}
