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

        public static object LinkValue(string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(LinkKey))
                return key == null ? null : key.GetValue(name);
        }
    }
}
