using System;
using System.Reflection;

namespace Tobii.QuavaRia.EyeControlOptions.Utilities
{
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

        public string AssemblyTitle
        {
            get
            {
                object[] attributes = GetAssemblyCustomAttributes<AssemblyTitleAttribute>();
                if (attributes.Length > 0)
                {
                    var titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (!string.IsNullOrEmpty(titleAttribute.Title))
                    {
                        return titleAttribute.Title;
                    }
                }
                
                return string.Empty;
            }
        }

        public string AssemblyVersion
        {
            get { return _assembly.GetName().Version.ToString(); }
        }

        public string AssemblyDescription
        {
            get
            {
                object[] attributes = GetAssemblyCustomAttributes<AssemblyDescriptionAttribute>();
                if (attributes.Length > 0)
                {
                    var descriptionAttribute = (AssemblyDescriptionAttribute)attributes[0];
                    if (!string.IsNullOrEmpty(descriptionAttribute.Description))
                    {
                        return descriptionAttribute.Description;
                    }
                }

                return string.Empty;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                object[] attributes = GetAssemblyCustomAttributes<AssemblyProductAttribute>();
                if (attributes.Length > 0)
                {
                    var productAttribute = (AssemblyProductAttribute)attributes[0];
                    if (!string.IsNullOrEmpty(productAttribute.Product))
                    {
                        return productAttribute.Product;
                    }
                }
                
                return string.Empty;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                object[] attributes = GetAssemblyCustomAttributes<AssemblyCopyrightAttribute>();
                if (attributes.Length > 0)
                {
                    var copyrightAttribute = (AssemblyCopyrightAttribute)attributes[0];
                    if (!string.IsNullOrEmpty(copyrightAttribute.Copyright))
                    {
                        return copyrightAttribute.Copyright;
                    }
                }
                
                return string.Empty;
            }
        }

        public string AssemblyCompany
        {
            get
            {
                object[] attributes = GetAssemblyCustomAttributes<AssemblyCompanyAttribute>();
                if (attributes.Length > 0)
                {
                    var companyAttribute = (AssemblyCompanyAttribute)attributes[0];
                    if (!string.IsNullOrEmpty(companyAttribute.Company))
                    {
                        return companyAttribute.Company;
                    }
                }
                
                return string.Empty;
            }
        }

        public string[] ApplicationAssemblies
        {
            get
            {
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                var applicationAssemblies = new string[assemblies.Length];

                for (int count = 0; count < assemblies.Length; count++)
                {
                    applicationAssemblies[count] = assemblies[count].GetName().Name; 
                }

                return applicationAssemblies;
            }
        }

        internal object[] GetAssemblyCustomAttributes<T>() where T : Attribute
        {
            return _assembly.GetCustomAttributes(typeof(T), false);
        }
    }
}
