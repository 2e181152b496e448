/*
 * Tests the board rules by loading hand-built Ruins maps into a fresh CGameManager and driving it
 * turn by turn on the game's thread. Private members are reached by reflection: the manager's map,
 * enemies and static cursor, its rotate and undo methods, and CKeyState's counter for the undo
 * key. Turn does one rotation, then updates until the character turn ends, so every assertion sees
 * the board between user turns.
 */
using System;
using System.Reflection;
using MaWorld_csver;
using Microsoft.Xna.Framework.Media;
using Xunit;

/// <summary>
/// The board's rules, played through CGameManager's test-play map on the running game's thread.
/// </summary>
[Collection("Game")]
public class BoardTests
{
    /// <summary>
    /// Chip numbers the maps are built from; other chips appear as bare numbers.
    /// </summary>
    const int Floor = 1, Goal = 2, Wall = 3, Spikes = 4, Ice = 6, Jump = 7, TurnRight = 8, Breakable = 16;
    readonly GameFixture game;
    CGameManager manager;
    CCharacter player;
    /// <summary>
    /// Read back from the manager after Load, so the assertions look at the enemies the manager
    /// moves.
    /// </summary>
    CEnemy[] enemies;

    public BoardTests(GameFixture game)
    {
        this.game = game;
        // No scene reads the input while the board is played here.
        game.OnGame(() => game.Scenes.CurrentState = "");
    }

    /// <summary>
    /// Reads a private field of CGameManager by name; pass null as the owner for a static field
    /// such as cursor.
    /// </summary>
    static object Get(object owner, string name)
    {
        return typeof(CGameManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(owner);
    }

    int[,] Map
    {
        get { return ((CMap)Get(manager, "map")).MapCurrent; }
    }

    /// <summary>
    /// A Ruins board of floor with the given chips, the player at (px, py) and enemies given as x, y, direction.
    /// </summary>
    void Load(Action<int[,]> chips, int px, int py, Direction facing, params int[] enemyData)
    {
        int[,] map = new int[10, 10];
        for (int i = 0; i < 100; i++)
        {
            // i % 10 is x and i / 10 is y, so all 100 cells start as floor before chips changes
            // any.
            map[i % 10, i / 10] = Floor;
        }
        chips(map);
        var content = game.Game.Content;
        player = new CCharacter(new CPosition(px, py), new CDirection(facing), new CCharacterImage(true, true, 4, content, "IMAGE\\CHARACTER"));
        enemies = new CEnemy[4];
        for (int i = 0; i * 3 < enemyData.Length; i++)
        {
            // Each enemy takes three values, so 6, 6, (int)Direction.Down is one enemy at (6, 6)
            // facing Down.
            enemies[i] = new CEnemy(new CPosition(enemyData[i * 3], enemyData[i * 3 + 1]), new CDirection(enemyData[i * 3 + 2]), null, 0);
        }
        manager = new CGameManager(AppContext.BaseDirectory + "Content\\", content);
        manager.LoadMap(content, map, player, enemies, "Ruins");
        enemies = (CEnemy[])Get(manager, "Enemys");
    }

    /// <summary>
    /// Rotates the block at (cx, cy) as the user turn does, without the character turn.
    /// </summary>
    void Rotate(int cx, int cy, bool right)
    {
        // cursor is a static field, so setting it here moves the cursor the manager rotates
        // around.
        CPosition cursor = (CPosition)Get(null, "cursor");
        cursor.x = cx;
        cursor.y = cy;
        typeof(CGameManager).GetMethod(right ? "RotateMapRight" : "RotateMapLeft", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null);
    }

    /// <summary>
    /// One user turn: a rotation of the block at (cx, cy), which no character stands on unless a
    /// test says so, then the character turn to its end.
    /// </summary>
    GameMode Turn(int cx = 8, int cy = 8, bool right = true)
    {
        Rotate(cx, cy, right);
        // Capped at 400 updates, so a turn that never ends stops the loop instead of hanging the
        // test.
        for (int i = 0; i < 400 && manager.state == GameMode.CharacterTurn; i++)
        {
            manager.Update();
        }
        return manager.state;
    }

    /// <summary>
    /// The user turn's undo, as on the update where C went down.
    /// </summary>
    void Undo()
    {
        FieldInfo undoKey = typeof(CKeyState).GetField("c", BindingFlags.NonPublic | BindingFlags.Static);
        // CKeyState.C reads true while this counter is 1, so UserUndo sees C as just pressed.
        undoKey.SetValue(null, 1);
        typeof(CGameManager).GetMethod("UserUndo", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null);
        // Cleared so that C reads false again afterward.
        undoKey.SetValue(null, 0);
    }

    void AssertAt(CCharacter c, int x, int y, Direction facing)
    {
        // Compares a tuple, so a failure shows position and facing together.
        Assert.Equal((x, y, facing), (c.x, c.y, c.DirectionCurrent));
    }

    [Fact]
    public void RotationTurnsChipsAndTheCharactersOnThemAndARefusedOneChangesNothing()
    {
        game.OnGame(() =>
        {
            // The block at (4, 4) holds the player at its top-left and the enemy at its
            // bottom-right; the wall at (0, 0) makes the first rotation fail.
            Load(m => { m[5, 4] = 117; m[0, 0] = Wall; }, 4, 4, Direction.Up, 5, 5, (int)Direction.Left);

            Rotate(0, 0, false);
            Assert.Equal(GameMode.UserTurn, manager.state);
            // A refused rotation leaves the user turn running and the board unchanged.
            Assert.Equal(Wall, Map[0, 0]);

            Rotate(4, 4, true);
            Assert.Equal(GameMode.CharacterTurn, manager.state);
            // In the right rotation, chip 117 moves from top-right to bottom-right as 118. The
            // player moves from top-left to top-right and turns from Up to Right. The enemy moves
            // from bottom-right to bottom-left and turns from Left to Up.
            Assert.Equal(118, Map[5, 5]);
            Assert.Equal(Floor, Map[5, 4]);
            AssertAt(player, 5, 4, Direction.Right);
            AssertAt(enemies[0], 4, 5, Direction.Up);

            Load(m => m[5, 4] = 117, 4, 4, Direction.Up);
            Rotate(4, 4, false);
            // A left rotation moves 117 from top-right to top-left as 116, and moves the player
            // from top-left to bottom-left, turning it from Up to Left.
            Assert.Equal(116, Map[4, 4]);
            AssertAt(player, 4, 5, Direction.Left);
            return 0;
        });
    }

    [Fact]
    public void CharacterTurnStepsEveryoneAndTurnsBackAtAWall()
    {
        game.OnGame(() =>
        {
            Load(m => m[3, 1] = Wall, 1, 1, Direction.Right, 6, 6, (int)Direction.Down, 6, 3, (int)Direction.Up, 6, 2, (int)Direction.Down);

            Assert.Equal(GameMode.UserTurn, Turn());
            AssertAt(player, 2, 1, Direction.Right);
            AssertAt(enemies[0], 6, 7, Direction.Down);
            // An enemy ahead makes an enemy turn back in place.
            AssertAt(enemies[1], 6, 3, Direction.Down);
            AssertAt(enemies[2], 6, 2, Direction.Up);

            Assert.Equal(GameMode.UserTurn, Turn());
            // From (2, 1), facing the wall at (3, 1), the player turns back and still takes its
            // step, ending at (1, 1).
            AssertAt(player, 1, 1, Direction.Left);
            return 0;
        });
    }

    [Fact]
    public void MovingChipsSlideJumpAndTurn()
    {
        game.OnGame(() =>
        {
            Load(m => { m[2, 1] = Ice; m[3, 1] = Ice; }, 1, 1, Direction.Right);
            Turn();
            // Two ice cells carry the player from (1, 1) across both to (4, 1) in one turn.
            AssertAt(player, 4, 1, Direction.Right);

            Load(m => m[2, 1] = Jump, 1, 1, Direction.Right);
            Turn();
            AssertAt(player, 4, 1, Direction.Right);

            Load(m => { m[2, 1] = Jump; m[4, 1] = Wall; }, 1, 1, Direction.Right);
            Turn();
            // With the landing cell walled, the player ends on (3, 1) facing back.
            AssertAt(player, 3, 1, Direction.Left);

            Load(m => { m[2, 1] = Jump; m[3, 1] = Wall; m[4, 1] = Wall; }, 1, 1, Direction.Right);
            Turn();
            // With (3, 1) and (4, 1) walled, the player stops on the jump chip itself, facing
            // back.
            AssertAt(player, 2, 1, Direction.Left);

            Load(m => { m[2, 1] = TurnRight; m[2, 2] = 9; }, 1, 1, Direction.Right);
            Turn();
            // The turn-right chip turns the player from Right to Down on arrival; the next step,
            // onto chip 9 at (2, 2), leaves it facing Right.
            AssertAt(player, 2, 1, Direction.Down);
            Turn();
            AssertAt(player, 2, 2, Direction.Right);

            Load(m => m[2, 1] = 116, 1, 1, Direction.Right);
            Turn();
            // Chip 116 stops the player on it, facing back Left.
            AssertAt(player, 2, 1, Direction.Left);
            return 0;
        });
    }

    [Fact]
    public void DangerOneWayAndGoalEndTheTurn()
    {
        game.OnGame(() =>
        {
            Load(m => m[2, 1] = Spikes, 1, 1, Direction.Right);
            Assert.Equal(GameMode.GameOver, Turn());

            Load(m => m[2, 1] = 112, 1, 1, Direction.Right);
            // Chip 112, entered moving right, ends the game just as spikes do.
            Assert.Equal(GameMode.GameOver, Turn());

            Load(m => m[0, 1] = 112, 1, 1, Direction.Left);
            Assert.Equal(GameMode.UserTurn, Turn());
            // Approached moving left from (1, 1), it is not entered: the player turns back and
            // ends at (2, 1) facing Right.
            AssertAt(player, 2, 1, Direction.Right);

            Load(m => m[2, 1] = Goal, 1, 1, Direction.Right);
            Assert.Equal(GameMode.Goal, Turn());
            // The goal ends the turn in GameMode.Goal, while IsGoalFlg is still false right after
            // it.
            Assert.False(manager.IsGoalFlg);
            return 0;
        });
    }

    [Fact]
    public void EnemyContactEndsTheGameAndAnEnemyOnDangerDies()
    {
        game.OnGame(() =>
        {
            // The enemy at (3, 1) walks toward the player from the far side of (2, 1).
            Load(m => m[6, 7] = Spikes, 1, 1, Direction.Right, 3, 1, (int)Direction.Left, 6, 6, (int)Direction.Down);
            Assert.Equal(GameMode.GameOver, Turn());
            Assert.True(player.IsDead);

            Load(m => m[6, 7] = Spikes, 1, 1, Direction.Up, 6, 6, (int)Direction.Down);
            Turn();
            // The enemy walks onto the spikes at (6, 7) and is marked dead.
            Assert.True(enemies[0].IsDead);
            Turn();
            // A dead enemy stays where it died.
            AssertAt(enemies[0], 6, 7, Direction.Down);
            return 0;
        });
    }

    [Fact]
    public void BreakableFloorBreaksAfterTheNextTurnAndUndoPutsEverythingBack()
    {
        game.OnGame(() =>
        {
            // Chip 117 at (4, 4) gives the second Turn a block rotation that Undo must put back,
            // and the enemy checks that characters are restored too.
            Load(m => { m[2, 1] = Breakable; m[4, 4] = 117; }, 1, 1, Direction.Right, 6, 6, (int)Direction.Down);
            Turn();
            // Undone, the floor stepped on in that turn is forgotten.
            Undo();
            AssertAt(player, 1, 1, Direction.Right);
            Assert.Equal(GameMode.UserTurn, Turn());
            // Stepped on again in this turn, the floor is still whole at the turn's end.
            Assert.Equal(Breakable, Map[2, 1]);
            Turn(4, 4);
            AssertAt(player, 3, 1, Direction.Right);
            // One turn later it is a hole (0), and the rotation has moved 117 to (5, 4) as 118.
            Assert.Equal(0, Map[2, 1]);
            Assert.Equal(118, Map[5, 4]);

            Undo();
            AssertAt(player, 2, 1, Direction.Right);
            AssertAt(enemies[0], 6, 7, Direction.Down);
            Assert.Equal(Breakable, Map[2, 1]);
            // Undo puts the player, the enemy, the floor and the rotated block back as they were
            // before that turn.
            Assert.Equal(117, Map[4, 4]);
            // The floor's count went back too, so it breaks again on the turn after.
            Turn();
            Assert.Equal(0, Map[2, 1]);
            return 0;
        });
    }

    [Fact]
    public void MapNamedWhenTheManagerIsMadeLoadsWithItsStageSong()
    {
        game.OnGame(() =>
        {
            var content = game.Game.Content;
            // The map is named in the constructor, and the checks run after one Update.
            manager = new CGameManager(AppContext.BaseDirectory + "Content\\", "Forest.mwm", content);
            manager.Update();
            Assert.Equal("Forest", ((CMap)Get(manager, "map")).StageName);
            // ContentManager returns its cached instance for an asset name, so Same holds only
            // when the manager loaded the stage song under that name.
            Assert.Same(content.Load<Song>("Stage\\Forest\\BGM"), Get(manager, "BGM"));
            return 0;
        });
    }
}
