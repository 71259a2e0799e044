using System.Windows.Forms;

namespace SolutionManager.Business.UI
{
    /// <summary>
    /// Provides an interface to the SolutionManagerSettings class from the View-Model.
    /// </summary>
    public interface ISolutionManagerSettings
    {
        /// <summary>
        /// Gets or sets the orientation layout for Solution Manager.
        /// </summary>
        /// <remarks>
        /// The tree or results panel can be stacked vertically or horizontally.
        /// </remarks>
        Orientation OrientationLayout { get; set; }

        /// <summary>
        /// Gets or sets the solution manager view.
        /// </summary>
        /// <remarks>
        /// The Solutions results can be viewed in two modes: Tiles or Details.
        /// </remarks>
        View SolutionView { get; set; }

        /// <summary>
        /// Controls whether solutions marked Excluded are listed in the results view.
        /// </summary>
        bool ShowExcludedFiles { get; set; }

        /// <summary>
        /// Controls whether the directory tree panel is shown alongside the results.
        /// </summary>
        bool ShowDirectoriesView { get; set; }
    }
}
