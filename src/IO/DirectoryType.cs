namespace SolutionManager.IO
{
    /// <summary>
    /// Enumeration of directory types: Folder (virtual) or Solution.
    /// </summary>
    /// <remarks>
    /// This directory type is not needed any more since a tree view
    /// is not being used with the ListView.
    /// </remarks>
    public enum DirectoryType
    {
        /// <summary>
        /// A virtual directory.
        /// </summary>
        Folder = 1,

        /// <summary>
        /// A search directory with solutions files.
        /// </summary>
        SearchDirectory = 2
    }
}
