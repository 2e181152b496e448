using System.Threading;
using MaWorld_csver;
using Microsoft.Xna.Framework.Media;
using Xunit;

/// <summary>
/// The scenes, driven by real key and mouse events from xdotool.
/// </summary>
[Collection("Game")]
public class SceneTests
{
    readonly GameFixture game;

    public SceneTests(GameFixture game)
    {
        this.game = game;
    }

    /// <summary>
    /// Goes to the scene and waits past its first updates, which ignore Enter and clicks.
    /// </summary>
    void Reach(string scene)
    {
        game.WaitFor(() => game.Scenes.CurrentState == scene, scene);
        Thread.Sleep(400);
    }

    void StartOnTitle()
    {
        game.OnGame(() => game.Scenes.CurrentState = "Title");
        Reach("Title");
        // Hovering selects Start; the pointer then leaves the buttons.
        Point(400, 395);
        Point(1, 1);
    }

    /// <summary>
    /// Moves the pointer. Xvfb's SDL reads the new position at the next button event, so a wheel
    /// step, which the game ignores, follows the move.
    /// </summary>
    static void Point(int x, int y)
    {
        GameFixture.Input("mousemove", x.ToString(), y.ToString());
        GameFixture.Input("click", "5");
        Thread.Sleep(150);
    }

    CGameManager Manager
    {
        get { return GameFixture.Field<CGameManager>(game.Scenes.currentScene, "gameManager"); }
    }

    string StagePlayed
    {
        get { return game.OnGame(() => GameFixture.Field<CMap>(Manager, "map").StageName); }
    }

    [Fact]
    public void StartOpensTheTitleWindowWithMusic()
    {
        Assert.NotEqual("", GameFixture.Output("search", "--name", "^MaWorld$"));
        Assert.Equal(800, game.OnGame(() => game.Game.GraphicsDevice.Viewport.Width));
        Assert.Equal(600, game.OnGame(() => game.Game.GraphicsDevice.Viewport.Height));
        StartOnTitle();
        Assert.Equal(MediaState.Playing, game.OnGame(() => MediaPlayer.State));
    }

    [Fact]
    public void TitleKeysReachEachSceneAndTheyComeBack()
    {
        StartOnTitle();
        GameFixture.Key("Down");
        GameFixture.Key("Return");
        Reach("Tutorial");
        GameFixture.Key("Return");
        Assert.Equal("Tutorial", game.Scene);
        GameFixture.Key("Return");
        Reach("Title");

        GameFixture.Key("Right");
        GameFixture.Key("Return");
        Reach("Credit");
        GameFixture.Key("Return");
        Reach("Title");

        GameFixture.Key("Left");
        GameFixture.Key("Up");
        GameFixture.Key("Return");
        Reach("StageSelect");
    }

    [Fact]
    public void TitleClicksReachEachSceneAndTheyComeBack()
    {
        StartOnTitle();
        Point(90, 430);
        GameFixture.Click(90, 430);
        Reach("Credit");
        GameFixture.Click(90, 430);
        Reach("Title");

        Point(400, 515);
        GameFixture.Click(400, 515);
        Reach("Tutorial");
        GameFixture.Click(400, 515);
        GameFixture.Click(400, 515);
        Reach("Title");

        Point(400, 395);
        GameFixture.Click(400, 395);
        Reach("StageSelect");
    }

    [Fact]
    public void ChosenStageIsPlayedAndClearingItLoadsTheNext()
    {
        StartOnTitle();
        GameFixture.Key("Return");
        Reach("StageSelect");
        GameFixture.Key("Down");
        GameFixture.Key("Return");
        Reach("Main");
        Assert.Equal("Cave", StagePlayed);

        StartOnTitle();
        GameFixture.Key("Return");
        Reach("StageSelect");
        GameFixture.Key("Return");
        Reach("Main");
        Assert.Equal("Forest", StagePlayed);

        // Forest is cleared by rotating the block at (3, 2) right twice; the mouse places the cursor.
        Point(338, 190);
        GameFixture.Key("x");
        game.WaitFor(() => Manager.state == GameMode.UserTurn, "the first turn");
        // A user turn's first frame compares the keys with those held before the turn.
        Thread.Sleep(200);
        GameFixture.Key("x");
        game.WaitFor(() => Manager.state == GameMode.Goal, "the goal");
        Point(1, 1);
        GameFixture.Key("Return");
        game.WaitFor(() => GameFixture.Field<CMap>(Manager, "map").StageName == "Cave", "the next stage");
    }
}
