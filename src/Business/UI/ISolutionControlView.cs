using System;
using System.Windows.Forms;

namespace SolutionManager.Business.UI
{
    /// <summary>
    /// Provides an interface to SolutionControlView from the View-Model.
    /// </summary>
	public interface ISolutionControlView
    {
        /// <summary>
        /// Determines if invoking is needed to update the view.
        /// </summary>
        bool LstSolutionsInvokeRequired { get; }

        /// <summary>
        /// Represents the SolutionControlView.ListView.Items control.
        /// </summary>
        ListView.ListViewItemCollection SolutionListViewItems { get; }

        /// <summary>
        /// Represents the SolutionControlView.ListView control.
        /// </summary>
        ListView SolutionsListView { get; }

        /// <summary>
        /// Runs the delegate on the view's UI thread; use it when LstSolutionsInvokeRequired is
        /// true.
        /// </summary>
        object SolutionControlViewInvoke(Delegate del);
    }
}
