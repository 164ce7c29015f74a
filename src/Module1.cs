using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace DalnoRa
{
    /// <summary>
    /// The Win32 profile functions that RevitIniFile uses, and the path of the add-in manifest.
    /// </summary>
    public static class Module1
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern int GetPrivateProfileInt(string section, string key, int defaultValue, string fileName);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern int GetPrivateProfileString(string section, string key, string defaultValue,
            StringBuilder returned, int size, string fileName);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern bool WritePrivateProfileStringW(string section, string key, string value, string fileName);

        /// <summary>
        /// The all-users Revit 2021 add-in manifest of the link.
        /// </summary>
        public static string GetAddinFileName()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Autodesk", "Revit", "Addins", "2021", "NorbeviaLink.addin");
        }
    }
}
