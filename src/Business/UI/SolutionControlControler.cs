/*
 * Connects a directory tree view and a solutions list view to a SolutionControlModel, turning its
 * tree of SearchDirectory objects into TreeNodes and its Solution lists into ListViewItems.
 * Building it with views shows a waiting message and loads the model on a thread-pool thread; when
 * loading succeeds, binding is marshalled back to the UI thread through
 * OnThreadCompleted_BindListView. Edits coming from the views (adding, removing, moving or
 * renaming directories, toggling solution exclusion) change the model and save settings, and some
 * of them rebuild the tree by refilling the one shared root node. Excluded items are hidden unless
 * ShowExcludedFiles is set, in which case they are drawn gray in _excludedFont.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using SolutionManager.Business.Events;
using SolutionManager.Business.UI;
using SolutionManager.IO;
using SolutionManager.Business.UI.Froms;
using System.Drawing;

namespace SolutionManager.Business.UI
{
    public class SolutionControlControler
    {
        #region Constructors

        public SolutionControlControler()
        {
            // The model's root SearchDirectory; its ChildDirectories are the top-level directories
            // that BindDirectoriesAndSolutions indexes into.
            SearchDirectory newSearchDirectory = new SearchDirectory(
                "Solution Manager",
                                        string.Empty,
                                        string.Empty);

            _solutionControlModel = new SolutionControlModel(newSearchDirectory);
            // The root node shows image index 2 whether selected or not; it is kept for the life
            // of the controller and only its Nodes are rebuilt on each bind.
            _rootNode = new TreeNode("Solution Manager", 2, 2);
            _rootNode.Tag = newSearchDirectory;
        }
        /// <summary>
        /// Chains to the parameterless constructor so the model and root node exist before the
        /// background load starts; without this constructor the view and settings fields stay null
        /// and every method that touches them would fail.
        /// </summary>
        public SolutionControlControler(IDirectoryControlView directoryControlView
            , ISolutionControlView solutionControlView
            , ISolutionManagerSettings solutionManagerSettings)
            : this()
        {
            _directoryControlView = directoryControlView;
            _solutionControlView = solutionControlView;
            _solutionManagerSettings = solutionManagerSettings;

            // The list keeps this message until a bind replaces it, so if loading fails, or the
            // first directory's Solutions is null, "Searching..." stays visible.
            DisplayMessageInSolutionsView("Searching...");

            // The load runs on a pool thread, so ReadSolutionManagerFile must not touch controls
            // directly.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ReadSolutionManagerFile), null);

        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Uses a thread to execute the loading of the solutions.
        /// </summary>
        /// <param name="obj"></param>
        private void ReadSolutionManagerFile(object obj)
        {
            // Runs on the pool thread; nothing is bound unless the model reports itself
            // initialized afterwards.
            _solutionControlModel.Initialize();

            if (_solutionControlModel.IsInitialized)
            {
                // Goes through the marshalling method so the bind happens on the UI thread.
                OnThreadCompleted_BindListView();
            }
        }

        /// <summary>
        /// Walks the directory tree depth-first: if the directory is in this list it is removed
        /// here, otherwise each child's ChildDirectories list is searched in turn; a null directory
        /// does nothing.
        /// </summary>
        private void RemoveDirectoryRecursive(SearchDirectory directoryToRemove, List<SearchDirectory> directories)
        {
            if (directoryToRemove != null)
            {
                if (!directories.Contains(directoryToRemove))
                {
                    // The count is taken before the loop, which is sound because only child lists,
                    // never this list, are changed inside it.
                    int dirCount = directories.Count;

                    for (int i = 0; i < dirCount; i++)
                    {
                        this.RemoveDirectoryRecursive(directoryToRemove, directories[i].ChildDirectories);
                    }
                }
                else
                {
                    directories.Remove(directoryToRemove);
                }
            }
        }

        #endregion

        #region Internal Methods
        /// <summary>
        /// Adds the search directories recursively to the tree view and binds the solutions of the directory at the passed index.
        /// </summary>
        /// <param name="directoryIndex"></param>
        protected internal void BindDirectoriesAndSolutions(int directoryIndex)
        {
            // directoryIndex indexes the model's top-level list, not the visible nodes, and must
            // not be negative or the list indexer throws; hidden excluded directories still count,
            // so with [A excluded, B] and index 0 the list shows A's solutions while the tree
            // shows only B.
            SearchDirectory directory = this._solutionControlModel.SearchDirectory;

            if (directory != null)
            {



                int childDirectoriesCount = directory.ChildDirectories.Count;

                if (childDirectoriesCount > 0)
                {
                    TreeNode newNode = null;
                    TreeNode childNode = null;

                    // Rebuilds the shared root's children from scratch so a rebind never
                    // duplicates nodes.
                    _rootNode.Nodes.Clear();

                    for (int i = 0; i < childDirectoriesCount; i++)
                    {

                        // A hidden top-level directory is skipped together with its whole subtree.
                        if (!directory.ChildDirectories[i].Excluded || _solutionManagerSettings.ShowExcludedFiles)
                        {
                            newNode = new TreeNode(directory.ChildDirectories[i].Name, 1, 0);
                            newNode.Tag = directory.ChildDirectories[i];
                            newNode.ToolTipText = directory.ChildDirectories[i].Directory;

                            if (directory.ChildDirectories[i].Excluded)
                            {
                                newNode.ForeColor = Color.Gray;
                                newNode.NodeFont = _excludedFont;
                            }

                            if (directory.ChildDirectories[i].HasChildrenDirectories)
                            {
                                int childrenCount = directory.ChildDirectories[i].ChildDirectories.Count;

                                if (childrenCount > 0)
                                {
                                    for (int j = 0; j < childrenCount; j++)
                                    {
                                        // AddChildDirectories returns null for a hidden directory,
                                        // which the null check below drops.
                                        childNode = AddChildDirectories(directory.ChildDirectories[i].ChildDirectories[j]);

                                        if(childNode != null)
                                        {
                                            newNode.Nodes.Add(childNode);
                                        }
                                    }
                                }
                            }

                            _rootNode.Nodes.Add(newNode);
                        }
                    }

                    // An index past the end leaves the solutions list as it was.
                    if (directoryIndex < childDirectoriesCount)
                    {
                        BindSolutions(directory.ChildDirectories[directoryIndex].Solutions);
                    }

                }
                else
                {
                    this._directoryControlView.DirectoryTreeViewNodes.Clear();
                    DisplayMessageInSolutionsView("No results to display.");
                }

                // The tree is cleared and the root re-added on every path, so the view always ends
                // up with the root as its first node, expanded one level.
                this._directoryControlView.DirectoryTreeViewNodes.Clear();

                _rootNode.ImageIndex = 2;
                _rootNode.SelectedImageIndex = 2;

                this._directoryControlView.DirectoryTreeViewNodes.Add(_rootNode);

                this._directoryControlView.DirectoryTreeViewNodes[0].Expand();
            }
        }

        /// <summary>
        /// Binds the list of solutions to a ListView
        /// </summary>
        /// <param name="solutions">List of Solution</param>
        protected internal void BindSolutions(List<Solution> solutions)
        {
            // A null list changes nothing; an empty one shows a message; if every solution is
            // hidden, the list ends up cleared, enabled and empty.
            if (solutions != null)
            {
                int solutionsCount = solutions.Count;

                if (solutionsCount > 0)
                {
                    ListViewItem listViewItem = null;
                    // index counts only the items actually added, because hidden solutions are
                    // skipped; it points at the item just added so its sub-items land on the right
                    // row.
                    int index = 0;

                    // Re-enables the list that DisplayMessageInSolutionsView disables.
                    this._solutionControlView.SolutionsListView.Enabled = true;
                    this._solutionControlView.SolutionsListView.BeginUpdate();
                    this._solutionControlView.SolutionListViewItems.Clear();

                    for (int i = 0; i < solutionsCount; i++)
                    {
                        if (!solutions[i].Excluded || _solutionManagerSettings.ShowExcludedFiles)
                        {
                            // Image 2 is the normal solution icon; excluded items switch to image
                            // 3 below.
                            listViewItem = new ListViewItem(solutions[i].Name, 2);
                            listViewItem.Tag = solutions[i];

                            if (solutions[i].Excluded)
                            {
                                listViewItem.ForeColor = Color.Gray;
                                listViewItem.ImageIndex = 3;
                                listViewItem.Font = _excludedFont;
                            }

                            this._solutionControlView.SolutionListViewItems.Add(listViewItem);

                            // Sub-items fill the second and third columns with the full name and
                            // the short creation date.
                            this._solutionControlView.SolutionListViewItems[index].SubItems.Add(solutions[i].FullName);
                            this._solutionControlView.SolutionListViewItems[index].SubItems.Add(solutions[i].CreationTime.ToShortDateString());

                            index += 1;
                        }
                    }

                    this._solutionControlView.SolutionsListView.EndUpdate();
                }
                else
                {
                    DisplayMessageInSolutionsView("No results to display.");
                }
            }
        }

        /// <summary>
        /// Builds the node for one directory and, recursively, for all its descendants; returns
        /// null when the directory is null or hidden, so a hidden directory hides its whole
        /// subtree.
        /// </summary>
        internal TreeNode AddChildDirectories(SearchDirectory directory)
        {
            TreeNode newNode = null;

            if (directory != null)
            {
                if (!directory.Excluded || _solutionManagerSettings.ShowExcludedFiles)
                {
                    newNode = new TreeNode(directory.Name, 1, 0);
                    newNode.Tag = directory;
                    newNode.ToolTipText = directory.Directory;

                    if (directory.Excluded)
                    {
                        newNode.ForeColor = Color.Gray;
                        newNode.NodeFont = _excludedFont;
                    }

                    int childrenCount = directory.ChildDirectories.Count;

                    if (childrenCount > 0)
                    {
                        TreeNode childNode = null;

                        for (int i = 0; i < childrenCount; i++)
                        {
                            childNode = AddChildDirectories(directory.ChildDirectories[i]);

                            if (childNode != null)
                            {
                                newNode.Nodes.Add(childNode);
                            }
                        }
                    }
                }
            }

            return newNode;
        }

        /// <summary>
        /// A null or empty message does nothing; otherwise the list is replaced by one gray item
        /// whose first column is empty, so the text appears in the second column, and the list is
        /// disabled until BindSolutions enables it again.
        /// </summary>
        internal void DisplayMessageInSolutionsView(string listMessage)
        {
            if (!string.IsNullOrEmpty(listMessage))
            {
                this._solutionControlView.SolutionListViewItems.Clear();

                ListViewItem listViewItem = new ListViewItem(string.Empty);

                listViewItem.SubItems.Add(listMessage);
                listViewItem.ForeColor = Color.Gray;

                this._solutionControlView.SolutionListViewItems.Add(listViewItem);

                this._solutionControlView.SolutionsListView.Enabled = false;
            }
        }

        /// <summary>
        /// The solutions list shows the parent's solutions after rebinding when the parent is a
        /// top-level directory; otherwise, or with no parent, those of the first one (index 0).
        /// </summary>
        internal void AddVirtualNode(IDirectorySettings directorySettings)
        {
            // The index is taken before the model changes; IndexOf gives -1 for a parent that is
            // not top-level, or whose Tag is not a SearchDirectory, and Math.Max turns that into
            // 0.
            int index = 0;

            if(directorySettings.ParentTreeNode != null)
            {
                index = Math.Max(0, this._solutionControlModel.SearchDirectory.ChildDirectories.IndexOf(directorySettings.ParentTreeNode.Tag as SearchDirectory));
            }
            this._solutionControlModel.AddVirtualDirectory(directorySettings);
            BindDirectoriesAndSolutions(index);
        }

        #region Events Methods
        /// <summary>
        /// Safe to call from any thread: off the UI thread it re-invokes itself through the view
        /// with the same method as the delegate, and on the UI thread it binds with the first
        /// top-level directory's solutions.
        /// </summary>
        internal void OnThreadCompleted_BindListView()
        {
            if (this._solutionControlView.SolutionsListView.InvokeRequired)
            {
                ThreadCompletedEventHandler threadCompletedEventHandler = new ThreadCompletedEventHandler(OnThreadCompleted_BindListView);
                this._solutionControlView.SolutionControlViewInvoke(threadCompletedEventHandler);
            }
            else
            {
                BindDirectoriesAndSolutions(0);
            }
        }

        /// <summary>
        /// The parentNode text is only checked for being non-empty; it is not used to find the
        /// directory. The node is removed from its parent, or the root from the tree; the bind that
        /// follows puts the root back with every directory that is left.
        /// </summary>
        internal void RemoveDirectoryNode(TreeNode treeNode, string parentNode)
        {
            // Removes from the model first and saves before rebinding, so the rebuilt tree and the
            // saved settings both leave out the directory.
            if (treeNode != null && !string.IsNullOrEmpty(parentNode))
            {
                SearchDirectory searchDirectory = treeNode.Tag as SearchDirectory;

                if (searchDirectory != null)
                {
                    List<SearchDirectory> rootDirectories = this._solutionControlModel.SearchDirectory.ChildDirectories;

                    RemoveDirectoryRecursive(searchDirectory, rootDirectories);

                    treeNode.Remove();

                    this._solutionControlModel.SaveSolutionSettings();

                    BindDirectoriesAndSolutions(0);
                }
            }
        }

        internal void ExcludeSolutionNode(ListViewItem item, bool bindSolutions)
        {
            if (item != null)
            {
                Solution solution = item.Tag as Solution;

                if (solution != null)
                {
                    // The flag is toggled even when the solution has no Parent, but only a
                    // solution with a Parent is saved and can be rebound.
                    solution.Excluded = !solution.Excluded;

                    if (solution.Parent != null)
                    {
                        _solutionControlModel.SaveSolutionSettings();

                        // Passing false lets the caller skip the rebind of the parent's solutions.
                        if (bindSolutions)
                        {
                            BindSolutions(solution.Parent.Solutions);
                        }
                    }
                }
            }
        }

        internal void MoveDirectoryNode(TreeNode nodeToMove, TreeNode parentNode, TreeNode nodeToAddTo)
        {
            // Does nothing unless the target node's Tag is a SearchDirectory; the tree nodes
            // themselves are not moved or rebound here.
            SearchDirectory nodeToAddToSearchDir = nodeToAddTo.Tag as SearchDirectory;

            if (nodeToAddToSearchDir != null)
            {
                SearchDirectory searchDirToMove = nodeToMove.Tag as SearchDirectory;
                SearchDirectory parentSearchDir = parentNode.Tag as SearchDirectory;

                if(searchDirToMove != null && parentSearchDir != null)
                {
                    searchDirToMove.ParentName = nodeToAddToSearchDir.Name;
                    // Adding before removing matters when target and parent are the same: children
                    // [X, Y] moving X become [X, Y, X], and Remove takes the first X, leaving [Y,
                    // X], so X moves to the end.
                    nodeToAddToSearchDir.ChildDirectories.Add(searchDirToMove);
                    parentSearchDir.ChildDirectories.Remove(searchDirToMove);

                    // Saves from the SearchDirectory tagged on the tree's first node, which after
                    // a bind is the root node.
                    this._solutionControlModel.SaveSolutionSettings(this._directoryControlView.DirectoryTreeView.Nodes[0].Tag as SearchDirectory);
                }
            }
        }

        internal void RenameSearchDirectory(string id, string newName)
        {
            // The directory is found by id in the model; the tree is not rebound here.
            this._solutionControlModel.RenameDirectory(id, newName);
        }
        #endregion
        #region Settings Methods
        internal void SaveSettings(bool windowOpen)
        {
            // Passes the window-open flag on to the model's add-in settings.
            _solutionControlModel.SaveAddinSettings(windowOpen);
        }
        #endregion
        #endregion

        #region Public Methods

        /// <summary>
        /// Takes object and ignores anything that is not an IDirectorySettings; the rebind goes
        /// through the marshalling method, so this can be called from any thread.
        /// </summary>
        public void AddSearchDirectory(object newFolderSettings)
        {
            IDirectorySettings directorySettings = newFolderSettings as IDirectorySettings;

            if (directorySettings != null)
            {
                this._solutionControlModel.AddSearchDirectory(directorySettings);
                OnThreadCompleted_BindListView();
            }
        }


        #endregion

        /// <summary>
        /// Shared by every bind; its Nodes are cleared and refilled rather than a new root being
        /// made.
        /// </summary>
        private TreeNode _rootNode = null;

        /// <summary>
        /// The one font that every excluded node and list item is shown in.
        /// </summary>
        private Font _excludedFont = new Font("Arial", 8, FontStyle.Italic);

        /// <summary>
        /// Supplies the tree node collection that each bind clears and refills.
        /// </summary>
        private IDirectoryControlView _directoryControlView = null;

        private ISolutionControlView _solutionControlView = null;

        /// <summary>
        /// Read for ShowExcludedFiles each time nodes or list items are built, so a change takes
        /// effect on the next bind.
        /// </summary>
        private ISolutionManagerSettings _solutionManagerSettings = null;

        private SolutionControlModel _solutionControlModel = null;
    }
}
