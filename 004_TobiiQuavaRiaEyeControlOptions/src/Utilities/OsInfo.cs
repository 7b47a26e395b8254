/*
 * Reads the running Windows version, service pack, edition and processor architecture once, in the
 * constructor, through Win32 calls, and exposes them as read-only properties plus a one-line
 * description. GetVersionEx supplies the version numbers and product type. The major and minor
 * numbers, a workstation flag and a few system metrics are then mapped to an OsPlatform value. The
 * architecture comes from GetNativeSystemInfo or GetSystemInfo depending on the version. If
 * GetVersionEx fails, the version and service pack stay 0.0.0 and empty, and no platform or
 * architecture is assigned.
 */
namespace Tobii.QuavaRia.EyeControlOptions.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;

    public sealed class OsInfo
    {
        /// <summary>
        /// Shared 0.0.0 value used for Version and ServicePackVersion until GetVersionEx succeeds.
        /// </summary>
        private static readonly Version EmptyVersion;

        /// <summary>
        /// Display names keyed by OsPlatform, read by Description and filled once in the static
        /// constructor.
        /// </summary>
        private static readonly Dictionary<OsPlatform, string> PlaformTranslations;

        private const ushort CpuArchitectureIntelX86 = 0;

        private const ushort CpuArchitectureIa64 = 6;

        private const ushort CpuArchitectureX64 = 9;

        private const ushort CpuArchitectureUnknown = 0xffff;

        [DllImport("kernel32", EntryPoint = "GetVersionEx")]
        private static extern bool GetVersionEx(ref OsVersionInfoEx osvi);

        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
        private static extern int GetSystemMetrics(SystemMetric smIndex);

        [DllImport("kernel32.dll", EntryPoint = "GetNativeSystemInfo")]
        private static extern void GetNativeSystemInfo([MarshalAs(UnmanagedType.Struct)] ref SystemInfo systemInfo);

        [DllImport("kernel32.dll", EntryPoint = "GetSystemInfo")]
        private static extern void GetSystemInfo([MarshalAs(UnmanagedType.Struct)] ref SystemInfo systemInfo);

        /// <summary>
        /// Mirrors the Win32 extended version-info structure field for field; the order, the types
        /// and the fixed 128-character CsdVersion buffer must match it for the marshalled call to
        /// fill it correctly.
        /// </summary>
        private struct OsVersionInfoEx
        {
            public int OsVersionInfoSize;

            public int MajorVersion;

            public int MinorVersion;

            public int BuildNumber;

            public int PlatformId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string CsdVersion;

            public short ServicePackMajor;

            public short ServicePackMinor;

            public short SuiteMask;

            public byte ProductType;

            public byte Reserved;
        }

        private enum ProductType
        {
            VerNtWorkstation = 1,

            VerNtDomainController,

            VerNtServer
        }

        /// <summary>
        /// Mirrors the Win32 system-info structure filled by GetNativeSystemInfo or GetSystemInfo;
        /// only ProcessorArchitecture is read here.
        /// </summary>
        private struct SystemInfo
        {
            public ushort ProcessorArchitecture;

            public ushort Reserved;

            public uint PageSize;

            public IntPtr MinimumApplicationAddress;

            public IntPtr MaximumApplicationAddress;

            public UIntPtr ActiveProcessorMask;

            public uint NumberOfProcessors;

            public uint ProcessorType;

            public uint AllocationGranularity;

            public ushort ProcessorLevel;

            public ushort ProcessorRevision;
        }

        /// <summary>
        /// Indices passed to GetSystemMetrics; a result above zero is read as the named edition
        /// being present.
        /// </summary>
        private enum SystemMetric
        {
            SmTabletPc = 86,

            SmMediaCenter = 87,

            SmStarter = 88,

            SmServer2 = 89
        }

        /// <summary>
        /// Runs once before OsInfo is first used, so the placeholder version and the translation
        /// table exist before any instance is built.
        /// </summary>
        static OsInfo()
        {
            EmptyVersion = new Version(0, 0, 0);
            PlaformTranslations = new Dictionary<OsPlatform, string>();
            PlaformTranslations.Add(OsPlatform.Unknown, "Unknown");
            PlaformTranslations.Add(OsPlatform.Windows2000, "Windows 2000");
            PlaformTranslations.Add(OsPlatform.Windows2000Server, "Windows 2000 Server");
            PlaformTranslations.Add(OsPlatform.WindowsXp, "Windows XP");
            PlaformTranslations.Add(OsPlatform.WindowsXpTabletPcEdition, "Windows XP Tablet PC Edition");
            PlaformTranslations.Add(OsPlatform.WindowsXpMediaCenterEdition, "Windows XP Media Center Edition");
            PlaformTranslations.Add(OsPlatform.WindowsXpStarterEdition, "Windows XP Starter Edition");
            PlaformTranslations.Add(OsPlatform.WindowsServer2003, "Windows Server 2003");
            PlaformTranslations.Add(OsPlatform.WindowsServer2003R2, "Windows Server 2003 R2");
            PlaformTranslations.Add(OsPlatform.WindowsVista, "Windows Vista");
            PlaformTranslations.Add(OsPlatform.WindowsServer2008, "Windows Server 2008");
            PlaformTranslations.Add(OsPlatform.Windows7, "Windows 7");
            PlaformTranslations.Add(OsPlatform.WindowsServer2008R2, "Windows Server 2008 R2");
            PlaformTranslations.Add(OsPlatform.Windows8, "Windows 8");
            PlaformTranslations.Add(OsPlatform.Windows8Point1, "Windows 8.1");
            PlaformTranslations.Add(OsPlatform.Windows10, "Windows 10");
        }

        public OsInfo()
        {
            Version = EmptyVersion;
            ServicePackVersion = EmptyVersion;
            ServicePackInfo = string.Empty;

            // OsVersionInfoSize must hold the structure's marshalled size before the call;
            // GetVersionEx uses it to recognise which structure it was given before filling the
            // rest.
            var osVersionInfo = new OsVersionInfoEx { OsVersionInfoSize = Marshal.SizeOf(typeof(OsVersionInfoEx)) };
            if (GetVersionEx(ref osVersionInfo))
            {
                // The build number becomes the third component, so major 6, minor 1, build 7601
                // gives Version 6.1.7601.
                Version = new Version(osVersionInfo.MajorVersion, osVersionInfo.MinorVersion, osVersionInfo.BuildNumber);
                ServicePackVersion = new Version(osVersionInfo.ServicePackMajor, osVersionInfo.ServicePackMinor);
                ServicePackInfo = osVersionInfo.CsdVersion;

                const int VER_NT_WORKSTATION = 1;
                // Product type 1 marks a workstation and any other value is treated as a server;
                // this separates client and server editions that share version numbers.
                bool isWorkstation = (osVersionInfo.ProductType == VER_NT_WORKSTATION);

                var systemInfo = new SystemInfo();

                // Example: 6.1 gives Windows7 on a workstation and WindowsServer2008R2 on a
                // server, while 6.2 and 6.3 ignore the product type. A major or minor number not
                // listed here leaves Platform at its default value.
                switch (osVersionInfo.MajorVersion)
                {
                    case 5:
                        switch (osVersionInfo.MinorVersion)
                        {
                            case 0:
                                Platform = isWorkstation ? OsPlatform.Windows2000 : OsPlatform.Windows2000Server;
                                break;
                            case 1:
                                // Editions are tested in the order starter, tablet, media center,
                                // so a system reporting more than one of these metrics gets the
                                // first match.
                                if (GetSystemMetrics(SystemMetric.SmStarter) > 0)
                                {
                                    Platform = OsPlatform.WindowsXpStarterEdition;
                                }
                                else if (GetSystemMetrics(SystemMetric.SmTabletPc) > 0)
                                {
                                    Platform = OsPlatform.WindowsXpTabletPcEdition;
                                }
                                else if (GetSystemMetrics(SystemMetric.SmMediaCenter) > 0)
                                {
                                    Platform = OsPlatform.WindowsXpMediaCenterEdition;
                                }
                                else
                                {
                                    Platform = OsPlatform.WindowsXp;
                                }

                                break;
                            case 2:
                                // On 5.2, the server-2 metric separates the R2 release from the
                                // base server release.
                                Platform = GetSystemMetrics(SystemMetric.SmServer2) > 0
                                               ? OsPlatform.WindowsServer2003R2
                                               : OsPlatform.WindowsServer2003;
                                break;
                        }

                        break;
                    case 6:
                        switch (osVersionInfo.MinorVersion)
                        {
                            case 0:
                                Platform = isWorkstation ? OsPlatform.WindowsVista : OsPlatform.WindowsServer2008;
                                break;
                            case 1:
                                Platform = isWorkstation ? OsPlatform.Windows7 : OsPlatform.WindowsServer2008R2;
                                break;
                            case 2:
                                Platform = OsPlatform.Windows8;
                                break;
                            case 3:
                                Platform = OsPlatform.Windows8Point1;
                                break;
                        }

                        break;
                    case 10:
                        Platform = OsPlatform.Windows10;
                        break;
                }

                // According to MSDN we should use GetNativeSystemInfo 
                // for x64 information and GetSystemInfo for 32-bit OSs.
                // Also SYSTEM_INFO is dependent on the version of Windows that is running
                // This means that we should only check if the version is XP or later, or that
                // we are running32 bit Windows XP
                //  From MSDN:
                //  To obtain the full list of processors in this processor group, 
                //  you must use the GetNativeSystemInfo function. Applications 
                //  that call GetSystemInfo will only receive information about 
                //  the processors that are in the same processor group as the 
                //  first processor in the system.  

                if (osVersionInfo.MajorVersion > 5 || (osVersionInfo.MajorVersion == 5 && osVersionInfo.MinorVersion >= 1))
                {
                    // XP
                    GetNativeSystemInfo(ref systemInfo);
                }
                else
                {
                    // Windows 2000
                    GetSystemInfo(ref systemInfo);
                }

                // Only architecture codes defined in CpuArchitecture are converted; any other code
                // becomes CpuArchitecture.Unknown instead of an undefined enum value.
                if (Enum.IsDefined(typeof(CpuArchitecture), systemInfo.ProcessorArchitecture))
                {
                    CpuArchitecture = (CpuArchitecture)Enum.ToObject(typeof(CpuArchitecture), systemInfo.ProcessorArchitecture);
                }
                else
                {
                    CpuArchitecture = CpuArchitecture.Unknown;
                }
            }
        }

        public OsPlatform Platform { get; private set; }

        public Version Version { get; private set; }

        /// <summary>
        /// Looks only at the major service pack number, so a service pack numbered 0.x counts as
        /// none.
        /// </summary>
        public bool IsServicePackInstalled
        {
            get { return ServicePackVersion.Major > 0; }
        }

        public Version ServicePackVersion { get; private set; }

        public string ServicePackInfo { get; private set; }

        public CpuArchitecture CpuArchitecture { get; private set; }

        /// <summary>
        /// Decided by the major version alone, so 6.0 and 10.0 qualify and 5.1 does not.
        /// </summary>
        public bool IsWindowsVistaOrLater
        {
            get { return Version.Major >= 6; }
        }

        /// <summary>
        /// Produces the platform's display name, the architecture's enum name followed by a comma,
        /// and the version, then appends ",SP n" with the major service pack number only when one
        /// is installed. Platform is looked up in the translation table, so its value must have an
        /// entry there.
        /// </summary>
        public string Description
        {
            get
            {
                var description = new StringBuilder();

                description.AppendFormat("{0} ", PlaformTranslations[Platform]);
                description.AppendFormat("{0}, ", CpuArchitecture);
                description.AppendFormat("{0} ", Version);

                if (IsServicePackInstalled)
                {
                    description.AppendFormat(",SP {0}", ServicePackVersion.Major);
                }

                return description.ToString();
            }
        }
    }
}
