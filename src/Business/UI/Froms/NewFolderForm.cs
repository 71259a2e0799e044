/*
 * Dialog that collects a friendly name, a path and a "search sub folders" flag for a new directory
 * under a tree node, and hands them back through IDirectorySettings. NewFolderShowDialog sets the
 * check box and shows the form modally. Both Add buttons close it with OK, and each one's click
 * handler first records in AddSearch which button was used. The name, path and flag properties
 * read the controls directly. Directory builds its SearchDirectory from the text boxes on its
 * first read and keeps it, so it should be read only once the values are final.
 */
using System;
using System.Windows.Forms;
using SolutionManager.IO;

namespace SolutionManager.Business.UI.Froms
{
    /// <summary>
    /// Dialog that asks for a new search directory or virtual directory under a tree node.
    /// </summary>
    public class NewFolderForm : Form, IDirectorySettings
    {
        private Label lblFriendlyName;
        private TextBox txtFriendlyName;
        private Label lblPath;
        private TextBox txtPath;
        private CheckBox chkSearchChildren;
        private Button btnAddSearch;
        private Button btnAddFolder;
        private Button btnCancel;

        #region Construction

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblFriendlyName = new System.Windows.Forms.Label();
            this.txtFriendlyName = new System.Windows.Forms.TextBox();
            this.lblPath = new System.Windows.Forms.Label();
            this.txtPath = new System.Windows.Forms.TextBox();
            this.chkSearchChildren = new System.Windows.Forms.CheckBox();
            this.btnAddSearch = new System.Windows.Forms.Button();
            this.btnAddFolder = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblFriendlyName
            // 
            this.lblFriendlyName.AutoSize = true;
            this.lblFriendlyName.Location = new System.Drawing.Point(12, 15);
            this.lblFriendlyName.Name = "lblFriendlyName";
            this.lblFriendlyName.Size = new System.Drawing.Size(38, 13);
            this.lblFriendlyName.TabIndex = 0;
            this.lblFriendlyName.Text = "&Name:";
            // 
            // txtFriendlyName
            // 
            this.txtFriendlyName.Location = new System.Drawing.Point(60, 12);
            this.txtFriendlyName.Name = "txtFriendlyName";
            this.txtFriendlyName.Size = new System.Drawing.Size(312, 20);
            this.txtFriendlyName.TabIndex = 1;
            // 
            // lblPath
            // 
            this.lblPath.AutoSize = true;
            this.lblPath.Location = new System.Drawing.Point(12, 41);
            this.lblPath.Name = "lblPath";
            this.lblPath.Size = new System.Drawing.Size(32, 13);
            this.lblPath.TabIndex = 2;
            this.lblPath.Text = "&Path:";
            // 
            // txtPath
            // 
            this.txtPath.Location = new System.Drawing.Point(60, 38);
            this.txtPath.Name = "txtPath";
            this.txtPath.Size = new System.Drawing.Size(312, 20);
            this.txtPath.TabIndex = 3;
            // 
            // chkSearchChildren
            // 
            this.chkSearchChildren.AutoSize = true;
            this.chkSearchChildren.Location = new System.Drawing.Point(60, 64);
            this.chkSearchChildren.Name = "chkSearchChildren";
            this.chkSearchChildren.Size = new System.Drawing.Size(119, 17);
            this.chkSearchChildren.TabIndex = 4;
            this.chkSearchChildren.Text = "&Search sub folders";
            // 
            // btnAddSearch
            // 
            this.btnAddSearch.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnAddSearch.Location = new System.Drawing.Point(135, 92);
            this.btnAddSearch.Name = "btnAddSearch";
            this.btnAddSearch.Size = new System.Drawing.Size(75, 23);
            this.btnAddSearch.TabIndex = 5;
            this.btnAddSearch.Text = "Add &search";
            this.btnAddSearch.Click += new System.EventHandler(this.btnAddSearch_Click);
            // 
            // btnAddFolder
            // 
            this.btnAddFolder.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnAddFolder.Location = new System.Drawing.Point(216, 92);
            this.btnAddFolder.Name = "btnAddFolder";
            this.btnAddFolder.Size = new System.Drawing.Size(75, 23);
            this.btnAddFolder.TabIndex = 6;
            this.btnAddFolder.Text = "Add &folder";
            this.btnAddFolder.Click += new System.EventHandler(this.btnAddFolder_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(297, 92);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            // 
            // NewFolderForm
            // 
            this.AcceptButton = this.btnAddSearch;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 127);
            this.Controls.Add(this.lblFriendlyName);
            this.Controls.Add(this.txtFriendlyName);
            this.Controls.Add(this.lblPath);
            this.Controls.Add(this.txtPath);
            this.Controls.Add(this.chkSearchChildren);
            this.Controls.Add(this.btnAddSearch);
            this.Controls.Add(this.btnAddFolder);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewFolderForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "New folder";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Constructor which takes the tree node that the new directory is added under.
        /// </summary>
        /// <param name="parentTreeNode">Parent tree node of the new directory.</param>
        public NewFolderForm(TreeNode parentTreeNode)
        {
            InitializeComponent();

            _parentTreeNode = parentTreeNode;
        }

        #endregion

        #region Implementation

        #region Fields
        /// <summary>
        /// Starts false and is changed only by the two Add button handlers; after Cancel it keeps
        /// whatever it last held.
        /// </summary>
        private bool _addSearch;
        private TreeNode _parentTreeNode;
        private SearchDirectory _directory;
        #endregion

        #region Properties
        /// <summary>
        /// SearchChildren, Path and FriendlyName keep no copy: they read and write the check box
        /// and text boxes themselves.
        /// </summary>
        public bool SearchChildren
        {
            get
            {
                return this.chkSearchChildren.Checked;
            }
            set
            {
                this.chkSearchChildren.Checked = value;
            }
        }

        public bool AddSearch
        {
            get
            {
                return _addSearch;
            }
            set
            {
                _addSearch = value;
            }
        }

        public string Path
        {
            get
            {
                return this.txtPath.Text;
            }
            set
            {
                this.txtPath.Text = value;
            }
        }

        public string FriendlyName
        {
            get
            {
                return this.txtFriendlyName.Text;
            }
            set
            {
                this.txtFriendlyName.Text = value;
            }
        }

        public TreeNode ParentTreeNode
        {
            get
            {
                return _parentTreeNode;
            }
        }

        /// <summary>
        /// Made from FriendlyName and Path at the first read, then the same object on every read.
        /// </summary>
        public SearchDirectory Directory
        {
            get
            {
                // Once built, later changes to FriendlyName or Path do not reach the returned
                // SearchDirectory.
                if (_directory == null)
                {
                    _directory = new SearchDirectory(this.FriendlyName, this.Path);
                }

                return _directory;
            }
        }
        #endregion

        /// <summary>
        /// Shows the dialog modally.
        /// </summary>
        /// <param name="searchChildren">Initial state of the search sub folders check box.</param>
        /// <returns>The settings after either Add button; null after Cancel.</returns>
        public IDirectorySettings NewFolderShowDialog(bool searchChildren)
        {
            // Set before ShowDialog so that the check box shows the caller's default when the
            // dialog opens.
            this.SearchChildren = searchChildren;

            // Either Add button returns this form, so the caller must read AddSearch to tell a
            // search from a plain folder; Escape hits the Cancel button and gives null.
            return (this.ShowDialog() == DialogResult.OK) ? this : null;
        }

        private void btnAddSearch_Click(object sender, EventArgs e)
        {
            // Runs before ShowDialog returns, so AddSearch is already set when the caller reads
            // it; pressing Enter also arrives here, because btnAddSearch is the AcceptButton.
            this.AddSearch = true;
        }

        private void btnAddFolder_Click(object sender, EventArgs e)
        {
            this.AddSearch = false;
        }

        #endregion
    }
}
