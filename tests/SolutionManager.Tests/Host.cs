using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using SolutionManager.Business.UI;
using SolutionManager.Business.UI.Froms;
using VisualStudio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolutionManager.Tests
{
    /// <summary>
    /// Starts the add-in in the Visual Studio stand-in, as the README's start command does, from
    /// an Addins folder that holds only the installed .AddIn file.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        public static readonly string Addins = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Visual Studio 2008", "Addins");
        public static readonly string AddinFile = Path.Combine(Addins, "SolutionManager - For Testing.AddIn");
        public static readonly string SolutionsFile = Path.Combine(Addins, "Solutions.xml");

        public readonly MainForm MainForm;
        public readonly Form ToolWindow;
        public readonly SolutionControlView View;

        public Host()
        {
            this.MainForm = new MainForm();
            this.MainForm.Show();
            this.ToolWindow = this.MainForm.OwnedForms.Single();
            this.View = (SolutionControlView)this.ToolWindow.Controls[0];
            WaitFor(() => this.View.DirectoryTreeViewNodes.Count == 1);
        }

        public TreeNode Root
        {
            get { return this.View.DirectoryTreeViewNodes[0]; }
        }

        /// <summary>
        /// The second column of each listed row: a solution's path, or the list's message.
        /// </summary>
        public string[] Listed
        {
            get { return this.View.lstSolutions.Items.Cast<ListViewItem>().Select(item => item.SubItems[1].Text).ToArray(); }
        }

        /// <summary>
        /// Empties the Addins folder and installs the .AddIn file pointing at the add-in under test.
        /// </summary>
        public static void Install()
        {
            if (Directory.Exists(Addins))
            {
                Directory.Delete(Addins, true);
            }

            Directory.CreateDirectory(Addins);
            XDocument addin = XDocument.Load(Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "SolutionManager - For Testing.AddIn"));
            addin.Descendants().Single(element => element.Name.LocalName == "Assembly").Value = typeof(Connect).Assembly.Location;
            addin.Save(AddinFile);
        }

        /// <summary>
        /// Makes a folder under the temporary folder holding the given empty files.
        /// </summary>
        public static string MakeFolder(params string[] files)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            foreach (string file in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
                File.WriteAllText(Path.Combine(folder, file), string.Empty);
            }

            return folder;
        }

        /// <summary>
        /// Processes window messages until the condition holds; fails after ten seconds.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            while (!condition())
            {
                Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(10), "Timed out waiting.");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Raises a control's event through its protected On... method, as a user's action would.
        /// </summary>
        public static void Raise(Control control, string method, EventArgs args)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { args.GetType() }, null).Invoke(control, new object[] { args });
        }

        /// <summary>
        /// Finds an item of the tool window's tool strip or context menus by name.
        /// </summary>
        public ToolStripItem Item(string name)
        {
            ToolStrip[] strips = { (ToolStrip)this.View.Controls["SolutionManagerToolStrip"], this.View.lstSolutions.ContextMenuStrip, this.View.DirectoryTreeView.ContextMenuStrip };

            return strips.SelectMany(strip => All(strip.Items)).Single(item => item.Name == name);
        }

        private static IEnumerable<ToolStripItem> All(ToolStripItemCollection items)
        {
            return items.Cast<ToolStripItem>().SelectMany(item => new[] { item }.Concat(item is ToolStripDropDownItem ? All(((ToolStripDropDownItem)item).DropDownItems) : new ToolStripItem[0]));
        }

        /// <summary>
        /// Adds a folder under the node through the tree menu's "New folder" dialog, and waits for
        /// the list to be bound again, answering OK to each message box that the search shows.
        /// </summary>
        public void AddFolder(TreeNode parent, string name, string path, bool search, bool searchChildren = true)
        {
            this.View.DirectoryTreeView.SelectedNode = parent;

            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    NewFolderForm form = Application.OpenForms.OfType<NewFolderForm>().SingleOrDefault(f => f.Visible);

                    if (form != null)
                    {
                        timer.Stop();
                        form.FriendlyName = name;
                        form.Path = path;
                        form.SearchChildren = searchChildren;
                        ((Button)form.Controls[search ? "btnAddSearch" : "btnAddFolder"]).PerformClick();
                    }
                };
                timer.Start();
                this.Item("newFolderToolStripMenuItem").PerformClick();
            }

            HashSet<Form> answered = new HashSet<Form>();
            WaitFor(() =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == "MessageBoxForm" && answered.Add(form)).ToArray())
                {
                    box.BeginInvoke(new MethodInvoker(() => box.DialogResult = DialogResult.OK));
                }

                return !this.Listed.Contains("Searching...");
            });
        }

        /// <summary>
        /// Clicks a tree node, as the user does to list its solutions.
        /// </summary>
        public void Click(TreeNode node)
        {
            Raise(this.View.DirectoryTreeView, "OnNodeMouseClick", new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0));
        }

        /// <summary>
        /// The Directory elements of Solutions.xml, read back from disk.
        /// </summary>
        public static XElement[] SavedDirectories()
        {
            return XDocument.Load(SolutionsFile).Descendants("Directory").ToArray();
        }

        public void Dispose()
        {
            if (!this.MainForm.IsDisposed)
            {
                this.MainForm.Close();
                this.MainForm.Dispose();
            }
        }
    }
}
