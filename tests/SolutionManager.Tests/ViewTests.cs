/*
 * Drives the solution manager tool window end to end through the Host helper. Each test builds a
 * Host and works the directory tree and solution list through menu items, raised control events
 * and controller calls. It then checks the visible nodes, the listed solution paths and the XML
 * that Host reads back from the solutions file. Several tests dispose one Host and open a second
 * to prove that what was saved is rebuilt on load. The expectations rely on the root being titled
 * "Solution Manager" and on the tool strip item names matching the view's.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace SolutionManager.Tests
{
    /// <summary>
    /// The tool window's jobs, through its menus and the controller calls its handlers make.
    /// </summary>
    public class ViewTests
    {
        /// <summary>
        /// Holds one solution at the top and one in Lib, plus a file that is not a solution. The
        /// five-argument AddFolder call with false lists only App.sln, while the other calls reach
        /// Lib.sln too.
        /// </summary>
        private readonly string _code = Host.MakeFolder("App.sln", Path.Combine("Lib", "Lib.sln"), "readme.txt");
        /// <summary>
        /// Holds a single solution and serves as the search nested under Code.
        /// </summary>
        private readonly string _other = Host.MakeFolder("Other.sln");

        public ViewTests()
        {
            // xUnit builds a new instance for every fact, so Install runs once per test and each
            // test also gets fresh folders from the field initializers.
            Host.Install();
        }

        /// <summary>
        /// Already in sorted order, so it can be compared with Listed after OrderBy: "App.sln"
        /// sorts before "Lib".
        /// </summary>
        private string[] CodeSolutions
        {
            get { return new[] { Path.Combine(_code, "App.sln"), Path.Combine(_code, "Lib", "Lib.sln") }; }
        }

        /// <summary>
        /// Single throws when no saved Directory, or more than one, has the name, so every lookup
        /// also asserts that the name is unique.
        /// </summary>
        private static XElement Saved(string name)
        {
            return Host.SavedDirectories().Single(directory => directory.Attribute("name").Value == name);
        }

        /// <summary>
        /// Code (a search, with the search Other inside it) and Virtual (a virtual folder) under the root.
        /// </summary>
        private void AddTree(Host host)
        {
            host.AddFolder(host.Root, "Code", _code, true);
            // Root.Nodes[0] is Code at this point, so Other becomes Code's child and is saved with
            // Code as its parent.
            host.AddFolder(host.Root.Nodes[0], "Other", _other, true);
            // An empty path with false makes a folder that holds no searched solutions.
            host.AddFolder(host.Root, "Virtual", string.Empty, false);
        }

        [Fact]
        public void SavedTreeIsRestored()
        {
            // Disposing this Host before the next one is created means the second Host can only
            // see the tree through the saved file.
            using (Host host = new Host())
            {
                this.AddTree(host);
            }

            using (Host host = new Host())
            {
                Assert.Equal(new[] { "Code", "Virtual" }, host.Root.Nodes.Cast<TreeNode>().Select(node => node.Text));
                Assert.Equal("Other", host.Root.Nodes[0].Nodes.Cast<TreeNode>().Single().Text);
                // Listing order is not part of the contract, hence the sort; the expectation holds
                // _code's two solutions and not Other.sln.
                Assert.Equal(this.CodeSolutions, host.Listed.OrderBy(path => path));
            }

            XDocument saved = XDocument.Load(Host.SolutionsFile);
            // Marking Virtual excluded by editing the file directly shows that excluded
            // directories are skipped when the tree is loaded.
            saved.Descendants("Directory").Single(directory => directory.Attribute("name").Value == "Virtual").SetAttributeValue("excluded", true);
            saved.Save(Host.SolutionsFile);

            using (Host host = new Host())
            {
                Assert.Equal("Code", host.Root.Nodes.Cast<TreeNode>().Single().Text);
            }
        }

        [Fact]
        public void SearchFolderAddsItsSolutionsAndSaves()
        {
            using (Host host = new Host())
            {
                // With the trailing false only App.sln is found, not Lib\Lib.sln, and only that
                // path is listed and saved.
                host.AddFolder(host.Root, "Code", _code, true, false);

                TreeNode node = host.Root.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("Code", node.Text);
                Assert.Equal(_code, node.ToolTipText);
                Assert.Equal(new[] { Path.Combine(_code, "App.sln") }, host.Listed);

                XElement saved = Saved("Code");
                // A top-level directory records the root's text as its parent name.
                Assert.Equal("Solution Manager", saved.Attribute("parentname").Value);
                Assert.Equal(_code, saved.Attribute("searchroot").Value);
                Assert.Equal(new[] { Path.Combine(_code, "App.sln") }, saved.Descendants("Solution").Select(solution => solution.Attribute("directory").Value));

                // A nested directory records the text of the node it was added under.
                host.AddFolder(host.Root.Nodes[0], "Sub folders", _other, true);
                Assert.Equal("Code", Saved("Sub folders").Attribute("parentname").Value);
            }
        }

        [Fact]
        public void SamePathTwiceOrFolderWithoutSolutionsAddsNothing()
        {
            string empty = Host.MakeFolder("readme.txt");

            using (Host host = new Host())
            {
                host.AddFolder(host.Root, "Code", _code, true);
                // The same search path under a different name adds no node and saves nothing.
                host.AddFolder(host.Root, "Again", _code, true);
                host.AddFolder(host.Root, "Empty", empty, true);
                // A path that does not exist is refused in the same way as a folder with no
                // solutions.
                host.AddFolder(host.Root, "Missing", Path.Combine(empty, "missing"), true);

                Assert.Equal("Code", host.Root.Nodes.Cast<TreeNode>().Single().Text);
                // Only the first call wrote a Directory element to the file.
                Assert.Equal("Code", Host.SavedDirectories().Single().Attribute("name").Value);
            }
        }

        [Fact]
        public void VirtualFolderIsAddedUnderTheSelectedNodeAndSaved()
        {
            using (Host host = new Host())
            {
                host.AddFolder(host.Root, "Code", _code, true);
                host.AddFolder(host.Root.Nodes[0], "Virtual", string.Empty, false);

                Assert.Equal("Virtual", host.Root.Nodes[0].Nodes.Cast<TreeNode>().Single().Text);
                Assert.Equal("Code", Saved("Virtual").Attribute("parentname").Value);
                // A virtual folder is saved with no Solution elements.
                Assert.Empty(Saved("Virtual").Descendants("Solution"));
            }
        }

        [Fact]
        public void ClickingANodeListsItsSolutionsAndNamesItInTheCaption()
        {
            using (Host host = new Host())
            {
                this.AddTree(host);

                host.Click(host.Root.Nodes[0].Nodes[0]);
                Assert.Equal(new[] { Path.Combine(_other, "Other.sln") }, host.Listed);
                // The caption is the title, the node name and its search path, joined with two
                // spaces on each side of "--".
                Assert.Equal("Solution Manager  --  Other  --  " + _other, host.ToolWindow.Text);

                host.Click(host.Root);
                // For the root the caption is the title followed by four spaces, with no
                // separators.
                Assert.Equal("Solution Manager    ", host.ToolWindow.Text);
            }
        }

        [Fact]
        public void ToggleExcludeHidesOrGreysTheSolutionAndSaves()
        {
            string lib = Path.Combine(_code, "Lib", "Lib.sln");
            Func<Host, ListViewItem> app = host => host.View.lstSolutions.Items.Cast<ListViewItem>().Single(item => item.Text == "App.sln");
            Func<string> saved = () => Saved("Code").Descendants("Solution").Single(solution => solution.Attribute("name").Value == "App.sln").Attribute("excluded").Value;

            using (Host host = new Host())
            {
                host.AddFolder(host.Root, "Code", _code, true);
                // Excluding hides App.sln from the list right away and saves excluded="true" on
                // its Solution element.
                host.View.SolutionManagerControler.ExcludeSolutionNode(app(host), true);

                Assert.Equal(new[] { lib }, host.Listed);
                Assert.Equal("true", saved());
            }

            using (Host host = new Host())
            {
                // The exclusion survives a reload: App.sln stays hidden.
                Assert.Equal(new[] { lib }, host.Listed);

                // Code is selected first so that showing excluded solutions refreshes the list for
                // that node.
                host.View.DirectoryTreeView.SelectedNode = host.Root.Nodes[0];
                host.Item("showExcludedSolutionsToolStripMenuItem").PerformClick();
                // Excluded solutions are shown grey and italic with image 3 rather than hidden.
                Assert.Equal(Color.Gray, app(host).ForeColor);
                Assert.True(app(host).Font.Italic);
                Assert.Equal(3, app(host).ImageIndex);

                // The same call with the same argument toggles the flag back, so the saved value
                // becomes "false" and the grey colour goes.
                host.View.SolutionManagerControler.ExcludeSolutionNode(app(host), true);
                Assert.Equal("false", saved());
                Assert.NotEqual(Color.Gray, app(host).ForeColor);
            }
        }

        [Fact]
        public void RemoveTakesTheNodeAndItsDirectoryOut()
        {
            using (Host host = new Host())
            {
                this.AddTree(host);

                // The second argument is the text of the parent the directory is removed from.
                host.View.SolutionManagerControler.RemoveDirectoryNode(host.Root.Nodes[0].Nodes[0], "Code");
                Assert.Empty(host.Root.Nodes[0].Nodes);
                // Removing Code also drops its child Other from the saved file, which leaves only
                // Virtual.
                host.View.SolutionManagerControler.RemoveDirectoryNode(host.Root.Nodes[0], "Solution Manager");

                Assert.Equal("Virtual", host.Root.Nodes.Cast<TreeNode>().Single().Text);
                Assert.Equal("Virtual", Host.SavedDirectories().Single().Attribute("name").Value);

                // The root is passed on with its parentNode default, as the menu's handler does.
                string saved = File.ReadAllText(Host.SolutionsFile);
                // Removing the root is a no-op: the root and its child stay, and the file is
                // byte-for-byte the same.
                host.View.SolutionManagerControler.RemoveDirectoryNode(host.Root, "Solution Manager");
                Assert.Equal("Solution Manager", host.View.DirectoryTreeViewNodes.Cast<TreeNode>().Single().Text);
                Assert.Equal("Virtual", host.Root.Nodes.Cast<TreeNode>().Single().Text);
                Assert.Equal(saved, File.ReadAllText(Host.SolutionsFile));

                // Removing the last directory leaves no Directory elements, and the reload below
                // shows an empty root.
                host.View.SolutionManagerControler.RemoveDirectoryNode(host.Root.Nodes[0], "Solution Manager");
                Assert.Empty(Host.SavedDirectories());
            }

            using (Host host = new Host())
            {
                Assert.Equal("Solution Manager", host.Root.Text);
                Assert.Empty(host.Root.Nodes);
            }
        }

        [Fact]
        public void RenameSavesTheNewNameForTheDirectoryAndItsChildren()
        {
            using (Host host = new Host())
            {
                this.AddTree(host);
                TreeView tree = host.View.DirectoryTreeView;

                // Host.Raise fires the tree's label-edit handler as if the user had committed
                // "Renamed" on Code.
                Host.Raise(tree, "OnAfterLabelEdit", new NodeLabelEditEventArgs(host.Root.Nodes[0], "Renamed"));

                // The rename is written to the child directory's parentname and to every solution
                // under the renamed directory.
                Assert.Equal("Renamed", Saved("Other").Attribute("parentname").Value);
                Assert.All(Saved("Renamed").Element("Solutions").Elements(), solution => Assert.Equal("Renamed", solution.Attribute("parentname").Value));
            }

            using (Host host = new Host())
            {
                // After the reload the child is still Other, so the renamed parent keeps its
                // children.
                Assert.Equal("Other", host.Root.Nodes[0].Nodes.Cast<TreeNode>().Single().Text);
            }
        }

        [Fact]
        public void RenameRefusesTheRootATopLevelNameAndKeepsTheNameForAnEmptyLabel()
        {
            using (Host host = new Host())
            {
                this.AddTree(host);
                TreeView tree = host.View.DirectoryTreeView;

                host.Root.BeginEdit();
                // The root refuses to go into edit mode at all.
                Assert.False(host.Root.IsEditing);

                host.Root.Nodes[0].BeginEdit();
                NodeLabelEditEventArgs topLevelName = new NodeLabelEditEventArgs(host.Root.Nodes[0], "Solution Manager");
                Host.Raise(tree, "OnAfterLabelEdit", topLevelName);
                // Taking the root's name for a top-level node cancels the edit.
                Assert.True(topLevelName.CancelEdit);

                // An empty label is ignored: the assert below finds Other's parent still saved as
                // Code.
                Host.Raise(tree, "OnAfterLabelEdit", new NodeLabelEditEventArgs(host.Root.Nodes[0], string.Empty));

                Assert.Equal("Code", Saved("Other").Attribute("parentname").Value);
            }
        }

        [Fact]
        public void DragMovesTheDirectoryUnderTheTarget()
        {
            using (Host host = new Host())
            {
                this.AddTree(host);
                TreeView tree = host.View.DirectoryTreeView;
                TreeNode target = host.Root.Nodes[0];
                // Bounds are client coordinates and DragEventArgs takes screen coordinates, so the
                // point is converted; the 2-pixel offset lands inside Code's row.
                Point drop = tree.PointToScreen(new Point(target.Bounds.X + 2, target.Bounds.Y + 2));

                // Virtual, the root's second child, is dragged onto Code and becomes its last
                // child after Other.
                Host.Raise(tree, "OnDragDrop", new DragEventArgs(new DataObject(host.Root.Nodes[1]), 0, drop.X, drop.Y, DragDropEffects.All, DragDropEffects.Move));

                Assert.Equal(new[] { "Other", "Virtual" }, target.Nodes.Cast<TreeNode>().Select(node => node.Text));
                // The move is saved as a new parentname for Virtual.
                Assert.Equal("Code", Saved("Virtual").Attribute("parentname").Value);

                // A node dropped on its own child stays where it is.
                drop = tree.PointToScreen(new Point(target.Nodes[0].Bounds.X + 2, target.Nodes[0].Bounds.Y + 2));
                Host.Raise(tree, "OnDragDrop", new DragEventArgs(new DataObject(target), 0, drop.X, drop.Y, DragDropEffects.All, DragDropEffects.Move));
                Assert.Equal(new[] { "Other", "Virtual" }, host.Root.Nodes[0].Nodes.Cast<TreeNode>().Select(node => node.Text));
                // Code keeps the root as its parent, so the refused drop saved no change either.
                Assert.Equal("Solution Manager", Saved("Code").Attribute("parentname").Value);
            }

            using (Host host = new Host())
            {
                // The reload shows the moved tree: Code alone under the root, holding Other and
                // Virtual in that order.
                Assert.Equal("Code", host.Root.Nodes.Cast<TreeNode>().Single().Text);
                Assert.Equal(new[] { "Other", "Virtual" }, host.Root.Nodes[0].Nodes.Cast<TreeNode>().Select(node => node.Text));
            }
        }

        [Fact]
        public void ExpandAndCollapseAllActOnTheWholeTreeAndOfferTheOtherNext()
        {
            using (Host host = new Host())
            {
                this.AddTree(host);
                TreeView tree = host.View.DirectoryTreeView;
                // Only the right button matters here; opening the menu decides which of the two
                // items is offered.
                MouseEventArgs rightClick = new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0);

                Host.Raise(tree, "OnMouseDown", rightClick);
                // The tree is expanded after AddTree, so only "collapse all" is available.
                Assert.True(host.Item("collapsAllToolStripMenuItem").Available);
                Assert.False(host.Item("expandAllToolStripMenuItem").Available);
                host.Item("collapsAllToolStripMenuItem").PerformClick();
                // Collapse all reaches the root itself.
                Assert.False(host.Root.IsExpanded);

                Host.Raise(tree, "OnMouseDown", rightClick);
                // After collapsing, the menu offers only "expand all".
                Assert.True(host.Item("expandAllToolStripMenuItem").Available);
                Assert.False(host.Item("collapsAllToolStripMenuItem").Available);
                host.Item("expandAllToolStripMenuItem").PerformClick();
                // Expand all reaches below the root, down to Code.
                Assert.True(host.Root.Nodes[0].IsExpanded);
            }
        }

        [Fact]
        public void ViewOptionsSetTheListModeLayoutAndDirectoryPane()
        {
            using (Host host = new Host())
            {
                ListView list = host.View.lstSolutions;
                SplitContainer split = host.View.splitContainer;
                // Column 1 fills what is left of Panel2 after column 0, column 2 and a 25-pixel
                // margin. For example, with a 600 panel, a 150 first column and a 100 last column
                // it must be 325.
                Func<bool> aligned = () => list.Columns[1].Width == split.Panel2.Width - list.Columns[0].Width - (list.Columns[2].Width + 25);

                host.Item("largeIconsToolStripMenuItem").PerformClick();
                Assert.Equal(View.LargeIcon, list.View);
                host.Item("smallIconsToolStripMenuItem").PerformClick();
                Assert.Equal(View.SmallIcon, list.View);
                // The list-mode items act as exclusive checks: choosing small icons unchecks large
                // icons.
                Assert.False(((ToolStripMenuItem)host.Item("largeIconsToolStripMenuItem")).Checked);
                host.Item("detailsViewToolStripMenuItem").PerformClick();
                Assert.Equal(View.Details, list.View);

                host.Item("horizontalLayoutToolStripMenuItem").PerformClick();
                Assert.Equal(Orientation.Horizontal, split.Orientation);
                // The columns are resized again after each layout change, so the alignment holds
                // for both orientations.
                Assert.True(aligned());
                host.Item("verticalLayoutToolStripMenuItem").PerformClick();
                Assert.Equal(Orientation.Vertical, split.Orientation);
                Assert.True(aligned());

                // Hiding the directory pane collapses Panel1 and relabels the other item "Show
                // Directories".
                host.Item("viewSearchDirectoriesToolStripMenuItem").PerformClick();
                Assert.True(split.Panel1Collapsed);
                Assert.Equal("Show Directories", host.Item("showDirectoriesMenuItem").Text);
                Assert.True(aligned());
                host.Item("showDirectoriesMenuItem").PerformClick();
                Assert.False(split.Panel1Collapsed);
                Assert.Equal("Hide Directories", host.Item("showDirectoriesMenuItem").Text);
                // Minimize collapses the directory pane as well.
                host.Item("minimizeToolStripMenuItem").PerformClick();
                Assert.True(split.Panel1Collapsed);
            }
        }
    }
}
