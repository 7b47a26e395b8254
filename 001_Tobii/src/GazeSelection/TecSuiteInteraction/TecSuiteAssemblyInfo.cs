namespace Tobii.GazeSelection.TecSuiteInteraction
{
    using System;
    using System.Globalization;
    using System.IO;

    public static class TecSuiteAssemblyInfo
    {
        private static bool? isTecClientAssemblyLoaded;

        public static bool IsTecClientAssemblyLoaded
        {
            get
            {
                if (!isTecClientAssemblyLoaded.HasValue)
                {
                    LoadTecClientAssembly();
                }

                return isTecClientAssemblyLoaded.HasValue && isTecClientAssemblyLoaded.Value;
            }
        }

        public static void LoadTecClientAssembly()
        {
            if (isTecClientAssemblyLoaded.HasValue && isTecClientAssemblyLoaded.Value)
            {
                return;
            }

            try
            {
                var version = string.Format(@"{0}.{1}.0.0", Internal.BuildInfo.VersionInfo.Major, Internal.BuildInfo.VersionInfo.Minor);
                var asmName = @"Tobii.QuavaRia.Client, Version={0}, Culture=neutral";
                AppDomain.CurrentDomain.Load(string.Format(CultureInfo.InvariantCulture, asmName, version));
            }
            catch (FileLoadException)
            {
                isTecClientAssemblyLoaded = false;
                return;
            }
            catch (FileNotFoundException)
            {
                isTecClientAssemblyLoaded = false;
                return;
            }

            isTecClientAssemblyLoaded = true;
        }
    }
}
