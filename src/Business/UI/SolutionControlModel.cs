/*
 * Keeps the root SearchDirectory tree behind the solution view and keeps Solutions.xml in step
 * with it. Initialize loads the saved directories under the root. AddSearchDirectory scans the
 * file system for .sln files and hangs the result under the directory tagged on a tree node,
 * AddVirtualDirectory adds a named node with no scan, and RenameDirectory walks the tree
 * depth-first. Each of these ends by rewriting the root's whole child list through
 * SaveSolutionXmlFile. The root has to be supplied by the constructor or by
 * SaveSolutionSettings(SearchDirectory) first, because most calls do nothing, or save nothing,
 * while it is null.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using System.IO;
using System.Windows.Forms;
using System.Threading;

using SolutionManager.IO;
using SolutionManager.IO.Xml;
using SolutionManager.Business.UI.Froms;

namespace SolutionManager.Business.UI
{
    /// <summary>
    /// Model type for SolutionControlView.
    /// </summary>
    /// <remarks>
    /// This class holds *All* of the business logic for searching
    /// and creating *.sln list.
    /// </remarks>
    public class SolutionControlModel
    {
        /// <summary>
        /// Root of the tree; only its ChildDirectories are written to and read from Solutions.xml,
        /// never the root itself.
        /// </summary>
        private SearchDirectory _directory;

        /// <summary>
        /// Leaves the root null, so IsInitialized is false and saves write nothing until
        /// SaveSolutionSettings(SearchDirectory) supplies a root.
        /// </summary>
        public SolutionControlModel()
        {
        }

        public SolutionControlModel(SearchDirectory directory)
        {
            _directory = directory;
        }

        /// <summary>
        /// Hands out the same root object that the add and rename methods change in place, so
        /// callers see those changes without reloading.
        /// </summary>
        public SearchDirectory SearchDirectory
        {
            get
            {
                return _directory;
            }
        }

        /// <summary>
        /// Tests if the controller has been initialized.
        /// </summary>
        public bool IsInitialized
        {
            get { return _directory != null; }
        }

        /// <summary>
        /// Returns null rather than an empty list when the settings are null, the search finds no
        /// .sln file, or the user cancels after an error; the fallback may return an empty list.
        /// </summary>
        private List<Solution> GetSolutionsFromFileNames(IDirectorySettings directorySettings)
        {
            List<Solution> solutions = null;
            if (directorySettings != null)
            {
                try
                {
                    // Scans only Path itself unless the settings ask for child folders.
                    SearchOption option = SearchOption.TopDirectoryOnly;
                    if (directorySettings.SearchChildren)
                    {
                        option = SearchOption.AllDirectories;
                    }

                    // With AllDirectories, one unreadable subfolder anywhere below Path makes
                    // GetFiles throw and discards the whole result, which is what sends control to
                    // the folder-by-folder fallback in the catch.
                    string[] files = Directory.GetFiles(directorySettings.Path, "*.sln", option);
                    if (files != null)
                    {
                        int fileCount = files.Length;
                        if (fileCount > 0)
                        {
                            Solution solution = null;
                            // Sized to the file count, since exactly one Solution is made per
                            // file.
                            solutions = new List<Solution>(fileCount);

                            // Every solution from this search has the directorySettings.Directory
                            // object that gets added to the tree as its parent.
                            SearchDirectory searchDirectory = directorySettings.Directory;
                            for (int i = 0; i < fileCount; i++)
                            {
                                solution = new Solution(files[i], searchDirectory);
                                solutions.Add(solution);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The same dialog appears whether Path itself is missing or only a subfolder
                    // failed; Cancel leaves solutions null, so nothing is added.
                    DialogResult userInput = MessageBox.Show(string.Format("{0}\nWould you like to continue?", ex.Message), "File System Error", MessageBoxButtons.OKCancel);
                    // Without child search the error came from Path itself, so there is nothing
                    // left to read.
                    if (userInput == DialogResult.OK && directorySettings.SearchChildren)
                    {
                        try
                        {
                            // The fallback starts with the subfolders of Path, so .sln files sitting
                            // directly in Path are read here first. An error on this route is shown
                            // and keeps what was found before it.
                            solutions = new List<Solution>();
                            // The top-directory-only overload cannot fail because of a subfolder,
                            // so it is safe to retry here after the recursive GetFiles threw.
                            string[] pathFiles = Directory.GetFiles(directorySettings.Path, "*.sln");
                            for (int i = 0; i < pathFiles.Length; i++)
                            {
                                solutions.Add(new Solution(pathFiles[i], directorySettings.Directory));
                            }

                            // The walk checks access folder by folder, so an unreadable folder is
                            // skipped and does not cost the results from its siblings.
                            List<Solution> childSolutions = FindSolutionsFilesRecursive(directorySettings, directorySettings.Path);
                            if (childSolutions != null)
                            {
                                solutions.AddRange(childSolutions);
                            }
                        }
                        catch (Exception fallbackException)
                        {
                            MessageBox.Show(fallbackException.Message);
                        }
                    }
                } // End try/catch
            }

            return solutions;
        }

        /// <summary>
        /// Collects the .sln files of every folder below directory, depth-first, but not those of
        /// directory itself. It returns null for an empty path, a folder with a Deny rule for the
        /// user or a folder with no subfolders, so leaf folders return null and callers skip
        /// AddRange. Example: with C:\Src\A\x.sln and C:\Src\A\B\y.sln, a call on C:\Src visits A
        /// and adds x.sln, then recurses into A, visits B and adds y.sln, giving [x, y]. Errors
        /// from checking directory or listing its subfolders are not caught here and reach the
        /// caller.
        /// </summary>
        private List<Solution> FindSolutionsFilesRecursive(IDirectorySettings directorySettings, string directory)
        {
            List<Solution> solutions = null;
            if (!string.IsNullOrEmpty(directory))
            {
                bool isAllowed = this.CanAccessDirectory(directory);
                if (isAllowed)
                {
                    string[] subDirectories = Directory.GetDirectories(directory);
                    if (subDirectories != null)
                    {
                        int subDirectoryCount = subDirectories.Length;
                        if (subDirectoryCount > 0)
                        {
                            solutions = new List<Solution>();
                            Solution solution = null;
                            string[] files = null;
                            int fileCount = 0;
                            for (int i = 0; i < subDirectoryCount; i++)
                            {
                                try
                                {
                                    // Each subfolder is checked again before it is read; an
                                    // exception from this check, from GetFiles or from the
                                    // recursive call is shown, and the loop moves on to the next
                                    // sibling.
                                    isAllowed = this.CanAccessDirectory(subDirectories[i]);
                                    if (isAllowed)
                                    {
                                        // Lists every file and filters by extension below, so a
                                        // folder that throws, or whose access rules can't be read,
                                        // is reported and the walk carries on with its siblings.
                                        files = Directory.GetFiles(subDirectories[i]);
                                        if (files != null)
                                        {
                                            fileCount = files.Length;
                                            for (int j = 0; j < fileCount; j++)
                                            {
                                                // The match is case-insensitive, so Test.SLN counts
                                                // as a solution too.
                                                if (files[j].EndsWith(".sln", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    solution = new Solution(files[j],
                                                                            directorySettings.Directory);
                                                    solutions.Add(solution);
                                                }
                                            }
                                        }

                                        // If the recursive call throws, for example while listing
                                        // this subfolder's own subfolders, the .sln files of this
                                        // subfolder are already in the list and are kept.
                                        List<Solution> childSolutions = FindSolutionsFilesRecursive(directorySettings, subDirectories[i]);
                                        if (childSolutions != null)
                                        {
                                            solutions.AddRange(childSolutions);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message);
                                }
                            }
                        }
                    }
                }
            }

            return solutions;
        }

        /// <summary>
        /// Returns false only when it finds a Deny rule whose account name equals the current
        /// Windows user's name. Deny rules aimed at groups the user belongs to are not matched,
        /// because the check compares names, not memberships. GetAccessControl throws when the ACL
        /// can't be read, and that exception goes to the caller.
        /// </summary>
        private bool CanAccessDirectory(string directory)
        {
            bool isAllowed = true;
            DirectorySecurity directorySecurity = Directory.GetAccessControl(directory);
            AppDomain appDomain = Thread.GetDomain();
            // Makes Thread.CurrentPrincipal a WindowsPrincipal so that the cast on the next line
            // holds; the policy is set again on every call.
            appDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
            WindowsPrincipal principal = (WindowsPrincipal)Thread.CurrentPrincipal;
            NTAccount currentUser = new NTAccount(principal.Identity.Name);
            // Takes explicit and inherited rules, translated to the NTAccount type so that their
            // IdentityReference values are account names like currentUser.Value.
            AuthorizationRuleCollection authRuleCollection = directorySecurity.GetAccessRules(true, true, currentUser.GetType());
            foreach (FileSystemAccessRule rule in authRuleCollection)
            {
                // The first Deny rule for the user decides the answer, so the loop stops there.
                if (rule.IdentityReference.Value.Equals(currentUser.Value)
                    && rule.AccessControlType == AccessControlType.Deny)
                {
                    isAllowed = false;
                    break;
                }
            }

            return isAllowed;
        }

        /// <summary>
        /// Looks only at the root's direct children and compares their paths ordinally, so "C:\Src"
        /// and "c:\src" count as different, and a path held by a deeper directory is not found.
        /// </summary>
        private bool ContainsDirectory(string searchDirectory)
        {
            bool contains = false;
            if (_directory != null)
            {
                int count = _directory.ChildDirectories.Count;
                for (int i = 0; i < count; i++)
                {
                    if (_directory.ChildDirectories[i].Directory.Equals(searchDirectory, StringComparison.Ordinal))
                    {
                        contains = true;
                        break;
                    }
                }
            }

            return contains;
        }

        /// <summary>
        /// Saves Solution Manager settings to the addin XML file.
        /// </summary>
        /// <param name="windowOpen">A boolean value if the tool window is open.</param>
        private void SaveAddinXmlFile(bool windowOpen)
        {
            // Builds the add-in folder path under the user's Personal folder; the Addin
            // constructor creates that folder if it is missing.
            string directoryFolderLocation = String.Format("{0}{1}", Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"\Visual Studio 2008\Addins\");
            Addin addin = new Addin(directoryFolderLocation);
            addin.SaveAddinSettings(windowOpen);
        }

        /// <summary>
        /// Saves solution data for each directory that solutions have been searched for.
        /// </summary>
        private void SaveSolutionXmlFile()
        {
            // Uses the same folder as Initialize, so saves overwrite the file that Initialize
            // reads.
            string directoryFolderLocation = String.Format("{0}{1}", Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"\Visual Studio 2008\Addins\");
            Solutions solutions = new Solutions(directoryFolderLocation);

            // Nothing is saved while there is no root; an empty child list is saved with no
            // directories.
            if (_directory != null)
            {
                // Rebuilds the whole XML from the tree each time, not just the changed branch.
                solutions.SaveXmlFile(_directory.ChildDirectories);
            }
        }

        /// <summary>
        /// Renames the first match at this level, or else the first one deeper down, and reports
        /// whether a directory was renamed.
        /// </summary>
        private bool RenameDirectory(SearchDirectory searchDirectory, string oldName, string newName)
        {
            // Matches by Name with ordinal, case-sensitive equality, not by path.
            bool isRenamed = false;
            if (searchDirectory != null)
            {
                int count = searchDirectory.ChildDirectories.Count;
                int childDirectoryCount = 0;
                for (int i = 0; i < count; i++)
                {
                    // The search is pre-order: child i is tested, then its subtree, before child
                    // i+1. Example: with children [A containing X, X], renaming "X" renames the X
                    // inside A and leaves the sibling X alone.
                    if (searchDirectory.ChildDirectories[i].Name.Equals(oldName))
                    {
                        searchDirectory.ChildDirectories[i].Name = newName;
                        // Direct children keep their link to this node through ParentName, which
                        // AddChildDirectory writes as parentname. ParseChildDirectories only
                        // attaches children whose parentname equals the parent's name, so without
                        // this update they would drop off on the next load.
                        ChangeDirectoryParentNames(searchDirectory.ChildDirectories[i], newName);
                        isRenamed = true;
                        break;
                    }
                    
                    // Only descends into children that have subdirectories; a true from below ends
                    // the whole search.
                    childDirectoryCount = searchDirectory.ChildDirectories[i].ChildDirectories.Count;
                    if (childDirectoryCount > 0 && RenameDirectory(searchDirectory.ChildDirectories[i], oldName, newName))
                    {
                        isRenamed = true;
                        break;
                    }
                }
            }

            return isRenamed;
        }

        /// <summary>
        /// Goes one level only; grandchildren keep their ParentName, which still names their own
        /// parent. A null directory or an empty name changes nothing.
        /// </summary>
        private void ChangeDirectoryParentNames(SearchDirectory searchDirectory, string newName)
        {
            if (searchDirectory != null
                && !string.IsNullOrEmpty(newName))
            {
                int childDirectoryCount = searchDirectory.ChildDirectories.Count;
                if (childDirectoryCount > 0)
                {                    
                    for (int i = 0; i < childDirectoryCount; i++)
                    {
                        searchDirectory.ChildDirectories[i].ParentName = newName;
                    }
                }

                int solutionsCount = searchDirectory.Solutions.Count;
                if (solutionsCount > 0)
                {
                    for (int j = 0; j < solutionsCount; j++)
                    {
                        // Sets the Name on each solution's Parent object, whichever
                        // SearchDirectory each solution was created with.
                        searchDirectory.Solutions[j].Parent.Name = newName;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the parent node's Tag is a SearchDirectory and the root is set. A
        /// path already held by a direct child of the root is skipped, and a search that finds no
        /// .sln file adds no directory at all. On success the settings' own Directory object goes
        /// into the tree with its solutions and the tree is saved.
        /// </summary>
        public void AddSearchDirectory(IDirectorySettings directorySettings)
        {
            SearchDirectory searchDirectory = directorySettings.ParentTreeNode.Tag as SearchDirectory;
            if (searchDirectory != null && _directory != null)
            {
                bool contains = ContainsDirectory(directorySettings.Path);
                if (!contains)
                {
                    List<Solution> solutions = GetSolutionsFromFileNames(directorySettings);
                    if (solutions != null)
                    {
                        int solutionCount = solutions.Count;
                        if (solutionCount > 0)
                        {
                            // Ties the new directory to its parent by name; the load matches
                            // parentname against the parent element's name.
                            directorySettings.Directory.ParentName = searchDirectory.Name;
                            directorySettings.Directory.Solutions.AddRange(solutions);
                            // The settings' Directory object itself becomes part of the tree, so
                            // later changes to that object show up in it.
                            searchDirectory.ChildDirectories.Add(directorySettings.Directory);

                            // Save solution data.
                            SaveSolutionXmlFile();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a virtual directory to the application.
        /// </summary>
        /// <param name="directorySettings">Directory settings.</param>
        public void AddVirtualDirectory(IDirectorySettings directorySettings)
        {
            // Unlike AddSearchDirectory, this checks neither the root nor duplicate paths, and it
            // saves even when the root is null, which then writes nothing.
            SearchDirectory searchDirectory = directorySettings.ParentTreeNode.Tag as SearchDirectory;
            if (searchDirectory != null)
            {
                // "Solution Manager" is the parentname value ParseXmlFile looks for when it picks
                // top-level directories.
                string name = "Solution Manager";
                if (directorySettings.ParentTreeNode != null)
                {
                    // The node's Text is stored as the parent name, so it has to match what the
                    // load compares against: "Solution Manager" for a top-level entry, or the
                    // parent directory's Name under any other node.
                    name = directorySettings.ParentTreeNode.Text;
                }

                SearchDirectory virtualSearchDirectory = new SearchDirectory(
                                                                directorySettings.FriendlyName, 
                                                                directorySettings.Path,
                                                                name);

                searchDirectory.ChildDirectories.Add(virtualSearchDirectory);
                // Puts back the same object that was read from Tag.
                directorySettings.ParentTreeNode.Tag = searchDirectory;

                // Save solution data.
                SaveSolutionXmlFile();
            }
        }

        /// <summary>
        /// Restore search folders and solution files to the tree view or search results view.
        /// </summary>
        public void Initialize()
        {
            // Same Solutions.xml location that SaveSolutionXmlFile writes to.
            string directoryFolderLocation = String.Format("{0}{1}", Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"\Visual Studio 2008\Addins\");
            Solutions solutions = new Solutions(directoryFolderLocation);
            if (solutions.FileExists)
            {
                if (_directory != null)
                {
                    // Loaded directories are appended to the root's existing children, so a second
                    // call adds them again.
                    List<SearchDirectory> xmlDirectories = solutions.InitializeSolutionXmlFile();

                    if (xmlDirectories != null)
                    {
                        _directory.ChildDirectories.AddRange(xmlDirectories);
                    }

                    // If nothing was loaded, the file is saved again with no directories.
                    if (_directory.ChildDirectories.Count == 0)
                    {
                        SaveSolutionXmlFile();
                    }
                }
            }
            else
            {
                // With no file yet, this writes an empty SolutionManager element if a root is set;
                // with a null root it writes nothing.
                SaveSolutionXmlFile();
            }
        }

        /// <summary>
        /// Applies the same pre-order search as the private overload to the root's children. It
        /// needs the root set, and it saves even when no name matched.
        /// </summary>
        public void RenameDirectory(string oldName, string newName)
        {
            int count = _directory.ChildDirectories.Count;
            int childDirectoryCount = 0;
            for (int i = 0; i < count; i++)
            {
                if (_directory.ChildDirectories[i].Name.Equals(oldName))
                {
                    _directory.ChildDirectories[i].Name = newName;
                    ChangeDirectoryParentNames(_directory.ChildDirectories[i], newName);
                    break;
                }

                childDirectoryCount = _directory.ChildDirectories[i].ChildDirectories.Count;
                if (childDirectoryCount > 0 && RenameDirectory(_directory.ChildDirectories[i], oldName, newName))
                {
                    break;
                }
            }

            // Save new directory name.
            SaveSolutionXmlFile();
        }

        /// <summary>
        /// Saves Solution Manager settings to the addin XML file.
        /// </summary>
        /// <param name="windowOpen">A boolean value if the tool window is open.</param>
        public void SaveAddinSettings(bool windowOpen)
        {
            // Writes the add-in's load setting first and then the solution tree.
            SaveAddinXmlFile(windowOpen);

            // Save solution data.
            SaveSolutionXmlFile();
        }

        public void SaveSolutionSettings()
        {
            // Save solution data.
            SaveSolutionXmlFile();
        }

        public void SaveSolutionSettings(SearchDirectory directory)
        {
            // Replaces the root, so the tree given here becomes the one that later calls change
            // and save.
            _directory = directory;

            // Save solution data.
            SaveSolutionXmlFile();
        }
    }
}
