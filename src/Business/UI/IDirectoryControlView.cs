using System.Windows.Forms;

namespace SolutionManager.Business.UI
{
    /// <summary>
    /// Provides an interface to DirectoryControlView from the View-Model.
    /// </summary>
    public interface IDirectoryControlView
    {
        /// <summary>
        /// Represents the DirectoryControlView.TreeView control.
        /// </summary>
        TreeView DirectoryTreeView { get; }

        /// <summary>
        /// Represents the DirectoryControlView.TreeView.TreeViewNodes control.
        /// </summary>
        TreeNodeCollection DirectoryTreeViewNodes { get; }
    }
}
