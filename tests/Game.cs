using System;
using System.IO;
using TaleWorlds.MountAndBlade;
using Xunit;

// The module's state is static: it is loaded once, and no two tests run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A copy of the sample game folder with the module loaded in it as the example loads it.</summary>
static class Game
{
    public static readonly string Folder = Path.Combine(Path.GetTempPath(), "farsisupport-" + Guid.NewGuid().ToString("N"));

    public static readonly MBSubModuleBase Module;

    static Game()
    {
        Lay();
        Module = Program.Start(Folder, "Persian");
    }

    /// <summary>Copies the sample's files over the folder, undoing what earlier tests wrote.</summary>
    public static void Lay()
    {
        string sample = Path.Combine(AppContext.BaseDirectory, "game");
        foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(Folder, Path.GetRelativePath(sample, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
    }

    /// <summary>What action writes to the console, the stand-in game's message log.</summary>
    public static string Log(Action action)
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }
}
