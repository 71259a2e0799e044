// Stand-in for Visual Studio 2008: loads the add-ins of Documents\Visual Studio 2008\Addins
// the way the IDE does and hosts their tool windows and Tools menu commands.
using System;
using System.Windows.Forms;

namespace VisualStudio
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
