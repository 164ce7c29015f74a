/*
 * Runs DalnoRa1's Install, Rollback and Uninstall the way an installer host calls them. A Driver
 * answers the wizard and message boxes from a timer while each call blocks. Every test starts with
 * two Revit 2021 products registered and a payload folder laid, with InstallLocation and
 * InstallerLanguage 1033 in the link key. Results are read back from the manifest and the link
 * key. Expected texts come from the resource file, so they follow its strings rather than fixed
 * literals.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Xunit;

namespace DalnoRa.Tests
{
    /// <summary>
    /// The setup jobs, through DalnoRa1 as the installer's host calls it, with the wizard driven
    /// through its own controls.
    /// </summary>
    public class InstallTests
    {
        /// <summary>
        /// This is the same resource set the installer assembly reads. Messages, error texts and
        /// command names can therefore be compared directly.
        /// </summary>
        static readonly ResourceManager Strings = new ResourceManager("DalnoRa.NorbeviaLinkInstallResourceFile", typeof(DalnoRa1).Assembly);
        readonly string m_folder;

        public InstallTests()
        {
            // Clears products, link key and manifest left by an earlier test. The assembly
            // disables parallel tests, so no other test touches the registry meanwhile.
            TestRegistry.Reset();
            TestRegistry.AddProduct("Autodesk Revit 2021", "/opt/Revit2021/");
            TestRegistry.AddProduct("Autodesk Revit Structure 2021", "/opt/RST2021/");
            // The folder ends with a separator, which the manifest check relies on when it appends
            // the DLL name.
            m_folder = TestRegistry.LayPayload();
        }

        static void Run(Driver driver, Action action)
        {
            using (driver)
            {
                // Steps must already be queued on the driver. Check fails if a step threw or never
                // ran, and it is skipped when the action itself throws.
                action();
                driver.Check();
            }
        }

        [Fact]
        public void AcceptWritesTheManifestAndValuesOfTheTickedVersions()
        {
            string licence = null, first = null;
            Run(new Driver().On("InstallForm", form =>
            {
                var grid = Driver.Find<DataGridView>(form, "VersionSelectDataGridView");
                var next = Driver.Find<Button>(form, "NextButtonVersion");
                // Both registered 2021 products appear and start ticked. Row order is not fixed,
                // so the location is matched to whichever name is in row 0.
                Assert.Equal(2, grid.Rows.Count);
                Assert.Equal(true, grid.Rows[1].Cells[0].Value);
                first = (string)grid.Rows[0].Cells[1].Value;
                Assert.Equal(first == "Autodesk Revit 2021" ? "/opt/Revit2021/" : "/opt/RST2021/", grid.Rows[0].Cells[2].Value);

                // With no row ticked, Next is expected to be off. Ticking only row 0 then leads to
                // exactly one InstalledVersion value.
                grid.Rows[1].Cells[0].Value = false;
                grid.Rows[0].Cells[0].Value = false;
                Assert.False(next.Enabled);
                grid.Rows[0].Cells[0].Value = true;

                // The pages run version, then country, then licence. The licence text is captured
                // before Accept closes the wizard.
                Driver.Click(next);
                Driver.Click(Driver.Find<Button>(form, "NextButtonCountrySelect"));
                licence = Driver.Find<RichTextBox>(form, "EULARichTextBox").Text;
                Driver.Click(Driver.Find<Button>(form, "Acceptbutton"));
            }), () => new DalnoRa1().Install(new Hashtable()));

            Assert.Contains("Norbevia Link 2021 Licence Agreement", licence);
            string manifest = File.ReadAllText(Module1.GetAddinFileName());
            // Splitting on the tag gives one more piece than the number of entries; for example,
            // two AddIn entries give three pieces.
            Assert.Equal(2, manifest.Split(new[] { "<AddIn " }, StringSplitOptions.None).Length - 1);
            Assert.Contains("<Assembly>" + m_folder + "RevitToMgt.dll</Assembly>\n<ClientId>cc238891-3e58-45f6-92f3-b0def17a0370</ClientId>\n"
                + "<FullClassName>MIT.ExCmdRvt2Gen</FullClassName>\n<Text>" + Strings.GetString("ECNameExport") + "</Text>", manifest);
            Assert.Contains("<Assembly>" + m_folder + "RevitToMgt.dll</Assembly>\n<ClientId>cc238891-3e58-45f6-92f3-b0def17a0379</ClientId>\n"
                + "<FullClassName>MIT.ExCmdGen2Rvt</FullClassName>\n<Text>" + Strings.GetString("ECNameUpdate") + "</Text>", manifest);
            // 1033 is the InstallerLanguage that LayPayload wrote.
            Assert.Equal("1033", TestRegistry.LinkValue("CultureId"));
            Assert.Equal(first, TestRegistry.LinkValue("InstalledVersion_1"));
            Assert.Null(TestRegistry.LinkValue("InstalledVersion_2"));
        }

        [Fact]
        public void NoRevit2021CancelsTheInstall()
        {
            // Removes the constructor's products; the payload is laid again because Reset also
            // deleted the link key values.
            TestRegistry.Reset();
            TestRegistry.LayPayload();
            var driver = new Driver().Answer("OK");
            InstallException error = null;
            Run(driver, () => error = Assert.Throws<InstallException>(() => new DalnoRa1().Install(new Hashtable())));

            // Only the no-Revit message is shown and answered with OK, and Install then fails with
            // the cancelled text.
            Assert.Equal(new[] { Strings.GetString("NoInstalledRevit") }, driver.Messages);
            Assert.Equal(Strings.GetString("InstallCancelled"), error.Message);
        }

        [Fact]
        public void CancelAskedTwiceFailsTheInstallAndRollbackRemovesTheManifest()
        {
            // A version value and a manifest exist before Install, so Rollback has something to
            // remove.
            RegistryInfo.AddValueToNorbeviaLinkKey("InstalledVersion_1", "Autodesk Revit 2021");
            new RevitAddin().WriteAddin();
            var installer = new DalnoRa1();
            var state = new Hashtable();
            var driver = new Driver().On("InstallForm", form =>
            {
                Driver.Click(Driver.Find<Button>(form, "NextButtonVersion"));
                Driver.Click(Driver.Find<Button>(form, "NextButtonCountrySelect"));
                Driver.Click(Driver.Find<Button>(form, "LA_Cancel"));
            }).Answer("No").On("InstallForm", form => Driver.Click(Driver.Find<Button>(form, "LA_Cancel"))).Answer("Yes");
            InstallException error = null;
            Run(driver, () => error = Assert.Throws<InstallException>(() => installer.Install(state)));

            Assert.Equal(new[] { Strings.GetString("ConfirmCancel"), Strings.GetString("ConfirmCancel") }, driver.Messages);
            Assert.Equal(Strings.GetString("InstallCancelled"), error.Message);
            // Rollback gets the same state dictionary that Install filled.
            installer.Rollback(state);
            Assert.False(File.Exists(Module1.GetAddinFileName()));
        }

        [Fact]
        public void UninstallRemovesTheManifestAndListsTheVersions()
        {
            Run(new Driver().On("InstallForm", form =>
            {
                Driver.Click(Driver.Find<Button>(form, "NextButtonVersion"));
                Driver.Click(Driver.Find<Button>(form, "NextButtonCountrySelect"));
                Driver.Click(Driver.Find<Button>(form, "Acceptbutton"));
            }), () => new DalnoRa1().Install(new Hashtable()));
            Assert.True(File.Exists(Module1.GetAddinFileName()));

            var driver = new Driver().Answer("OK");
            Run(driver, () => new DalnoRa1().Uninstall(new Hashtable()));

            Assert.False(File.Exists(Module1.GetAddinFileName()));
            string message = Assert.Single(driver.Messages);
            // The single removal message starts with RemoveMessage and lists each product on its
            // own line.
            Assert.StartsWith(Strings.GetString("RemoveMessage") + "\n", message);
            Assert.Contains("\nAutodesk Revit 2021", message);
            Assert.Contains("\nAutodesk Revit Structure 2021", message);
        }

        [Fact]
        public void RunningRevitIsOnlyAWarning()
        {
            // A copy of sleep named Revit makes a process with that name run for 60 seconds.
            string revit = Path.Combine(Path.GetTempPath(), "Revit");
            File.Copy("/bin/sleep", revit, true);
            using (Process process = Process.Start(revit, "60"))
            {
                var driver = new Driver().Answer("OK");
                DalnoRa1 installer = null;
                try
                {
                    // Only constructing the installer is expected to warn; the object is still
                    // created afterwards.
                    Run(driver, () => installer = new DalnoRa1());
                }
                finally
                {
                    // Killed in finally so the process does not outlive a failing run.
                    process.Kill();
                }
                Assert.Equal(new[] { Strings.GetString("RuningRevit") }, driver.Messages);
                Assert.NotNull(installer);
            }
        }
    }
}
