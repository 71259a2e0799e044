/*
 * Stores whether the tool window was open by rewriting the LoadBehavior element of the add-in's
 * .AddIn file under the user's Personal folder to "1" or "0".
 */
using System;
using System.IO;
using System.Xml;

using SolutionManager.Business.UI.Froms;

namespace SolutionManager.IO.Xml
{
    /// <summary>
    /// Encapsulates the Addin.AddIn information; updates the Addin Solution Manager xml file
    /// which controls loading the Addin as Visual Studio 2008 starts.
    /// </summary>
    internal sealed class Addin : XmlDocument
    {
        /// <summary>
        /// Format string whose {0} is filled with a base folder.
        /// </summary>
        private const string _addinFileName = @"{0}\Visual Studio 2008\Addins\SolutionManager - For Testing.AddIn";

        private string _fileName;

        public Addin() { }

        /// <summary>
        /// Creates the given folder if missing and fills _fileName from it; SaveAddinSettings
        /// builds its own path instead.
        /// </summary>
        public Addin(string directory) : this()
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            _fileName = string.Format(_addinFileName, directory);
        }

        public void SaveAddinSettings(bool windowOpen)
        {
            string directoryFolderLocation = string.Format(_addinFileName, Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            // Nothing is written when the .AddIn file does not exist.
            if (File.Exists(directoryFolderLocation))
            {
                XmlDocument xDocument = new XmlDocument();
                xDocument.Load(directoryFolderLocation);
                XmlNodeList nodes = xDocument.GetElementsByTagName("LoadBehavior");
                // Only the first LoadBehavior element is changed; RemoveAll clears its text and
                // attributes before the new value goes in.
                nodes[0].RemoveAll();
                
                XmlText text = null;
                if (windowOpen)
                {
                    text = xDocument.CreateTextNode("1");
                }
                else
                {
                    text = xDocument.CreateTextNode("0");
                }

                nodes[0].AppendChild(text);

                xDocument.Save(directoryFolderLocation);
            }
        }
    }
}
