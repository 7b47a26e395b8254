namespace Tobii.Is4Windows7Driver.CertificateInstaller.Tests
{
    using System.Diagnostics;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using Xunit;

    public class CertificateInstallationTests
    {
        private static int RunInstallerFrom(string folder)
        {
            var exe = Path.Combine(folder, Path.GetFileName(typeof(Program).Assembly.Location));
            var start = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false };
            using (var process = Process.Start(start))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static string CopyOfProgram(bool withCertificate)
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var built = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            File.Copy(typeof(Program).Assembly.Location, Path.Combine(folder, Path.GetFileName(typeof(Program).Assembly.Location)));
            if (withCertificate)
            {
                File.Copy(Path.Combine(built, "tobii_is4.cer"), Path.Combine(folder, "tobii_is4.cer"));
            }

            return folder;
        }

        [Fact]
        public void AddsTheCertificateBesideTheProgramToTrustedPublishers()
        {
            var folder = CopyOfProgram(true);
            var cert = new X509Certificate2(Path.Combine(folder, "tobii_is4.cer"));

            Assert.Equal(0, RunInstallerFrom(folder));

            var store = new X509Store(StoreName.TrustedPublisher, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            Assert.NotEmpty(store.Certificates.Find(X509FindType.FindByThumbprint, cert.Thumbprint, false));
            store.Close();
        }

        [Fact]
        public void ExitsWithMinusOneWhenTheCertificateIsMissing()
        {
            Assert.Equal(255, RunInstallerFrom(CopyOfProgram(false)));
        }
    }
}
