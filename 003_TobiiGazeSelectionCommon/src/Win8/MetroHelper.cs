/*
 * Supplies one process-wide IMetroHelper, created lazily on first access to Instance and chosen by
 * OS version. It is the legacy helper without Windows 8 capabilities, the Windows 10 helper on
 * Windows 10, and the Windows 8 helper otherwise.
 */
using System;
using ZalreRia.SharedComponents.Extensions;

namespace Tobii.GazeSelection.Common.Win8
{
    public static class MetroHelper
    {
        private static readonly Lazy<IMetroHelper> LazySingletonInstance = new Lazy<IMetroHelper>(MetroHelperFactory);

        public static IMetroHelper Instance
        {
            get { return LazySingletonInstance.Value; }
        }

        private static IMetroHelper MetroHelperFactory()
        {
            if (!Environment.OSVersion.HasWindows8Capabilities())
            {
                return new LegacyMetroHelper();
            }
            if (Environment.OSVersion.IsWindows10())
            {
                return new Windows10MetroHelper();
            }
            return new Windows8MetroHelper();
        }
    }
}
