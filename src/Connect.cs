/*
 * Serves as the add-in entry point that the host calls. On the UI-setup load, OnConnection
 * registers a "Solution Manager" command on the Tools menu; OnStartupComplete then creates the
 * tool window that hosts SolutionControlView. Exec shows that window when the command runs,
 * QueryStatus enables the command and resizes the list's middle column, and OnBeginShutdown hands
 * the window's visibility to the view's controller to save. QueryStatus, Exec and OnBeginShutdown
 * use the fields that CreateToolWindow fills, so they depend on it having run.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;

using Extensibility;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;

using SolutionManager.IO;
using SolutionManager.Business.UI;

namespace SolutionManager
{
	/// <summary>The object for implementing an Add-in.</summary>
	/// <seealso class='IDTExtensibility2' />
    public sealed partial class Connect : IDTExtensibility2, IDTCommandTarget
    {
        /// <summary>
        /// Host automation object from OnConnection; it is also handed to the view.
        /// </summary>
        private DTE2 _applicationObject;
        /// <summary>
        /// This add-in's instance; registering the command and creating the tool window both need
        /// it.
        /// </summary>
        private AddIn _addInInstance;
        /// <summary>
        /// Tool window from CreateToolWindow; Exec makes it visible and shutdown reads its
        /// visibility.
        /// </summary>
        private Window _window;
        /// <summary>
        /// Control hosted in the tool window, taken from _window.Object.
        /// </summary>
        private SolutionControlView _solutionControlView;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Connect()
        {
        }

        /// <summary>
        /// Implements the OnConnection method of the IDTExtensibility2 interface.
        /// Receives notification that the Add-in is being loaded, and on the first
        /// (UI setup) load places the Solution Manager command on the Tools menu.
        /// </summary>
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            _applicationObject = (DTE2)application;
            _addInInstance = (AddIn)addInInst;

            // The menu command is only registered on the UI-setup load; other loads just keep the
            // host and add-in references.
            if (connectMode == ext_ConnectMode.ext_cm_UISetup)
            {
                object[] contextGuids = new object[] { };
                Commands2 commands = (Commands2)_applicationObject.Commands;
                // The menu bar and its Tools popup are looked up by name.
                Microsoft.VisualStudio.CommandBars.CommandBar menuBarCommandBar = ((CommandBars)_applicationObject.CommandBars)["MenuBar"];
                CommandBarPopup toolsPopup = (CommandBarPopup)menuBarCommandBar.Controls["Tools"];

                try
                {
                    // The full name of the command becomes "SolutionManager.Connect.SolutionManager".
                    Command command = commands.AddNamedCommand2(_addInInstance,
                                                                "SolutionManager",
                                                                "Solution Manager",
                                                                "Shows the Solution Manager window.",
                                                                true,
                                                                59,
                                                                ref contextGuids,
                                                                (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled,
                                                                (int)vsCommandStyle.vsCommandStylePictAndText,
                                                                vsCommandControlType.vsCommandControlTypeButton);

                    if (command != null && toolsPopup != null)
                    {
                        // Position 1 puts the command at the top of the Tools menu.
                        command.AddControl(toolsPopup.CommandBar, 1);
                    }
                }
                catch (ArgumentException)
                {
                    // The command already exists from an earlier load.
                }
            }
        }

        /// <summary>
        /// Nothing to release on disconnect; settings are saved in OnBeginShutdown instead.
        /// </summary>
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        /// <summary>
        /// Implements the OnStartupComplete method 
        /// of the IDTExtensibility2 interface. Receives
        /// notification that the host application has 
        /// completed loading.
        /// </summary>
        public void OnStartupComplete(ref Array custom)
        {
            // Creates the tool window on every startup, after the host has finished loading.
            CreateToolWindow();
        }

        public void OnBeginShutdown(ref Array custom)
        {
            // The window's visibility at shutdown goes to the controller's SaveSettings.
            if (_solutionControlView != null && _solutionControlView.SolutionManagerControler != null)
            {
                _solutionControlView.SolutionManagerControler.SaveSettings(_window.Visible);
            }
        }

        /// <summary>
        /// For this add-in's command, called without a text request, it resizes the middle column
        /// and reports the command as enabled and supported. Column 1 gets Panel2 width minus
        /// column 0 minus (column 2 + 25). Example: a 600-wide panel with columns 0 and 2 at 150
        /// and 100 gives 600 - 150 - 125 = 325. Because this runs on every status query, the column
        /// follows the panel's width.
        /// </summary>
        public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
        {
            if (neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
            {
                if (commandName == "SolutionManager.Connect.SolutionManager")
                {
                    // Resize columns for new window size requirement changes.
                    _solutionControlView.lstSolutions.Columns[1].Width = _solutionControlView.splitContainer.Panel2.Width -
                                                                         _solutionControlView.lstSolutions.Columns[0].Width -
                                                                        (_solutionControlView.lstSolutions.Columns[2].Width + 25);

                    status = vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
                }
            }
        }

        /// <summary>
        /// Only the default execution of this add-in's command is handled; it shows the tool window
        /// and marks the call handled, and every other call stays unhandled.
        /// </summary>
        public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
        {
            handled = false;
            if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
            {
                if (commandName == "SolutionManager.Connect.SolutionManager")
                {
                    _window.Visible = true;
                    handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Creates the Tool Window inside VisualStudio if the Tool Window
        /// has not been created.
        /// </summary>
        private void CreateToolWindow()
        {
            // Receives the created control from CreateToolWindow2; the code reads the control
            // through _window.Object instead.
            object controlObject = null;
            // Identifies the tool window to CreateToolWindow2.
            const string solutionManagerTabControlGuid = "{56F3502B-C881-47CA-92C0-9E57BE7F715C}";

            Windows2 windows = (Windows2)_applicationObject.Windows;

            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // The host makes the control from this assembly's file path and the full type name of
            // SolutionControlView.
            _window = windows.CreateToolWindow2(_addInInstance,
                                                                       executingAssembly.Location,
                                                                       "SolutionManager.Business.UI.SolutionControlView",
                                                                       "Solution Manager",
                                                                       solutionManagerTabControlGuid, 
                                                                       ref controlObject);

            // The window is shown whenever it is created, whatever the saved state.
            _window.Visible = true;

            // Load settings and searched solutions.
            _solutionControlView = _window.Object as SolutionControlView;
            // The control is sized to the window and given the host and window references it works
            // with.
            _solutionControlView.Width = _window.Width;
            _solutionControlView.Height = _window.Height;
            _solutionControlView.ApplicationObject = _applicationObject;
            _solutionControlView.ParentWindow = _window;
        } // End CreateToolWindow()
  }
}
