using System;
using System.IO;
using System.Reflection;
using MaWorld_csver;
using Xunit;

public class MapDataTests
{
    static readonly string Content = AppContext.BaseDirectory + "Content" + Path.DirectorySeparatorChar;

    static string MapFile(string name)
    {
        return Path.Combine(Content, "MAP", name + ".mwm");
    }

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
        Assert.Null(data.Enemy(2));
        Assert.Equal(3, data.GetMapData(new CPosition(0, 0)));
        Assert.Equal(256, data.GetMapData(new CPosition(10, 0)));
    }

    [Fact]
    public void ChangedByteIsRefusedAsProtectionViolation()
    {
        byte[] file = File.ReadAllBytes(MapFile("Forest"));
        file[40] ^= 1;
        Assert.Equal("MWM Protection Violation", LoadError(file).Message);
    }

    [Fact]
    public unsafe void RevisionBelowThreeIsRefused()
    {
        // Decrypts a shipped map, stores revision 2 and encrypts it again with a valid CRC.
        byte[] file = File.ReadAllBytes(MapFile("Forest"));
        int crc = BitConverter.ToInt32(file, 156);
        fixed (byte* p = file)
        {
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
            Assert.Equal(unchecked((int)0xCBF43926), CMWCrypt.MWCRC32(p, check.Length));
        }
    }

    [Fact]
    public void EncodedMapLoadsBackEqual()
    {
        int[,] chips = new int[10, 10];
        for (int i = 0; i < 100; i++)
        {
            chips[i % 10, i / 10] = i + 17;
        }
        CCharacter player = new CCharacter(new CPosition(3, 5), new CDirection(Direction.Right), null);
        CEnemy[] enemies = { new CEnemy(new CPosition(9, 0), new CDirection(Direction.Down), null, 2), null };
        MethodInfo encode = typeof(CMWMData).GetMethod("Encode", BindingFlags.NonPublic | BindingFlags.Static, null,
            new[] { typeof(CMap), typeof(CCharacter), typeof(CEnemy[]), typeof(string) }, null);
        byte[] file = (byte[])encode.Invoke(null, new object[] { new CMap(null, chips, "mapname"), player, enemies, "Ruins" });

        string path = Path.GetTempFileName();
        File.WriteAllBytes(path, file);
        CMWMData data = new CMWMData();
        data.LoadData(path, true);

        Assert.Equal("Ruins", data.StageName);
        for (int i = 0; i < 100; i++)
        {
            Assert.Equal(i + 17, data.GetMapData(new CPosition(i % 10, i / 10)));
        }
        Assert.Equal(0x35, (int)data.InitialCharacterPosition);
        Assert.Equal(Direction.Right, (Direction)data.InitialCharacterDirection);
        Assert.Equal(new EnemyData(0x90, Direction.Down, 2), data.Enemy(0));
        Assert.Null(data.Enemy(1));
    }

    [Fact]
    public void StageTableRulesThroughStageData()
    {
        CStageData stage = new CStageData(Content + "STAGE\\Ruins\\STAGE.atr");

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
