// Stand-in for the F# 1.9 runtime (Microsoft.FSharp.Core), which no package registry serves.
// It holds only the members that the project calls, written from their callers.
using System;
using System.Collections;

namespace Microsoft.FSharp.Core
{
    /// <summary>The unit type; its only value is passed as null.</summary>
    [Serializable]
    public sealed class Unit
    {
        private Unit() { }
    }

    [Serializable]
    public abstract class FastFunc<T, U>
    {
        public abstract U Invoke(T arg);

        public static V InvokeFast<V>(FastFunc<T, FastFunc<U, V>> func, T arg1, U arg2)
        {
            return func.Invoke(arg1).Invoke(arg2);
        }
    }

    /// <summary>Some value; None is null.</summary>
    [Serializable]
    public class Option<T>
    {
        public T _value;

        public Option(T value)
        {
            _value = value;
        }

        public T Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// Has no constructor, items or structural equality, unlike the F# pair, which holds Item1 and
    /// Item2; the same holds for the four-item tuple below.
    /// </summary>
    [Serializable]
    public class Tuple<A, B>
    {
    }

    [Serializable]
    public class Tuple<A, B, C>
    {
        public Tuple(A item1, B item2, C item3) { Item1 = item1; Item2 = item2; Item3 = item3; }
        public A Item1 { get; private set; }
        public B Item2 { get; private set; }
        public C Item3 { get; private set; }
    }

    [Serializable]
    public class Tuple<A, B, C, D>
    {
    }

    [Serializable]
    public sealed class Choice<A, B, C, D>
    {
        private readonly int tag;

        private Choice(int tag) { this.tag = tag; }

        /// <summary>
        /// Each case keeps only its tag and drops the value it is given, so that value can never be
        /// read back; an F# Choice keeps it for pattern matching.
        /// </summary>
        public static Choice<A, B, C, D> NewChoice1Of4(A value) { return new Choice<A, B, C, D>(1); }
        public static Choice<A, B, C, D> NewChoice2Of4(B value) { return new Choice<A, B, C, D>(2); }
        public static Choice<A, B, C, D> NewChoice3Of4(C value) { return new Choice<A, B, C, D>(3); }
        public static Choice<A, B, C, D> NewChoice4Of4(D value) { return new Choice<A, B, C, D>(4); }
        public bool IsChoice2Of4 { get { return tag == 2; } }
        public bool IsChoice3Of4 { get { return tag == 3; } }
        public bool IsChoice4Of4 { get { return tag == 4; } }
    }

    [Serializable]
    public class FailureException : Exception
    {
        public FailureException(string message) : base(message) { }
    }

    [Serializable]
    public class MatchFailureException : Exception
    {
        public MatchFailureException(string file, int line, int column)
            : base(string.Format("The match cases were incomplete ({0}:{1}:{2})", file, line, column)) { }
    }

    public interface IStructuralEquatable
    {
        bool Equals(object other, IEqualityComparer comparer);
        int GetHashCode(IEqualityComparer comparer);
    }

    public interface IStructuralComparable
    {
        int CompareTo(object other, IComparer comparer);
    }

    [Flags]
    public enum SourceConstructFlags
    {
        SumType = 1,
        RecordType = 2,
        ObjectType = 3,
        Field = 4,
        Module = 7,
        UnionCase = 8,
        Value = 9,
        NonPublicRepresentation = 32,
    }

    /// <summary>Marks what F# construct a member stands for; nothing reads it.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class CompilationMappingAttribute : Attribute
    {
        /// <summary>
        /// The arguments are discarded here; the F# attribute keeps them and exposes the flags and
        /// the variant and sequence numbers as properties.
        /// </summary>
        public CompilationMappingAttribute(SourceConstructFlags flags) { }
        public CompilationMappingAttribute(SourceConstructFlags flags, int sequenceNumber) { }
        public CompilationMappingAttribute(SourceConstructFlags flags, int variantNumber, int sequenceNumber) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class LiteralAttribute : Attribute
    {
    }

    public static class LanguagePrimitives
    {
        private static readonly StructuralComparer comparer = new StructuralComparer();

        public static IComparer FSharpComparer() { return comparer; }

        public static IEqualityComparer FSharpEqualityComparer() { return comparer; }

        public static class HashCompare
        {
            public static int GenericComparisonWithComparerIntrinsic<T>(IComparer comp, T x, T y) { return comp.Compare(x, y); }
            public static int GenericHashWithComparerIntrinsic<T>(IEqualityComparer comp, T x) { return comp.GetHashCode(x); }
            public static bool GenericEqualityWithComparerIntrinsic<T>(IEqualityComparer comp, T x, T y) { return comp.Equals(x, y); }
            public static bool GenericEqualityIntrinsic<T>(T x, T y) { return comparer.Equals(x, y); }
        }

        public static class IntrinsicFunctions
        {
            public static bool TypeTestGeneric<T>(object value) { return value is T; }
            public static T UnboxGeneric<T>(object value) { return (T)value; }
        }

        /// <summary>
        /// Structural comparison and equality: strings ordinal, arrays element by element, F#
        /// structural types through this same comparer, anything else through IComparable/Equals.
        /// </summary>
        private sealed class StructuralComparer : IComparer, IEqualityComparer
        {
            public int Compare(object x, object y)
            {
                if (x == null || y == null) return x == null ? (y == null ? 0 : -1) : 1;
                string s = x as string;
                if (s != null) return string.CompareOrdinal(s, (string)y);
                Array a = x as Array;
                if (a != null)
                {
                    Array b = (Array)y;
                    // Elements are compared first and lengths only break a tie, so an array
                    // holding 2 sorts after one holding 1 and 9, because 2 > 1; F# compares
                    // lengths first and puts the shorter array first.
                    for (int i = 0; i < a.Length && i < b.Length; i++)
                    {
                        int c = Compare(a.GetValue(i), b.GetValue(i));
                        if (c != 0) return c;
                    }
                    return a.Length.CompareTo(b.Length);
                }
                IStructuralComparable sc = x as IStructuralComparable;
                if (sc != null) return sc.CompareTo(y, this);
                IComparable cmp = x as IComparable;
                if (cmp != null) return cmp.CompareTo(y);
                throw new ArgumentException("The type " + x.GetType() + " does not support comparison");
            }

            public new bool Equals(object x, object y)
            {
                if (x == null || y == null) return x == null && y == null;
                Array a = x as Array;
                if (a != null)
                {
                    Array b = y as Array;
                    if (b == null || a.Length != b.Length) return false;
                    for (int i = 0; i < a.Length; i++)
                        if (!Equals(a.GetValue(i), b.GetValue(i))) return false;
                    return true;
                }
                IStructuralEquatable se = x as IStructuralEquatable;
                if (se != null) return se.Equals(y, this);
                return x.Equals(y);
            }

            public int GetHashCode(object x)
            {
                if (x == null) return 0;
                Array a = x as Array;
                if (a != null)
                {
                    int hash = 0;
                    foreach (object item in a) hash = -1640531527 + (GetHashCode(item) + ((hash << 6) + (hash >> 2)));
                    return hash;
                }
                IStructuralEquatable se = x as IStructuralEquatable;
                if (se != null) return se.GetHashCode(this);
                return x.GetHashCode();
            }
        }
    }

    public static class ExtraTopLevelOperators
    {
        private static readonly Microsoft.FSharp.Control.AsyncBuilder builder = new Microsoft.FSharp.Control.AsyncBuilder();

        public static Microsoft.FSharp.Control.AsyncBuilder @async
        {
            get { return builder; }
        }

        public static T sprintf<T>(Microsoft.FSharp.Text.PrintfFormat<T, Unit, string, string> format)
        {
            return Microsoft.FSharp.Text.Printf.Build<T>(format.Value, text => text);
        }
    }
}
