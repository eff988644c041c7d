// Part of the device stand-in (the phone that hosts the app): its UI thread, dispatcher, timers
// and animation ticker. The thread's SynchronizationContext counts the app's async-void work, so
// the device can tell when what a tap started has finished.
using System.Collections.Concurrent;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Dispatching;

namespace Host;

sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new();
    readonly Thread thread;
    int operations;
    volatile bool running;

    public UiThread()
    {
        thread = new Thread(Run) { IsBackground = true, Name = "UI" };
        thread.Start();
    }

    /// <summary>Work is queued or running, or async-void work has not finished.</summary>
    public bool Busy => queue.Count > 0 || running || Volatile.Read(ref operations) > 0;

    /// <summary>Only a queued or running piece of work: awaited work may be waiting on a dialog.</summary>
    public bool Working => queue.Count > 0 || running;

    void Run()
    {
        SetSynchronizationContext(this);
        foreach (var (callback, state) in queue.GetConsumingEnumerable())
        {
            running = true;
            try
            {
                callback(state);
            }
            catch (Exception ex)
            {
                Console.WriteLine("app error: " + ex);
            }
            running = false;
        }
    }

    public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

    public override void Send(SendOrPostCallback d, object state)
    {
        if (Thread.CurrentThread == thread)
        {
            d(state);
            return;
        }
        Exception error = null;
        using var done = new ManualResetEventSlim();
        Post(_ =>
        {
            try { d(state); }
            catch (Exception ex) { error = ex; }
            finally { done.Set(); }
        }, null);
        done.Wait();
        if (error != null)
        {
            throw error;
        }
    }

    public T Invoke<T>(Func<T> func)
    {
        T result = default;
        Send(_ => result = func(), null);
        return result;
    }

    public override SynchronizationContext CreateCopy() => this;
    public override void OperationStarted() => Interlocked.Increment(ref operations);
    public override void OperationCompleted() => Interlocked.Decrement(ref operations);

    // IDispatcher and IDispatcherProvider: MAUI dispatches onto this thread.
    public bool IsDispatchRequired => Thread.CurrentThread != thread;
    public IDispatcher GetForCurrentThread() => this;

    public bool Dispatch(Action action)
    {
        Post(_ => action(), null);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        OperationStarted();
        Task.Delay(delay).ContinueWith(_ => Post(_ => { OperationCompleted(); action(); }, null));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new DispatcherTimer(this);

    sealed class DispatcherTimer(UiThread ui) : IDispatcherTimer
    {
        Timer timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            timer ??= new Timer(_ => ui.Post(_ =>
            {
                if (!IsRepeating)
                {
                    Stop();
                }
                Tick?.Invoke(this, EventArgs.Empty);
            }, null), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}

/// <summary>The screen's refresh: fires the animations on the UI thread about 60 times a second.</summary>
sealed class DeviceTicker(UiThread ui) : ITicker
{
    Timer timer;

    public int MaxFps { get; set; } = 60;
    public Action Fire { get; set; }
    public bool IsRunning => timer != null;
    public bool SystemEnabled => true;

    public void Start()
    {
        timer ??= new Timer(_ => ui.Post(_ => Fire?.Invoke(), null), null, 0, 1000 / MaxFps);
    }

    public void Stop()
    {
        timer?.Dispose();
        timer = null;
    }
}
