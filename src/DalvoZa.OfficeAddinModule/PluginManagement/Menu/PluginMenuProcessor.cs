using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DalvoZa.PluginManagement.Menu
{
    /// <summary>
    /// Reads the installed plugins' menu items and executes their verbs. Each plugin lays one or more
    /// menu item files (*.xml) into the Plugins folder beside the add-in, for example
    /// &lt;menuitem verb="Archive" text="Archive" helptext="..." icon="archive.png" command="archive.sh"/&gt;,
    /// with paths relative to that file.
    /// </summary>
    public static class PluginMenuProcessor
    {
        /// <summary>
        /// Reads the menu items of the plugins installed now; no Plugins folder gives an empty list.
        /// </summary>
        public static IList<PluginMenuItem> GetAddInMenuItems()
        {
            var folder = Path.Combine(Path.GetDirectoryName(typeof(PluginMenuProcessor).Assembly.Location), "Plugins");
            if (!Directory.Exists(folder))
            {
                return new List<PluginMenuItem>();
            }

            return Directory.GetFiles(folder, "*.xml").OrderBy(file => file).Select(file =>
            {
                var element = XElement.Load(file);
                return new PluginMenuItem
                {
                    Verb = (string)element.Attribute("verb"),
                    MenuText = (string)element.Attribute("text") ?? "",
                    VerbHelpText = (string)element.Attribute("helptext") ?? "",
                    MenuIcon = Image.FromFile(Path.Combine(folder, (string)element.Attribute("icon"))),
                    Command = Path.Combine(folder, (string)element.Attribute("command"))
                };
            }).ToList();
        }

        /// <summary>
        /// Starts the item's command in sourceDirectory with the window handle, source, file and directory
        /// as its arguments; the handle lets the plugin attach its UI to the host's window.
        /// </summary>
        public static void Execute(IntPtr windowHandle, PluginMenuItem item, string source, string file, string sourceDirectory)
        {
            var arguments = new[] { windowHandle.ToString(), source, file, sourceDirectory }
                .Select(argument => "\"" + argument + "\"");
            Process.Start(new ProcessStartInfo(item.Command, string.Join(" ", arguments))
            {
                WorkingDirectory = sourceDirectory,
                UseShellExecute = false
            });
        }

        /// <summary>
        /// Gets the first item with the verb, or null.
        /// </summary>
        public static PluginMenuItem SearchByVerb(this IList<PluginMenuItem> items, string verb)
        {
            return items.FirstOrDefault(item => item.Verb == verb);
        }
    }
}
