/*
 * Builds the gaze-selection shortcut layout and registers it with the provider service of the
 * interaction manager. It first reflects the action properties of GazeSelectionPredefinedAction
 * and each of its base types into a dictionary that maps each action to its localized title. It
 * then picks a layout from the OS version and may place a virtual remote shortcut into the grid.
 * Next it fills the static row, and it hands the finished layout to ShortcutsInitializer as the
 * last step.
 */
namespace Tobii.GazeSelection.Tasks.Shortcuts.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using ZalreRia.SharedComponents.Extensions;
    using ZalreRia.SharedComponents.Shortcuts;
    using ZalreRia.SharedComponents.Shortcuts.Initializer;
    using ZalreRia.SharedComponents.Shortcuts.Initializer.Layouts;
    using ZalreRia.SharedComponents.Shortcuts.Predefined;
    using ZalreRia.SharedComponents.Localization;

    using ZalreRia.SharedComponents.Shortcuts.Utilities.Extensions;
    using ZalreRia.EyeAssist.Client.Applet;


    /// <summary>
    /// Supplies functionality for initializing shortcut components from this implementation assembly.
    /// </summary>
    internal static class GazeSelectionPredefinedShortcutsInitializer
    {
        private const string ShortcutResourcePrefix = "Shortcut.PredefinedAction.";
        internal static void InitializeShortcuts(ShortcutsInteractionManager shortcutsComponent, ILocalizedResources localizedResources)
        {
            if (shortcutsComponent == null) { throw new ArgumentNullException("shortcutsComponent", @"The shortcuts component must not be null."); }
            if (localizedResources == null) { throw new ArgumentNullException("localizedResources", @"The resource manager must not be null."); }
            // Type.GetProperties without FlattenHierarchy does not return static properties
            // declared on base types. Each type up to object is therefore collected and reflected
            // separately, so base actions such as Cancel also get titles.
            var typesToParse = new List<Type>();
            var typeToParse = typeof(GazeSelectionPredefinedAction);
            while (typeToParse != null) {
                typesToParse.Add(typeToParse);
                typeToParse = typeToParse.BaseType;
            }
            var shortcutTitles = SetupShortcutTitles(typesToParse, localizedResources);

            // Windows 7 is the fallback. The later checks overwrite it, so Windows 10 wins over 8
            // and 8.1.
            ILayout layout = new Windows7Layout(shortcutTitles);
            if (Environment.OSVersion.IsWindows80() || Environment.OSVersion.IsWindows81()) layout = new Windows8Layout(shortcutTitles);
            if (Environment.OSVersion.IsWindows10()) layout = new Windows10Layout(shortcutTitles);

            // Add the virtual remote action to the layout if the AAC Virtual Remote is installed
            if (new VirtualRemoteApplication(null).IsInstalled)
            {
                // This cell assignment replaces whatever shortcut the chosen layout already had
                // there. The grid position is [1, 2] on Windows 10 and [2, 2] on the other
                // layouts.
                var virtualRemote = CreatePredefinedShortcut(GazeSelectionPredefinedAction.LaunchVirtualRemote, shortcutTitles, true);
                if (Environment.OSVersion.IsWindows10()) layout.ShortcutsLayout[1, 2] = virtualRemote;
                else layout.ShortcutsLayout[2, 2] = virtualRemote;
            }

            // The static row is built as enabled, static and non-sticky shortcuts. Its order here
            // is hide taskbar, switch side, then cancel.
            layout.StaticShortcutsLayout = new List<PredefinedShortcut>
                {
                    CreatePredefinedShortcut(GazeSelectionPredefinedAction.HideTaskbar, shortcutTitles, true, true, false),
                    CreatePredefinedShortcut(GazeSelectionPredefinedAction.SwitchSide, shortcutTitles, true, true, false),
                    CreatePredefinedShortcut(PredefinedAction.Cancel, shortcutTitles, true, true, false),
                };

            // This call must come after every change to the layout above, because the initializer
            // receives the layout as it stands at that moment.
            new ShortcutsInitializer(shortcutsComponent.ShortcutsProviderService).Initialize(layout);
        }

        /// <summary>
        /// Reads every public IPredefinedAction property of each type with a null target, which
        /// only works for static properties. Each action is keyed to the translation of the prefix
        /// plus its Name, for example "Shortcut.PredefinedAction.SwitchSide". ToDictionary throws
        /// if the same action instance appears twice.
        /// </summary>
        private static Dictionary<IPredefinedAction, string> SetupShortcutTitles(IEnumerable<Type> types, ILocalizedResources resourceManager)
        {
            var shortcutTitles =
                types
                .SelectMany(t =>
                    t.GetProperties()
                        .Where(property => property.PropertyType == typeof(IPredefinedAction))
                        .Select(property => (IPredefinedAction)property.GetValue(null)))
                .ToDictionary(
                    action => action,
                    action => resourceManager.GetTranslation(ShortcutResourcePrefix + action.Name)
                );

            // The title of this action is set manually
            if (shortcutTitles.ContainsKey(GazeSelectionPredefinedAction.LaunchVirtualRemote))
                shortcutTitles[GazeSelectionPredefinedAction.LaunchVirtualRemote] = "Virtual Remote";

            return shortcutTitles;
        }

        private static PredefinedShortcut CreatePredefinedShortcut(IPredefinedAction action, Dictionary<IPredefinedAction, string> titles, bool isEnabled, bool isStatic = false, bool isSticky = false)
        {
            // If the titles dictionary is null or empty, or the action has no entry, the title
            // stays null and is passed on as null.
            string title = null;
            if (titles != null && titles.Any()) titles.TryGetValue(action, out title);
            return action.CreatePredefinedShortcut(title, isEnabled, isStatic, isSticky);
        }
    }
}
