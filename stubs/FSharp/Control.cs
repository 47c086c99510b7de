// Stand-in for the F# 1.9 runtime (Microsoft.FSharp.Control), which no package registry serves.
// An Async is a computation that runs only when started and hands its outcome, as the project's
// own TaskResult<T>, to one continuation. Continuations run through a per-thread trampoline, so a
// loop that binds itself once per message never grows the stack; waits hold no thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.FSharp.Core;

namespace Microsoft.FSharp.Control
{
    internal static class Trampoline
    {
        private const int MaxDepth = 50;

        [ThreadStatic]
        private static Queue<Action> pending;

        [ThreadStatic]
        private static int depth;

        /// <summary>
        /// Runs the step now while the stack is shallow, else queues it for the outermost Run on
        /// this thread, which takes it once the current steps have returned.
        /// </summary>
        internal static void Run(Action step)
        {
            if (pending == null)
            {
                pending = new Queue<Action>();
                try
                {
                    step();
                    while (pending.Count > 0) pending.Dequeue()();
                }
                finally
                {
                    pending = null;
                    depth = 0;
                }
            }
            else if (depth < MaxDepth)
            {
                depth++;
                try { step(); }
                finally { depth--; }
            }
            else
            {
                pending.Enqueue(step);
            }
        }
    }

    /// <summary>
    /// Holds only a start function; unlike F# Async there is no cancellation, so a computation runs
    /// until it produces a value or an exception.
    /// </summary>
    public sealed class Async<T>
    {
        internal readonly Action<Action<TaskResult<T>>> Start;

        internal Async(Action<Action<TaskResult<T>>> start)
        {
            Start = start;
        }
    }

    /// <summary>
    /// Empty here, and MailboxProcessor.Start never reads its group argument, so nothing can cancel
    /// an agent through it; in F# an AsyncGroup can cancel the computations started in it.
    /// </summary>
    public sealed class AsyncGroup
    {
    }

    public static class Async
    {
        public static void Start(Async<Unit> computation)
        {
            // An outcome that nobody awaits, failure included, is dropped.
            ThreadPool.QueueUserWorkItem(state => Trampoline.Run(() => computation.Start(result => { })));
        }

        public static Async<U> BuildPrimitive<A, U>(A arg, FastFunc<Microsoft.FSharp.Core.Tuple<A, AsyncCallback, object>, IAsyncResult> begin, FastFunc<IAsyncResult, U> end)
        {
            return new Async<U>(k =>
            {
                AsyncCallback done = ar => Run(() => Ok(end.Invoke(ar)), k);
                try
                {
                    begin.Invoke(new Microsoft.FSharp.Core.Tuple<A, AsyncCallback, object>(arg, done, null));
                }
                catch (Exception e)
                {
                    Complete(k, TaskResult<U>.TaskExn(e));
                }
            });
        }

        internal static Async<T> Ok<T>(T value)
        {
            return new Async<T>(k => Complete(k, TaskResult<T>.TaskOk(value)));
        }

        internal static void Complete<T>(Action<TaskResult<T>> k, TaskResult<T> result)
        {
            Trampoline.Run(() => k(result));
        }

        /// <summary>Builds the next computation and starts it; a throw becomes its outcome.</summary>
        internal static void Run<T>(Func<Async<T>> make, Action<TaskResult<T>> k)
        {
            Trampoline.Run(() =>
            {
                Async<T> next;
                try
                {
                    next = make();
                }
                catch (Exception e)
                {
                    k(TaskResult<T>.TaskExn(e));
                    return;
                }
                next.Start(k);
            });
        }
    }

    public sealed class AsyncBuilder
    {
        public Async<T> Return<T>(T value)
        {
            return Async.Ok(value);
        }

        public Async<Unit> Zero()
        {
            return Async.Ok<Unit>(null);
        }

        public Async<T> Delay<T>(FastFunc<Unit, Async<T>> generator)
        {
            return new Async<T>(k => Async.Run(() => generator.Invoke(null), k));
        }

        public Async<U> Bind<T, U>(Async<T> computation, FastFunc<T, Async<U>> binder)
        {
            return new Async<U>(k => computation.Start(r =>
            {
                if (r.IsTaskOk())
                    Async.Run(() => binder.Invoke(r.TaskOk1), k);
                else
                    Async.Complete(k, TaskResult<U>.TaskExn(r.TaskExn1));
            }));
        }

        public Async<T> Combine<T>(Async<Unit> first, Async<T> second)
        {
            return new Async<T>(k => first.Start(r =>
            {
                if (r.IsTaskOk())
                    second.Start(k);
                else
                    Async.Complete(k, TaskResult<T>.TaskExn(r.TaskExn1));
            }));
        }

        public Async<T> TryWith<T>(Async<T> computation, FastFunc<Exception, Async<T>> handler)
        {
            return new Async<T>(k => computation.Start(r =>
            {
                if (r.IsTaskOk())
                    Async.Complete(k, r);
                else
                    Async.Run(() => handler.Invoke(r.TaskExn1), k);
            }));
        }

        public Async<T> TryFinally<T>(Async<T> computation, FastFunc<Unit, Unit> compensation)
        {
            return new Async<T>(k => computation.Start(r =>
            {
                try
                {
                    compensation.Invoke(null);
                }
                catch (Exception e)
                {
                    r = TaskResult<T>.TaskExn(e);
                }
                Async.Complete(k, r);
            }));
        }
    }

    public sealed class Lazy<T>
    {
        private FastFunc<Unit, T> generator;
        private T value;

        public static Lazy<T> Create(FastFunc<Unit, T> generator)
        {
            return new Lazy<T> { generator = generator };
        }

        public T Force()
        {
            lock (this)
            {
                if (generator != null)
                {
                    value = generator.Invoke(null);
                    generator = null;
                }
                return value;
            }
        }
    }

    /// <summary>An agent: a queue of posted messages read by one asynchronous body.</summary>
    public sealed class MailboxProcessor<T>
    {
        private readonly Queue<T> messages = new Queue<T>();
        private Waiter waiter;

        private sealed class Waiter
        {
            internal Action<TaskResult<Option<T>>> Continuation;
            internal Timer Timer;

            internal void Wake(Option<T> message)
            {
                if (Timer != null) Timer.Dispose();
                ThreadPool.QueueUserWorkItem(state => Async.Complete(Continuation, TaskResult<Option<T>>.TaskOk(message)));
            }
        }

        public static MailboxProcessor<T> Start(FastFunc<MailboxProcessor<T>, Async<Unit>> body, Option<AsyncGroup> group)
        {
            MailboxProcessor<T> mailbox = new MailboxProcessor<T>();
            // A body that throws ends the agent quietly: Async.Start drops the failure.
            Async.Start(new Async<Unit>(k => Async.Run(() => body.Invoke(mailbox), k)));
            return mailbox;
        }

        public void Post(T message)
        {
            Waiter woken;
            lock (messages)
            {
                woken = waiter;
                waiter = null;
                if (woken == null) messages.Enqueue(message);
            }
            if (woken != null) woken.Wake(new Option<T>(message));
        }

        /// <summary>The next message, or None after the timeout; null or -1 waits for ever.</summary>
        public Async<Option<T>> TryReceive(Option<int> timeout)
        {
            return new Async<Option<T>>(k =>
            {
                Option<T> ready = null;
                lock (messages)
                {
                    if (messages.Count > 0)
                    {
                        ready = new Option<T>(messages.Dequeue());
                    }
                    else
                    {
                        Waiter w = new Waiter { Continuation = k };
                        waiter = w;
                        if (timeout != null && timeout.Value >= 0)
                            w.Timer = new Timer(state => TimeOut(w), null, timeout.Value, Timeout.Infinite);
                    }
                }
                if (ready != null) Async.Complete(k, TaskResult<Option<T>>.TaskOk(ready));
            });
        }

        public Async<T> Receive(Option<int> timeout)
        {
            Async<Option<T>> attempt = TryReceive(timeout);
            return new Async<T>(k => attempt.Start(r =>
            {
                if (!r.IsTaskOk())
                    k(TaskResult<T>.TaskExn(r.TaskExn1));
                else if (r.TaskOk1 == null)
                    k(TaskResult<T>.TaskExn(new TimeoutException("No message arrived within the timeout.")));
                else
                    k(TaskResult<T>.TaskOk(r.TaskOk1.Value));
            }));
        }

        private void TimeOut(Waiter w)
        {
            lock (messages)
            {
                if (waiter != w) return;
                waiter = null;
            }
            w.Wake(null);
        }
    }

    public static class CommonExtensions
    {
        /// <summary>
        /// Reads exactly count bytes. The end of the stream fails with an EndOfStreamException
        /// that has no inner exception; stream errors keep theirs.
        /// </summary>
        public static Async<byte[]> AsyncRead(Stream stream, int count)
        {
            return new Async<byte[]>(k =>
            {
                byte[] buffer = new byte[count];
                int read = 0;
                AsyncCallback onRead = null;
                Action readMore = () =>
                {
                    if (read == count)
                    {
                        k(TaskResult<byte[]>.TaskOk(buffer));
                        return;
                    }
                    try
                    {
                        stream.BeginRead(buffer, read, count - read, onRead, null);
                    }
                    catch (Exception e)
                    {
                        k(TaskResult<byte[]>.TaskExn(e));
                    }
                };
                onRead = ar => Trampoline.Run(() =>
                {
                    int n;
                    try
                    {
                        n = stream.EndRead(ar);
                    }
                    catch (Exception e)
                    {
                        k(TaskResult<byte[]>.TaskExn(e));
                        return;
                    }
                    if (n == 0)
                    {
                        k(TaskResult<byte[]>.TaskExn(new EndOfStreamException()));
                        return;
                    }
                    read += n;
                    readMore();
                });
                Trampoline.Run(readMore);
            });
        }

        public static Async<Unit> AsyncWrite(Stream stream, byte[] buffer, Option<int> offset, Option<int> count)
        {
            int start = offset == null ? 0 : offset.Value;
            int length = count == null ? buffer.Length - start : count.Value;
            return new Async<Unit>(k =>
            {
                try
                {
                    stream.BeginWrite(buffer, start, length, ar => Async.Run(() =>
                    {
                        stream.EndWrite(ar);
                        return Async.Ok<Unit>(null);
                    }, k), null);
                }
                catch (Exception e)
                {
                    Async.Complete(k, TaskResult<Unit>.TaskExn(e));
                }
            });
        }
    }
}
