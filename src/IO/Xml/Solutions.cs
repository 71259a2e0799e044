/*
 * Reads and writes Solutions.xml, mapping the SearchDirectory tree to nested Directory elements
 * under a SolutionManager root. Each Directory element holds its child Directory elements and then
 * a Solutions element. A load keeps the parsed document in _xDocument and rebuilds the tree,
 * attaching children to a parent whose name matches their parentname. A save rebuilds _xDocument
 * from the tree. The private SaveXmlFile and ParseXmlFile do nothing while _xDocument is null, and
 * load and save errors are shown in a message box instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace SolutionManager.IO.Xml
{
    /// <summary>
    /// Represents the Solutions.xml file for controlling restoring and saving search data,
    /// search folders, search files.
    /// </summary>
    internal sealed class Solutions
    {
        #region Constants

        /// <summary>
        /// Name of Addin Solution file.
        /// </summary>
        private const string _SolutionFileName = "Solutions.xml";

        #endregion

        #region Fields
        
        /// <summary>
        /// Full file path made by plain concatenation, so the directory given must end with a
        /// separator: "D:\Addins\" gives "D:\Addins\Solutions.xml".
        /// </summary>
        private string _fileName;
        private XDocument _xDocument;

        #endregion

        #region Constructors

        internal Solutions()
        {

        }

        internal Solutions(string directory)
            : this()
        {
            _fileName = directory + _SolutionFileName;
        }

        #endregion

        #region Properties

        public bool FileExists
        {
            // Checked on disk at every read, not cached.
            get { return File.Exists(_fileName); }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Creates and saves the Solution.xml file to disk.
        /// </summary>
        private void SaveXmlFile()
        {
            if (_xDocument != null)
            {
                try
                {
                    // Overwrites any existing file.
                    _xDocument.Save(this._fileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Parses the Solutions.xml file.
        /// </summary>
        private List<SearchDirectory> ParseXmlFile()
        {
            List<SearchDirectory> directories = null;
            if (_xDocument != null)
            {
                // Descendants searches every depth, so any Directory whose parentname is "Solution
                // Manager" becomes top-level, not only those directly under the root. A Directory
                // with no parentname attribute throws here; InitializeSolutionXmlFile catches that
                // and returns null.
                var descendantDirectories = this._xDocument.Descendants("Directory").Where(item => item.Attribute("parentname").Value == "Solution Manager");
                if (descendantDirectories != null)
                {
                    List<XElement> descendantDirList = descendantDirectories.ToList();
                    int directoryCount = descendantDirList.Count;
                    // The list is empty, not null, when no top-level directory is found.
                    directories = new List<SearchDirectory>(directoryCount);
                    if (directoryCount > 0)
                    {
                        SearchDirectory searchDirectory = null;
                        for (int i = 0; i < directoryCount; i++)
                        {
                            searchDirectory = ParseChildDirectories(descendantDirList[i]);
                            if (searchDirectory != null)
                            {
                                directories.Add(searchDirectory);
                            }
                        }
                    }
                }
            }

            return directories;
        } // End ParseXmlFile()

        private SearchDirectory ParseChildDirectories(XElement childDirectoryNode)
        {
            SearchDirectory searchDirectory = null;
            if (childDirectoryNode != null)
            {
                // Children are written directly inside their parent, so only direct child elements
                // are taken; a grandchild with the same parent name stays with its own parent.
                var descendants = childDirectoryNode.Elements("Directory").Where(item => item.Attribute("parentname").Value.Equals(childDirectoryNode.Attribute("name").Value));
                List<XElement> descendantsList = descendants.ToList();
                searchDirectory = new SearchDirectory(childDirectoryNode.Attribute("name").Value,
                                                          childDirectoryNode.Attribute("searchroot").Value,
                                                          childDirectoryNode.Attribute("parentname").Value);
                // XAttribute writes bool values as "true" or "false", which Convert.ToBoolean
                // reads back; any other text throws.
                searchDirectory.Excluded = Convert.ToBoolean(childDirectoryNode.Attribute("excluded").Value);

                int descendantsListCount = descendantsList.Count;
                if (descendantsListCount > 0)
                {
                    SearchDirectory childDirectory = null;
                    for (int i = 0; i < descendantsListCount; i++)
                    {
                        childDirectory = ParseChildDirectories(descendantsList[i]);
                        if (childDirectory != null)
                        {
                            searchDirectory.ChildDirectories.Add(childDirectory);
                        }
                    }
                }

                // Solution elements sit inside this directory's own Solutions wrapper element;
                // those of nested directories are left to them.
                var solutions = childDirectoryNode.Elements("Solutions").Elements("Solution").Where(item => item.Attribute("parentname").Value.Equals(childDirectoryNode.Attribute("name").Value));
                List<XElement> solutionsList = solutions.ToList();
                int solutionsCount = solutionsList.Count;
                if (solutionsCount > 0)
                {
                    Solution item = null;
                    for (int i = 0; i < solutionsCount; i++)
                    {
                        // A solution is rebuilt only from its directory attribute, the full path
                        // that CreateSolutionsElement writes; its name and createDate attributes
                        // are not read back.
                        item = new Solution(solutionsList[i].Attribute("directory").Value, searchDirectory);
                        item.Excluded = Convert.ToBoolean(solutionsList[i].Attribute("excluded").Value);
                        searchDirectory.Solutions.Add(item);
                    }
                }
            }
                
            return searchDirectory;
        }

        /// <summary>
        /// Creates the solutions child elements.
        /// </summary>
        private XElement CreateSolutionsElement(SearchDirectory searchDirectory)
        {
            // The result is an empty Solutions element when the directory holds no solutions, and
            // null only for a null directory.
            XElement element = null;
            if (searchDirectory != null)
            {
                element = new XElement("Solutions");
                int count = searchDirectory.Solutions.Count;
                if (count > 0)
                {
                    XElement childElement = null;
                    XAttribute childAttribute = null;
                    for (int i = 0; i < count; i++)
                    {
                        childElement = new XElement("Solution");
                        childAttribute = new XAttribute("name", searchDirectory.Solutions[i].Name);
                        childElement.Add(childAttribute);
                        childAttribute = new XAttribute("parentname", searchDirectory.Name);
                        childElement.Add(childAttribute);
                        childAttribute = new XAttribute("excluded", searchDirectory.Solutions[i].Excluded);
                        childElement.Add(childAttribute);
                        childAttribute = new XAttribute("directory", searchDirectory.Solutions[i].FullName);
                        childElement.Add(childAttribute);
                        // The date is written in the current culture's short format.
                        childAttribute = new XAttribute("createDate", searchDirectory.Solutions[i].CreationTime.ToShortDateString());
                        childElement.Add(childAttribute);
                        element.Add(childElement);
                    }
                }
            }

            return element;
        }

        /// <summary>
        /// Writes the attributes first, then the child Directory elements, then a Solutions element
        /// only when there are solutions. XAttribute rejects a null value, so every directory saved
        /// needs Name, ParentName and Directory set.
        /// </summary>
        private XElement AddChildDirectory(SearchDirectory directory)
        {
            XElement element = null;
            if (directory != null)
            {
                element = new XElement("Directory");
                XAttribute attribute = new XAttribute("name", directory.Name);
                element.Add(attribute);
                attribute = new XAttribute("parentname", directory.ParentName);
                element.Add(attribute);
                attribute = new XAttribute("excluded", directory.Excluded);
                element.Add(attribute);
                attribute = new XAttribute("searchroot", directory.Directory);
                element.Add(attribute);

                int childDirectoryCount = directory.ChildDirectories.Count;
                
                // Add any child directories.
                if (childDirectoryCount > 0)
                {
                    XElement childDirectory = null;
                    for (int i = 0; i < childDirectoryCount; i++)
                    {
                        childDirectory = AddChildDirectory(directory.ChildDirectories[i]);
                        if (childDirectory != null)
                        {
                            element.Add(childDirectory);
                        }
                    }
                }

                int solutionsCount = directory.Solutions.Count;
                if (solutionsCount > 0)
                {
                    XElement childElement = CreateSolutionsElement(directory);
                    element.Add(childElement);
                }
            }

            return element;
        }
        #endregion
 
        #region Public Methods

        /// <summary>
        /// Loads the Solutions.xml file and returns its search directories.
        /// </summary>
        public List<SearchDirectory> InitializeSolutionXmlFile()
        {
            List<SearchDirectory> directories = null;
            // Returns null when the file is missing or fails to load or parse.
            if (File.Exists(_fileName))
            {
                try
                {
                    // Create the XDocument.
                    this._xDocument = XDocument.Load(_fileName);

                    // Read XML file and restore the search directories.
                    directories = this.ParseXmlFile();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format("Could not load Solutions.xml file.\n{0}", ex.Message));
                }

            }

            return directories;
        }

        public void SaveXmlFile(List<SearchDirectory> directories)
        {
            // A null list leaves the file untouched.
            if (directories != null)
            {
                int count = directories.Count;
                // An empty list is saved too, as a SolutionManager element with no directories.
                XElement childRoot      = null;
                XElement root           = new XElement("SolutionManager");

                // Add child nodes.
                for (int i = 0; i < count; i++)
                {
                    childRoot = AddChildDirectory(directories[i]);
                    // A null entry gives a null element, which XContainer.Add ignores.
                    root.Add(childRoot);
                }

                // Replaces any document kept from a load, so the private SaveXmlFile writes the
                // new one.
                _xDocument = new XDocument(root);
                SaveXmlFile();
            }
        }
        #endregion
    }
}
