/*
 * Checks RegistryInfo against the registry: reading installed products from the Uninstall key,
 * writing and reading the link key, and building grid rows.
 */
using System;
using System.Collections;
using Xunit;

namespace DalnoRa.Tests
{
    public class RegistryInfoTests
    {
        public RegistryInfoTests()
        {
            TestRegistry.Reset();
        }

        [Fact]
        public void GetInstallPathFindsOnlyRevit2021Products()
        {
            // The 2020 product and the non-Revit 2021 entry are expected to be left out. The
            // result is keyed by DisplayName, with InstallLocation as the value.
            TestRegistry.AddProduct("Autodesk Revit 2021", "/opt/Revit2021/");
            TestRegistry.AddProduct("Autodesk Revit Structure 2021", "/opt/RST2021/");
            TestRegistry.AddProduct("Autodesk Revit 2020", "/opt/Revit2020/");
            TestRegistry.AddProduct("Other Tool 2021", "/opt/Other/");

            Hashtable paths = RegistryInfo.GetInstallPath();

            Assert.Equal(2, paths.Count);
            Assert.Equal("/opt/Revit2021/", paths["Autodesk Revit 2021"]);
            Assert.Equal("/opt/RST2021/", paths["Autodesk Revit Structure 2021"]);

            // With the Uninstall key gone, the result is empty rather than an error.
            TestRegistry.Reset();
            Assert.Empty(RegistryInfo.GetInstallPath());
        }

        [Fact]
        public void LinkKeyValuesAreWrittenAndRead()
        {
            Assert.True(RegistryInfo.AddValueToNorbeviaLinkKey("InstallLocation", "/opt/NorbeviaLink/"));
            Assert.True(RegistryInfo.AddValueToNorbeviaLinkKey("InstalledVersion_1", "Autodesk Revit 2021"));

            Assert.Equal("/opt/NorbeviaLink/", RegistryInfo.GetParaFromNorbeviaLinkRegKey("InstallLocation"));
            Assert.Equal(new object[] { "Autodesk Revit 2021" }, RegistryInfo.GetInstalledVersionName().ToArray());
            // An absent value throws exactly Exception, since Assert.Throws does not accept
            // subclasses.
            Assert.Throws<Exception>(() => RegistryInfo.GetParaFromNorbeviaLinkRegKey("InstallerLanguage"));
        }

        [Fact]
        public void InstallMapListTicksEveryProduct()
        {
            var paths = new Hashtable { { "Autodesk Revit 2021", "/opt/Revit2021/" } };

            var map = Assert.Single(RegistryInfo.CreateInstallMapList(paths));

            Assert.True(map.IsSelected);
            Assert.Equal("Autodesk Revit 2021", map.ProductName);
            Assert.Equal("/opt/Revit2021/", map.Location);
            // A dotted version such as 2021.1.0 yields 2021.
            Assert.Equal("2021", RegistryInfo.GetMajorVersion("2021.1.0"));
        }
    }
}
