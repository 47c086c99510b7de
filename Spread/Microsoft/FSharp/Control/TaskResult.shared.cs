/*
 * Models a three-way outcome (a successful value of type T, an Exception, or a cancellation
 * carrying a string) as an abstract base class with one nested subclass per case. The case of a
 * value is its runtime subclass. Tag maps that subclass to 0, 1 or 2, and the comparison and
 * equality methods use those numbers. Static factories build each case, and the Is… methods and
 * payload getters read it back. Equality, comparison and hashing first match the cases, then
 * compare or hash the payloads through FSharp.Core's generic helpers. Nested debug-view classes
 * show each payload in the debugger.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Microsoft.FSharp.Control
{
    /// <summary>
    /// Each case is a nested subclass, so a value never changes case after construction. The
    /// structural interfaces let FSharp.Core's generic equality, hashing and comparison treat
    /// instances by content rather than by reference.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
    internal abstract class TaskResult<T> : Microsoft.FSharp.Core.IStructuralEquatable, IComparable, Microsoft.FSharp.Core.IStructuralComparable
    {
        /// <summary>
        /// The three tag constants set the order between cases, Ok (0) &lt; Exn (1) &lt; Cancelled
        /// (2). The CompareTo methods subtract one tag from another, so changing these numbers
        /// changes sort order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal const int tag_TaskOk = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal const int tag_TaskExn = 1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal const int tag_TaskCancelled = 2;

        /// <summary>
        /// The tag is worked out by type tests, not stored. Cancelled and Exn are tested
        /// explicitly, and any other subclass falls through to tag 0, the Ok tag.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                TaskResult<T> self = this;

                if (self is TaskResult<T>._TaskCancelled)
                {
                    return TaskResult<T>.tag_TaskCancelled;
                }

                if (self is TaskResult<T>._TaskExn)
                {
                    return TaskResult<T>.tag_TaskExn;
                }

                return TaskResult<T>.tag_TaskOk;
            }
        }
        /// <summary>
        /// private protected lets only derived types in this assembly call the constructor, so
        /// outside code goes through the static factories.
        /// </summary>
        [DebuggerNonUserCode]
        private protected TaskResult() { }

        [DebuggerNonUserCode]
        internal bool IsTaskOk()
        {
            return this is TaskResult<T>._TaskOk;
        }

        /// <summary>
        /// The payload getters cast this to the matching case type, so reading TaskOk1 on an Exn or
        /// Cancelled value throws InvalidCastException. Check IsTaskOk() or Tag first.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        internal T TaskOk1
        {
            [DebuggerNonUserCode]
            get
            {
                return ((TaskResult<T>._TaskOk)this).taskOk1;
            }
        }
        /// <summary>
        /// Each factory wraps its argument unchanged in a new case instance; null payloads are
        /// accepted as given.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        internal static TaskResult<T> TaskOk(T TaskOk1)
        {
            return new TaskResult<T>._TaskOk(TaskOk1);
        }
        [DebuggerNonUserCode]
        internal bool IsTaskExn()
        {
            return this is TaskResult<T>._TaskExn;
        }
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        internal Exception TaskExn1
        {
            [DebuggerNonUserCode]
            get
            {
                return ((TaskResult<T>._TaskExn)this).taskExn1;
            }
        }
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        internal static TaskResult<T> TaskExn(Exception TaskExn1)
        {
            return new TaskResult<T>._TaskExn(TaskExn1);
        }
        [DebuggerNonUserCode]
        internal bool IsTaskCancelled()
        {
            return this is TaskResult<T>._TaskCancelled;
        }
        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        [DebuggerNonUserCode]
        internal string TaskCancelled1
        {
            [DebuggerNonUserCode]
            get
            {
                return ((TaskResult<T>._TaskCancelled)this).taskCancelled1;
            }
        }
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        internal static TaskResult<T> TaskCancelled(string TaskCancelled1)
        {
            return new TaskResult<T>._TaskCancelled(TaskCancelled1);
        }
        /// <summary>
        /// Hashes with FSharp.Core's default equality comparer, the same path
        /// GetHashCode(IEqualityComparer) takes, so equal values hash alike under F# structural
        /// equality.
        /// </summary>
        [DebuggerNonUserCode]
        public override int GetHashCode()
        {
            IEqualityComparer fSharpEqualityComparer = LanguagePrimitives.FSharpEqualityComparer();
            return this.GetHashCode(fSharpEqualityComparer);
        }
        /// <summary>
        /// Orders two values by case tag first, then by payload. For the same case it compares Ok
        /// payloads with the F# generic comparer, Exn payloads likewise, and Cancelled strings
        /// ordinally.
        /// </summary>
        internal int CompareTo(TaskResult<T> obj)
        {
            if (this == null)
            {
                return -1;
            }

            // A null argument sorts before any instance, so the result is 1.
            if (obj == null)
            {
                return 1;
            }

            int thisTag = this.Tag;
            int otherTag = obj.Tag;
            // Payloads are compared only when both sides are the same case; otherwise control
            // falls to the tag subtraction at the end.
            if (thisTag == otherTag)
            {
                TaskResult<T> self = this;
                TaskResult<T>._TaskOk _TaskOk;
                if (self is TaskResult<T>._TaskOk)
                {
                    _TaskOk = (TaskResult<T>._TaskOk)this;
                    TaskResult<T>._TaskOk _TaskOk2 = (TaskResult<T>._TaskOk)obj;
                    IComparer fSharpComparer = LanguagePrimitives.FSharpComparer();
                    T thisValue = _TaskOk.taskOk1;
                    T taskOk = _TaskOk2.taskOk1;
                    // The F# comparer compares payloads structurally, so for example Ok 1 against
                    // Ok 2 gives a negative result.
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<T>(fSharpComparer, thisValue, taskOk);
                }

                TaskResult<T>._TaskExn _TaskExn = self as TaskResult<T>._TaskExn;
                if (_TaskExn != null)
                {
                    TaskResult<T>._TaskExn _TaskExn2 = (TaskResult<T>._TaskExn)this;
                    TaskResult<T>._TaskExn _TaskExn3 = (TaskResult<T>._TaskExn)obj;
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Exception>(LanguagePrimitives.FSharpComparer(), _TaskExn2.taskExn1, _TaskExn3.taskExn1);
                }

                TaskResult<T>._TaskCancelled _TaskCancelled = self as TaskResult<T>._TaskCancelled;
                if (_TaskCancelled != null)
                {
                    TaskResult<T>._TaskCancelled _TaskCancelled2 = (TaskResult<T>._TaskCancelled)this;
                    TaskResult<T>._TaskCancelled _TaskCancelled3 = (TaskResult<T>._TaskCancelled)obj;
                    LanguagePrimitives.FSharpComparer();
                    // Cancellation messages compare ordinally, by UTF-16 code units, with no
                    // culture rules. A null string sorts before any non-null one.
                    return string.CompareOrdinal(_TaskCancelled2.taskCancelled1, _TaskCancelled3.taskCancelled1);
                }
            }

            // Different cases order by tag difference. For example, Ok against Cancelled returns 0
            // - 2 = -2, and Cancelled against Exn returns 2 - 1 = 1.
            return thisTag - otherTag;
        }

        /// <summary>
        /// The cast throws InvalidCastException if obj is some other type. A null obj casts to null
        /// and so compares as 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((TaskResult<T>)obj);
        }

        /// <summary>
        /// Same ordering as CompareTo(TaskResult&lt;T&gt;), except that the caller's comparer is
        /// used for Ok and Exn payloads. This lets an outer structural comparison pass its own
        /// comparer down.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            TaskResult<T> other = (TaskResult<T>)obj;

            if (this != null)
            {
                if (other != null)
                {
                    int thisTag;
                    if (this is TaskResult<T>._TaskCancelled)
                    {
                        thisTag = TaskResult<T>.tag_TaskCancelled;
                    }
                    else if (this is TaskResult<T>._TaskExn)
                    {
                        thisTag = TaskResult<T>.tag_TaskExn;
                    }
                    else
                    {
                        thisTag = TaskResult<T>.tag_TaskOk;
                    }

                    int otherTag;
                    if (other is TaskResult<T>._TaskCancelled)
                    {
                        otherTag = TaskResult<T>.tag_TaskCancelled;
                    }
                    else if (other is TaskResult<T>._TaskExn)
                    {
                        otherTag = TaskResult<T>.tag_TaskExn;
                    }
                    else
                    {
                        otherTag = TaskResult<T>.tag_TaskOk;
                    }

                    // Tags are worked out inline with the same type tests as the Tag property, so
                    // the two must agree if cases are added.
                    if (thisTag == otherTag)
                    {
                        TaskResult<T> self = this;
                        if (self is TaskResult<T>._TaskOk)
                        {
                            T _TaskOk = ((TaskResult<T>._TaskOk)this).taskOk1;
                            T _TaskOk2 = ((TaskResult<T>._TaskOk)other).taskOk1;
                            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<T>(comp, _TaskOk, _TaskOk2);
                        }

                        if (self is TaskResult<T>._TaskExn)
                        {
                            Exception taskExn = ((TaskResult<T>._TaskExn)this).taskExn1;
                            Exception taskExn2 = ((TaskResult<T>._TaskExn)other).taskExn1;
                            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Exception>(comp, taskExn, taskExn2);
                        }

                        if (self is TaskResult<T>._TaskCancelled)
                        {
                            string taskCancelled = ((TaskResult<T>._TaskCancelled)this).taskCancelled1;
                            string taskCancelled2 = ((TaskResult<T>._TaskCancelled)other).taskCancelled1;
                            return string.CompareOrdinal(taskCancelled, taskCancelled2);
                        }
                    }

                    // Mixed cases order by tag, e.g. Exn against Ok gives 1 - 0 = 1.
                    return thisTag - otherTag;
                }

                return 1;
            }

            return -1;
        }
        /// <summary>
        /// Combines the payload hash with a per-case term (tag &lt;&lt; 6) + (tag &gt;&gt; 2),
        /// added to a fixed seed. The case term is 0 for Ok, 64 for Exn (1&lt;&lt;6 = 64,
        /// 1&gt;&gt;2 = 0) and 128 for Cancelled (2&lt;&lt;6 = 128, 2&gt;&gt;2 = 0). Equal payloads
        /// in different cases therefore hash differently. Sums wrap on overflow.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int result = 0;
            TaskResult<T> self = this;
            if (self is TaskResult<T>._TaskOk)
            {
                TaskResult<T>._TaskOk _TaskOk = (TaskResult<T>._TaskOk)this;
                result = 0;
                int seed = -1640531527;
                T taskOk1 = _TaskOk.taskOk1;
                // For Ok, result is 0, so the hash is seed plus the payload's hash through the
                // given comparer.
                return seed + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<T>(comp, taskOk1) + ((result << 6) + (result >> 2)));
            }

            TaskResult<T>._TaskExn _TaskExn = self as TaskResult<T>._TaskExn;
            if (_TaskExn != null)
            {
                TaskResult<T>._TaskExn _TaskExn2 = (TaskResult<T>._TaskExn)this;
                result = 1;
                // The Exception payload is hashed through the supplied comparer, then offset by 64
                // for the Exn case.
                return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Exception>(comp, _TaskExn2.taskExn1) + ((result << 6) + (result >> 2)));
            }

            TaskResult<T>._TaskCancelled _TaskCancelled = self as TaskResult<T>._TaskCancelled;
            if (_TaskCancelled != null)
            {
                TaskResult<T>._TaskCancelled _TaskCancelled2 = (TaskResult<T>._TaskCancelled)this;
                result = 2;
                int seed = -1640531527;
                string taskCancelled1 = _TaskCancelled2.taskCancelled1;
                // A null cancellation message hashes as 0. Otherwise the string's own GetHashCode
                // is used, not the supplied comparer. The case term of 128 is then added.
                return seed + ((taskCancelled1 != null ? taskCancelled1.GetHashCode() : 0) + ((result << 6) + (result >> 2)));
            }

            return result;
        }
        /// <summary>
        /// Structural equality that uses the caller's comparer for Ok and Exn payloads. Values of
        /// different cases are never equal.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            // A null argument, or one of another type, returns false.
            TaskResult<T> other = obj as TaskResult<T>;
            if (this != null)
            {
                if (other != null)
                {
                    int thisTag;
                    if (this is TaskResult<T>._TaskCancelled)
                    {
                        thisTag = TaskResult<T>.tag_TaskCancelled;
                    }
                    else if (this is TaskResult<T>._TaskExn)
                    {
                        thisTag = TaskResult<T>.tag_TaskExn;
                    }
                    else
                    {
                        thisTag = TaskResult<T>.tag_TaskOk;
                    }

                    int otherTag;
                    if (other is TaskResult<T>._TaskCancelled)
                    {
                        otherTag = TaskResult<T>.tag_TaskCancelled;
                    }
                    else if (other is TaskResult<T>._TaskExn)
                    {
                        otherTag = TaskResult<T>.tag_TaskExn;
                    }
                    else
                    {
                        otherTag = TaskResult<T>.tag_TaskOk;
                    }

                    // Only same-case pairs reach the payload comparison; a mismatch falls through
                    // to false.
                    if (thisTag == otherTag)
                    {
                        TaskResult<T> self = this;
                        if (self is TaskResult<T>._TaskOk)
                        {
                            T _TaskOk = ((TaskResult<T>._TaskOk)this).taskOk1;
                            T _TaskOk2 = ((TaskResult<T>._TaskOk)other).taskOk1;
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<T>(comp, _TaskOk, _TaskOk2);
                        }

                        if (self is TaskResult<T>._TaskExn)
                        {
                            Exception taskExn = ((TaskResult<T>._TaskExn)this).taskExn1;
                            Exception taskExn2 = ((TaskResult<T>._TaskExn)other).taskExn1;
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Exception>(comp, taskExn, taskExn2);
                        }

                        if (self is TaskResult<T>._TaskCancelled)
                        {
                            string taskCancelled = ((TaskResult<T>._TaskCancelled)this).taskCancelled1;
                            string taskCancelled2 = ((TaskResult<T>._TaskCancelled)other).taskCancelled1;
                            // Cancellation messages are equal only on an exact ordinal match. Two
                            // null messages count as equal.
                            return string.Equals(taskCancelled, taskCancelled2);
                        }
                    }

                    return false;
                }

                return false;
            }

            return false;
        }
        /// <summary>
        /// Strongly typed equality used by Equals(object). It follows the same case-then-payload
        /// rule but calls FSharp.Core's default generic equality instead of taking a comparer.
        /// </summary>
        internal bool Equals(TaskResult<T> obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int thisTag;
                    if (this is TaskResult<T>._TaskCancelled)
                    {
                        thisTag = TaskResult<T>.tag_TaskCancelled;
                    }
                    else if (this is TaskResult<T>._TaskExn)
                    {
                        thisTag = TaskResult<T>.tag_TaskExn;
                    }
                    else
                    {
                        thisTag = TaskResult<T>.tag_TaskOk;
                    }

                    int objTag;
                    if (obj is TaskResult<T>._TaskCancelled)
                    {
                        objTag = TaskResult<T>.tag_TaskCancelled;
                    }
                    else if (obj is TaskResult<T>._TaskExn)
                    {
                        objTag = TaskResult<T>.tag_TaskExn;
                    }
                    else
                    {
                        objTag = TaskResult<T>.tag_TaskOk;
                    }

                    if (thisTag == objTag)
                    {
                        TaskResult<T> self = this;
                        if (self is TaskResult<T>._TaskOk)
                        {
                            T _TaskOk = ((TaskResult<T>._TaskOk)this).taskOk1;
                            T _TaskOk2 = ((TaskResult<T>._TaskOk)obj).taskOk1;
                            // The default F# generic equality compares payloads structurally where
                            // T supports it. For example, two Ok values holding equal lists are
                            // equal.
                            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(_TaskOk, _TaskOk2);
                        }

                        if (self is TaskResult<T>._TaskExn)
                        {
                            Exception taskExn = ((TaskResult<T>._TaskExn)this).taskExn1;
                            Exception taskExn2 = ((TaskResult<T>._TaskExn)obj).taskExn1;
                            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Exception>(taskExn, taskExn2);
                        }

                        if (self is TaskResult<T>._TaskCancelled)
                        {
                            string taskCancelled = ((TaskResult<T>._TaskCancelled)this).taskCancelled1;
                            string taskCancelled2 = ((TaskResult<T>._TaskCancelled)obj).taskCancelled1;
                            return string.Equals(taskCancelled, taskCancelled2);
                        }
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Sealed, so no case subclass can override equality. Any argument that is not a
        /// TaskResult&lt;T&gt;, including null, is unequal.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            TaskResult<T> other = obj as TaskResult<T>;
            if (other == null)
            {
                return false;
            }

            return this.Equals(other);
        }
        /// <summary>
        /// Ok case: holds the result value in a readonly field set once by the constructor.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(TaskResult<>.TaskOkDebugView))]
        internal class _TaskOk : TaskResult<T>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly T taskOk1;
            [DebuggerNonUserCode]
            internal _TaskOk(T taskOk1)
            {
                this.taskOk1 = taskOk1;
            }
        }
        /// <summary>
        /// Exn case: holds the exception as given, with no copy or wrapping.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(TaskResult<>.TaskExnDebugView))]
        internal class _TaskExn : TaskResult<T>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Exception taskExn1;
            [DebuggerNonUserCode]
            internal _TaskExn(Exception taskExn1)
            {
                this.taskExn1 = taskExn1;
            }
        }
        /// <summary>
        /// Cancelled case: holds the cancellation message string, which may be null.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(TaskResult<>.TaskCancelledDebugView))]
        internal class _TaskCancelled : TaskResult<T>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string taskCancelled1;
            [DebuggerNonUserCode]
            internal _TaskCancelled(string taskCancelled1)
            {
                this.taskCancelled1 = taskCancelled1;
            }
        }
        /// <summary>
        /// The debug-view classes are used only by the debugger through DebuggerTypeProxy. They
        /// wrap a case instance and show its payload as a named property while the raw field stays
        /// hidden.
        /// </summary>
        [SpecialName]
        private class TaskOkDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private TaskResult<T>._TaskOk _obj;
            [DebuggerNonUserCode]
            public TaskOkDebugView(TaskResult<T>._TaskOk obj)
            {
                this._obj = obj;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public T TaskOk1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.taskOk1;
                }
            }
        }
        /// <summary>
        /// Shows an Exn case's exception to the debugger under the name TaskExn1.
        /// </summary>
        [SpecialName]
        private class TaskExnDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private TaskResult<T>._TaskExn _obj;
            [DebuggerNonUserCode]
            public TaskExnDebugView(TaskResult<T>._TaskExn obj)
            {
                this._obj = obj;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public Exception TaskExn1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.taskExn1;
                }
            }
        }
        /// <summary>
        /// Shows a Cancelled case's message to the debugger under the name TaskCancelled1.
        /// </summary>
        [SpecialName]
        private class TaskCancelledDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private TaskResult<T>._TaskCancelled _obj;
            [DebuggerNonUserCode]
            public TaskCancelledDebugView(TaskResult<T>._TaskCancelled obj)
            {
                this._obj = obj;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            public string TaskCancelled1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.taskCancelled1;
                }
            }
        }
    }
}
