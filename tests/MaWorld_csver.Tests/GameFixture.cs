/*
 * Runs one real Game1 on a dedicated thread for every test in the "Game" collection, and lets the
 * tests reach into it safely. Test threads queue delegates, and a Runner component drains that
 * queue in each Update, so game state is touched only between frames. OnGame and WaitFor block the
 * caller until their delegate has run on the game thread. Input, Key and Click drive the real
 * window by running xdotool as a child process.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using MaWorld_csver;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One Game1, run as Program runs it, on a thread of its own for all the tests of the collection.
/// Work that touches the game runs on that thread, between two frames.
/// </summary>
public class GameFixture : IDisposable
{
    /// <summary>
    /// Assigned on the game thread inside the thread body, and set before the first Update, so it
    /// is ready once the constructor's wait returns.
    /// </summary>
    public Game1 Game;
    /// <summary>
    /// Filled by any thread and emptied only by Runner.Update on the game thread.
    /// </summary>
    readonly ConcurrentQueue<Action> work = new ConcurrentQueue<Action>();
    readonly Thread thread;

    public GameFixture()
    {
        var started = new ManualResetEventSlim();
        thread = new Thread(() =>
        {
            using (Game = new Game1())
            {
                Game.Components.Add(new Runner(Game, work, started));
                Game.Run();
            }
        });
        thread.Start();
        // The constructor blocks until the first Update has run, or fails after 60 seconds.
        Assert.True(started.Wait(TimeSpan.FromSeconds(60)), "the game did not start");
        // Moves the pointer to the corner, then sends button 5, a wheel step, before any test
        // starts.
        Input("mousemove", "1", "1");
        Input("click", "5");
    }

    /// <summary>
    /// Blocks until the next frame runs f. An exception from f reaches the caller wrapped in an
    /// AggregateException by Task.Result. It must not be called from the game thread, because the
    /// queue is only drained there and the wait would never end.
    /// </summary>
    public T OnGame<T>(Func<T> f)
    {
        var done = new TaskCompletionSource<T>();
        work.Enqueue(() =>
        {
            try { done.SetResult(f()); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task.Result;
    }

    public static T Field<T>(object owner, string name)
    {
        // Finds only non-public instance fields declared on the runtime type of owner, and throws
        // NullReferenceException if the name is absent.
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    public SceneManager Scenes
    {
        // Reads game state without switching threads, so callers wrap it in OnGame, as Scene does.
        get { return Field<SceneManager>(Game, "sceneManager"); }
    }

    public string Scene
    {
        get { return OnGame(() => Scenes.CurrentState); }
    }

    /// <summary>
    /// Waits until the condition, read on the game's thread, holds.
    /// </summary>
    public void WaitFor(Func<bool> condition, string what)
    {
        var clock = Stopwatch.StartNew();
        // Each poll is one full trip to the game thread, repeated every 50 ms until 30 seconds
        // have passed.
        while (!OnGame(condition))
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "timed out waiting for " + what);
            Thread.Sleep(50);
        }
    }

    public static void Input(params string[] args)
    {
        Process.Start("xdotool", args).WaitForExit();
    }

    public static string Output(params string[] args)
    {
        Process p = Process.Start(new ProcessStartInfo("xdotool", args) { RedirectStandardOutput = true });
        // Returns an empty string when xdotool prints nothing, which callers use as "window not
        // found".
        return p.StandardOutput.ReadToEnd().Trim();
    }

    /// <summary>
    /// A key held long enough for a frame to see it down.
    /// </summary>
    public static void Key(string key)
    {
        Input("keydown", key);
        Thread.Sleep(120);
        Input("keyup", key);
        Thread.Sleep(120);
    }

    public static void Click(int x, int y, int button = 1)
    {
        Input("mousemove", x.ToString(), y.ToString());
        Thread.Sleep(120);
        Input("mousedown", button.ToString());
        Thread.Sleep(120);
        Input("mouseup", button.ToString());
        Thread.Sleep(120);
    }

    public void Dispose()
    {
        // Exit is queued like any other work, so it runs at the next frame on the game thread.
        work.Enqueue(() => Game.Exit());
        thread.Join(TimeSpan.FromSeconds(30));
    }

    class Runner : GameComponent
    {
        readonly ConcurrentQueue<Action> work;
        readonly ManualResetEventSlim started;

        public Runner(Game game, ConcurrentQueue<Action> work, ManualResetEventSlim started) : base(game)
        {
            this.work = work;
            this.started = started;
        }

        public override void Update(GameTime gameTime)
        {
            // Setting it again on later frames has no further effect.
            started.Set();
            Action a;
            // Runs everything queued so far within this one frame.
            while (work.TryDequeue(out a))
            {
                a();
            }
        }
    }
}

/// <summary>
/// Test classes marked [Collection("Game")] share this single fixture.
/// </summary>
[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
