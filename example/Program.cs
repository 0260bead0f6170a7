// Plays the game's part for the module: loads it from its SubModule.xml in a game folder laid out
// as the game's, shows texts in the stand-in widgets and opens the initial screen; then plays the
// MCM settings menu's part: shows the module's settings and applies the choices given.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using FarsiSupport;
using MCM.Common;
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
            Console.Error.WriteLine("usage: example GAME_FOLDER LANGUAGE [TEXT_MODE [TEXT_FONT [MENU_FONT [TEXT_SIZE [MENU_SIZE]]]]] < texts (one a line); GAME_FOLDER holds Modules/");
            return 2;
        }
        MBSubModuleBase module = Start(args[0], args[1]);
        ASettings settings = ASettings.Instance;
        if (args.Length > 2)
        {
            settings.TextMode.SelectedValue = args[2];
        }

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
        PrintSettings(settings);

        if (args.Length > 3)
        {
            settings.Font1.SelectedValue = args[3];
            if (args.Length > 4) settings.Font2.SelectedValue = args[4];
            PrintSettings(settings);
            if (args.Length > 5) settings.Fontsize1 = float.Parse(args[5], CultureInfo.InvariantCulture);
            if (args.Length > 6) settings.Fontsize2 = float.Parse(args[6], CultureInfo.InvariantCulture);
            Console.WriteLine("Apply");
            settings.Upfont();
            PrintSettings(settings);
        }
        return 0;
    }

    /// <summary>Prints the settings as the menu draws them, reading the fonts before their sizes.</summary>
    static void PrintSettings(ASettings settings)
    {
        Dropdown<string> font1 = settings.Font1, font2 = settings.Font2;
        Console.WriteLine("Fonts: " + string.Join(", ", font1 ?? new Dropdown<string>(new string[0], 0)));
        Console.WriteLine($"Font1: {font1?.SelectedValue}  Fontsize1: {settings.Fontsize1.ToString("0.00", CultureInfo.InvariantCulture)}");
        Console.WriteLine($"Font2: {font2?.SelectedValue}  Fontsize2: {settings.Fontsize2.ToString("0.00", CultureInfo.InvariantCulture)}");
        Console.WriteLine($"TextMode: {settings.TextMode.SelectedValue}  Lang: {settings.Lang}");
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
