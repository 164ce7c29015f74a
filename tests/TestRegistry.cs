using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalnoRa.Tests
{
    /// <summary>
    /// Lays the registry keys and the manifest as the tests need them, on the registry of the run.
    /// </summary>
    static class TestRegistry
    {
        public const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        public const string LinkKey = @"SOFTWARE\Autodesk\Revit\Norbevia Link 2021";

        /// <summary>No Revit product, no link key, no manifest.</summary>
        public static void Reset()
        {
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(LinkKey, false);
            File.Delete(Module1.GetAddinFileName());
        }

        public static void AddProduct(string name, string folder)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(UninstallKey + "\\" + name))
            {
                key.SetValue("DisplayName", name);
                key.SetValue("InstallLocation", folder);
            }
        }

        /// <summary>
        /// Lays the package's files from setup/ in a new folder under the names the code opens, and
        /// writes InstallLocation and InstallerLanguage, as the installer does before the custom action.
        /// </summary>
        public static string LayPayload()
        {
            string setup = Path.GetFullPath(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "../../../../setup"));
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(setup, "*", SearchOption.AllDirectories))
                File.Copy(file, folder + file.Substring(setup.Length + 1).Replace('/', '\\'));
            RegistryInfo.AddValueToNorbeviaLinkKey("InstallLocation", folder);
            RegistryInfo.AddValueToNorbeviaLinkKey("InstallerLanguage", "1033");
            return folder;
        }

        public static object LinkValue(string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(LinkKey))
                return key == null ? null : key.GetValue(name);
        }
    }
}
