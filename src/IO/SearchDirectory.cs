using System.IO;
using SolutionManager.Business.UI.Froms;
using System.Collections.Generic;
using System;

namespace SolutionManager.IO
{
    /// <summary>
    /// Class represents a search directory.
    /// </summary>
    /// <remarks>
    /// SearchDirectory works in a hierarchy or structured tree type of way.
    /// The tree node is named "Solution Manger" represents the root of the tree. It does not have
    /// a name attribute due to for the next level of nodes the name inside the node represents the root node name.
    /// Example:
    ///     for node <Directory name=Demo."parentname"="this represents MyProject"
    /// </remarks>
    public class SearchDirectory
    {
        /// <summary>
        /// Written to the "excluded" attribute on save but not read back when Solutions.xml is
        /// parsed, so it resets to false after a reload.
        /// </summary>
        private bool _excluded;
        private string _name;
        private string _directory;
        /// <summary>
        /// Holds the Name of the containing directory, or "Solution Manager" for a top-level entry;
        /// the XML loader matches nodes to parents by this string.
        /// </summary>
        private string _parentName;
        private List<Solution> _solutions;
        private List<SearchDirectory> _childDirectories;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SearchDirectory()
        {
            // Both lists are created by every constructor, so Solutions and ChildDirectories are
            // never null.
            _solutions              = new List<Solution>();
            _childDirectories       = new List<SearchDirectory>();
        }

        /// <summary>
        /// Constructor which takes the name of the directory.
        /// </summary>
        /// <param name="name">Name of a directory.</param>
        public SearchDirectory(string name)
            : this()
        {
            // Names are not required to be unique, but renaming and XML parsing match directories
            // by name, so duplicate names get mixed up.
            _name = name;
        }

        /// <summary>
        /// Constructor which takes a name and search directory file location.
        /// </summary>
        /// <param name="name">Name of a directory.</param>
        /// <param name="directory">Search directory location.</param>
        public SearchDirectory(string name, string directory)
            : this(name)
        {
            _directory = directory;
        }

        /// <summary>
        /// Constructor which takes the name of the directory.
        /// </summary>
        /// <param name="name">Name of a directory.</param>
        /// <param name="directory">Root search directory location.</param>
        /// <param name="parentName">Parent node name.</param>
        public SearchDirectory(string name, string directory, string parentName)
            : this(name, directory)
        {
            _parentName = parentName;
        }

        /// <summary>
        /// Boolean value if the node is excluded from a search.
        /// </summary>
        public bool Excluded
        {
            get
            {
                return _excluded;
            }

            set
            {
                _excluded = value;
            }
        }

        /// <summary>
        /// Boolean value if the current node has any children nodes.
        /// </summary>
        public bool HasChildrenDirectories
        {
            get
            {
                return _childDirectories.Count > 0;
            }
        }

        /// <summary>
        /// Search directory name.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Root directory to perform a search from.
        /// </summary>
        public string Directory
        {
            // Read-only after construction; it is the path ContainsDirectory compares when
            // checking for an already added search.
            get
            {
                return _directory;
            }
        }

        /// <summary>
        /// Parent node name.
        /// </summary>
        public string ParentName
        {
            get
            {
                return _parentName;
            }
            set
            {
                _parentName = value;
            }
        }

        /// <summary>
        /// List of solutions found in a search.
        /// </summary>
        public List<Solution> Solutions
        {
            get
            {
                return _solutions;
            }
        }

        /// <summary>
        /// All search directories created and added to the tree.
        /// </summary>
        public List<SearchDirectory> ChildDirectories
        {
            get
            {
                return _childDirectories;
            }
        }
    }
}
