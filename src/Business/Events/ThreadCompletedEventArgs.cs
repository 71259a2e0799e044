using System;
using System.Collections.Generic;
using SolutionManager.IO;

namespace SolutionManager.Business.Events
{
    /// <summary>
    /// Provides data for an event that marks the completion of a long-running process,
    /// which calls the method in the Main Thread.
    /// </summary>
    public sealed class ThreadCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the list passed in as is; the caller still owns it and later changes to it show
        /// through Solutions.
        /// </summary>
        private List<Solution> _solutions;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="solutions"> Solution.</param>
        public ThreadCompletedEventArgs(List<Solution> solutions)
        {
            _solutions = solutions;
        }

        /// <summary>
        /// The found solutions.
        /// </summary>
        public List<Solution> Solutions
        {
            get
            {
                return _solutions;
            }
        }
    }
}
