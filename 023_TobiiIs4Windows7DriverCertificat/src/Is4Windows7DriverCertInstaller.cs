using System;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace Tobii.Is4Windows7Driver.CertificateInstaller
{
	public static class CertificateInstallation
	{
		private const string Is4Windows7DriverCert = "tobii_is4.cer";

		public static void AddIs4Windows7DriverToTrustedPublishers()
		{
			try
			{
				// The certificate is looked up beside the executing assembly, not the working
				// directory, so launching the installer from another folder still finds it.
				var pathToCert = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Is4Windows7DriverCert);
				var cert = new X509Certificate2(pathToCert);
				var st = new X509Store(StoreName.TrustedPublisher, StoreLocation.LocalMachine);
				// Writing the LocalMachine store needs elevation; without it this throws and the
				// process exits with -1.
				st.Open(OpenFlags.ReadWrite);
				st.Add(cert);
				st.Close();
			}
			catch
			{
				// Custom action installers returning a non-zero value is considered
				// a failure, and installation will halt (rolling back any actions taken). 
				// We return a -1 if an exception happens for any reason (i.e. don't 
				// wait for the user to hit "cancel") because it's probably just the user
				// not allowing the installer elevated priveleges.
				Environment.Exit(-1);
			}
		}
	}

	public class Program
	{
		public static void Main(string[] args)
		{
			// Returning normally gives exit code 0, which the installer treats as success.
			CertificateInstallation.AddIs4Windows7DriverToTrustedPublishers();
		}
	}
}
