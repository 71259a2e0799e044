// Stand-in for the Visual Studio 2008 main window: it does the host's part for add-ins and no more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using Microsoft.VisualStudio.CommandBars;
using Members = System.Collections.Generic.Dictionary<string, System.Func<object[], object>>;

namespace VisualStudio
{
    /// <summary>
    /// Main window of the host: a Tools menu for add-in commands and a line that names the open
    /// solution.
    /// </summary>
    public class MainForm : Form
    {
        private MenuStrip menuStrip;
        private ToolStripMenuItem toolsMenuItem;
        private Label lblSolution;

        #region Construction

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.toolsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lblSolution = new System.Windows.Forms.Label();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolsMenuItem});
            this.menuStrip.Name = "menuStrip";
            // 
            // toolsMenuItem
            // 
            this.toolsMenuItem.Name = "toolsMenuItem";
            this.toolsMenuItem.Text = "&Tools";
            // 
            // lblSolution
            // 
            this.lblSolution.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblSolution.Name = "lblSolution";
            this.lblSolution.Size = new System.Drawing.Size(800, 24);
            this.lblSolution.Text = "No solution is open.";
            this.lblSolution.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.lblSolution);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "MainForm";
            this.Text = "Microsoft Visual Studio";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public MainForm()
        {
            InitializeComponent();

            _toolsCommandBar = Automation.Create<Microsoft.VisualStudio.CommandBars.CommandBar>(new Members());
            Members toolsPopup = new Members { { "get_CommandBar", args => _toolsCommandBar } };
            Members menuBarControls = new Members { { "get_Item", args => this.Find(args[0], "Tools", Automation.Create<CommandBarPopup>(toolsPopup)) } };
            Members menuBar = new Members { { "get_Controls", args => Automation.Create<CommandBarControls>(menuBarControls) } };
            Members commandBars = new Members { { "get_Item", args => this.Find(args[0], "MenuBar", Automation.Create<Microsoft.VisualStudio.CommandBars.CommandBar>(menuBar)) } };

            _dte = Automation.Create<DTE2>(new Members
            {
                { "get_Solution", args => Automation.Create<EnvDTE.Solution>(new Members { { "Open", this.OpenSolution } }) },
                { "get_Windows", args => Automation.Create<Windows2>(new Members { { "CreateToolWindow2", this.CreateToolWindow2 } }) },
                { "get_Commands", args => Automation.Create<Commands2>(new Members { { "AddNamedCommand2", this.AddNamedCommand2 } }) },
                { "get_CommandBars", args => Automation.Create<CommandBars>(commandBars) }
            });
        }

        #endregion

        #region Implementation

        #region Fields
        private DTE2 _dte;
        private Microsoft.VisualStudio.CommandBars.CommandBar _toolsCommandBar;
        private List<IDTExtensibility2> _addIns = new List<IDTExtensibility2>();
        private List<string> _commands = new List<string>();
        #endregion

        /// <summary>
        /// Loads every add-in registered by a .AddIn file in Documents\Visual Studio 2008\Addins,
        /// whatever its LoadBehavior says, and connects it as the IDE does at start-up.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            string addinsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Visual Studio 2008", "Addins");

            if (Directory.Exists(addinsFolder))
            {
                foreach (string addinFile in Directory.GetFiles(addinsFolder, "*.AddIn"))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(addinFile);
                    XmlNamespaceManager namespaces = new XmlNamespaceManager(document.NameTable);
                    namespaces.AddNamespace("e", "http://schemas.microsoft.com/AutomationExtensibility");
                    string assemblyFile = Path.Combine(addinsFolder, document.SelectSingleNode("//e:Addin/e:Assembly", namespaces).InnerText);
                    string fullClassName = document.SelectSingleNode("//e:Addin/e:FullClassName", namespaces).InnerText;

                    string assemblyFolder = Path.GetDirectoryName(assemblyFile);

                    // Assemblies that the add-in needs are found beside it, whoever asks for them.
                    AppDomain.CurrentDomain.AssemblyResolve += delegate(object sender, ResolveEventArgs resolveArgs)
                    {
                        string dependency = Path.Combine(assemblyFolder, new AssemblyName(resolveArgs.Name).Name + ".dll");

                        return File.Exists(dependency) ? Assembly.LoadFrom(dependency) : null;
                    };

                    IDTExtensibility2 addIn = (IDTExtensibility2)Assembly.LoadFrom(assemblyFile).CreateInstance(fullClassName);
                    AddIn addInObject = Automation.Create<AddIn>(new Members { { "get_ProgID", args => fullClassName }, { "get_Object", args => addIn } });
                    Array custom = new object[0];

                    // Visual Studio makes the ext_cm_UISetup call only at an add-in's first load
                    // after it is installed or reset; this stub makes it at every start, just
                    // before the ext_cm_Startup call.
                    addIn.OnConnection(_dte, ext_ConnectMode.ext_cm_UISetup, addInObject, ref custom);
                    addIn.OnConnection(_dte, ext_ConnectMode.ext_cm_Startup, addInObject, ref custom);
                    _addIns.Add(addIn);
                    addIn.OnStartupComplete(ref custom);
                }
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            Array custom = new object[0];

            foreach (IDTExtensibility2 addIn in _addIns)
            {
                addIn.OnBeginShutdown(ref custom);
                addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            }

            _addIns.Clear();
        }

        /// <summary>
        /// Returns the item when the index names it; the stand-in holds no other.
        /// </summary>
        private object Find(object index, string name, object item)
        {
            if (!name.Equals(index))
            {
                throw new NotSupportedException(string.Format("Only \"{0}\" is supported here.", name));
            }

            return item;
        }

        /// <summary>
        /// Solution.Open(FileName): fails for a file that does not exist.
        /// </summary>
        private object OpenSolution(object[] args)
        {
            string fileName = (string)args[0];

            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(string.Format("The solution file \"{0}\" was not found.", fileName), fileName);
            }

            // Visual Studio's Solution.Open loads the solution and its projects; this stub only
            // checks that the file exists and then shows its path and name.
            this.lblSolution.Text = fileName;
            this.Text = string.Format("{0} - Microsoft Visual Studio", Path.GetFileNameWithoutExtension(fileName));

            return null;
        }

        /// <summary>
        /// Windows2.CreateToolWindow2(AddInInst, Assembly, Class, Caption, GuidPosition, ref ControlObject):
        /// creates the control and hosts it in a tool window that closing only hides.
        /// </summary>
        private object CreateToolWindow2(object[] args)
        {
            // The GuidPosition argument, args[4], is ignored here, while Visual Studio uses it to
            // identify the tool window and remember its place; here the window floats as an owned
            // form and does not dock.
            Control control = (Control)Assembly.LoadFrom((string)args[1]).CreateInstance((string)args[2]);
            control.Dock = DockStyle.Fill;
            args[5] = control;

            Form toolWindow = new Form();
            toolWindow.Text = (string)args[3];
            toolWindow.ClientSize = control.Size;
            toolWindow.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            toolWindow.ShowInTaskbar = false;
            toolWindow.StartPosition = FormStartPosition.Manual;
            toolWindow.Location = new System.Drawing.Point(this.Left + 40, this.Top + 90);
            toolWindow.Owner = this;
            toolWindow.Controls.Add(control);

            // The control's window is made as it is hosted, before the tool window is shown.
            IntPtr controlHandle = control.Handle;
            toolWindow.FormClosing += delegate(object sender, FormClosingEventArgs e)
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    toolWindow.Hide();
                }
            };

            // Only these Window members answer; Automation throws NotSupportedException for any
            // other, which Visual Studio's Window supports.
            return Automation.Create<Window>(new Members
            {
                { "get_Visible", a => toolWindow.Visible },
                { "set_Visible", a => toolWindow.Visible = (bool)a[0] },
                { "get_Width", a => toolWindow.ClientSize.Width },
                { "get_Height", a => toolWindow.ClientSize.Height },
                { "set_Caption", a => toolWindow.Text = (string)a[0] },
                { "get_Object", a => control }
            });
        }

        /// <summary>
        /// Commands2.AddNamedCommand2(AddInInstance, Name, ButtonText, Tooltip, MSOButton, Bitmap,
        /// ref ContextUIGUIDs, vsCommandStatusValue, CommandStyleFlags, ControlType): the command's
        /// full name is the add-in's ProgID, "." and Name, and may be added once.
        /// </summary>
        private object AddNamedCommand2(object[] args)
        {
            // Only the add-in, Name and ButtonText are used; the tooltip, bitmap, status, style
            // and control type arguments are ignored, unlike in Visual Studio.
            string fullName = string.Format("{0}.{1}", ((AddIn)args[0]).ProgID, args[1]);

            if (_commands.Contains(fullName))
            {
                throw new ArgumentException(string.Format("The command \"{0}\" already exists.", fullName));
            }

            IDTCommandTarget target = (IDTCommandTarget)((AddIn)args[0]).Object;
            _commands.Add(fullName);

            return Automation.Create<Command>(new Members { { "AddControl", a => this.AddControl(a[0], fullName, (string)args[2], target) } });
        }

        /// <summary>
        /// Command.AddControl(Owner, Position): a Tools menu item whose click asks the add-in for
        /// the command's status and, when it is enabled, executes it.
        /// </summary>
        private object AddControl(object owner, string fullName, string buttonText, IDTCommandTarget target)
        {
            // Visual Studio lets a command's control go on any command bar; this stub accepts only
            // the Tools command bar it handed out.
            if (owner != _toolsCommandBar)
            {
                throw new NotSupportedException("Only the Tools menu is supported here.");
            }

            ToolStripMenuItem item = new ToolStripMenuItem(buttonText);
            item.Name = fullName;
            item.Click += delegate(object sender, EventArgs e)
            {
                vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
                object commandText = null;
                target.QueryStatus(fullName, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref commandText);

                if ((status & vsCommandStatus.vsCommandStatusEnabled) != 0)
                {
                    object varIn = null;
                    object varOut = null;
                    bool handled = false;
                    target.Exec(fullName, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
                }
            };
            this.toolsMenuItem.DropDownItems.Add(item);

            return null;
        }

        #endregion
    }
}
