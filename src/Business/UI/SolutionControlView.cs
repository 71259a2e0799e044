/*
 * A Windows Forms user control for a Visual Studio tool window that shows a tree of search
 * directories beside a list of solution files. Its toolbar and context menus switch the list's
 * view, the split orientation and the visibility of the tree. Each tree node's Tag can hold a
 * SearchDirectory, and clicking a node binds that directory's Solutions into the list through the
 * controller. The controller is created in Load and receives this control in all three of its
 * roles, so every handler that calls it needs Load to have run first. ApplicationObject and
 * ParentWindow are assigned from outside and must be set before a solution is opened or a node is
 * clicked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using SolutionManager.Business.UI.Froms;
using SolutionManager.IO;

namespace SolutionManager.Business.UI
{
    /// <summary>
    /// Summary description for SolutionControlView.
    /// </summary>
    public class SolutionControlView : UserControl, ISolutionControlView, IDirectoryControlView, ISolutionManagerSettings
    {
        /// <summary>
        /// Caption format for the host window: {0} is a separator used twice, {1} is the node text
        /// and {2} is the node tooltip. With separator " -- ", node "Work" and tooltip "C:\Src",
        /// the caption is "Solution Manager  --  Work  --  C:\Src". With three empty values it is
        /// "Solution Manager" followed only by spaces.
        /// </summary>
        private const string _SolutionManagerTitle = "Solution Manager {0} {1} {0} {2}";
        /// <summary>
        /// Owns the two context menus and the two image lists, so Dispose releases them through
        /// this container.
        /// </summary>
        private IContainer components;
        private ColumnHeader SolutionName;
        private ColumnHeader SolutionLocation;
        private ContextMenuStrip lstSolutionsContextMenu;
        private ToolStripMenuItem openLstSolutionMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStrip SolutionManagerToolStrip;
        private ToolStripDropDownButton toolStripDropDownButton1;
        private ToolStripMenuItem largeIconsToolStripMenuItem;
        private ToolStripMenuItem smallIconsToolStripMenuItem;
        private ToolStripMenuItem detailsViewToolStripMenuItem;
        private ColumnHeader SolutionsCreateDate;
        private ImageList lstSolutionLargeImageList;
        private ToolStripMenuItem opencontainingFolderToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        /// <summary>
        /// Column 0 holds the name, column 1 the full file path and column 2 the creation date.
        /// Every handler that opens, checks or reveals a solution reads the path from SubItems[1].
        /// </summary>
        public ListView lstSolutions;
        private ToolStripDropDownButton toolStripDropDownButton2;
        private ToolStripMenuItem viewSearchDirectoriesToolStripMenuItem;
        private ToolStripMenuItem solutionManagerSettingsToolStripMenuItem;
        /// <summary>
        /// Panel1 hosts the directory tree and Panel2 hosts the solution list, so collapsing Panel1
        /// hides the tree.
        /// </summary>
        public SplitContainer splitContainer;
        private ContextMenuStrip lstDirectoryContextMenu;
        private ToolStripMenuItem openToolStripMenuItem1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem deleteToolStripMenuItem1;
        private ToolStripMenuItem updateDirectoryToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem minimizeToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem horizontalLayoutToolStripMenuItem;
        private ToolStripMenuItem verticalLayoutToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator6;
        /// <summary>
        /// Its Checked value is the state returned by ShowExcludedFiles.
        /// </summary>
        private ToolStripMenuItem showExcludedSolutionsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator7;
        /// <summary>
        /// Shares the small image list with the solution list. Index 0 is the open folder and index
        /// 1 the closed folder, and the expand and collapse handlers switch between them.
        /// </summary>
        private TreeView directoryTreeView;
        private ToolStripMenuItem newFolderToolStripMenuItem;
        private ToolStripMenuItem expandAllToolStripMenuItem;
        private ToolStripMenuItem collapsAllToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator8;
        /// <summary>
        /// This label's text acts as the toggle state: its click handler compares the text with
        /// "Show Directories" to decide which way to switch.
        /// </summary>
        private ToolStripLabel showDirectoriesMenuItem;
        /// <summary>
        /// Image indexes are positional. The tree and the expand, collapse and new-folder code use
        /// indexes 0 and 1, so reordering the images changes the folder icons.
        /// </summary>
        private ImageList lstSolutionSmallImageList;
        private StatusStrip statusStrip;

        #region Construction

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is null until InitializeComponent has run, hence the check.
            if (disposing && components != null) 
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SolutionControlView));
            this.lstSolutions = new System.Windows.Forms.ListView();
            this.SolutionName = new System.Windows.Forms.ColumnHeader("(none)");
            this.SolutionLocation = new System.Windows.Forms.ColumnHeader();
            this.SolutionsCreateDate = new System.Windows.Forms.ColumnHeader();
            this.lstSolutionsContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openLstSolutionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.opencontainingFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lstSolutionLargeImageList = new System.Windows.Forms.ImageList(this.components);
            this.lstSolutionSmallImageList = new System.Windows.Forms.ImageList(this.components);
            this.SolutionManagerToolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.detailsViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.largeIconsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.smallIconsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButton2 = new System.Windows.Forms.ToolStripDropDownButton();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.verticalLayoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.horizontalLayoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewSearchDirectoriesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.showExcludedSolutionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.solutionManagerSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.showDirectoriesMenuItem = new System.Windows.Forms.ToolStripLabel();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.lstDirectoryContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.minimizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.openToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.newFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateDirectoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.expandAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.collapsAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.directoryTreeView = new System.Windows.Forms.TreeView();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lstSolutionsContextMenu.SuspendLayout();
            this.SolutionManagerToolStrip.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.lstDirectoryContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // lstSolutions
            // 
            this.lstSolutions.AutoArrange = false;
            this.lstSolutions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.SolutionName,
            this.SolutionLocation,
            this.SolutionsCreateDate});
            this.lstSolutions.ContextMenuStrip = this.lstSolutionsContextMenu;
            this.lstSolutions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstSolutions.FullRowSelect = true;
            this.lstSolutions.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstSolutions.HideSelection = false;
            this.lstSolutions.LargeImageList = this.lstSolutionLargeImageList;
            this.lstSolutions.Location = new System.Drawing.Point(0, 0);
            this.lstSolutions.Name = "lstSolutions";
            this.lstSolutions.ShowItemToolTips = true;
            this.lstSolutions.Size = new System.Drawing.Size(331, 251);
            this.lstSolutions.SmallImageList = this.lstSolutionSmallImageList;
            this.lstSolutions.TabIndex = 0;
            this.lstSolutions.UseCompatibleStateImageBehavior = false;
            this.lstSolutions.View = System.Windows.Forms.View.Details;
            this.lstSolutions.DoubleClick += new System.EventHandler(this.lstSolutions_DoubleClick);
            this.lstSolutions.Click += new System.EventHandler(this.lstSolutions_Click);
            // 
            // SolutionName
            // 
            this.SolutionName.Text = "Name";
            this.SolutionName.Width = 100;
            // 
            // SolutionLocation
            // 
            this.SolutionLocation.Text = "Location";
            this.SolutionLocation.Width = 300;
            // 
            // SolutionsCreateDate
            // 
            this.SolutionsCreateDate.Text = "Date Created";
            this.SolutionsCreateDate.Width = 100;
            // 
            // lstSolutionsContextMenu
            // 
            this.lstSolutionsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openLstSolutionMenuItem,
            this.openToolStripMenuItem,
            this.toolStripSeparator1,
            this.opencontainingFolderToolStripMenuItem,
            this.toolStripSeparator3,
            this.deleteToolStripMenuItem});
            this.lstSolutionsContextMenu.Name = "lstColutionsContextMenu";
            this.lstSolutionsContextMenu.Size = new System.Drawing.Size(198, 104);
            // 
            // openLstSolutionMenuItem
            // 
            this.openLstSolutionMenuItem.Image = global::SolutionManager.Properties.Resources.sln_lg;
            this.openLstSolutionMenuItem.Name = "openLstSolutionMenuItem";
            this.openLstSolutionMenuItem.Size = new System.Drawing.Size(197, 22);
            this.openLstSolutionMenuItem.Text = "&Open";
            this.openLstSolutionMenuItem.Click += new System.EventHandler(this.openLstSolutionsMenuItem_Click);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.openToolStripMenuItem.Text = "Open in a &new window";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(194, 6);
            // 
            // opencontainingFolderToolStripMenuItem
            // 
            this.opencontainingFolderToolStripMenuItem.Image = global::SolutionManager.Properties.Resources.Folder_Open;
            this.opencontainingFolderToolStripMenuItem.Name = "opencontainingFolderToolStripMenuItem";
            this.opencontainingFolderToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.opencontainingFolderToolStripMenuItem.Text = "Open &containing folder";
            this.opencontainingFolderToolStripMenuItem.Click += new System.EventHandler(this.openContainingFolderToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(194, 6);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Image = global::SolutionManager.Properties.Resources.delete;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.deleteToolStripMenuItem.Text = "Toggle &Exclude";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // lstSolutionLargeImageList
            // 
            this.lstSolutionLargeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("lstSolutionLargeImageList.ImageStream")));
            this.lstSolutionLargeImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.lstSolutionLargeImageList.Images.SetKeyName(0, "prog_lg.png");
            this.lstSolutionLargeImageList.Images.SetKeyName(1, "Folder_Open.png");
            this.lstSolutionLargeImageList.Images.SetKeyName(2, "sln_lg.png");
            // 
            // lstSolutionSmallImageList
            // 
            this.lstSolutionSmallImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("lstSolutionSmallImageList.ImageStream")));
            this.lstSolutionSmallImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.lstSolutionSmallImageList.Images.SetKeyName(0, "Folder_Open.png");
            this.lstSolutionSmallImageList.Images.SetKeyName(1, "Folder_Closed.png");
            this.lstSolutionSmallImageList.Images.SetKeyName(2, "sln_lg.png");
            this.lstSolutionSmallImageList.Images.SetKeyName(3, "sln_lg_excluded.png");
            this.lstSolutionSmallImageList.Images.SetKeyName(4, "prog_lg.png");
            // 
            // SolutionManagerToolStrip
            // 
            this.SolutionManagerToolStrip.BackColor = System.Drawing.Color.WhiteSmoke;
            this.SolutionManagerToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.SolutionManagerToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButton1,
            this.toolStripDropDownButton2,
            this.toolStripSeparator7,
            this.showDirectoriesMenuItem});
            this.SolutionManagerToolStrip.Location = new System.Drawing.Point(0, 0);
            this.SolutionManagerToolStrip.Name = "SolutionManagerToolStrip";
            this.SolutionManagerToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.SolutionManagerToolStrip.Size = new System.Drawing.Size(505, 29);
            this.SolutionManagerToolStrip.TabIndex = 1;
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.detailsViewToolStripMenuItem,
            this.largeIconsToolStripMenuItem,
            this.smallIconsToolStripMenuItem});
            this.toolStripDropDownButton1.Image = global::SolutionManager.Business.UI.CommandBar.ChangeView;
            this.toolStripDropDownButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Size = new System.Drawing.Size(36, 26);
            this.toolStripDropDownButton1.Text = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.ToolTipText = "Change View";
            // 
            // detailsViewToolStripMenuItem
            // 
            this.detailsViewToolStripMenuItem.Checked = true;
            this.detailsViewToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.detailsViewToolStripMenuItem.Name = "detailsViewToolStripMenuItem";
            this.detailsViewToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.detailsViewToolStripMenuItem.Text = "&Details View";
            this.detailsViewToolStripMenuItem.Click += new System.EventHandler(this.detailsViewToolStripMenuItem_Click);
            // 
            // largeIconsToolStripMenuItem
            // 
            this.largeIconsToolStripMenuItem.Name = "largeIconsToolStripMenuItem";
            this.largeIconsToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.largeIconsToolStripMenuItem.Text = "&Large Icons";
            this.largeIconsToolStripMenuItem.Click += new System.EventHandler(this.largeIconsToolStripMenuItem_Click);
            // 
            // smallIconsToolStripMenuItem
            // 
            this.smallIconsToolStripMenuItem.Name = "smallIconsToolStripMenuItem";
            this.smallIconsToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.smallIconsToolStripMenuItem.Text = "&Small Icons";
            this.smallIconsToolStripMenuItem.Click += new System.EventHandler(this.smallIconsToolStripMenuItem_Click);
            // 
            // toolStripDropDownButton2
            // 
            this.toolStripDropDownButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButton2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewToolStripMenuItem,
            this.viewSearchDirectoriesToolStripMenuItem,
            this.toolStripSeparator6,
            this.showExcludedSolutionsToolStripMenuItem,
            this.solutionManagerSettingsToolStripMenuItem});
            this.toolStripDropDownButton2.Image = global::SolutionManager.Properties.Resources.sln_lg;
            this.toolStripDropDownButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton2.Name = "toolStripDropDownButton2";
            this.toolStripDropDownButton2.Size = new System.Drawing.Size(29, 26);
            this.toolStripDropDownButton2.Text = "toolStripDropDownButton2";
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.verticalLayoutToolStripMenuItem,
            this.horizontalLayoutToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.viewToolStripMenuItem.Text = "Layout";
            // 
            // verticalLayoutToolStripMenuItem
            // 
            this.verticalLayoutToolStripMenuItem.Checked = true;
            this.verticalLayoutToolStripMenuItem.CheckOnClick = true;
            this.verticalLayoutToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.verticalLayoutToolStripMenuItem.Name = "verticalLayoutToolStripMenuItem";
            this.verticalLayoutToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.verticalLayoutToolStripMenuItem.Text = "Vertical layout";
            this.verticalLayoutToolStripMenuItem.Click += new System.EventHandler(this.verticalLayoutToolStripMenuItem_Click);
            // 
            // horizontalLayoutToolStripMenuItem
            // 
            this.horizontalLayoutToolStripMenuItem.Name = "horizontalLayoutToolStripMenuItem";
            this.horizontalLayoutToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.horizontalLayoutToolStripMenuItem.Text = "Horizontal layout";
            this.horizontalLayoutToolStripMenuItem.Click += new System.EventHandler(this.horizontalLayoutToolStripMenuItem_Click);
            // 
            // viewSearchDirectoriesToolStripMenuItem
            // 
            this.viewSearchDirectoriesToolStripMenuItem.CheckOnClick = true;
            this.viewSearchDirectoriesToolStripMenuItem.Name = "viewSearchDirectoriesToolStripMenuItem";
            this.viewSearchDirectoriesToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.viewSearchDirectoriesToolStripMenuItem.Text = "&View directories";
            this.viewSearchDirectoriesToolStripMenuItem.ToolTipText = "Show directory window.";
            this.viewSearchDirectoriesToolStripMenuItem.Click += new System.EventHandler(this.viewSearchDirectoriesToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(174, 6);
            // 
            // showExcludedSolutionsToolStripMenuItem
            // 
            this.showExcludedSolutionsToolStripMenuItem.CheckOnClick = true;
            this.showExcludedSolutionsToolStripMenuItem.Name = "showExcludedSolutionsToolStripMenuItem";
            this.showExcludedSolutionsToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.showExcludedSolutionsToolStripMenuItem.Text = "Show &excluded files";
            this.showExcludedSolutionsToolStripMenuItem.Click += new System.EventHandler(this.showExcludedSolutionsToolStripMenuItem_Click);
            // 
            // solutionManagerSettingsToolStripMenuItem
            // 
            this.solutionManagerSettingsToolStripMenuItem.Name = "solutionManagerSettingsToolStripMenuItem";
            this.solutionManagerSettingsToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.solutionManagerSettingsToolStripMenuItem.Text = "&Settings";
            this.solutionManagerSettingsToolStripMenuItem.Click += new System.EventHandler(this.solutionManagerSettingsToolStripMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 29);
            // 
            // showDirectoriesMenuItem
            // 
            this.showDirectoriesMenuItem.Name = "showDirectoriesMenuItem";
            this.showDirectoriesMenuItem.Size = new System.Drawing.Size(99, 26);
            this.showDirectoriesMenuItem.Text = "Show Directrories";
            this.showDirectoriesMenuItem.Click += new System.EventHandler(this.showDirectoriesMenuItem_Click);
            // 
            // splitContainer
            // 
            this.splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer.Location = new System.Drawing.Point(0, 29);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.ContextMenuStrip = this.lstDirectoryContextMenu;
            this.splitContainer.Panel1.Controls.Add(this.directoryTreeView);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.lstSolutions);
            this.splitContainer.Size = new System.Drawing.Size(505, 253);
            this.splitContainer.SplitterDistance = 168;
            this.splitContainer.TabIndex = 2;
            this.splitContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.SplitContainer_SplitterMoved);
            // 
            // lstDirectoryContextMenu
            // 
            this.lstDirectoryContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.minimizeToolStripMenuItem,
            this.toolStripSeparator5,
            this.openToolStripMenuItem1,
            this.toolStripSeparator4,
            this.newFolderToolStripMenuItem,
            this.updateDirectoryToolStripMenuItem,
            this.toolStripSeparator2,
            this.expandAllToolStripMenuItem,
            this.collapsAllToolStripMenuItem,
            this.toolStripSeparator8,
            this.deleteToolStripMenuItem1});
            this.lstDirectoryContextMenu.Name = "lstDirectoryContextMenu";
            this.lstDirectoryContextMenu.Size = new System.Drawing.Size(198, 182);
            // 
            // minimizeToolStripMenuItem
            // 
            this.minimizeToolStripMenuItem.Name = "minimizeToolStripMenuItem";
            this.minimizeToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.minimizeToolStripMenuItem.Text = "Minimize";
            this.minimizeToolStripMenuItem.Click += new System.EventHandler(this.minimizeToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(194, 6);
            // 
            // openToolStripMenuItem1
            // 
            this.openToolStripMenuItem1.Image = global::SolutionManager.Properties.Resources.Folder_Open;
            this.openToolStripMenuItem1.Name = "openToolStripMenuItem1";
            this.openToolStripMenuItem1.Size = new System.Drawing.Size(197, 22);
            this.openToolStripMenuItem1.Text = "Open &containing folder";
            this.openToolStripMenuItem1.Click += new System.EventHandler(this.openToolStripMenuItem1_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(194, 6);
            // 
            // newFolderToolStripMenuItem
            // 
            this.newFolderToolStripMenuItem.Name = "newFolderToolStripMenuItem";
            this.newFolderToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.newFolderToolStripMenuItem.Text = "&New folder";
            this.newFolderToolStripMenuItem.Click += new System.EventHandler(this.newFolderToolStripMenuItem_Click);
            // 
            // updateDirectoryToolStripMenuItem
            // 
            this.updateDirectoryToolStripMenuItem.Name = "updateDirectoryToolStripMenuItem";
            this.updateDirectoryToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.updateDirectoryToolStripMenuItem.Text = "&Update directory";
            this.updateDirectoryToolStripMenuItem.Click += new System.EventHandler(this.updateDirectoryToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(194, 6);
            // 
            // expandAllToolStripMenuItem
            // 
            this.expandAllToolStripMenuItem.Name = "expandAllToolStripMenuItem";
            this.expandAllToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.expandAllToolStripMenuItem.Text = "E&xpand All";
            this.expandAllToolStripMenuItem.Click += new System.EventHandler(this.expandAllToolStripMenuItem_Click);
            // 
            // collapsAllToolStripMenuItem
            // 
            this.collapsAllToolStripMenuItem.Name = "collapsAllToolStripMenuItem";
            this.collapsAllToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.collapsAllToolStripMenuItem.Text = "&Collapse All";
            this.collapsAllToolStripMenuItem.Click += new System.EventHandler(this.collapsAllToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(194, 6);
            // 
            // deleteToolStripMenuItem1
            // 
            this.deleteToolStripMenuItem1.Image = global::SolutionManager.Properties.Resources.delete;
            this.deleteToolStripMenuItem1.Name = "deleteToolStripMenuItem1";
            this.deleteToolStripMenuItem1.Size = new System.Drawing.Size(197, 22);
            this.deleteToolStripMenuItem1.Text = "&Remove";
            this.deleteToolStripMenuItem1.Click += new System.EventHandler(this.deleteToolStripMenuItem1_Click);
            // 
            // directoryTreeView
            // 
            this.directoryTreeView.AllowDrop = true;
            this.directoryTreeView.ContextMenuStrip = this.lstDirectoryContextMenu;
            this.directoryTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.directoryTreeView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.directoryTreeView.HideSelection = false;
            this.directoryTreeView.ImageIndex = 1;
            this.directoryTreeView.ImageList = this.lstSolutionSmallImageList;
            this.directoryTreeView.Indent = 17;
            this.directoryTreeView.ItemHeight = 20;
            this.directoryTreeView.LabelEdit = true;
            this.directoryTreeView.Location = new System.Drawing.Point(0, 0);
            this.directoryTreeView.Margin = new System.Windows.Forms.Padding(8);
            this.directoryTreeView.Name = "directoryTreeView";
            this.directoryTreeView.SelectedImageIndex = 0;
            this.directoryTreeView.ShowNodeToolTips = true;
            this.directoryTreeView.Size = new System.Drawing.Size(166, 251);
            this.directoryTreeView.StateImageList = this.lstSolutionSmallImageList;
            this.directoryTreeView.TabIndex = 1;
            this.directoryTreeView.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.directoryTreeView_AfterCollapse);
            this.directoryTreeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.directoryTreeView_AfterLabelEdit);
            this.directoryTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.directoryTreeView_DragDrop);
            this.directoryTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.directoryTreeView_MouseDown);
            this.directoryTreeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.directoryTreeView_DragEnter);
            this.directoryTreeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.directoryTreeView_NodeMouseClick);
            this.directoryTreeView.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.directoryTreeView_BeforeLabelEdit);
            this.directoryTreeView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.directoryTreeView_AfterExpand);
            this.directoryTreeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.directoryTreeView_ItemDrag);
            // 
            // statusStrip
            // 
            this.statusStrip.Location = new System.Drawing.Point(0, 281);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(505, 22);
            this.statusStrip.SizingGrip = false;
            this.statusStrip.TabIndex = 2;
            this.statusStrip.Text = "statusStrip";
            // 
            // SolutionControlView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.SolutionManagerToolStrip);
            this.Name = "SolutionControlView";
            this.Size = new System.Drawing.Size(505, 303);
            this.Load += new System.EventHandler(this.SolutionControlView_Load);
            this.lstSolutionsContextMenu.ResumeLayout(false);
            this.SolutionManagerToolStrip.ResumeLayout(false);
            this.SolutionManagerToolStrip.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.lstDirectoryContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Default constructor, required for designer support.
        /// </summary>
        public SolutionControlView()
        {
            //
            // Required for Windows.Forms Class Composition Designer support
            //
            InitializeComponent();
        }

        #endregion

      
        #region Implementation

        #region Fields
        /// <summary>
        /// Starts false and changes only through AllDirectoryTreeNodesCollapsed. Expanding or
        /// collapsing single nodes does not update it. Right-click reads it to choose between
        /// Expand All and Collapse All.
        /// </summary>
        private bool _allDirectoryTreeNodesCollapsed;
        /// <summary>
        /// Host automation object. OpenSolution uses it to open the chosen solution in the running
        /// IDE.
        /// </summary>
        private DTE2 _applicationObject;
        /// <summary>
        /// Host tool window whose Caption SetWindowText rewrites. It must be set before any node is
        /// clicked.
        /// </summary>
        private Window _window;
        /// <summary>
        /// Null until Load runs.
        /// </summary>
        private SolutionControlControler _solutionManagerControler;
        #endregion
        
        #region Properties
        /// <summary>
        /// Lets the controller check whether it is on the UI thread. Searches started by
        /// AddSearchDirectory run on the thread pool, and their results reach the list through
        /// SolutionControlViewInvoke.
        /// </summary>
        public bool LstSolutionsInvokeRequired
        {
            get
            {
                return this.lstSolutions.InvokeRequired;
            }
        }

        public ListView.ListViewItemCollection SolutionListViewItems
        {
            get
            {
                return this.lstSolutions.Items;
            }
        }

        public ListView SolutionsListView
        {
            get
            {
                return this.lstSolutions;
            }
        }

        public TreeView DirectoryTreeView
        {
            get
            {
                return this.directoryTreeView;
            }
        }

        /// <summary>
        /// Live collection of top-level nodes only. Child nodes are reached through each node's own
        /// Nodes.
        /// </summary>
        public TreeNodeCollection DirectoryTreeViewNodes
        {
            get
            {
                return this.directoryTreeView.Nodes;
            }
        }

        public bool ShowExcludedFiles
        {
            get
            {
              return this.showExcludedSolutionsToolStripMenuItem.Checked;
            }
            set
            {
                // A null list is passed on when no node is selected. When a node is selected, its
                // Tag must be a SearchDirectory, or the .Solutions access fails.
                List<SolutionManager.IO.Solution> solutions = null;
                if (this.directoryTreeView.SelectedNode != null)
                {
                    solutions = (this.directoryTreeView.SelectedNode.Tag as SearchDirectory).Solutions;
                }

                // Binding runs before Checked is assigned. From the menu, CheckOnClick has already
                // flipped the item before Click fires, so the item holds the new value either way.
                _solutionManagerControler.BindSolutions(solutions);
                this.showExcludedSolutionsToolStripMenuItem.Checked = value;
            }
        }
      
        public bool ShowDirectoriesView
        {
            get
            {
                return this.splitContainer.Panel1Collapsed;
            }
            set
            {
                // Panel1Collapsed is the inverse of value: true shows the tree and false collapses
                // its panel.
                this.splitContainer.Panel1Collapsed = !value;
                this.viewSearchDirectoriesToolStripMenuItem.Checked = value;
               
                // The text must stay exactly "Show Directories" or "Hide Directories", because
                // showDirectoriesMenuItem_Click compares against it. Load calls this setter, which
                // replaces the designer's text before the user can click.
                this.showDirectoriesMenuItem.Text = (value) ? "Hide Directories" : "Show Directories";

                // Collapsing or showing Panel1 changes Panel2's width, so the location column is
                // fitted again.
                AlignListViews();
            }
        }

        public Orientation OrientationLayout
        {
            get
            {
                return this.splitContainer.Orientation;
            }
            set
            {
                this.splitContainer.Orientation = value;
            }
        }

        public View SolutionView
        {
            get
            {
                return this.lstSolutions.View;
            }
            set
            {
                this.lstSolutions.View = value;
            }
        }

        public bool AllDirectoryTreeNodesCollapsed
        {
            get
            {
                return _allDirectoryTreeNodesCollapsed;
            }
            set
            {
                // Acts on the whole tree at once and then records the flag that the right-click
                // menu reads.
                if(value)
                {
                    this.directoryTreeView.CollapseAll();
                }
                else
                {
                    this.directoryTreeView.ExpandAll();
                }

                _allDirectoryTreeNodesCollapsed = value;
            }
        }

        public SolutionControlControler SolutionManagerControler
        {
            get
            {
                return _solutionManagerControler;
            }
        }

        public DTE2 ApplicationObject
        {
            get
            {
                return _applicationObject;
            }
            set
            {
                _applicationObject = value;
            }
        }

        public Window ParentWindow
        {
            get
            {
                return _window;
            }
            set
            {
                _window = value;
            }
        }

        #endregion

        private void SolutionControlView_Load(object sender, EventArgs e)
        {
            // The same instance is passed as solution view, directory view and settings source.
            _solutionManagerControler = new SolutionControlControler(this, this, this);
            // Both of these items have empty click handlers, so they are hidden.
            updateDirectoryToolStripMenuItem.Visible = false;
            solutionManagerSettingsToolStripMenuItem.Visible = false;

            // Shows the tree, sets the label to "Hide Directories", checks the menu item and sizes
            // the location column.
            ShowDirectoriesView = true;
        }

        #region DetailView Methods
        /// <summary>
        /// None of the three view items uses CheckOnClick, so each handler sets all three checks by
        /// hand to keep exactly one checked.
        /// </summary>
        private void largeIconsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.SolutionView = View.LargeIcon;

            this.largeIconsToolStripMenuItem.Checked = true;
            this.smallIconsToolStripMenuItem.Checked = false;
            this.detailsViewToolStripMenuItem.Checked = false;
        }

        private void smallIconsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.SolutionView = View.SmallIcon;

            this.largeIconsToolStripMenuItem.Checked = false;
            this.smallIconsToolStripMenuItem.Checked = true;
            this.detailsViewToolStripMenuItem.Checked = false;
        }

        private void detailsViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            
            this.SolutionView = View.Details;

            this.largeIconsToolStripMenuItem.Checked = false;
            this.smallIconsToolStripMenuItem.Checked = false;
            this.detailsViewToolStripMenuItem.Checked = true;
        }

        /// <summary>
        /// The handler sets both layout checks explicitly. Only the vertical item has CheckOnClick,
        /// so without this the two could be checked together.
        /// </summary>
        private void horizontalLayoutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.horizontalLayoutToolStripMenuItem.Checked = true;
            this.verticalLayoutToolStripMenuItem.Checked = false;

            OrientationLayout = Orientation.Horizontal;

            AlignListViews();
        }

        private void verticalLayoutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.verticalLayoutToolStripMenuItem.Checked = true;
            this.horizontalLayoutToolStripMenuItem.Checked = false;

            OrientationLayout = Orientation.Vertical;

            AlignListViews();
        }
        #endregion

        #region SolutionView Methods
        /// <summary>
        /// CheckOnClick has already toggled the item when Click fires, so Checked is the state the
        /// user just chose.
        /// </summary>
        private void showExcludedSolutionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowExcludedFiles = this.showExcludedSolutionsToolStripMenuItem.Checked;
        }

        private void solutionManagerSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Checked is already toggled by CheckOnClick, so the tree's visibility follows the new
        /// check state.
        /// </summary>
        private void viewSearchDirectoriesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ShowDirectoriesView = this.viewSearchDirectoriesToolStripMenuItem.Checked;           
        }

        #endregion

        #region lastMenu Items Methdos

        /// <summary>
        /// Any text other than exactly "Show Directories" hides the tree.
        /// </summary>
        private void showDirectoriesMenuItem_Click(object sender, EventArgs e)
        {
            if (showDirectoriesMenuItem.Text.Equals("Show Directories"))
            {
                ShowDirectoriesView = true;
            }
            else
            {
                ShowDirectoriesView = false;
            }
        }
        #endregion

        #region directoryTreeView methods

        /// <summary>
        /// Moving the splitter resizes Panel2, so the location column is refitted to the new width.
        /// </summary>
        private void SplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            AlignListViews();
        }

        /// <summary>
        /// Switches the node to the closed-folder image. The node whose text is "Solution Manager"
        /// keeps its own image.
        /// </summary>
        private void directoryTreeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            // Solution Manager node in default name is not allowed to be changed
            if (!e.Node.Text.Equals ("Solution Manager" ))
            {
                e.Node.ImageIndex = 1;
            }
        }

        private void directoryTreeView_MouseDown(object sender, MouseEventArgs e)
        {
            if(e.Button == MouseButtons.Right)
            {
                // Chooses which bulk action to offer from the recorded flag. Only one of Expand
                // All and Collapse All is visible at a time.
                if(_allDirectoryTreeNodesCollapsed)
                {
                    this.expandAllToolStripMenuItem.Visible = true;
                    this.collapsAllToolStripMenuItem.Visible = false;
                }
                else
                {
                    this.collapsAllToolStripMenuItem.Visible = true;
                    this.expandAllToolStripMenuItem.Visible = false;
                }
            }

            // Folder actions are enabled only while a node is selected, because each of them acts
            // on SelectedNode. This runs on mouse down, before the click selects the node under
            // the pointer, so that node counts as selected.
            EnableDesableDirectoryContextMenuButtons(directoryTreeView.SelectedNode != null || directoryTreeView.GetNodeAt(e.Location) != null);
        }

        /// <summary>
        /// Switches the node to the open-folder image, index 0. The "Solution Manager" node is left
        /// alone.
        /// </summary>
        private void directoryTreeView_AfterExpand(object sender, TreeViewEventArgs e)
        {
            // Solution Manager node in default name is not allowed to be changed
            if (!e.Node.Text.Equals("Solution Manager"))
            {
                e.Node.ImageIndex = 0;
            }
        }

        /// <summary>
        /// e.Label is null when the user ends the edit without changing the text, and in that case
        /// nothing happens.
        /// </summary>
        private void directoryTreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e != null && e.Node != null && !string.IsNullOrEmpty(e.Label))
            {
                // Only top-level nodes are compared, so a child may share a name with any node.
                // With top-level "Work" and "Home", renaming to "Home" is cancelled while "home"
                // passes, because the comparison is ordinal and case-sensitive. Keeping a
                // top-level node's own text matches itself and is cancelled without calling the
                // controller.
                int nodeCount = directoryTreeView.Nodes.Count;
                
                if(nodeCount > 0)
                {
                    bool isStoreSearchDirectory = true;

                    // Check for name consistency
                    for (int i = 0; i < nodeCount; i++)
                    {
                        if(e.Label.Equals(directoryTreeView.Nodes[i].Text,StringComparison.Ordinal))
                        {
                            isStoreSearchDirectory = false;
                            break;
                        }
                    }

                    if(isStoreSearchDirectory)
                    {
                        // e.Node.Text still holds the old name here, because the tree applies the
                        // new label only after this handler returns without cancelling.
                        _solutionManagerControler.RenameSearchDirectory(e.Node.Text, e.Label);
                    }
                    else
                    {
                        e.CancelEdit = true;
                    }
                }
            }
        }

        /// <summary>
        /// Blocks editing of the node named "Solution Manager". Any other node can be renamed.
        /// </summary>
        private void directoryTreeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Solution Manager node in default name is not allowed to be changed
            if (e.Node.Text.Equals("Solution Manager"))
            {
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// The drop point comes in screen coordinates and is turned into tree client coordinates
        /// before the hit test. A drop on empty space, on a node from another tree, or on the
        /// dragged node itself or one of its descendants changes nothing.
        /// </summary>
        private void directoryTreeView_DragDrop(object sender, DragEventArgs e)
        {
            // Only TreeNode payloads are handled. DragEnter accepts every kind of data, so other
            // drops reach this point and are ignored.
            if (e.Data.GetDataPresent("System.Windows.Forms.TreeNode", true))
            {
                Point clientPoint = new Point(e.X, e.Y);
                clientPoint = ((TreeView)sender).PointToClient(clientPoint);
                TreeNode targetNode = ((TreeView)sender).GetNodeAt(clientPoint);
                TreeNode draggedNode = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");

                // Removing the dragged node would also remove a clone put under its own subtree.
                TreeNode targetAncestor = targetNode;
                while (targetAncestor != null && targetAncestor != draggedNode)
                {
                    targetAncestor = targetAncestor.Parent;
                }

                //Make sure that both treenodes are in the same treeview (so that we do not want to move a treenode from directoryTreeView to someOtherTree)
                if (targetNode != null && (targetNode.TreeView == draggedNode.TreeView) && targetNode != draggedNode && targetAncestor == null)
                {
                    // A clone goes under the target, so the dragged node's children move with it
                    // as copies.
                    targetNode.Nodes.Add((TreeNode)draggedNode.Clone());
                    targetNode.Expand();
                    // The old parent is read here, before Remove clears draggedNode.Parent. The
                    // controller therefore gets the source parent, the new parent and the node
                    // itself.
                    _solutionManagerControler.MoveDirectoryNode(draggedNode, draggedNode.Parent, targetNode);

                    draggedNode.Remove();
                }
            }
        }

        /// <summary>
        /// Accepts any effect. The payload is checked later, in DragDrop.
        /// </summary>
        private void directoryTreeView_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.All;
        }

        /// <summary>
        /// Starts a drag with the TreeNode itself as data, which DragDrop retrieves by its type
        /// name.
        /// </summary>
        private void directoryTreeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            directoryTreeView.DoDragDrop(e.Item, DragDropEffects.All);
        }

        /// <summary>
        /// Also runs on right-click, before the context menu opens.
        /// </summary>
        private void directoryTreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            SetWindowText(e.Node.Text, e.Node.ToolTipText);

            // When the Tag is not a SearchDirectory, or its Solutions list is null, the list keeps
            // whatever it showed before.
            SearchDirectory searchDirectory = e.Node.Tag as SearchDirectory;

            if (searchDirectory != null && searchDirectory.Solutions != null)
            {
                _solutionManagerControler.BindSolutions(searchDirectory.Solutions);
            }

            // A right-click does not select a node in a TreeView by default. Selecting it here
            // makes the context menu actions, which all read SelectedNode, act on the clicked
            // node.
            directoryTreeView.SelectedNode = e.Node;
        }

       
        #endregion

        #region directoryTreeView Context Menu Methods

       private void collapsAllToolStripMenuItem_Click(object sender, EventArgs e)
       {
           AllDirectoryTreeNodesCollapsed = true;
       }

       /// <summary>
       /// Asks for confirmation, then hands the selected node and its parent's text to the
       /// controller. A top-level node reports "Solution Manager" as its parent.
       /// </summary>
       private void deleteToolStripMenuItem1_Click(object sender, EventArgs e)
       {
           if (directoryTreeView.SelectedNode != null)
           {
               DialogResult dr = MessageBox.Show(string.Format("Are you sure you want to exclude the following items?\n{0}", directoryTreeView.SelectedNode.Text),
                                                   "Warning!",
                                                   MessageBoxButtons.YesNo, 
                                                   MessageBoxIcon.Warning);

               // The selection is checked again after the modal dialog closes.
               if (dr == DialogResult.Yes && directoryTreeView.SelectedNode != null)
               {
                   // this should be set to Solution Manager as the Root node
                   string parentNode = "Solution Manager";

                   if (directoryTreeView.SelectedNode.Parent != null)
                   {
                       parentNode = directoryTreeView.SelectedNode.Parent.Text;
                   }

                   _solutionManagerControler.RemoveDirectoryNode(directoryTreeView.SelectedNode, parentNode);
               }
           }
       }

       private void expandAllToolStripMenuItem_Click(object sender, EventArgs e)
       {
           AllDirectoryTreeNodesCollapsed = false;
       }

       private void minimizeToolStripMenuItem_Click(object sender, EventArgs e)
       {
           ShowDirectoriesView = false;
       }
       
       private void newFolderToolStripMenuItem_Click(object sender, EventArgs e)
       {
           AddSearchDirectory();
       }

       /// <summary>
       /// The node's tooltip text is used as the folder path. The file name is empty, so the full
       /// path is opened as given.
       /// </summary>
       private void openToolStripMenuItem1_Click(object sender, EventArgs e)
       {
           if(directoryTreeView.SelectedNode != null)
           {
               OpenContainingFolder(directoryTreeView.SelectedNode.ToolTipText, string.Empty);
           }   
       }

       private void updateDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
       {
       }
  
       #endregion

        #region solutionListViewMethods

       /// <summary>
       /// Each selected item's path is checked on disk. For a selection of A (present), B (missing)
       /// and C (missing), B is excluded with false when C is found, and C is excluded with true
       /// after the loop.
       /// </summary>
       private void lstSolutions_Click(object sender, EventArgs e)
       {
           int listCount = lstSolutions.SelectedItems.Count;

           if (listCount > 0)
           {
               ListViewItem lastMissingItem = null;

               for (int i = 0; i < listCount; i++)
               {
                   // we want to make sure that all the exist
                   bool fileExist = File.Exists(lstSolutions.SelectedItems[i].SubItems[1].Text);

                   if (!fileExist)
                   {
                       MessageBox.Show(string.Format("The following Solution no longer exists and will be removed from the list.\n\"{0}\"",lstSolutions.SelectedItems[i].Text));
                       // The second argument is true only for the last missing item, after the
                       // loop. This lets the controller finish its work once, after the whole batch.
                       if (lastMissingItem != null)
                       {
                           _solutionManagerControler.ExcludeSolutionNode(lastMissingItem, false);
                       }

                       lastMissingItem = lstSolutions.SelectedItems[i];
                   }
               }

               // Also runs when nothing is missing, passing a null item with true.
               _solutionManagerControler.ExcludeSolutionNode(lastMissingItem, true);
           }
       }

       private void lstSolutions_DoubleClick(object sender, EventArgs e)
       {
           OpenSolution();
       }

       private void openLstSolutionsMenuItem_Click(object sender, EventArgs e)
       {
           OpenSolution();
       }

       /// <summary>
       /// Hands the .sln path to the shell, which opens it through its file association instead of
       /// the current IDE.
       /// </summary>
       private void openToolStripMenuItem_Click(object sender, EventArgs e)
       {
           if (lstSolutions.SelectedItems.Count > 0)
           {
               // Only the first selected item is opened.
               System.Diagnostics.Process.Start(lstSolutions.SelectedItems[0].SubItems[1].Text);
           }
       }

       /// <summary>
       /// Opens one Explorer window for each selected item.
       /// </summary>
       private void openContainingFolderToolStripMenuItem_Click(object sender, EventArgs e)
       {
           int listCount = lstSolutions.SelectedItems.Count;

           if (listCount > 0)
           {
               for (int i = 0; i < listCount; i++)
               {
                   OpenContainingFolder(lstSolutions.SelectedItems[i].SubItems[1].Text, lstSolutions.SelectedItems[i].Text);
               }
           }            
       }

       /// <summary>
       /// Despite the "delete" wording, each selected item goes to ExcludeSolutionNode, which the
       /// menu labels Toggle Exclude.
       /// </summary>
       private void removeToolStripMenuItem_Click(object sender, EventArgs e)
       {
           int listCount = lstSolutions.SelectedItems.Count;

           if (listCount > 0)
           {
               DialogResult dr = MessageBox.Show("Are you sure you want to delete the selected items?\n",
                                                 "Warning!",
                                                 MessageBoxButtons.YesNo,
                                                 MessageBoxIcon.Warning);

               if (dr == DialogResult.Yes)
               {
                   ListView.SelectedListViewItemCollection listItems = lstSolutions.SelectedItems;

                   for (int i = 0; i < listCount; i++)
                   {
                       // Only the last item passes true, the same batching rule used in
                       // lstSolutions_Click.
                       _solutionManagerControler.ExcludeSolutionNode(listItems[i], i == listCount - 1);
                   }
               }
           }
       }
       #endregion

        #region methods

        /// <summary>
        /// Requires a selected node, which becomes the parent for the dialog. A null result from
        /// the dialog means nothing is added.
        /// </summary>
        private void AddSearchDirectory()
       {
           if (directoryTreeView.SelectedNode != null)
           {
               NewFolderForm newForm = new NewFolderForm(directoryTreeView.SelectedNode);
               IDirectorySettings dirSettings = newForm.NewFolderShowDialog(true);

               if (dirSettings != null)
               {
                   if (dirSettings.AddSearch)
                   {
                       // The placeholder text appears immediately. The search itself runs on a
                       // pool thread with dirSettings as its state, so the controller must marshal
                       // its results back to the UI thread.
                       _solutionManagerControler.DisplayMessageInSolutionsView("Searching...");

                       //Futures operations will be performed on a ThreadPool
                       ThreadPool.QueueUserWorkItem(_solutionManagerControler.AddSearchDirectory, dirSettings);
                   }
                   else
                   {
                       // Adds a node keyed by the path and labelled with the friendly name, using
                       // the open-folder image. This happens on the UI thread.
                       directoryTreeView.SelectedNode.Nodes.Add(dirSettings.Path, dirSettings.FriendlyName, 0);
                       _solutionManagerControler.AddVirtualNode(dirSettings);
                   }
               }
           }
        }

       /// <summary>
       /// The location column takes the width left over in Panel2 after the name column, the date
       /// column and a 25-pixel margin. With Panel2 at 400 pixels and the other two columns at 100
       /// each, it becomes 400 - 100 - 125 = 175.
       /// </summary>
       private void AlignListViews()
       {
           if (lstSolutions != null)
           {
               if (lstSolutions.Columns.Count > 0)
               {
                   // Align SolutionLocation-Column
                   lstSolutions.Columns[1].Width = this.splitContainer.Panel2.Width - lstSolutions.Columns[0].Width - (lstSolutions.Columns[2].Width + 25);
               }
           }
       }

       /// <summary>
       /// Enables or disables new folder, remove, open containing folder and update as a group.
       /// </summary>
       private void EnableDesableDirectoryContextMenuButtons (bool isEnabled)
       {
               this.newFolderToolStripMenuItem.Enabled = isEnabled;
               this.deleteToolStripMenuItem1.Enabled = isEnabled;
               this.openToolStripMenuItem1.Enabled = isEnabled;
               this.updateDirectoryToolStripMenuItem.Enabled = isEnabled;
       }

       /// <summary>
       /// Opens the first selected solution in the running IDE through the automation object. Any
       /// exception from the open call is shown to the user in a message box.
       /// </summary>
       private void OpenSolution()
       {
           if (lstSolutions.SelectedItems.Count > 0)
           {
               try
               {
                   if (_applicationObject.Solution != null)
                   {
                       _applicationObject.Solution.Open(lstSolutions.SelectedItems[0].SubItems[1].Text);
                   }
               }
               catch (Exception ex)
               {
                   MessageBox.Show(ex.Message);
               }
           }
        }

        /// <summary>
        /// Opens Explorer on the given path. When a file name is given, every occurrence of it is
        /// removed from the path first: "C:\Src\App\App.sln" with "App.sln" becomes "C:\Src\App\".
        /// </summary>
        public void OpenContainingFolder(string directoryName, string fileName)
        {
            if (!string.IsNullOrEmpty(directoryName))
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    System.Diagnostics.Process.Start("explorer.exe", directoryName.Replace(fileName, string.Empty));
                }
                else
                {
                    System.Diagnostics.Process.Start("explorer.exe", directoryName);
                }
            }
        }

        /// <summary>
        /// The root node named "Solution Manager" resets the caption to the bare title. Any other
        /// node shows its text and tooltip.
        /// </summary>
        private void SetWindowText(string nodeText, string nodeToolTip)
        {
            if (!nodeText.Equals("Solution Manager"))
            {
                _window.Caption = string.Format(_SolutionManagerTitle, " -- ", nodeText, nodeToolTip);
            }
            else
            {
                _window.Caption = string.Format(_SolutionManagerTitle, string.Empty, string.Empty, string.Empty);
            }
        }
        #endregion

        /// <summary>
        /// Runs the delegate synchronously on the control's UI thread and returns its result.
        /// Callers on pool threads use it together with LstSolutionsInvokeRequired.
        /// </summary>
        public object SolutionControlViewInvoke(Delegate del)
        {
            return this.Invoke(del);
        }

        #endregion
        
    }
}
