using Tobii.EyeTracking;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Platform;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    /// <summary>
    /// Factory class responsible for creating the EyeTrackerConnection
    /// </summary>
    public sealed class EyeTrackerConnectionFactory : IEyeTrackerConnectionFactory
    {
        /// <summary>
        /// Extension names handed to DranemexFactory; GetSuggestedExtension only ever returns one of
        /// these two, or null.
        /// </summary>
        private const string Dranemex2Extension = "Dranemex2";
        private const string Dranemex3Extension = "Dranemex3";
        
        /// <summary>
        /// Shared by every connection this factory creates, so the keys are registered once per
        /// process in the static constructor.
        /// </summary>
        private static readonly IDranemexPpuKeyStore PpuKeyStore;

        static EyeTrackerConnectionFactory()
        {
            PpuKeyStore = new DranemexClientPpuKeyStore();
            PpuKeyStore.AddKey(2, "<PPU_KEY_2>");
            PpuKeyStore.AddKey(3, "<PPU_KEY_3>");
            PpuKeyStore.AddKey(4, "<PPU_KEY_4>");
            PpuKeyStore.AddKey(5, "<PPU_KEY_5>");
        }

        public IEyeTrackerConnection CreateConnection(PlatformInfo info, IProvideSettings settings, IErrorReportingService reportError)
        {
            // Extension is priortized in the following way:
            //   1. If the application demands using the default extension, use that.
            //   2. If the platform information has a suggestion and it can be used, use it.
            //   3. Use the default extension from settings.

            EyeTrackerSettings eyeTrackerSettings = settings.GetEyeTrackerSettings();

            // 3. Use default if no other extension has been suggested.
            string extension = eyeTrackerSettings.DefaultDranemexExtension;

            // 2. Check if the platform information suggests an extension.
            if (eyeTrackerSettings.AlwaysUseDefaultDranemexExtension == false)
            {
                // A non-null suggestion always wins over the default here; only the
                // AlwaysUseDefaultDranemexExtension setting can block it.
                string suggestedExtension = GetSuggestedExtension(info);

                // Use a valid suggested extension.
                extension = suggestedExtension ?? extension;
            }

            reportError.LogInfoFormat("Trying to create DRANEMEX client with \"{0}\" extension.", extension);
            // DranemexFactory.ExtensionName is static state, so it must be set before CreateClient
            // below, which builds the client for whatever name is set at that moment.
            DranemexFactory.ExtensionName = extension;

            IEyeTrackerConnection connection = new EyeTrackerConnection(DranemexFactory.CreateClient(), PpuKeyStore, reportError, extension);
            return connection;
        }

        /// <summary>
        /// Returns null when the platform has no known match; the caller then keeps the settings
        /// default. Both the type and the model are checked for MyTobii, so a MyTobii device with
        /// another model gets null.
        /// </summary>
        private static string GetSuggestedExtension(PlatformInfo info)
        {
            PlatformType type = info.PlatformType;
            PlatformModel model = info.PlatformModel;

            if (type == PlatformType.PageNavigator8 ||
                type == PlatformType.PageNavigator12 ||
                type == PlatformType.Line2)
            {
                return Dranemex2Extension;
            }
            else if (type == PlatformType.MyTobii &&
                    model == PlatformModel.PCEyeExplore)
            {
                return Dranemex2Extension;
            }
            else if (type == PlatformType.Grace)
            {
                return Dranemex3Extension;
            }
            else if ( type == PlatformType.MyTobii
                      && model == PlatformModel.PCEyeGO)
            {
                return Dranemex3Extension;
            }            
            return null;
        }
    }
}
