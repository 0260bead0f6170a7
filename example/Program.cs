// Plays the game's part for the module: loads it from its SubModule.xml in a game folder laid out
// as the game's, shows texts in the stand-in widgets and opens the initial screen.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.TwoDimension;

public static class Program
{
    /// <summary>The widgets' width in characters.</summary>
    public const int Width = 24;

    public static int Main(string[] args)
    {
        if (args.Length < 2 || !Directory.Exists(Path.Combine(args[0], "Modules")))
        {
            Console.Error.WriteLine("usage: example GAME_FOLDER LANGUAGE < texts (one a line); GAME_FOLDER holds Modules/");
            return 2;
        }
        MBSubModuleBase module = Start(args[0], args[1]);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var (text, richText) = Show(line);
            Console.WriteLine("Text:");
            foreach (string drawn in text.MeshGenerator.Lines) Console.WriteLine("  |" + drawn + "|");
            Console.WriteLine("RichText:");
            foreach (string drawn in richText.TextOutput.Lines) Console.WriteLine("  |" + drawn + "|");
        }

        // The initial screen, then again as on returning to the main menu.
        Call(module, "OnBeforeInitialModuleScreenSetAsRoot");
        Call(module, "OnBeforeInitialModuleScreenSetAsRoot");
        return 0;
    }

    /// <summary>
    /// Runs from GAME/bin/Win64_Shipping_Client with the given active language, and loads the
    /// module as the game does: the DLL and class that SubModule.xml names, then OnSubModuleLoad.
    /// </summary>
    public static MBSubModuleBase Start(string game, string language)
    {
        string bin = Path.Combine(Path.GetFullPath(game), "bin", "Win64_Shipping_Client");
        Directory.CreateDirectory(bin);
        Directory.SetCurrentDirectory(bin);
        MBTextManager.ActiveTextLanguage = language;

        XElement subModule = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "SubModule.xml")).Root.Element("SubModules").Element("SubModule");
        Assembly assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, (string)subModule.Element("DLLName").Attribute("value")));
        var module = (MBSubModuleBase)Activator.CreateInstance(assembly.GetType((string)subModule.Element("SubModuleClassType").Attribute("value"), true));
        Call(module, "OnSubModuleLoad");
        return module;
    }

    /// <summary>Calls one of the hooks that the game calls on a module.</summary>
    public static void Call(MBSubModuleBase module, string hook)
    {
        typeof(MBSubModuleBase).GetMethod(hook, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(module, null);
    }

    /// <summary>Shows value in a Text and in a RichText widget, laid out and drawn as the game does.</summary>
    public static (Text, RichText) Show(string value)
    {
        var text = new Text(Width) { Value = value };
        text.RecalculateTextMesh(1f);
        var richText = new RichText(Width) { Value = value };
        richText.CalculateTextOutput();
        return (text, richText);
    }
}
