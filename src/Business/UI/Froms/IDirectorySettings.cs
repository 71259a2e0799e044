using System.Windows.Forms;
using SolutionManager.IO;

namespace SolutionManager.Business.UI.Froms
{
    /// <summary>
    /// Provides interface for the AddDirectoryForm to save search directories to Solution Manger.
    /// </summary>
    public interface IDirectorySettings
    {
        /// <summary>
        /// Use the current directory for the search or search all sub folders.
        /// </summary>
        bool SearchChildren { get; set; }

        /// <summary>
        /// Determines if to add a search directory or add a virtual directory.
        /// The values are clarified through a separate Add button for each type.
        /// </summary>
        bool AddSearch { get; set; }

        /// <summary>
        /// Gets/sets the search directory path.
        /// </summary>
        string Path { get; set; }

        /// <summary>
        /// Gets/sets the search directory's friendly name.
        /// </summary>
        string FriendlyName { get; set; }

        /// <summary>
        /// Gets the parant tree node where the new directory will be added.
        /// </summary>
        TreeNode ParentTreeNode { get; }

        /// <summary>
        /// The directory object added to the tree for a search; its Solutions are filled from the
        /// search results and its ParentName from the parent node's directory.
        /// </summary>
        SearchDirectory Directory { get; }
    }
}
