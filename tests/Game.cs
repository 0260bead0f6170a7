using System;
using System.IO;
using FarsiSupport;
using TaleWorlds.Localization;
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

    /// <summary>Undoes what earlier tests changed: the sample's files, Persian active, text mode FSI.</summary>
    public static void Reset()
    {
        Lay();
        MBTextManager.ActiveTextLanguage = "Persian";
        ASettings.Instance.TextMode.SelectedValue = "FSI";
        FarsiSettingsVar.UpdateFromSettings();
    }

    static void Lay()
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
