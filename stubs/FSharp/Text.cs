// Stand-in for the F# 1.9 runtime (Microsoft.FSharp.Text and the Compatibility library), which no
// package registry serves. Formats take %s, %d and %A (with optional flags, width and precision),
// and %%; a format's arguments are taken one at a time as a curried FastFunc.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Microsoft.FSharp.Text
{
    public class PrintfFormat<P, S, R, X>
    {
        public PrintfFormat(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    public class PrintfFormat<P, S, R, X, T> : PrintfFormat<P, S, R, X>
    {
        public PrintfFormat(string value) : base(value) { }
    }

    public static class Printf
    {
        public static T fprintfn<T>(TextWriter writer, PrintfFormat<T, TextWriter, Unit, Unit> format)
        {
            return Build<T>(format.Value, text =>
            {
                writer.WriteLine(text);
                return null;
            });
        }

        /// <summary>
        /// T is either the result, made by finish from the formatted text, or a FastFunc that
        /// takes the next argument.
        /// </summary>
        internal static T Build<T>(string format, Func<string, object> finish)
        {
            return (T)Next(typeof(T), format, new List<object>(), finish);
        }

        private static object Next(Type type, string format, List<object> args, Func<string, object> finish)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(FastFunc<,>))
                return Activator.CreateInstance(typeof(Step<,>).MakeGenericType(type.GetGenericArguments()), format, args, finish);
            return finish(Format(format, args));
        }

        private sealed class Step<A, B> : FastFunc<A, B>
        {
            private readonly string format;
            private readonly List<object> args;
            private readonly Func<string, object> finish;

            public Step(string format, List<object> args, Func<string, object> finish)
            {
                this.format = format;
                this.args = args;
                this.finish = finish;
            }

            public override B Invoke(A arg)
            {
                List<object> taken = new List<object>(args);
                taken.Add(arg);
                return (B)Next(typeof(B), format, taken, finish);
            }
        }

        private static string Format(string format, List<object> args)
        {
            StringBuilder text = new StringBuilder();
            int next = 0;
            for (int i = 0; i < format.Length; i++)
            {
                if (format[i] != '%')
                {
                    text.Append(format[i]);
                    continue;
                }
                // Flags, width and precision are skipped and never applied, so %5d of 42 prints
                // 42, where F# pads it to five characters.
                i++;
                while (i < format.Length && "+-0 #.123456789".IndexOf(format[i]) >= 0) i++;
                if (i == format.Length) break;
                if (format[i] == '%')
                {
                    text.Append('%');
                    continue;
                }
                object arg = args[next++];
                // %A prints ToString, so a string comes out bare; F# %A uses its structured
                // layout, which for instance puts quotes around strings.
                if (format[i] == 'A')
                    text.Append(arg == null ? "<null>" : arg.ToString());
                else
                    text.Append(Convert.ToString(arg, CultureInfo.InvariantCulture));
            }
            return text.ToString();
        }
    }
}

namespace Microsoft.FSharp.Compatibility
{
    public static class String
    {
        /// <summary>Splits at each of the given characters; empty words are kept.</summary>
        public static FastFunc<string, FSharpList<string>> split(FSharpList<char> separators)
        {
            List<char> chars = new List<char>();
            for (FSharpList<char> l = separators; !l.IsEmpty; l = l.Tail) chars.Add(l.Head);
            return new Splitter(chars.ToArray());
        }

        private sealed class Splitter : FastFunc<string, FSharpList<string>>
        {
            private readonly char[] separators;

            internal Splitter(char[] separators)
            {
                this.separators = separators;
            }

            public override FSharpList<string> Invoke(string text)
            {
                string[] words = text.Split(separators);
                FSharpList<string> list = FSharpList<string>.Empty;
                for (int i = words.Length - 1; i >= 0; i--) list = FSharpList<string>.Cons(words[i], list);
                return list;
            }
        }
    }

    public static class Int32Module
    {
        public static int of_string(string text)
        {
            return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
    }
}
