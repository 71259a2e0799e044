using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace SolutionManager.Tests
{
    /// <summary>
    /// The add-in as the host loads, commands and shuts it down.
    /// </summary>
    public class HostTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so this install runs before every
        /// test.
        /// </summary>
        public HostTests()
        {
            Host.Install();
        }

        [Fact]
        public void LoadCreatesToolWindowAndToolsCommand()
        {
            using (Host host = new Host())
            {
                ToolStripMenuItem tools = (ToolStripMenuItem)host.MainForm.MainMenuStrip.Items["toolsMenuItem"];

                Assert.Equal("Solution Manager", tools.DropDownItems["SolutionManager.Connect.SolutionManager"].Text);
                Assert.True(host.ToolWindow.Visible);
                Assert.Equal("Solution Manager", host.Root.Text);
                // A fresh install has no saved folders, so the list shows only its message row.
                Assert.Equal(new[] { "No results to display." }, host.Listed);
            }
        }

        [Fact]
        public void OpenOpensTheSolutionInTheHost()
        {
            string folder = Host.MakeFolder("App.sln");

            using (Host host = new Host())
            {
                host.AddFolder(host.Root, "Code", folder, true);
                // Row 0 is App.sln, the only solution in the searched folder.
                host.View.lstSolutions.Items[0].Selected = true;
                host.Item("openLstSolutionMenuItem").PerformClick();

                Assert.Equal(Path.Combine(folder, "App.sln"), host.MainForm.Controls["lblSolution"].Text);
            }
        }

        [Fact]
        public void OpenContainingFolderStartsExplorerWithTheFolder()
        {
            string folder = Host.MakeFolder("App.sln");
            string explorer = Host.MakeFolder();
            string received = Path.Combine(explorer, "received");
            // A shell script named explorer.exe, put first on PATH, writes its first argument to
            // the received file, which lets the test see what the add-in passed; this needs
            // /bin/sh and chmod.
            File.WriteAllText(Path.Combine(explorer, "explorer.exe"), "#!/bin/sh\necho \"$1\" > '" + received + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(explorer, "explorer.exe")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", explorer + Path.PathSeparator + path);

            try
            {
                using (Host host = new Host())
                {
                    host.AddFolder(host.Root, "Code", folder, true);
                    host.View.lstSolutions.Items[0].Selected = true;
                    host.Item("opencontainingFolderToolStripMenuItem").PerformClick();

                    // The started process runs on its own, so the test polls until the script has
                    // written something.
                    Host.WaitFor(() => File.Exists(received) && File.ReadAllText(received).Length > 0);
                    // The expected argument is the folder with a trailing separator: for
                    // /tmp/abc/App.sln it is /tmp/abc/.
                    Assert.Equal(folder + Path.DirectorySeparatorChar, File.ReadAllText(received).Trim());
                }
            }
            finally
            {
                // Restored even if the test fails, so that later tests do not pick up the script.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void ToolsCommandShowsTheClosedWindowAgain()
        {
            using (Host host = new Host())
            {
                host.ToolWindow.Close();
                Assert.False(host.ToolWindow.Visible);

                ToolStripMenuItem tools = (ToolStripMenuItem)host.MainForm.MainMenuStrip.Items["toolsMenuItem"];
                tools.DropDownItems["SolutionManager.Connect.SolutionManager"].PerformClick();

                Assert.True(host.ToolWindow.Visible);
            }
        }

        [Theory]
        [InlineData(true, "1")]
        [InlineData(false, "0")]
        public void ShutdownWritesLoadBehaviorAndSolutions(bool windowOpen, string loadBehavior)
        {
            string folder = Host.MakeFolder("App.sln");

            using (Host host = new Host())
            {
                host.AddFolder(host.Root, "Code", folder, true);
                // Deleting the file after the add means the asserts below can pass only if
                // shutdown writes it again.
                File.Delete(Host.SolutionsFile);

                if (!windowOpen)
                {
                    host.ToolWindow.Close();
                }

                // Closing the main form is what calls OnBeginShutdown and OnDisconnection on the
                // add-in.
                host.MainForm.Close();
            }

            // LoadBehavior is expected to be "1" when the tool window was open at shutdown and "0"
            // when it had been closed.
            XDocument addin = XDocument.Load(Host.AddinFile);
            Assert.Equal(loadBehavior, addin.Descendants().Single(element => element.Name.LocalName == "LoadBehavior").Value);
            Assert.Equal("Code", Host.SavedDirectories().Single().Attribute("name").Value);
        }
    }
}
