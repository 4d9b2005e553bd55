// Stand-in for Add-in Express (namespace AddinExpress.MSO): the ribbon and command bar controls the
// DalvoZa add-in creates, each added to the module's container so that disconnecting disposes it.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public delegate void ADXClick_EventHandler(object sender);

    public enum ADXRibbonXControlSize
    {
        Regular,
        Large
    }

    public enum ADXMsoButtonStyle
    {
        adxMsoButtonAutomatic,
        adxMsoButtonIcon,
        adxMsoButtonCaption,
        adxMsoButtonIconAndCaption
    }

    /// <summary>The ribbon control that a click came from.</summary>
    public interface IRibbonControl
    {
        string Id { get; }
    }

    public class ADXRibbonTab : Component
    {
        public ADXRibbonTab(IContainer container)
        {
            container.Add(this);
            Visible = true;
            Controls = new List<ADXRibbonGroup>();
        }

        public string Caption { get; set; }

        public string Id { get; set; }

        public bool Visible { get; set; }

        public IList<ADXRibbonGroup> Controls { get; private set; }
    }

    public class ADXRibbonGroup : Component
    {
        public ADXRibbonGroup(IContainer container)
        {
            container.Add(this);
            Controls = new List<ADXRibbonButton>();
        }

        public string Caption { get; set; }

        public string Id { get; set; }

        public Color ImageTransparentColor { get; set; }

        public IList<ADXRibbonButton> Controls { get; private set; }
    }

    public class ADXRibbonButton : Component, IRibbonControl
    {
        public ADXRibbonButton(IContainer container)
        {
            container.Add(this);
            Visible = true;
        }

        public string Caption { get; set; }

        public string Id { get; set; }

        public string ScreenTip { get; set; }

        public string SuperTip { get; set; }

        public ADXRibbonXControlSize Size { get; set; }

        /// <summary>
        /// Image and ImageList are only stored here, and the customUI XML this stub builds leaves
        /// them out, unlike Add-in Express, which shows the image on the button.
        /// </summary>
        public ImageList ImageList { get; set; }

        public int Image { get; set; }

        public bool Visible { get; set; }

        public event ADXRibbonOnAction_EventHandler OnClick;

        internal void RaiseClick()
        {
            OnClick?.Invoke(this, this, false);
        }
    }

    public class ADXCommandBar : Component
    {
        public ADXCommandBar(IContainer container)
        {
            container.Add(this);
            Visible = true;
            Controls = new List<ADXCommandBarButton>();
        }

        public string CommandBarName { get; set; }

        public string CommandBarTag { get; set; }

        public int UpdateCounter { get; set; }

        public string Description { get; set; }

        public bool Visible { get; set; }

        public IList<ADXCommandBarButton> Controls { get; private set; }
    }

    public class ADXCommandBarButton : Component
    {
        public ADXCommandBarButton(IContainer container)
        {
            container.Add(this);
        }

        public string Caption { get; set; }

        public string TooltipText { get; set; }

        public string ControlTag { get; set; }

        public string Parameter { get; set; }

        public ImageList ImageList { get; set; }

        public int Image { get; set; }

        public ADXMsoButtonStyle Style { get; set; }

        public event ADXClick_EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this);
        }
    }
}
