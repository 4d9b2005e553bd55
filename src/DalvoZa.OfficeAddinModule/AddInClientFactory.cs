using System;
using System.Collections.Generic;
using System.Reflection;
using DalvoZa.OfficeAddinModule.Clients;
using DalvoZa.PluginManagement.Menu;

namespace DalvoZa.OfficeAddinModule
{
    /// <summary>
    /// Represents client factory.
    /// </summary>
    public class AddInClientFactory
    {
        /// <summary>
        /// Collection of clients.
        /// </summary>
        static IDictionary<string, Type> clientDictionary = new Dictionary<string, Type>
        {
            { "Microsoft Word", typeof(WordClient) },
            { "Microsoft Excel", typeof(ExcelClient) },
            { "Microsoft PowerPoint", typeof(PowerPointClient) },
            { "Outlook", typeof(OutlookClient) },
            { "Microsoft Access", typeof(AccessClient) },
            { "Microsoft Publisher", typeof(PublisherClient) },
            { "Microsoft FrontPage", typeof(FrontPageClient) },
            { "Visio", typeof(VisioClient) },
            { "MapPoint", typeof(MapPointClient) },
            { "Microsoft Project", typeof(MSProjectClient) }
        };
        /// <summary>
        /// Reference to current addin.
        /// </summary>
        private AddinModule currentModule;
        /// <summary>
        /// Collection of menu items.
        /// </summary>
        private IList<PluginMenuItem> menuItems;

        /// <summary>
        /// Gets collection of menu items.
        /// </summary>
        public IList<PluginMenuItem> MenuItems
        {
            get
            {
                return menuItems;
            }
        }

        /// <summary>
        /// Initializes new instance of <see cref="AddInClientFactory"/>.
        /// </summary>
        internal AddInClientFactory(AddinModule currentModule)
        {
            this.currentModule = currentModule;
            // Menu items are loaded once per factory, so plugins added later appear only with a
            // new factory.
            this.menuItems = PluginMenuProcessor.GetAddInMenuItems();
        }

        /// <summary>
        /// Check if new addin client factory has required client.
        /// </summary>
        /// <param name="clientName">Client name.</param>
        internal bool HasClient(string clientName)
        {
            return clientDictionary.ContainsKey(clientName);
        }

        /// <summary>
        /// Gets current client.
        /// </summary>
        internal IAddInClient CurrentClient
        {
            get
            {
                IAddInClient client = null;
                Type clientType = null;
                // For a host not in the table this returns null, and the caller gets no client.
                if (clientDictionary.TryGetValue(this.currentModule.HostName, out clientType))
                {
                    // NonPublic binding is needed because every client constructor is internal and
                    // takes the host application object.
                    client = Activator.CreateInstance(
                        clientType,
                        BindingFlags.Instance |
                        BindingFlags.NonPublic, null, new object[] { this.currentModule.HostApplication },
                        System.Globalization.CultureInfo.InvariantCulture) as IAddInClient;
                }
                return client;
            }
        }

        /// <summary>
        /// Execute current addin verb.
        /// </summary>
        /// <param name="verb">Name of addin menu item verb</param>
        /// <param name="source">Name of active host application.</param>
        /// <param name="file">Path to current file.</param>
        /// <param name="sourceDirectory">Path to current file directory.</param>
        internal void ExecuteVerb(string verb, string source, string file, string sourceDirectory)
        {
            // A verb that matches no menu item is ignored without error.
            var menuItem = this.menuItems.SearchByVerb(verb);
            if (menuItem != null)
            {
                // Passes the host window handle so the plugin can attach its UI to the Office
                // window.
                PluginMenuProcessor.Execute(this.currentModule.NativeWindowHandle, menuItem, source, file, sourceDirectory);
            }
        }

        /// <summary>
        /// Dispose image in proper addin menu item.
        /// </summary>
        /// <param name="verb">Addin menu item verb requested by button.</param>
        internal void DisposeImage(string verb)
        {
            // Disposes the whole menu item found by verb; unknown verbs are ignored.
            var menuItem = this.menuItems.SearchByVerb(verb);
            if (menuItem != null)
            {
                menuItem.Dispose();
            }
        }
    }
}
