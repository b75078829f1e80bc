using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

// The tests share the program's static settings, its registry keys and its data folders.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SLMConfiguration.Tests
{
    /// <summary>
    /// Each test starts and ends with no BelneLia keys in the tests' own HKLM (MONO_REGISTRY_PATH,
    /// test.runsettings), and removes the files that it added to the data folders, or the folders
    /// that it created.
    /// </summary>
    public abstract class MachineStateTest : IDisposable
    {
        protected const string ConfigurationKey = @"SOFTWARE\BELNELIA\SLM\Configuration";

        private static readonly string[] DataFolders =
        {
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BelneLia"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BelneLia"),
            // Where Mono keeps the machine key of ProtectedData.
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ".mono", "keypairs")
        };

        private readonly Dictionary<string, string[]> _filesBefore = DataFolders.ToDictionary(folder => folder, FilesIn);

        protected MachineStateTest()
        {
            ClearRegistry();
        }

        public void Dispose()
        {
            ClearRegistry();
            foreach (KeyValuePair<string, string[]> folder in _filesBefore)
            {
                if (folder.Value == null && Directory.Exists(folder.Key))
                {
                    Directory.Delete(folder.Key, true);
                }
                else if (folder.Value != null)
                {
                    foreach (string file in FilesIn(folder.Key).Except(folder.Value))
                    {
                        File.Delete(file);
                    }
                }
            }
        }

        private static string[] FilesIn(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories) : null;
        }

        /// <summary>
        /// Sets name, value pairs under the key, named with the same text as the code's constant.
        /// </summary>
        protected static void SetValues(string key, params object[] namesAndValues)
        {
            using (RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(key))
            {
                for (int i = 0; i < namesAndValues.Length; i += 2)
                {
                    registryKey.SetValue((string)namesAndValues[i], namesAndValues[i + 1]);
                }
            }
        }

        private static void ClearRegistry()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\BelneLia", false);
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\\\Belnelia", false);
        }
    }
}
