// Stand-in for Android's main (UI) thread and its Looper: one thread running posted work in order, with its SynchronizationContext installed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Android.Device
{
    /// <summary>
    /// The app's main thread: Device.BeginInvokeOnMainThread, MainThread, timers and awaited continuations all run here, one at a time.
    /// It also counts the HTTP requests in flight (HttpClient's diagnostics) and the tasks the app starts from here (Task.Run, with
    /// the tasks those start; TPL's events) so that <see cref="WaitIdle"/> can tell when the app has nothing left to do.
    /// </summary>
    public sealed class MainLoop : SynchronizationContext, IMainThread, IDisposable
    {
        readonly BlockingCollection<(SendOrPostCallback Work, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        readonly IDisposable httpWatch;
        readonly TaskWatch taskWatch = new TaskWatch();
        int pending, requests;
        long lastActivity = Stopwatch.GetTimestamp(), lastAnswer;

        /// <summary>An exception that escaped a piece of work (an async void handler, an event): the work ends, the loop goes on.</summary>
        public event Action<Exception> Crashed;

        public MainLoop()
        {
            httpWatch = HttpWatch.Start(this);
            taskWatch.Loop = this;
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == thread;

        public void BeginInvoke(Action action) => Post(_ => action(), null);

        public override void Post(SendOrPostCallback work, object state)
        {
            Interlocked.Increment(ref pending);
            Touch();
            try { queue.Add((work, state)); }
            catch (InvalidOperationException) { Interlocked.Decrement(ref pending); }
        }

        public override void Send(SendOrPostCallback work, object state)
        {
            if (IsMainThread) work(state);
            else Invoke(() => work(state), Timeout.InfiniteTimeSpan);
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the action on the main thread and waits for it (at most timeout); its exception is rethrown here. False if it did not finish in time.</summary>
        public bool Invoke(Action action, TimeSpan timeout)
        {
            if (IsMainThread) { action(); return true; }
            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ =>
            {
                try { action(); done.SetResult(); }
                catch (Exception e) { done.SetException(e); }
            }, null);
            if (!((IAsyncResult)done.Task).AsyncWaitHandle.WaitOne(timeout)) return false;
            done.Task.GetAwaiter().GetResult();
            return true;
        }

        /// <summary>
        /// Waits until the loop is idle: nothing queued or running, no HTTP request in flight, none of the app's tasks running, no
        /// thread-pool work waiting, and all of that for the quiet period. Gives up after timeout (timers that keep ticking, long work). True when idle.
        /// </summary>
        public bool WaitIdle(TimeSpan quiet, TimeSpan timeout)
        {
            var limit = Stopwatch.StartNew();
            while (limit.Elapsed < timeout)
            {
                if (Volatile.Read(ref pending) > 0 || Volatile.Read(ref requests) > 0 || taskWatch.Count > 0 || ThreadPool.PendingWorkItemCount > 0) Touch();
                else if (Stopwatch.GetElapsedTime(Interlocked.Read(ref lastActivity)) >= quiet) return true;
                Thread.Sleep(15);
            }
            return false;
        }

        void Touch() => Interlocked.Exchange(ref lastActivity, Stopwatch.GetTimestamp());

        /// <summary>The user answered a device dialog: the app's long-running tasks (which may poll for its result) are waited for again.</summary>
        public void Answered() => Interlocked.Exchange(ref lastAnswer, Stopwatch.GetTimestamp());

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (work, state) in queue.GetConsumingEnumerable())
            {
                try { work(state); }
                catch (Exception e) { Crashed?.Invoke(e); }
                finally { Touch(); Interlocked.Decrement(ref pending); }
            }
        }

        public void Dispose()
        {
            httpWatch.Dispose();
            taskWatch.Dispose();
            queue.CompleteAdding();
        }

        /// <summary>
        /// Counts the tasks scheduled from the main thread, or from such a task while it runs, until they complete. A task running longer
        /// than LongWork since it was scheduled or since the user last answered a device dialog (a background loop that polls for a result, or
        /// waits without end) no longer counts, as the user does not wait for it.
        /// </summary>
        sealed class TaskWatch : EventListener
        {
            const int Scheduled = 7, Started = 8, Completed = 9;  // TplEventSource's events; the task's id is their third value
            static readonly TimeSpan LongWork = TimeSpan.FromSeconds(6);
            readonly ConcurrentDictionary<int, long> tasks = new ConcurrentDictionary<int, long>();
            readonly ThreadLocal<int> inside = new ThreadLocal<int>();
            public MainLoop Loop;
            public int Count => tasks.Values.Count(since => Stopwatch.GetElapsedTime(Math.Max(since, Interlocked.Read(ref Loop.lastAnswer))) < LongWork);

            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Threading.Tasks.TplEventSource") EnableEvents(source, EventLevel.Informational, (EventKeywords)0x43);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                var loop = Loop;
                if (loop == null || e.Payload == null || e.Payload.Count < 3 || !(e.Payload[2] is int id)) return;
                if (e.EventId == Scheduled && (loop.IsMainThread || inside.Value > 0)) tasks[id] = Stopwatch.GetTimestamp();
                else if (e.EventId == Started && tasks.ContainsKey(id)) inside.Value++;
                else if (e.EventId == Completed && tasks.TryRemove(id, out _) && inside.Value > 0) inside.Value--;
                else return;
                loop.Touch();
            }
        }

        /// <summary>Counts HttpClient's requests in flight through its diagnostic events (Request ... Response, also on failure).</summary>
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
        {
            readonly MainLoop loop;
            readonly List<IDisposable> subscriptions = new List<IDisposable>();
            HttpWatch(MainLoop loop) { this.loop = loop; }

            public static IDisposable Start(MainLoop loop)
            {
                var watch = new HttpWatch(loop);
                lock (watch.subscriptions) watch.subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(watch));
                return watch;
            }

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name != "HttpHandlerDiagnosticListener") return;
                lock (subscriptions) subscriptions.Add(listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response"));
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref loop.requests);
                else if (e.Key == "System.Net.Http.Response") Interlocked.Decrement(ref loop.requests);
                loop.Touch();
            }

            public void OnError(Exception error) { }
            public void OnCompleted() { }

            public void Dispose()
            {
                lock (subscriptions) subscriptions.ForEach(s => s.Dispose());
            }
        }
    }
}
