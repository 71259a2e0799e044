namespace SolutionManager.IO
{
    /// <summary>
    /// Represents a Solution file (*.sln) in Visual Studio.
    /// </summary>
    public sealed class Solution : FileBase
    {
        /// <summary>
        /// The SearchDirectory this solution was found under; renaming that directory updates its
        /// Name through this reference.
        /// </summary>
        private SearchDirectory _parent;
        /// <summary>
        /// Persisted as the "excluded" attribute of the Solution element and read back with
        /// Convert.ToBoolean.
        /// </summary>
        private bool _excluded;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Solution()
        {

        }

        /// <summary>
        /// Constructor which takes the name of the solution's file name.
        /// </summary>
        /// <param name="fileName"> Name of the solution file. </param>
        public Solution(string fileName) : base(fileName)
        {
        }

        /// <summary>
        /// Constructor which takes the name of the solution's file name.
        /// </summary>
        /// <param name="fileName"> Name of the solution file. </param>
        /// <param name="parent"> parent directory information. </param>
        public Solution(string fileName, SearchDirectory parent)
            : this(fileName)
        {
            _parent = parent;
        }

        /// <summary>
        /// Parent directory information for a solution.
        /// </summary>
        public SearchDirectory Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// Determines if a solution is to be excluded.
        /// </summary>
        public bool Excluded
        {
            get { return _excluded; }
            set { _excluded = value; }
        }
    }
}
