// Stand-in for Add-in Express (namespace AddinExpress.MSO): the members the DalvoZa add-in calls,
// plus the entry points where an Office host's calls arrive (register, connect, ribbon XML, clicks,
// disconnect). Office itself is not rebuilt; a host program drives these methods.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace AddinExpress.MSO
{
    public delegate void ADXRibbonBeforeCreate_EventHandler(object sender, string ribbonId);

    public delegate void ADXError_EventHandler(ADXErrorEventArgs e);

    [Flags]
    public enum ADXOfficeHostApp
    {
        ohaExcel = 1, ohaWord = 2, ohaOutlook = 4, ohaPowerPoint = 8, ohaAccess = 16, ohaProject = 32,
        ohaFrontPage = 64, ohaMapPoint = 128, ohaVisio = 256, ohaPublisher = 512, ohaInfoPath = 1024
    }

    /// <summary>
    /// What a handler threw; Handled stops it from going on to the host.
    /// </summary>
    public class ADXErrorEventArgs : EventArgs
    {
        public ADXErrorEventArgs(Exception error)
        {
            ADXError = error;
        }

        public Exception ADXError { get; private set; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// Base class of an add-in module. The add-in sets it up; the host registers, connects, asks for the
    /// ribbon, clicks and disconnects it.
    /// </summary>
    public class ADXAddinModule : Component
    {
        private static readonly List<Type> registered = new List<Type>();
        private IContainer container;

        public static ADXAddinModule CurrentInstance { get; private set; }

        /// <summary>The add-in types that hosts load, as ADXRegister left them.</summary>
        public static IList<Type> RegisteredAddins
        {
            get { lock (registered) return registered.ToArray(); }
        }

        public string AddinName { get; set; }

        public ADXOfficeHostApp SupportedApps { get; set; }

        public object HostApplication { get; private set; }

        public string HostName { get; private set; }

        public string HostVersion { get; private set; }

        public IntPtr NativeWindowHandle { get; private set; }

        public event ADXRibbonBeforeCreate_EventHandler OnRibbonBeforeCreate;

        public event EventHandler AddinInitialize;

        public event ADXError_EventHandler OnError;

        public virtual IContainer GetContainer()
        {
            return container ?? (container = new Container());
        }

        public virtual void UninstallControls()
        { }

        public static void ADXRegister(Type t)
        {
            lock (registered)
                if (!registered.Contains(t))
                    registered.Add(t);
        }

        public static void ADXUnregister(Type t)
        {
            lock (registered)
                registered.Remove(t);
        }

        /// <summary>The host loads the add-in: it gets the host's application and raises AddinInitialize.</summary>
        public void ADXConnect(object application, string hostName, string hostVersion, IntPtr windowHandle)
        {
            HostApplication = application;
            HostName = hostName;
            HostVersion = hostVersion;
            NativeWindowHandle = windowHandle;
            CurrentInstance = this;
            Raise(() => AddinInitialize?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>The host asks for its ribbon: OnRibbonBeforeCreate, then the customUI XML of the tabs.</summary>
        public string ADXGetCustomUI(string ribbonId)
        {
            Raise(() => OnRibbonBeforeCreate?.Invoke(this, ribbonId));
            XNamespace ns = "http://schemas.microsoft.com/office/2006/01/customui";
            var tabs = Components<ADXRibbonTab>().Select(tab => new XElement(ns + "tab",
                Attribute("id", tab.Id), Attribute("label", tab.Caption), Attribute("visible", tab.Visible),
                tab.Controls.Select(group => new XElement(ns + "group",
                    Attribute("id", group.Id), Attribute("label", group.Caption),
                    group.Controls.Select(button => new XElement(ns + "button",
                        Attribute("id", button.Id), Attribute("label", button.Caption),
                        Attribute("size", button.Size == ADXRibbonXControlSize.Large ? "large" : "normal"),
                        Attribute("screentip", button.ScreenTip), Attribute("supertip", button.SuperTip),
                        Attribute("visible", button.Visible)))))));
            return new XElement(ns + "customUI", new XElement(ns + "ribbon", new XElement(ns + "tabs", tabs))).ToString();
        }

        public IList<ADXCommandBar> CommandBars
        {
            get { return Components<ADXCommandBar>().ToList(); }
        }

        /// <summary>The user clicks the ribbon control with that id.</summary>
        public void ADXRibbonClick(string controlId)
        {
            foreach (var button in Components<ADXRibbonButton>().Where(b => b.Id == controlId).ToList())
                Raise(() => button.RaiseClick());
        }

        /// <summary>The user clicks a button of one of the module's command bars.</summary>
        public void ADXCommandBarClick(ADXCommandBarButton button)
        {
            Raise(() => button.RaiseClick());
        }

        /// <summary>The host unloads the add-in: every control of the module is disposed.</summary>
        public void ADXDisconnect()
        {
            foreach (IComponent component in GetContainer().Components.Cast<IComponent>().Reverse().ToList())
                Raise(() => component.Dispose());
            GetContainer().Dispose();
            HostApplication = null;
        }

        private IEnumerable<T> Components<T>()
        {
            return GetContainer().Components.OfType<T>();
        }

        private static XAttribute Attribute(string name, object value)
        {
            return value == null ? null : new XAttribute(name, value);
        }

        /// <summary>Hands a handler's exception to OnError, and on to the host unless it was handled.</summary>
        private void Raise(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception ex)
            {
                var args = new ADXErrorEventArgs(ex);
                OnError?.Invoke(args);
                if (!args.Handled)
                    throw;
            }
        }
    }
}
