using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZalreRia.ReLaunch
{
    /// <summary>
    /// Remembers, across a relaunch, the client programs that were running when the program ran
    /// into a problem, so the relaunched program can start them again. The names are kept one a
    /// line in a file in the user's local application data.
    /// </summary>
    public class LaunchableClientsStorage
    {
        private readonly string _filePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZalreRia", "ReLaunch", "LaunchableClients.txt");

        public void AddClient(string processName)
        {
            if (GetClients().Contains(processName))
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            File.AppendAllText(_filePath, processName + Environment.NewLine);
        }

        public IEnumerable<string> GetClients()
        {
            return File.Exists(_filePath)
                ? File.ReadAllLines(_filePath).Where(line => !string.IsNullOrWhiteSpace(line)).ToList()
                : new List<string>();
        }

        public void ClearStorage()
        {
            if (File.Exists(_filePath))
            {
                File.Delete(_filePath);
            }
        }
    }
}
