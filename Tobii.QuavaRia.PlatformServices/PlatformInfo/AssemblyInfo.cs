using System;
using System.Reflection;

namespace Tobii.QuavaRia.PlatformServices.PlatformInfo
{
    /// <summary>
    /// Information about an assembly.
    /// </summary>
    public class AssemblyInfo
    {
        private readonly Assembly _assembly;

        public AssemblyInfo(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }

            _assembly = assembly;
        }

        /// <summary>
        /// Gets the assembly version.
        /// </summary>
        public Version AssemblyVersion
        {
            get { return _assembly.GetName().Version; }
        }
    }
}
