// Test helper: the text keys a program's sources look up, found in their code (FindResource,
// TryFindResource, GetTranslation and the methods that hand a key on to them) and XAML (resource
// references and EnumConverterItem keys), less the keys their XAML defines itself; and the keys
// that a text table, read as the programs read it, lacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ZalreRia.SharedComponents.Localization;

namespace Tobii.QuavaRia.Tests
{
    public static class LocalizedTextKeys
    {
        private static readonly Regex[] CodeLookups =
        {
            new Regex(@"\b(?:FindResource|TryFindResource|GetTranslation|GetResourceString|ShowCalibrationFinishedMessage)\(\s*""(\w+)"""),
            // Command group names (026) and message box captions (027).
            new Regex(@"CommandGroupType\.\w+\s*,\s*""(\w+)"""),
            new Regex(@"\b(?:Show|Create)\(\s*\w+\s*,\s*""(\w+)"""),
        };

        private static readonly Regex[] XamlLookups =
        {
            new Regex(@"\{(?:Dynamic|Static)Resource\s+(?:ResourceKey=)?(\w+)\s*\}"),
            new Regex(@"\bResourceKey=""(\w+)"""),
        };

        private static readonly Regex XamlDefinition = new Regex(@"\bx:Key=""(\w+)""");

        /// <summary>
        /// The keys looked up in the src folders of the given numbered folders.
        /// </summary>
        public static ISet<string> LookedUpIn(params string[] folders)
        {
            var keys = new SortedSet<string>(StringComparer.Ordinal);
            var defined = new HashSet<string>(StringComparer.Ordinal);
            string root = SourceRoot();
            foreach (string folder in folders)
            {
                foreach (string file in Directory.GetFiles(Path.Combine(root, folder, "src"), "*.*", SearchOption.AllDirectories))
                {
                    bool isXaml = file.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase);
                    if (!isXaml && !file.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    string text = File.ReadAllText(file);
                    foreach (Regex lookup in isXaml ? XamlLookups : CodeLookups)
                    {
                        keys.UnionWith(lookup.Matches(text).Cast<Match>().Select(m => m.Groups[1].Value));
                    }

                    if (isXaml)
                    {
                        defined.UnionWith(XamlDefinition.Matches(text).Cast<Match>().Select(m => m.Groups[1].Value));
                    }
                }
            }

            keys.ExceptWith(defined);
            return keys;
        }

        /// <summary>
        /// The keys that have no text in the table of the localized resources assembly loaded by
        /// the given version, as the server and the settings app load and read it.
        /// </summary>
        public static IList<string> MissingFromTable(IEnumerable<string> keys, object version)
        {
            Assembly table = Assembly.Load(string.Format("Tobii.QuavaRia.LocalizedResources, Version={0}, Culture=neutral", version));
            using (var resources = new LocalizedResourceManager())
            {
                resources.SetSourceAssembly(table);
                return keys.Where(key => resources.GetTranslation(key) == key).ToList();
            }
        }

        private static string SourceRoot()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "GazeSuite.sln")))
            {
                folder = folder.Parent;
            }

            return folder.FullName;
        }
    }
}
