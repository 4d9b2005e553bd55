/*
 * Runs the add-in inside the Office hosts it supports and fills that host's ribbon tab and command
 * bar with one button per plugin menu item. Both paths share one AddInClientFactory, which
 * whichever path runs first creates. Each button holds its menu item's verb: the ribbon Id or the
 * command-bar Parameter. A click builds a client for the current host, reads the active document's
 * path and passes the verb and path to the factory to run; a button's disposal asks the factory to
 * dispose the matching item. Framework errors are marked handled and written to the event log.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DalvoZa.PluginManagement.Menu;
using AddinExpress.MSO;
using InfoPath = Microsoft.Office.Interop.InfoPath;

namespace DalvoZa.OfficeAddinModule
{
	[ProgId("DalvoZa.OfficeAddinModule")]
	[Guid("B0EDF2F5-B662-4049-803E-FD33E80221FD")]
	public class AddinModule : ADXAddinModule
	{
		/// <summary>
		/// Made visible and given a group of buttons only in RegisterAddInRibbon.
		/// </summary>
		private ADXRibbonTab officeRibbon;
		private ADXCommandBar commandBar;
		/// <summary>
		/// Passed to every group and button built at runtime as well as to the designer components.
		/// </summary>
		private IContainer components;

		/// <summary>
		/// Gets active addin client factory.
		/// </summary>
		protected AddInClientFactory CurrentFactory { get; private set; }

		/// <summary>
		/// ribbonId is not used; each call runs the same registration.
		/// </summary>
		private void ADXRibbonBeforeCreate(object sender, string ribbonId)
		{
			// Invoke registration of the tab and controls on it.
			this.RegisterAddInRibbon();
		}

		/// <summary>
		/// Attached to AddinInitialize in the constructor, so the command bar is filled when the
		/// add-in starts.
		/// </summary>
		private void ADXCommandBeforeCreate(object sender, EventArgs e)
		{
			// Invoke registration of the command bar and buttons on it.
			this.RegisterAddInCommandBar();
		}

		private void ADXError(ADXErrorEventArgs e)
		{
			// Marks the error as handled, so logging here is the only reaction to it.
			e.Handled = true;
			// Logs host name and version first, as an Information entry, so the error entry after
			// it can be tied to a host.
			EventLogger.WriteLog(this.HostName + " " + this.HostVersion, System.Diagnostics.EventLogEntryType.Information);
			EventLogger.WriteLog(e.ADXError);
		}

		private void RegisterAddInRibbon()
		{
			// The command-bar path may already have made the factory; both paths reuse the same
			// instance.
			if (this.CurrentFactory == null)
			{
				this.CurrentFactory = new AddInClientFactory(CurrentInstance);
			}

			// The tab shows only when the host name is a key in the factory's client table and at
			// least one menu item exists; for example, host "Microsoft Word" with two items gives
			// a visible tab with two buttons.
			this.officeRibbon.Visible = this.CurrentFactory.HasClient(HostName) && this.CurrentFactory.MenuItems.Any();
			if (this.officeRibbon.Visible)
			{
				// Add group to the tab.
				var group = new ADXRibbonGroup(components);
				officeRibbon.Controls.Add(group);
				group.Caption = "AIMS";
				group.Id = "Archive_group";
				group.ImageTransparentColor = Color.Transparent;


				// Add buttons to the group.
				foreach (var item in this.CurrentFactory.MenuItems)
				{
					var currentButton = new ADXRibbonButton(components);
					currentButton.Size = ADXRibbonXControlSize.Large;
					currentButton.SuperTip = item.MenuText;
					currentButton.ScreenTip = item.VerbHelpText;
					currentButton.Caption = item.MenuText;
					// The verb is stored as the Id; ButtonClick and ButtonDisposed use it to find
					// the menu item again.
					currentButton.Id = item.Verb;
					currentButton.ImageList = new ImageList();
					currentButton.ImageList.Images.Add(new Bitmap(item.MenuIcon));
					currentButton.ImageList.ColorDepth = ColorDepth.Depth32Bit;
					currentButton.ImageList.ImageSize = new Size(32, 32);
					currentButton.ImageList.TransparentColor = Color.Transparent;
					// Index 0 is the only image, the one just added from MenuIcon.
					currentButton.Image = 0;
					currentButton.OnClick += ButtonClick;
					// Lets the factory dispose the matching menu item when this button goes away.
					currentButton.Disposed += ButtonDisposed;
					group.Controls.Add(currentButton);
				}
			}
		}

		private void RegisterAddInCommandBar()
		{
			if (this.CurrentFactory == null)
			{
				this.CurrentFactory = new AddInClientFactory(CurrentInstance);
			}

			// Same rule as the ribbon tab: a known host and at least one menu item.
			this.commandBar.Visible = this.CurrentFactory.HasClient(HostName) && this.CurrentFactory.MenuItems.Any();
			if (this.commandBar.Visible)
			{
				// Set command bar description.
				commandBar.Description = "AIMS";

				// Add buttons to the command bar.
				foreach (var item in this.CurrentFactory.MenuItems)
				{
					// Parameter carries the verb here, because command-bar buttons are looked up
					// by Parameter, not by an Id.
					var currentButton = new ADXCommandBarButton(components) {
						Caption = item.MenuText,
						TooltipText = item.VerbHelpText,
						ControlTag = "71b7ce63-75cb-4a2d-8c79-3cb48c265806",
						Parameter = item.Verb,
						ImageList = new ImageList()
					};
					currentButton.ImageList.Images.Add(new Bitmap(item.MenuIcon));
					currentButton.ImageList.ColorDepth = ColorDepth.Depth32Bit;
					currentButton.ImageList.ImageSize = new Size(32, 32);
					currentButton.Image = 0;
					currentButton.Style = ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
					currentButton.Click += CmdButtonClick;
					currentButton.Disposed += ButtonDisposed;
					commandBar.Controls.Add(currentButton);
				}
			}
		}

		private void ButtonClick(object sender, IRibbonControl control, bool pressed)
		{
			var button = sender as ADXRibbonButton;
			if (button != null)
			{
				this.Execute(button.Id);
			}
		}

		private void CmdButtonClick(object sender)
		{
			var button = sender as ADXCommandBarButton;
			if (button != null)
			{
				this.Execute(button.Parameter);
			}
		}

		/// <summary>
		/// Each click builds a new client, so it sees the document that is active now; the using
		/// block releases its COM references when it ends.
		/// </summary>
		private void Execute(string id)
		{
			using (var client = this.CurrentFactory.CurrentClient)
			{
				// A null or empty path counts as an unsaved document; otherwise, for
				// "C:\Docs\a.docx", sourceDirectory is "C:\Docs".
				if (!string.IsNullOrEmpty(client.ActiveDocument))
				{
					this.CurrentFactory.ExecuteVerb(
						id,
						source: client.Name,
						file: client.ActiveDocument,
						sourceDirectory: System.IO.Path.GetDirectoryName(client.ActiveDocument));
				}
				else
				{
                    MessageBox.Show(@"Please save file before Archive");
				}
			}
		}

		private void ButtonDisposed(object sender, EventArgs e)
		{
			// Command-bar buttons are tried first, then ribbon buttons; any other sender is
			// ignored.
			var cmdButton = sender as ADXCommandBarButton;
			var ribbonButton = sender as ADXRibbonButton;
			if (cmdButton != null)
			{
				this.CurrentFactory.DisposeImage(cmdButton.Parameter);
			}
			else if (ribbonButton != null)
			{
				this.CurrentFactory.DisposeImage(ribbonButton.Id);
			}
		}

		public AddinModule()
		{
			// Runs before InitializeComponent, so controls created later use visual styles.
			Application.EnableVisualStyles();
			this.InitializeComponent();
			// Make sure there is not just this.InitializeComponent() but also the following to event handlers:
			this.OnRibbonBeforeCreate += ADXRibbonBeforeCreate;
			// Without these lines neither the ribbon tab nor the command bar would get its
			// buttons.
			this.AddinInitialize += ADXCommandBeforeCreate;
			this.OnError += ADXError;
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.officeRibbon = new ADXRibbonTab(components);
			this.commandBar = new ADXCommandBar(components);
			// 
			// officeRibbon
			// 
			this.officeRibbon.Caption = "Archival";
			this.officeRibbon.Id = "officeRibbonTab_34ec538f6192435e8d1890ae1d158c2e";
			commandBar.CommandBarName = "commandBar";
			commandBar.CommandBarTag = "5b19ec1f-416c-4208-b9fe-dfed3845209c";
			commandBar.UpdateCounter = 4;
			this.AddinName = "DalvoZa.OfficeAddinModule";
			this.SupportedApps = ADXOfficeHostApp.ohaExcel | ADXOfficeHostApp.ohaWord | ADXOfficeHostApp.ohaOutlook
				| ADXOfficeHostApp.ohaPowerPoint | ADXOfficeHostApp.ohaAccess | ADXOfficeHostApp.ohaProject
				| ADXOfficeHostApp.ohaFrontPage | ADXOfficeHostApp.ohaMapPoint | ADXOfficeHostApp.ohaVisio
				| ADXOfficeHostApp.ohaPublisher | ADXOfficeHostApp.ohaInfoPath;
		}

		public override System.ComponentModel.IContainer GetContainer()
		{
			// Creates the container if it is asked for before InitializeComponent has set it.
			if (this.components == null)
				this.components = new System.ComponentModel.Container();
			return this.components;
		}

		[ComRegisterFunction]
		public static void AddinRegister(System.Type t)
		{
			// COM registration and unregistration are left to the Add-in Express base class.
			ADXAddinModule.ADXRegister(t);
		}

		[ComUnregisterFunction]
		public static void AddinUnregister(System.Type t)
		{
			ADXAddinModule.ADXUnregister(t);
		}

		public override void UninstallControls()
		{
			base.UninstallControls();
		}

		/// <summary>
		///  Returns AddinModule instance. See Designer Class Members for more details (Help Menu -> Add-in Express .NET -> Designer Class Members)
		/// </summary>
		public static AddinModule CurrentInstance { get { return ADXAddinModule.CurrentInstance as AddinModule; } }

		/// <summary>
		///  Returns InfoPath host application object. Equal to "this.HostApplication as InfoPath._Application3". See Designer Class Members for more details (Help Menu -> Add-in Express .NET -> Designer Class Members).  
		/// </summary>
		public InfoPath._Application3 InfoPathApp { get { return this.HostApplication as InfoPath._Application3; } }
	}
}
