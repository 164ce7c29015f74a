// Stand-in for Windows Installer, the host of the setup custom action, and for the registration
// that an installed Revit leaves in the registry. Neither can be had here, and Mono's installutil
// cannot run Uninstall. It lays the package's files from setup/, writes the product's registry
// values, and calls the [RunInstaller(true)] installers of the custom-action assembly as Windows
// Installer does: Install, then Commit, or Rollback when Install throws; Uninstall at removal.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

static class Msi
{
    const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
    const string ProductKey = @"SOFTWARE\Autodesk\Revit\Norbevia Link 2021";

    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length == 3 && args[0] == "revit")
            return Revit(args[1], args[2]);
        if (args.Length == 4 && args[0] == "install")
            return Install(args[1], args[2], args[3]);
        if (args.Length == 2 && args[0] == "uninstall")
            return Uninstall(args[1]);
        Console.Error.WriteLine("usage: Msi.exe revit NAME FOLDER | install ASSEMBLY FOLDER LCID | uninstall ASSEMBLY");
        return 2;
    }

    // Registers an installed Revit product as Windows does.
    static int Revit(string name, string folder)
    {
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UninstallKey + name))
        {
            key.SetValue("DisplayName", name);
            key.SetValue("InstallLocation", folder);
        }
        return 0;
    }

    static int Install(string assembly, string folder, string lcid)
    {
        string setup = Path.GetFullPath("setup");
        Directory.CreateDirectory(folder);
        foreach (string file in Directory.GetFiles(setup, "*", SearchOption.AllDirectories))
        {
            string relative = file.Substring(setup.Length + 1).Replace('/', '\\');
            File.Copy(file, Path.Combine(folder, relative), true);
        }
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ProductKey))
        {
            key.SetValue("InstallLocation", folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            key.SetValue("InstallerLanguage", lcid);
        }

        foreach (Installer installer in Installers(assembly))
        {
            IDictionary state = new Hashtable();
            try
            {
                installer.Install(state);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                installer.Rollback(state);
                return 1;
            }
            installer.Commit(state);
        }
        return 0;
    }

    static int Uninstall(string assembly)
    {
        try
        {
            foreach (Installer installer in Installers(assembly))
                installer.Uninstall(new Hashtable());
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
            return 1;
        }
        return 0;
    }

    // Each public Installer type marked [RunInstaller(true)], created as the host creates it.
    static List<Installer> Installers(string assembly)
    {
        var installers = new List<Installer>();
        foreach (Type type in Assembly.LoadFrom(assembly).GetExportedTypes())
        {
            var run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
            if (typeof(Installer).IsAssignableFrom(type) && run != null && run.RunInstaller)
                installers.Add((Installer)Activator.CreateInstance(type));
        }
        return installers;
    }
}
