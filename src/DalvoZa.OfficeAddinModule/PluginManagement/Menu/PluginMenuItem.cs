using System;
using System.Drawing;

namespace DalvoZa.PluginManagement.Menu
{
    /// <summary>
    /// One menu entry of an installed plugin: the verb it executes, its caption, help text and icon,
    /// and the command that runs it.
    /// </summary>
    public class PluginMenuItem : IDisposable
    {
        public string Verb { get; set; }

        public string MenuText { get; set; }

        public string VerbHelpText { get; set; }

        public Image MenuIcon { get; set; }

        /// <summary>
        /// Full path of the program that executes the verb.
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// Disposes the icon.
        /// </summary>
        public void Dispose()
        {
            if (this.MenuIcon != null)
            {
                this.MenuIcon.Dispose();
                this.MenuIcon = null;
            }
        }
    }
}
