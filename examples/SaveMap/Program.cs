using System;
using MaWorld_csver;

/// <summary>
/// Does a map editor's part: makes a Forest map in memory and saves it with CMWMData.SaveData,
/// which asks for the file name in a SaveFileDialog.
/// </summary>
static class Program
{
    const int Floor = 1, Goal = 2, Wall = 3;

    [STAThread]
    static void Main()
    {
        // Mono's X11 input methods fail on .NET; this must be set before the dialog is made.
        Environment.SetEnvironmentVariable("MONO_WINFORMS_XIM_STYLE", "disabled");

        // Walls round the edge and floor inside. The player walks right along row 2 to the goal,
        // one step for each block rotated; the enemy walks up and down column 7.
        int[,] chips = new int[10, 10];
        for (int x = 0; x < 10; x++)
        {
            for (int y = 0; y < 10; y++)
            {
                chips[x, y] = x == 0 || y == 0 || x == 9 || y == 9 ? Wall : Floor;
            }
        }
        chips[6, 2] = Goal;
        CCharacter player = new CCharacter(new CPosition(2, 2), new CDirection(Direction.Right), null);
        CEnemy[] enemies = { new CEnemy(new CPosition(7, 5), new CDirection(Direction.Down), null, 0) };

        CMWMData.SaveData(new CMap(null, chips, "SaveMap"), player, enemies, "Forest");
    }
}
