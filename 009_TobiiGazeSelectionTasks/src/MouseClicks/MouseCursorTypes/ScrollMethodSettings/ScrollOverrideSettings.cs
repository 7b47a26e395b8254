/*
 * Builds a table of named scroll-injection providers, then loads per-application scroll overrides
 * from an XML file in common application data, or falls back to built-in defaults if the file is
 * absent. It finally binds each override to the provider whose key equals its Method. The
 * constructor's order matters, because binding needs both the provider table and the override
 * list. Touch-injection providers are registered only when the constructor flag allows it, and an
 * override naming an unregistered method is logged and keeps no assigned provider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Tobii.GazeSelection.Common.Win8;
using Tobii.GazeSelection.Tasks.MouseClicks.MouseCursorTypes.Providers;
using Tobii.GazeSelection.Tasks.MouseClicks.UserInteractionTypes;
using Tobii.GazeSelection.Tasks.MouseClicks.UserInteractionTypes.Providers;
using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.Tasks.MouseClicks.MouseCursorTypes.ScrollMethodSettings
{
    class ScrollOverrideSettings
    {
        /// <summary>
        /// Keys are the method names that each override's Method must match exactly, using the
        /// dictionary's default case-sensitive string comparison.
        /// </summary>
        private Dictionary<string, IUserInteractionProvider> _providers;
        /// <summary>
        /// Holds either the deserialized file contents or the built-in defaults, and its Items are
        /// exposed through Overrides.
        /// </summary>
        private ScrollOverrides _overrides;

        public ScrollOverrideSettings(bool touchInjectionIsAvailable)
        {
            // The same flag gates both the touch providers and the default touch rule, so the
            // defaults always name registered providers.
            InitProviderList(touchInjectionIsAvailable);
            InitOverridesList(touchInjectionIsAvailable);
            SetProviders();
        }

        public IEnumerable<ScrollOverride> Overrides
        {
            get { return _overrides.Items; }
        }

        private void InitProviderList(bool touchInjectionIsAvailable)
        {
            _providers = new Dictionary<string, IUserInteractionProvider>();

            _providers.Add("SENDINPUT", new SimpleUserInteractionProvider(new SendInputUserInteraction()));
            // Same SendInput interaction as above, wrapped by the discrete scroller, so the two
            // keys select different behaviour over one injection mechanism.
            _providers.Add("SENDINPUT_DISCRETE", new SimpleUserInteractionProvider(new DiscreteScrollerWrapper(new SendInputUserInteraction())));

            if (touchInjectionIsAvailable)
            {
                _providers.Add("TOUCHINJECTION", new SimpleUserInteractionProvider(new TouchInjectionUserInteraction()));
                _providers.Add("TOUCHINJECTION_HORIZONTAL_ONLY", new SimpleUserInteractionProvider(new TouchInjectionHorizontalScrollOnlyUserInteraction()));
            }
        }

        private void InitOverridesList(bool touchInjectionIsAvailable)
        {
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Tobii", "GazeSelection", "ScrollOverrides.xml");
            // An existing file fully replaces the defaults rather than being merged with them.
            if (System.IO.File.Exists(path))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ScrollOverrides));
                using (XmlReader reader = XmlReader.Create(path))
                {
                    // Any deserialization exception is not caught here, so it propagates out of
                    // the constructor.
                    _overrides = (ScrollOverrides)serializer.Deserialize(reader);
                }
            }
            else
            {
                _overrides = new ScrollOverrides();
                _overrides.Items = new Collection<ScrollOverride>()
                {
                    new ScrollOverride() { ProcName = "outlook", ClassName = "supergrid", Mode = MonitorMode.Desktop, Method = "SENDINPUT_DISCRETE" },
                    new ScrollOverride() { ProcName = "explorer", ClassName = "directuihwnd", Mode = MonitorMode.Desktop, Method = "SENDINPUT_DISCRETE" }
                };

                // The launcher-mode explorer rule is added only when the touch provider it names
                // has been registered, so the defaults never log an unsupported method.
                if (touchInjectionIsAvailable)
                {
                    _overrides.Items.Add(new ScrollOverride()
                    {
                        ProcName = "explorer",
                        ClassName = "directuihwnd",
                        Mode = MonitorMode.Launcher,
                        Method = "TOUCHINJECTION_HORIZONTAL_ONLY"
                    });
                }
            }
        }

        private void SetProviders()
        {
            foreach (ScrollOverride scrollOverride in _overrides.Items)
            {
                if (_providers.ContainsKey(scrollOverride.Method))
                {
                    scrollOverride.Provider = _providers[scrollOverride.Method];
                }
                else
                {
                    // At least two keys are always registered, so Aggregate never sees an empty
                    // sequence; without touch this gives "SENDINPUT, SENDINPUT_DISCRETE".
                    string methodsAsString = _providers.Keys.Aggregate((s1, s2) => s1 + ", " + s2);
                    // Only logs the problem, so the loop continues binding the remaining
                    // overrides.
                    Log.Error("Unsupported method '" + scrollOverride.Method + "' specified in scroll override settings for class '" + scrollOverride.ClassName + "' and process '" + scrollOverride.ProcName + "' and mode '" + scrollOverride.Mode + "'. Available methods: " + methodsAsString);
                }
            }
        }
    }
}
