/*
 * Declares an empty settings type with only a parameterless constructor.
 */
using System.Windows.Forms;

namespace SolutionManager.IO.Xml
{
    public class SolutionManagerSettings
    {
        public SolutionManagerSettings() { }
    }
}
