/*
 * Writes a one-command manifest whose values contain XML markup characters. It then parses the
 * file to show they come back unchanged, and removes it.
 */
using System.IO;
using System.Xml;
using Xunit;

namespace DalnoRa.Tests
{
    public class RevitAddinTests
    {
        public RevitAddinTests()
        {
            TestRegistry.Reset();
        }

        [Fact]
        public void ManifestKeepsMarkupCharactersOfItsValues()
        {
            var addin = new RevitAddin();
            // The ampersand and angle brackets would make the file fail to load if they were
            // written unescaped.
            addin.AddCommand(new Command { m_assemblyName = "/opt/R&D Link/RevitToMgt.dll", m_guid = "cc238891-3e58-45f6-92f3-b0def17a0370",
                m_fullClassname = "MIT.ExCmdRvt2Gen", m_name = "Export <Norbevia Link>", m_description = "Walls & floors" });

            Assert.True(addin.WriteAddin());

            var manifest = new XmlDocument();
            manifest.Load(Module1.GetAddinFileName());
            Assert.Equal("/opt/R&D Link/RevitToMgt.dll", manifest.SelectSingleNode("/RevitAddIns/AddIn/Assembly").InnerText);
            Assert.Equal("Export <Norbevia Link>", manifest.SelectSingleNode("/RevitAddIns/AddIn/Text").InnerText);
            Assert.Equal("Walls & floors", manifest.SelectSingleNode("/RevitAddIns/AddIn/Description").InnerText);

            Assert.True(RevitAddin.RemoveAddin());
            Assert.False(File.Exists(Module1.GetAddinFileName()));
        }
    }
}
