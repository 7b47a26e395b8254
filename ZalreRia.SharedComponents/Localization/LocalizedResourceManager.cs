using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Utilities;

namespace ZalreRia.SharedComponents.Localization
{
    /// <summary>
    /// Reads the string table (.resources) embedded in a source assembly, with its satellite
    /// cultures, and copies it into a WPF resource dictionary so that views find the texts by key.
    /// </summary>
    public class LocalizedResourceManager : DisposableBase, ILocalizedResources
    {
        private const string ResourcesExtension = ".resources";
        private const string CompiledXamlResources = ".g.resources";

        private ResourceManager _resourceManager;

        public LocalizedResourceManager()
        {
            CurrentCulture = CultureInfo.CurrentUICulture;
        }

        public event EventHandler<CultureChangedEventArgs> CultureChanged;

        public CultureInfo CurrentCulture { get; private set; }

        /// <summary>
        /// Takes the assembly's first embedded string table as the source of translations; WPF's
        /// compiled XAML (.g.resources) is no string table.
        /// </summary>
        public void SetSourceAssembly(Assembly assembly)
        {
            var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(name => name.EndsWith(ResourcesExtension, StringComparison.Ordinal) && !name.EndsWith(CompiledXamlResources, StringComparison.Ordinal));
            _resourceManager = resourceName == null
                                   ? null
                                   : new ResourceManager(resourceName.Substring(0, resourceName.Length - ResourcesExtension.Length), assembly);
        }

        /// <summary>
        /// The text for the key in the current culture; the key itself when there is none.
        /// </summary>
        public string GetTranslation(string key)
        {
            var translation = _resourceManager == null ? null : _resourceManager.GetString(key, CurrentCulture);
            return translation ?? key;
        }

        /// <summary>
        /// Makes the culture current and puts every text of it (neutral texts where it has none)
        /// into the dictionary under its key.
        /// </summary>
        public void ApplyResources(CultureInfo culture, ResourceDictionary resources)
        {
            CurrentCulture = culture;
            if (_resourceManager != null)
            {
                var neutral = _resourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false);
                if (neutral != null)
                {
                    foreach (DictionaryEntry entry in neutral)
                    {
                        resources[entry.Key] = _resourceManager.GetString((string)entry.Key, culture) ?? entry.Value;
                    }
                }
            }

            CultureChanged.Raise(this, new CultureChangedEventArgs(culture));
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged && _resourceManager != null)
            {
                _resourceManager.ReleaseAllResources();
                _resourceManager = null;
            }
        }
    }
}
