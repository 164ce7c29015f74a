/*
 * Each test works on its own temporary ini file with a unique name, seeded with an unrelated
 * section and deleted afterwards.
 */
using System;
using System.IO;
using Xunit;

namespace DalnoRa.Tests
{
    public class RevitIniFileTests : IDisposable
    {
        /// <summary>
        /// Kept so each test can check that unrelated content survives additions and removals.
        /// </summary>
        const string Other = "[Directories]\r\nProjectPath=C:\\Projects\r\n";
        readonly string m_ini = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "Revit.ini");

        public RevitIniFileTests()
        {
            File.WriteAllText(m_ini, Other);
        }

        public void Dispose()
        {
            File.Delete(m_ini);
        }

        [Fact]
        public void CommandsAreAddedListedAndRemoved()
        {
            // Passing true writes to ExternalCommands; the other test passes false for
            // ExternalApplications.
            Assert.True(RevitIniFile.AddCommand(m_ini, "Export", "MIT.Export", "C:\\Link.dll", "Exports", true));
            Assert.True(RevitIniFile.AddCommand(m_ini, "Update", "MIT.Update", "C:\\Link.dll", "Updates", true));

            var commands = new RevitIniFile(m_ini, true).GetCommands();
            Assert.Equal(2, commands.Count);
            // Each entry lists its parameters as name, class, assembly and description.
            Assert.Equal(new[] { "Export", "MIT.Export", "C:\\Link.dll", "Exports" }, commands[0].param);
            Assert.Equal(new[] { "Update", "MIT.Update", "C:\\Link.dll", "Updates" }, commands[1].param);
            Assert.Equal(2, RevitIniFile.GetIntegralFromIni("ExternalCommands", "ECCount", m_ini));

            // Removing the first of two commands moves the second to index 1, drops index 2 and
            // lowers ECCount from 2 to 1.
            Assert.True(RevitIniFile.RemoveCommand(m_ini, "Export", "MIT.Export", "C:\\Link.dll", true));
            Assert.Equal("MIT.Update", RevitIniFile.GetStringFromIni("ExternalCommands", "ECClassName1", m_ini));
            Assert.Null(RevitIniFile.GetStringFromIni("ExternalCommands", "ECClassName2", m_ini));
            Assert.Equal(1, RevitIniFile.GetIntegralFromIni("ExternalCommands", "ECCount", m_ini));
            Assert.StartsWith(Other, File.ReadAllText(m_ini));
        }

        [Fact]
        public void ApplicationsKeepTheirOwnSectionAndOneEntryAClass()
        {
            Assert.True(RevitIniFile.AddCommand(m_ini, "Link", "MIT.App", "C:\\Link.dll", "", false));
            // A second entry with the same class replaces the first in slot 1 rather than adding a
            // slot.
            Assert.True(RevitIniFile.AddCommand(m_ini, "Link 2", "MIT.App", "C:\\Link2.dll", "", false));

            var applications = new RevitIniFile(m_ini, false);
            var entry = Assert.Single(applications.GetCommands());
            Assert.Equal("Link 2", entry.param[0]);
            Assert.Equal("C:\\Link2.dll", RevitIniFile.GetStringFromIni("ExternalApplications", "EAAssembly1", m_ini));
            Assert.DoesNotContain("[ExternalCommands]", File.ReadAllText(m_ini));

            Assert.True(applications.RemoveCommand("Link 2", "MIT.App", "C:\\Link2.dll"));
            // The instance's RemoveCommand only changes what it holds in memory; Write saves it.
            // The file then matches the seed exactly, with no empty section left.
            Assert.True(applications.Write());
            Assert.Equal(Other, File.ReadAllText(m_ini));
        }

        [Fact]
        public void MissingFilesAndValuesReadAsNothing()
        {
            string missing = m_ini + ".missing";
            // Adding to a file that does not exist returns false and does not create it.
            Assert.False(RevitIniFile.AddCommand(missing, "Export", "MIT.Export", "C:\\Link.dll", "", true));
            Assert.False(File.Exists(missing));

            File.AppendAllText(m_ini, "Empty=\r\nCount=many\r\n");
            // An empty value reads as null, the same as an absent key.
            Assert.Null(RevitIniFile.GetStringFromIni("Directories", "Empty", m_ini));
            Assert.Null(RevitIniFile.GetStringFromIni("Directories", "Absent", m_ini));
            // A value that is not a number reads as 0.
            Assert.Equal(0, RevitIniFile.GetIntegralFromIni("Directories", "Count", m_ini));
        }
    }
}
