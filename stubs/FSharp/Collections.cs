// Stand-in for the F# 1.9 runtime (Microsoft.FSharp.Collections), which no package registry
// serves. Only the members that the project calls are here.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Microsoft.FSharp.Collections
{
    /// <summary>
    /// Unlike the F# list, which is enumerable and has structural equality and comparison, this
    /// list has none of these; it can be walked only through IsEmpty, Head and Tail.
    /// </summary>
    [Serializable]
    public sealed class FSharpList<T>
    {
        private static readonly FSharpList<T> empty = new FSharpList<T>(default(T), null);
        private readonly T head;
        private readonly FSharpList<T> tail;

        private FSharpList(T head, FSharpList<T> tail)
        {
            this.head = head;
            this.tail = tail;
        }

        public static FSharpList<T> Empty
        {
            get { return empty; }
        }

        public static FSharpList<T> Cons(T head, FSharpList<T> tail)
        {
            return new FSharpList<T>(head, tail);
        }

        public bool IsEmpty
        {
            get { return tail == null; }
        }

        public T Head
        {
            get
            {
                if (IsEmpty) throw new InvalidOperationException("The list is empty.");
                return head;
            }
        }

        public FSharpList<T> Tail
        {
            get
            {
                if (IsEmpty) throw new InvalidOperationException("The list is empty.");
                return tail;
            }
        }
    }

    /// <summary>An immutable set, kept in the order of the F# structural comparer.</summary>
    [Serializable]
    public sealed class Set<T> : IEnumerable<T>
    {
        private readonly List<T> items;

        public Set(IEnumerable<T> elements)
        {
            items = new List<T>();
            foreach (T element in elements)
            {
                int at = items.BinarySearch(element, Comparer);
                if (at < 0) items.Insert(~at, element);
            }
        }

        private static IComparer<T> Comparer
        {
            get { return Comparer<T>.Create((x, y) => LanguagePrimitives.FSharpComparer().Compare(x, y)); }
        }

        internal int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Matches elements by F# equality and rebuilds the set from what is left, whereas F# Set
        /// finds the element by the comparison the set is ordered with.
        /// </summary>
        public Set<T> Remove(T element)
        {
            IEqualityComparer equality = LanguagePrimitives.FSharpEqualityComparer();
            return new Set<T>(items.FindAll(item => !equality.Equals(item, element)));
        }

        public static Set<T> operator +(Set<T> left, Set<T> right)
        {
            List<T> all = new List<T>(left.items);
            all.AddRange(right.items);
            return new Set<T>(all);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class SetModule
    {
        public static int count<T>(Set<T> set) { return set.Count; }

        public static void iter<T>(FastFunc<T, Unit> action, Set<T> set)
        {
            foreach (T item in set) action.Invoke(item);
        }

        public static Set<T> empty<T>() { return new Set<T>(new T[0]); }

        public static Set<T> singleton<T>(T value) { return new Set<T>(new T[] { value }); }
    }

    public static class SeqModule
    {
        public static int length<T>(IEnumerable<T> source)
        {
            int n = 0;
            foreach (T item in source) n++;
            return n;
        }

        public static T[] to_array<T>(IEnumerable<T> source)
        {
            return new List<T>(source).ToArray();
        }

        public static bool exists<T>(FastFunc<T, bool> predicate, IEnumerable<T> source)
        {
            foreach (T item in source)
                if (predicate.Invoke(item)) return true;
            return false;
        }

        public static IEnumerable<T> filter<T>(FastFunc<T, bool> predicate, IEnumerable<T> source)
        {
            foreach (T item in source)
                if (predicate.Invoke(item)) yield return item;
        }

        public static T hd<T>(IEnumerable<T> source)
        {
            foreach (T item in source) return item;
            throw new ArgumentException("The input sequence was empty.", "source");
        }

        public static IEnumerable<T> init<T>(int count, FastFunc<int, T> generator)
        {
            if (count < 0) throw new ArgumentException("The input must be non-negative.", "count");
            return Generate(count, generator);
        }

        private static IEnumerable<T> Generate<T>(int count, FastFunc<int, T> generator)
        {
            for (int i = 0; i < count; i++) yield return generator.Invoke(i);
        }
    }

    public static class ArrayModule
    {
        public static T[] create<T>(int count, T value)
        {
            T[] array = new T[count];
            for (int i = 0; i < count; i++) array[i] = value;
            return array;
        }

        public static void iter<T>(FastFunc<T, Unit> action, T[] array)
        {
            foreach (T item in array) action.Invoke(item);
        }
    }
}
