// Stand-in for Xamarin.Forms (device and UI dispatcher): Device (timers, main thread, idiom, named sizes) and Internals.UiLoop, the single UI loop with a virtual clock and its SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Device
    {
        internal const double DefaultFontSize = 14;

        public static TargetIdiom Idiom { get; } = TargetIdiom.Tablet;

        public static void StartTimer(TimeSpan interval, Func<bool> callback) => UiLoop.StartTimer(interval, callback);
        public static void BeginInvokeOnMainThread(Action action) => UiLoop.Post(action);

        /// <summary>Fixed sizes (no platform needed).</summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Title: return 24;
                default: return DefaultFontSize;
            }
        }
    }
}

namespace Xamarin.Forms.Internals
{
    /// <summary>
    /// The one UI dispatcher. Posted actions and timers run only inside <see cref="RunUntilIdle"/>, on the calling thread.
    /// Timers use a virtual clock (<see cref="Now"/>) that advances only when nothing else can run.
    /// </summary>
    public static class UiLoop
    {
        sealed class Timer
        {
            public TimeSpan Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
            public long Sequence;
            public bool Cancelled;
        }

        sealed class LoopContext : SynchronizationContext
        {
            public int Operations;
            public override void Post(SendOrPostCallback d, object state)
            {
                if (this == s_context) UiLoop.Post(() => d(state)); // work of a context replaced by Reset is dropped
            }
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == s_uiThread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    UiLoop.Post(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } });
                    done.Wait();
                    if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
                }
            }
            public override void OperationStarted() => Interlocked.Increment(ref Operations);
            public override void OperationCompleted() { Interlocked.Decrement(ref Operations); Wake(); }
            public override SynchronizationContext CreateCopy() => this;
        }

        static readonly object s_gate = new object();
        static readonly Queue<Action> s_queue = new Queue<Action>();
        static readonly List<Timer> s_timers = new List<Timer>();
        static volatile LoopContext s_context = new LoopContext();
        static Thread s_uiThread;
        static TimeSpan s_now;
        static long s_sequence;
        const int PaceFactor = 10;

        /// <summary>Virtual time since the start (or the last Reset).</summary>
        public static TimeSpan Now { get { lock (s_gate) return s_now; } }

        /// <summary>Exceptions thrown by posted work and timers (async void exceptions included).</summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>Outstanding async void operations (OperationStarted minus OperationCompleted).</summary>
        public static int OutstandingOperations => Volatile.Read(ref s_context.Operations);

        /// <summary>Makes the calling thread the UI thread and sets the loop's SynchronizationContext on it.</summary>
        public static void Install()
        {
            s_uiThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(s_context);
        }

        public static void Post(Action action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            lock (s_gate)
            {
                s_queue.Enqueue(action);
                Monitor.PulseAll(s_gate);
            }
        }

        /// <summary>Calls <paramref name="callback"/> after <paramref name="interval"/> of virtual time, again every interval while it returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback) => Schedule(interval, callback);

        internal static object Schedule(TimeSpan interval, Func<bool> callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            if (interval < TimeSpan.Zero) interval = TimeSpan.Zero;
            lock (s_gate)
            {
                var timer = new Timer { Due = s_now + interval, Interval = interval, Callback = callback, Sequence = ++s_sequence };
                s_timers.Add(timer);
                Monitor.PulseAll(s_gate);
                return timer;
            }
        }

        internal static void Cancel(object timer)
        {
            if (!(timer is Timer t)) return;
            lock (s_gate) { t.Cancelled = true; s_timers.Remove(t); }
        }

        internal static void Wake()
        {
            lock (s_gate) Monitor.PulseAll(s_gate);
        }

        /// <summary>Clears queue, timers, pending alerts, errors and the clock (for tests). The loop gets a new SynchronizationContext:
        /// continuations of the old one are dropped and its outstanding operations no longer count.</summary>
        public static void Reset()
        {
            lock (s_gate)
            {
                s_queue.Clear();
                s_timers.Clear();
                s_now = TimeSpan.Zero;
                s_context = new LoopContext();
                Monitor.PulseAll(s_gate);
            }
            lock (Errors) Errors.Clear();
            AlertRequest.Clear();
            if (Thread.CurrentThread == s_uiThread || s_uiThread == null) SynchronizationContext.SetSynchronizationContext(s_context);
        }

        /// <summary>
        /// Runs posted actions and due timers on the calling thread until nothing more can run without the user.
        /// When nothing is runnable it advances the virtual clock to the next timer (at most <paramref name="maxVirtual"/>, default 30 s,
        /// past the call's start). While async void operations are outstanding and no alert is pending, work may arrive from other
        /// threads, so it waits for posts in real time (up to <paramref name="maxReal"/>, default 30 s) and lets the virtual clock run
        /// at most 10 times faster than real time meanwhile. Returns true when it stopped idle (no queued work, no timers, nothing outstanding, or waiting on an
        /// alert), false when it stopped at a limit.
        /// </summary>
        public static bool RunUntilIdle(TimeSpan? maxVirtual = null, TimeSpan? maxReal = null)
        {
            var previousContext = SynchronizationContext.Current;
            var previousThread = s_uiThread;
            SynchronizationContext.SetSynchronizationContext(s_context);
            s_uiThread = Thread.CurrentThread;
            try
            {
                TimeSpan horizon;
                lock (s_gate) horizon = s_now + (maxVirtual ?? TimeSpan.FromSeconds(30));
                var real = Stopwatch.StartNew();
                var realLimit = maxReal ?? TimeSpan.FromSeconds(30);
                TimeSpan paceVirtual, paceReal;
                lock (s_gate) paceVirtual = s_now;
                paceReal = TimeSpan.Zero;
                while (true)
                {
                    Action action = null;
                    Timer due = null;
                    lock (s_gate)
                    {
                        if (s_queue.Count > 0) action = s_queue.Dequeue();
                        else
                        {
                            due = NextTimer();
                            if (due != null && due.Due > s_now) due = null;
                            if (due != null) s_timers.Remove(due);
                        }
                        if (action == null && due == null)
                        {
                            bool waitForWork = OutstandingOperations > 0 && !AlertRequest.AnyPending;
                            var next = NextTimer();
                            bool timerAhead = next != null && next.Due <= horizon;
                            if (timerAhead && waitForWork)
                            {
                                // Work is in flight elsewhere: let virtual time run at most PaceFactor x real time meanwhile.
                                var allowed = paceVirtual + TimeSpan.FromTicks((real.Elapsed - paceReal).Ticks * PaceFactor);
                                if (next.Due > allowed)
                                {
                                    var left = realLimit - real.Elapsed;
                                    if (left <= TimeSpan.Zero) return false;
                                    var need = TimeSpan.FromTicks((next.Due - allowed).Ticks / PaceFactor + 1);
                                    Monitor.Wait(s_gate, need < left ? need : left);
                                    continue;
                                }
                            }
                            if (timerAhead)
                            {
                                s_now = next.Due;
                                continue;
                            }
                            if (waitForWork)
                            {
                                var left = realLimit - real.Elapsed;
                                if (left <= TimeSpan.Zero) return false;
                                Monitor.Wait(s_gate, left);
                                continue;
                            }
                            return next == null;
                        }
                    }
                    if (action != null)
                    {
                        Run(action);
                        lock (s_gate) paceVirtual = s_now;
                        paceReal = real.Elapsed;
                    }
                    else RunTimer(due);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previousContext is LoopContext || previousContext == null ? s_context : previousContext);
                s_uiThread = previousThread ?? Thread.CurrentThread;
            }
        }

        static Timer NextTimer()
        {
            Timer best = null;
            foreach (var t in s_timers)
                if (best == null || t.Due < best.Due || (t.Due == best.Due && t.Sequence < best.Sequence)) best = t;
            return best;
        }

        static void RunTimer(Timer timer)
        {
            bool again = false;
            try { again = timer.Callback(); }
            catch (Exception e) { lock (Errors) Errors.Add(e); }
            if (!again || timer.Cancelled) return;
            lock (s_gate)
            {
                timer.Due = s_now + (timer.Interval > TimeSpan.Zero ? timer.Interval : TimeSpan.FromMilliseconds(1));
                timer.Sequence = ++s_sequence;
                s_timers.Add(timer);
            }
        }

        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { lock (Errors) Errors.Add(e); }
        }
    }
}
