namespace SolutionManager.Business.Events
{
    /// <summary>
    /// Represents the method that handles the completion of a long-running process.
    /// </summary>
    public delegate void ThreadCompletedEventHandler();
}
