/*
 * Reads and writes the link's values under the Revit key in HKLM, and finds installed Revit 2021
 * products. Registry access goes through OpenLocalMachine, which picks the 64- or 32-bit view from
 * the OS bitness; the exception is GetParaFromNorbeviaLinkRegKey, which opens the same view
 * itself. AddValueToNorbeviaLinkKey, DeleteNorbeviaLinkRegKey and GetInstalledVersionName turn
 * exceptions into false or null, while GetParaFromNorbeviaLinkRegKey throws its own exception. The
 * table from GetInstallPath feeds CreateInstallMapList, which turns product names and folders into
 * InstallMap rows.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;

using System.Management;
using System.Configuration.Install;
#endregion

namespace DalnoRa
{
    public class RegistryInfo
    {
        static List<string> m_revitStructureStrings = null;

        /// <summary>
        /// Creates Autodesk, Revit and the link subkey when they are missing, so the value lands on
        /// first install. Missing write rights on HKLM, or any other failure, returns false.
        /// </summary>
        public static bool AddValueToNorbeviaLinkKey(string key, string value)
        {
            try
            {
                Microsoft.Win32.RegistryKey rKey = OpenLocalMachine().OpenSubKey("Software", true)
                                                                           .CreateSubKey("Autodesk")
                                                                           .CreateSubKey("Revit")
                                                                           .CreateSubKey("Norbevia Link 2021");
                rKey.SetValue(key, value);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds an Allow rule for the current user, inherited by subkeys, to the Revit key, then
        /// deletes the link subkey. DeleteSubKey throws when that subkey is missing or has
        /// children, and any exception returns false.
        /// </summary>
        public static bool DeleteNorbeviaLinkRegKey()
        {
            Microsoft.Win32.RegistryKey rKey = null;
            System.Security.AccessControl.RegistrySecurity rSecurity = null;
            string userAccount = null;
            System.Security.AccessControl.RegistryAccessRule rules = null;
            try
            {
                rKey = OpenLocalMachine().OpenSubKey("Software", true)
                                                            .OpenSubKey("Autodesk", true)
                                                            .OpenSubKey("Revit", true);
                userAccount = System.Environment.UserDomainName + "\\" + System.Environment.UserName;
                rSecurity = rKey.GetAccessControl();
                rules = new System.Security.AccessControl.RegistryAccessRule(userAccount,
                    System.Security.AccessControl.RegistryRights.WriteKey | System.Security.AccessControl.RegistryRights.ReadKey |
                    System.Security.AccessControl.RegistryRights.CreateSubKey | System.Security.AccessControl.RegistryRights.EnumerateSubKeys |
                    System.Security.AccessControl.RegistryRights.Notify | System.Security.AccessControl.RegistryRights.Delete |
                    System.Security.AccessControl.RegistryRights.ReadPermissions, System.Security.AccessControl.InheritanceFlags.ContainerInherit,
                    System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow);
                rSecurity.AddAccessRule(rules);
                rKey.SetAccessControl(rSecurity);
                rKey.DeleteSubKey("Norbevia Link 2021");
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens every level with write access, so a missing key and a lack of write rights both
        /// end in null.
        /// </summary>
        public static System.Collections.ArrayList GetInstalledVersionName()
        {
            Microsoft.Win32.RegistryKey mlKey = null;
            string[] mlValues = null;
            string buffer = null;
            System.Collections.ArrayList versionArr = null;

            try
            {
                versionArr = new System.Collections.ArrayList();
                mlKey = OpenLocalMachine().OpenSubKey("Software", true)
                                                                .OpenSubKey("Autodesk", true)
                                                                .OpenSubKey("Revit", true)
                                                                .OpenSubKey("Norbevia Link 2021", true);
                mlValues = mlKey.GetValueNames();

                for (int i = 0; i < mlValues.Length; ++i)
                {
                    buffer = mlValues[i];
                    // Keeps the data of each value whose name starts with InstalledVersion, such
                    // as InstalledVersion1 and InstalledVersion2, in GetValueNames order.
                    if (buffer.StartsWith("InstalledVersion"))
                        versionArr.Add(mlKey.GetValue(buffer));
                }
            }
            catch (Exception e)
            {
                return null;
            }

            return versionArr;
        }

        /// <summary>
        /// Every row starts selected. Row order follows the Hashtable's key enumeration, which has
        /// no defined order.
        /// </summary>
        public static List<InstallMap> CreateInstallMapList(Hashtable installPath)
        {
            List<InstallMap> installMapList = new List<InstallMap>();
            string[] keyNames = new string[installPath.Count];
            // Keys are copied into an array first, so the table is only indexed, not enumerated,
            // while rows are built.
            installPath.Keys.CopyTo(keyNames, 0);

            for (int i = 0; i < keyNames.Length; ++i)
            {
                var productName = keyNames[i];
                string path = (string)installPath[productName];
                InstallMap installMap = new InstallMap();
                installMap.IsSelected = true;
                installMap.Location = path;
                installMap.ProductName = productName;
                installMapList.Add(installMap);
            }

            return installMapList;
        }

        /// <summary>
        /// A missing key or value makes OpenSubKey or GetValue return null and the dereference
        /// throw, which surfaces as the generic exception below. Non-string values come back
        /// through ToString.
        /// </summary>
        public static string GetParaFromNorbeviaLinkRegKey(string paraName)
        {
            bool is64BitOS = System.Environment.Is64BitOperatingSystem;
            Microsoft.Win32.RegistryKey rkl;
            Microsoft.Win32.RegistryKey rkllocal;
            string Value = null;
            string keyPath = @"SOFTWARE\Autodesk\Revit\" + "Norbevia Link 2021";

            try
            {
                // Is64BitOperatingSystem, not the process bitness, picks the view, so a 32-bit
                // process still reads the 64-bit view on 64-bit Windows.
                if (is64BitOS == true)
                {
                    rkl = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                    rkllocal = rkl.OpenSubKey(keyPath);
                    Value = rkllocal.GetValue(paraName).ToString();
                }
                else
                {
                    rkl = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                    rkllocal = rkl.OpenSubKey(keyPath);
                    Value = rkllocal.GetValue(paraName).ToString();
                }
            }
            catch (Exception e)
            {
                throw new Exception("Can not find parameter in Norbevia Link Key in registry");
            }

            return Value;
        }
        /// <summary>
        /// Product name to install folder of each installed Revit 2021 product, read from the
        /// Uninstall key through the same registry view as GetParaFromNorbeviaLinkRegKey. Empty,
        /// never null, when the key or such products are missing.
        /// </summary>
        public static Hashtable GetInstallPath()
        {
            Hashtable installPath = new Hashtable();
            Microsoft.Win32.RegistryKey uninstallKey = OpenLocalMachine().OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall");
            if (uninstallKey == null)
                return installPath;

            foreach (string subKeyName in uninstallKey.GetSubKeyNames())
            {
                Microsoft.Win32.RegistryKey productKey = uninstallKey.OpenSubKey(subKeyName);
                // The as string casts drop values of other registry types, and products lacking
                // either string are skipped.
                string displayName = productKey.GetValue("DisplayName") as string;
                string location = productKey.GetValue("InstallLocation") as string;
                // StartsWith here is culture-sensitive and case-sensitive. A repeated display name
                // keeps the last location seen.
                if (displayName != null && displayName.StartsWith("Autodesk Revit") && displayName.Contains("2021") && location != null)
                    installPath[displayName] = location;
            }
            return installPath;
        }

        /// <summary>
        /// HKLM in the view that matches the OS bitness, the one GetParaFromNorbeviaLinkRegKey reads,
        /// so that a 32-bit process writes and deletes the link's values where they are read.
        /// </summary>
        static Microsoft.Win32.RegistryKey OpenLocalMachine()
        {
            return Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, System.Environment.Is64BitOperatingSystem ?
                Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32);
        }

        /// <summary>
        /// The UAC VirtualStore copy of a folder, when it exists. A null path gives an empty list.
        /// </summary>
        public static List<string> GetVirtualPaths(string path)
        {
            List<string> virtualPaths = new List<string>();
            if (path == null)
                return virtualPaths;

            // Drops the root, so C:\Program Files\X maps to VirtualStore\Program Files\X under
            // local application data. A path with no root keeps its whole text.
            string virtualPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                "VirtualStore", path.Substring(Path.GetPathRoot(path).Length));
            // Only an existing folder is returned, so the list holds zero or one item.
            if (Directory.Exists(virtualPath))
                virtualPaths.Add(virtualPath);
            return virtualPaths;
        }

        /// <summary>
        /// Keeps the text before the first comma or dot: "2021.1.0" gives "2021", and "" gives "".
        /// A null argument throws.
        /// </summary>
        public static string GetMajorVersion(string number)
        {
            var numbers = number.Split(new char[] { ',', '.' });
            return numbers[0];
        }
    }
}
