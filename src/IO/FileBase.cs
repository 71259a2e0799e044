using System;
using System.IO;

namespace SolutionManager.IO
{
    /// <summary>
    /// Abstract base class for files.
    /// </summary>
    public abstract class FileBase
    {
        /// <summary>
        /// Stays null when the internal parameterless constructor is used, so every property below
        /// would then throw NullReferenceException.
        /// </summary>
        private FileInfo _fileInfo;

        /// <summary>
        /// Default constructor.
        /// </summary>
        internal FileBase()
        {

        }

        /// <summary>
        /// Constructor which takes the file name. 
        /// </summary>
        /// <param name="fileName">Name of the solution file.</param>
        public FileBase(string fileName)
        {
            // FileInfo reads file attributes lazily, so a path that does not exist still
            // constructs; CreationTime then reports the default file time rather than failing.
            _fileInfo = new FileInfo(fileName);
        }

        /// <summary>
        /// Name of the file.
        /// </summary>
        public string Name
        {
            get
            {
                return _fileInfo.Name;
            }
        }

        /// <summary>
        /// The full path of the file.
        /// </summary>
        public string FullName
        {
            get
            {
                return _fileInfo.FullName;
            }
        }

        /// <summary>
        /// The location where the file exist.
        /// </summary>
        public string DirectoryName
        {
            get
            {
                return _fileInfo.DirectoryName;
            }
        }

        /// <summary>
        /// Creation time for the solution file.
        /// </summary>
        public DateTime CreationTime
        {
            get
            {
                return _fileInfo.CreationTime;
            }
        }
    }
}
