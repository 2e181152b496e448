/*
 * Checks the map format and stage tables against the shipped content. It loads .mwm files with
 * CMWMData and reads stage attributes through CStageData and CStgMap. It builds corrupted copies
 * of a map in memory and confirms they are refused with specific messages. One test runs the
 * SaveMap example, fills in its Save As dialog through xdotool, and reads back the map it writes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using MaWorld_csver;
using Xunit;

public class MapDataTests
{
    static readonly string Content = AppContext.BaseDirectory + "Content" + Path.DirectorySeparatorChar;

    static string MapFile(string name)
    {
        return Path.Combine(Content, "MAP", name + ".mwm");
    }

    /// <summary>
    /// Writes the bytes to a fresh temp file and returns the exception LoadData must throw, so its
    /// message can be compared.
    /// </summary>
    static Exception LoadError(byte[] file)
    {
        string path = Path.GetTempFileName();
        File.WriteAllBytes(path, file);
        return Assert.ThrowsAny<Exception>(() => new CMWMData().LoadData(path, true));
    }

    [Fact]
    public void ShippedMapLoadsWithItsStageNameStartAndEnemies()
    {
        CMWMData data = new CMWMData();
        data.LoadData(MapFile("Cave"), true);

        Assert.Equal("Cave", data.StageName);
        Assert.Equal(2, data.InitialCharacterPosition.x);
        Assert.Equal(2, data.InitialCharacterPosition.y);
        Assert.Equal(Direction.Up, (Direction)data.InitialCharacterDirection);
        Assert.Equal(new EnemyData(new CPosition(7, 1), Direction.Down, 0), data.Enemy(0));
        Assert.Equal(new EnemyData(new CPosition(8, 3), Direction.Up, 0), data.Enemy(1));
        // Enemy returns null for the first index past the map's last enemy.
        Assert.Null(data.Enemy(2));
        Assert.Equal(3, data.GetMapData(new CPosition(0, 0)));
        Assert.Equal(256, data.GetMapData(new CPosition(10, 0)));
    }

    [Fact]
    public void ChangedByteIsRefusedAsProtectionViolation()
    {
        byte[] file = File.ReadAllBytes(MapFile("Forest"));
        // Flipping a single bit at offset 40 is enough to change what the load check sees.
        file[40] ^= 1;
        Assert.Equal("MWM Protection Violation", LoadError(file).Message);
    }

    [Fact]
    public unsafe void RevisionBelowThreeIsRefused()
    {
        // Decrypts a shipped map, stores revision 2 and encrypts it again with a valid CRC.
        byte[] file = File.ReadAllBytes(MapFile("Forest"));
        // The first 156 bytes are encrypted, and the int stored right after them is both the CRC
        // and the key.
        int crc = BitConverter.ToInt32(file, 156);
        fixed (byte* p = file)
        {
            // MWCrypt is applied once to decrypt and again with the same key to encrypt, so the
            // same call does both. The new CRC is taken over the plain bytes and is then used as
            // the new key.
            CMWCrypt.MWCrypt(p, 156, crc);
            file[155] = 2;
            crc = CMWCrypt.MWCRC32(p, 156);
            CMWCrypt.MWCrypt(p, 156, crc);
        }
        BitConverter.GetBytes(crc).CopyTo(file, 156);
        Assert.Equal("Invalid MWM format", LoadError(file).Message);
    }

    [Fact]
    public unsafe void CrcIsTheStandardCrc32()
    {
        byte[] check = System.Text.Encoding.ASCII.GetBytes("123456789");
        fixed (byte* p = check)
        {
            // 0xCBF43926 is the well-known CRC-32 check value of "123456789".
            Assert.Equal(unchecked((int)0xCBF43926), CMWCrypt.MWCRC32(p, check.Length));
        }
    }

    [Fact]
    public void ExampleSavesThroughTheDialogAndTheMapLoadsBack()
    {
        string root = AppContext.BaseDirectory;
        // Climbs the parent directories until one contains "examples". The trailing separator is
        // trimmed first, because GetDirectoryName of a path ending in a separator returns that
        // same directory.
        while (!Directory.Exists(Path.Combine(root, "examples")))
        {
            root = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(root));
        }
        Process example = Process.Start("dotnet", new[] { "run", "--no-build", "--project", Path.Combine(root, "examples", "SaveMap") });
        var clock = Stopwatch.StartNew();
        // The anchored pattern matches only a window named exactly "Save As", and polling stops
        // early if the example exits.
        while (GameFixture.Output("search", "--name", "^Save As$") == "")
        {
            Assert.False(example.HasExited, "the example ended without a dialog");
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(60), "the dialog did not open");
            Thread.Sleep(200);
        }
        Thread.Sleep(500);
        // The name has no extension, and the map is read back from this path plus ".mwm".
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        GameFixture.Input("search", "--name", "^Save As$", "windowfocus", "--sync");
        GameFixture.Input("type", "--delay", "20", path);
        GameFixture.Input("key", "Return");
        Assert.True(example.WaitForExit(30000), "the dialog did not close");

        CMWMData data = new CMWMData();
        data.LoadData(path + ".mwm", true);

        Assert.Equal("Forest", data.StageName);
        for (int i = 0; i < 100; i++)
        {
            int x = i % 10, y = i / 10;
            // The expected chip is 3 on the border, 2 at (6, 2) and 1 elsewhere. For example, i =
            // 26 gives x = 6 and y = 2, so 2; i = 5 gives y = 0, so 3.
            int chip = x == 6 && y == 2 ? 2 : x == 0 || y == 0 || x == 9 || y == 9 ? 3 : 1;
            Assert.Equal(chip, data.GetMapData(new CPosition(x, y)));
        }
        Assert.Equal(0x22, (int)data.InitialCharacterPosition);
        Assert.Equal(Direction.Right, (Direction)data.InitialCharacterDirection);
        Assert.Equal(new EnemyData(0x75, Direction.Down, 0), data.Enemy(0));
        Assert.Null(data.Enemy(1));
    }

    [Fact]
    public void StageTableRulesThroughStageData()
    {
        CStageData stage = new CStageData(Content + "STAGE\\Ruins\\STAGE.atr");

        // Rotatability and standability are checked statically on CStgMap. The attribute, danger
        // and goal checks go through the loaded stage table instance.
        Assert.Equal(3, stage.GetMapAttribute(3));
        Assert.True(CStgMap.IsMapRotatable(1));
        Assert.False(CStgMap.IsMapRotatable(3));
        Assert.False(CStgMap.IsMapStandable(3, Direction.Up));
        Assert.True(CStgMap.IsMapStandable(112, Direction.Right));
        Assert.False(CStgMap.IsMapStandable(112, Direction.Left));
        Assert.True(stage.IsMapDangerous(0));
        Assert.True(stage.IsMapDangerous(113));
        Assert.False(stage.IsMapDangerous(1));
        Assert.True(stage.IsMapGoal(2));
        Assert.False(stage.IsMapGoal(1));
    }
}
