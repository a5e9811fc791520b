// Stand-in for GDT2.exe, the game that the launcher starts: the real game is a Windows host
// program that can't be had here. It only records the folder it was started in and ends.
using System.IO;

internal class Game
{
    private static void Main()
    {
        // Written relative to the working directory, so the log lands where the launcher pointed it.
        File.WriteAllText("game.log", Directory.GetCurrentDirectory() + "\n");
    }
}
