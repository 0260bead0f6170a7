/*
 * Finds the font files (.fnt) and language XML files of installed modules, and edits them to set
 * which font and scale the active language uses. SetFonts scans the modules and fills two shared
 * static collections: a map from font name to path, and a list of language files. The other
 * methods call it lazily through the fontsSet flag before reading them. UpdateFontSettings first
 * writes the scale into the chosen font's file through Updatescale, then points the active
 * language's Map entries at that font through Updatexmlfile. GetpreviousFonts, and Updatescale
 * with a nonzero selector, read the current values back instead of writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace FarsiSupport.Bannerlord
{
    public static class FontManager
    {
        /// <summary>
        /// Keyed by file name without extension; when several modules ship a font with the same
        /// name, the first one scanned keeps the key.
        /// </summary>
        private static readonly Dictionary<string, string> fonts = new Dictionary<string, string>();
        private static readonly List<string> languageFiles = new List<string>();
        private static bool fontsSet = false;
        private static readonly string ModulesPath = GetModulesPath();

        /// <summary>
        /// Looks two directories above the working directory for a Modules folder; for example, a
        /// working directory of Game/bin/Win64 gives Game/Modules. If that folder does not exist,
        /// the working directory itself is scanned.
        /// </summary>
        private static string GetModulesPath()
        {
            string currentDir = Directory.GetCurrentDirectory();
            string modulesCandidate = Path.Combine(Path.GetFullPath(Path.Combine(currentDir, "..", "..")), "Modules");

            if (Directory.Exists(modulesCandidate))
                return modulesCandidate;
            return currentDir;
        }

        public static void SetFonts()
        {
            if (fontsSet)
                return;

            // The flag is set before scanning, so the scan runs at most once per process and later
            // calls return at the guard; files added afterwards are not picked up.
            fontsSet = true;
            fonts.Clear();
            languageFiles.Clear();

            string[] modules = Directory.GetDirectories(ModulesPath);
            foreach (string module in modules)
            {
                // The native module is skipped by folder name, ignoring case, so its fonts and
                // language files are never listed.
                if (string.Equals(Path.GetFileName(module), "native", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string dirfonts = Path.Combine(module, "GUI", "Fonts");

                if (Directory.Exists(dirfonts))
                {
                    string[] langFiles = Directory.GetFiles(dirfonts, "*Languages.xml", SearchOption.TopDirectoryOnly);
                    languageFiles.AddRange(langFiles);

                    string[] subDirs = Directory.GetDirectories(dirfonts);

                    foreach (string subDir in subDirs)
                    {
                        // Fonts come from each immediate subfolder of GUI/Fonts only; .fnt files
                        // directly in GUI/Fonts or nested deeper are not listed.
                        string[] fntFiles = Directory.GetFiles(subDir, "*.fnt", SearchOption.TopDirectoryOnly);

                        foreach (string fntFile in fntFiles)
                        {
                            string fontName = Path.GetFileNameWithoutExtension(fntFile);

                            if (!fonts.ContainsKey(fontName))
                            {
                                fonts.Add(fontName, fntFile);
                            }
                        }
                    }
                }
            }
        }

        public static string[] GetAvailableFonts()
        {
            if (!fontsSet)
            {
                SetFonts();
            }

            return fonts.Keys.ToArray();
        }

        public static string[] GetLanguageFiles()
        {
            if (!fontsSet)
            {
                SetFonts();
            }

            return languageFiles.ToArray();
        }

        /// <summary>
        /// Selector 1 takes the To attribute of the active language's first Map, 2 that of its
        /// last, and any other value leaves the result empty. Each later file that has a matching
        /// Language element with at least one Map overwrites the result, so the last such file
        /// wins; a Map without To gives an empty string.
        /// </summary>
        public static string GetpreviousFonts(int dfontselect)
        {
            string orfont = "";
            string activelangid = ASettings.Instance.Lang;
            string[] languageFiles = FontManager.GetLanguageFiles();

            foreach (var langFile in languageFiles)
            {
                var doc = XDocument.Load(langFile);

                // A file with no root element ends the whole search, returning what earlier files
                // gave.
                if (doc.Root == null)
                {
                    return orfont;
                }

                var farsiLanguageElement = doc.Root
                    .Elements("Language")
                    .FirstOrDefault(el => (string)el.Attribute("id") == activelangid);

                if (farsiLanguageElement != null)
                {
                    var mapElements = farsiLanguageElement.Elements("Map").ToList();

                    if (dfontselect == 1)
                    {
                        if (mapElements.Count > 0)
                        {
                            orfont = mapElements.First().Attribute("To")?.Value ?? string.Empty;
                        }
                    }
                    else if (dfontselect == 2)
                    {
                        if (mapElements.Count > 0)
                        {
                            orfont = mapElements.Last().Attribute("To")?.Value ?? string.Empty;
                        }
                    }
                }
            }

            return orfont;
        }

        public static bool TryGetFontPath(string fontName, out string fontPath)
        {
            if (!fontsSet)
            {
                SetFonts();
            }

            return fonts.TryGetValue(fontName, out fontPath);
        }

        /// <summary>
        /// The scale is written before the mapping; dropnum 0 makes Updatescale write rather than
        /// read.
        /// </summary>
        public static void UpdateFontSettings(string font, string scale, int fontselect, out bool Updateactive)
        {
            FontManager.Updatescale(font, 0, scale);
            FontManager.Updatexmlfile(font, fontselect, out Updateactive);
        }

        public static void Updatexmlfile(string fontname, int fontselect, out bool Updateactive)
        {
            if (!TryGetFontPath(fontname, out var fntfilepath) || fntfilepath == null)
            {
                Updateactive = false;
                Console.WriteLine($"Font '{fontname}' not found.");
                return;
            }

            Updateactive = true;

            string activelangid = ASettings.Instance.Lang;
            string[] languageFiles = FontManager.GetLanguageFiles();

            foreach (var langFile in languageFiles)
            {
                var doc = XDocument.Load(langFile);

                if (doc.Root != null)
                {
                    var farsiLanguageElement = doc.Root
                    .Elements("Language")
                    .FirstOrDefault(el => (string)el.Attribute("id") == activelangid);

                    if (farsiLanguageElement != null)
                    {
                        List<XElement> mapElements = farsiLanguageElement.Elements("Map").ToList();

                        // Selector 1 rewrites up to the first three Map elements and also sets
                        // DefaultFont; selector 2 rewrites up to the last two. With five Maps, 1
                        // changes indices 0 to 2 and 2 changes 3 and 4; with a single Map both
                        // change index 0.
                        if (fontselect == 1)
                        {
                            for (int i = 0; i < Math.Min(3, mapElements.Count); i++)
                            {
                                mapElements[i].SetAttributeValue("To", fontname);
                            }
                            farsiLanguageElement.SetAttributeValue("DefaultFont", fontname);
                        }
                        else if (fontselect == 2)
                        {
                            for (int i = Math.Max(0, mapElements.Count - 2); i < mapElements.Count; i++)
                            {
                                mapElements[i].SetAttributeValue("To", fontname);
                            }
                        }

                        // The file is saved for any selector, even one that changed nothing.
                        doc.Save(langFile);

                    }
                    else
                    {
                        // Updateactive is true once the font is found, and any language file
                        // lacking the active language turns it false for the rest of the loop,
                        // with one message shown per such file.
                        Updateactive = false;
                        ArMBUtil.ShowLocalizedMessage("{=ARSF_10101}برای اعمال تغییرات زبان فارسی را انتخاب کنید", ArMBUtil.Yellow);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing happens if the font is None, empty or unknown, or if its info element or
        /// customScale attribute is absent.
        /// </summary>
        public static void Updatescale(string SelectedValue, int dropnum, string fontScale)
        {
            if (string.IsNullOrEmpty(SelectedValue) || SelectedValue == "None")
            {
                return;
            }

            if (!FontManager.TryGetFontPath(SelectedValue, out var fontPath))
            {
                Console.WriteLine($"Font '{SelectedValue}' not found.");
                return;
            }

            var xmlDoc = XDocument.Load(fontPath);

            if (xmlDoc == null)
            {
                return;
            }

            var infoElement = xmlDoc.Root?.Element("info");

            if (infoElement != null)
            {
                var scaleAttribute = infoElement.Attribute("customScale");
                if (scaleAttribute != null)
                {
                    // dropnum 0 stores fontScale verbatim with no parsing or range check. Values 1
                    // and 2 parse the attribute with the invariant culture, so "1.25" gives 1.25
                    // under any system locale; an unparsable value leaves both settings untouched.
                    if (dropnum == 0)
                    {
                        scaleAttribute.Value = fontScale;
                        xmlDoc.Save(fontPath);
                    }
                    else if (float.TryParse(scaleAttribute.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var scale))
                    {
                        if (dropnum == 1)
                        {
                            ASettings.Instance.Fontsize1 = scale;
                        }
                        else if (dropnum == 2)
                        {
                            ASettings.Instance.Fontsize2 = scale;
                        }
                    }
                }
            }
        }
    }
}
