using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using AddinExpress.MSO;
using DalvoZa.OfficeAddinModule;
using Microsoft.Office.Interop;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OfficeAddin.Tests
{
    /// <summary>
    /// Drives the add-in as the OfficeHost example does: registered, created, connected to a stand-in
    /// host, asked for its ribbon, clicked and disconnected.
    /// </summary>
    public class AddinModuleTests : IDisposable
    {
        /// <summary>
        /// Ribbon elements live in this namespace, so the tab, group and button lookups must be
        /// qualified with it.
        /// </summary>
        private static readonly XNamespace ui = "http://schemas.microsoft.com/office/2006/01/customui";
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string archive;

        public AddinModuleTests()
        {
            archive = Path.Combine(folder, "archive");
            Directory.CreateDirectory(folder);
            // Set before any module connects; WaitForArchive and the copy checks read from this
            // folder.
            Environment.SetEnvironmentVariable("ARCHIVE_DIR", archive);
            // Keeps Mono's event log inside the test folder, so the error test sees only its own
            // entries.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(folder, "eventlog"));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static ADXAddinModule Connect(string host, string document)
        {
            return Connect(host, Applications.Create(host, document));
        }

        private static ADXAddinModule Connect(string host, object application)
        {
            // Registration runs on every connect; Single() below requires the registered list to
            // hold exactly one type.
            AddinModule.AddinRegister(typeof(AddinModule));
            var module = (ADXAddinModule)Activator.CreateInstance(ADXAddinModule.RegisteredAddins.Single());
            // 4242 is passed as the host window handle and shows up as window=4242 in the archive
            // line.
            module.ADXConnect(application, host, "16.0", new IntPtr(4242));
            return module;
        }

        private string Document(string name)
        {
            string path = Path.Combine(folder, name);
            // The file content is "content of" plus the file name, which the archived copy must
            // end with.
            File.WriteAllText(path, "content of " + name);
            return path;
        }

        private string[] WaitForArchive(int lines)
        {
            string log = Path.Combine(archive, "archive.log");
            // Polls up to 100 times, 100 ms apart, until the log has at least the given number of
            // lines. With 0 it returns at once.
            for (int i = 0; i < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < lines); i++)
                Thread.Sleep(100);
            // A log that never appeared gives an empty array instead of an exception.
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        [Fact]
        public void RegistrationHandsTheModuleToAddinExpress()
        {
            AddinModule.AddinRegister(typeof(AddinModule));
            Assert.Contains(typeof(AddinModule), ADXAddinModule.RegisteredAddins);
            AddinModule.AddinUnregister(typeof(AddinModule));
            Assert.DoesNotContain(typeof(AddinModule), ADXAddinModule.RegisteredAddins);
        }

        [Fact]
        public void RibbonAndCommandBarShowOneLargeButtonPerPluginItem()
        {
            var module = Connect("Microsoft Word", Document("report.docx"));
            // The ribbon XML must hold exactly one tab, one group and one button for the single
            // plugin item.
            var tab = XElement.Parse(module.ADXGetCustomUI("Microsoft.Word.Document")).Descendants(ui + "tab").Single();
            Assert.Equal("Archival", (string)tab.Attribute("label"));
            Assert.Equal("true", (string)tab.Attribute("visible"));
            var group = tab.Elements(ui + "group").Single();
            Assert.Equal("AIMS", (string)group.Attribute("label"));
            var button = group.Elements(ui + "button").Single();
            Assert.Equal(new[] { "Archive", "Archive", "large", "Archive the active document in AIMS", "Archive" },
                new[] { "id", "label", "size", "screentip", "supertip" }.Select(a => (string)button.Attribute(a)));
            var ribbonButton = module.GetContainer().Components.OfType<ADXRibbonButton>().Single();
            // The button image is looked up in its image list and must be 32 by 32.
            Assert.Equal(new System.Drawing.Size(32, 32), ribbonButton.ImageList.Images[ribbonButton.Image].Size);

            var bar = module.CommandBars.Single();
            Assert.Equal("commandBar", bar.CommandBarName);
            Assert.True(bar.Visible);
            Assert.Equal("AIMS", bar.Description);
            var barButton = bar.Controls.Single();
            Assert.Equal(new[] { "Archive", "Archive the active document in AIMS", "Archive" },
                new[] { barButton.Caption, barButton.TooltipText, barButton.Parameter });
            Assert.Equal(new System.Drawing.Size(32, 32), barButton.ImageList.Images[barButton.Image].Size);
            module.ADXDisconnect();
        }

        [Fact]
        public void RibbonAndCommandBarAreHiddenForInfoPathAndWithoutPlugins()
        {
            // For InfoPath, with an empty document, the tab is marked not visible and has no
            // children.
            var infoPath = Connect("InfoPath", "");
            var tab = XElement.Parse(infoPath.ADXGetCustomUI("InfoPath.Editor")).Descendants(ui + "tab").Single();
            Assert.Equal("false", (string)tab.Attribute("visible"));
            Assert.Empty(tab.Elements());
            Assert.False(infoPath.CommandBars.Single().Visible);

            string plugins = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins");
            // Renaming the Plugins folder makes the add-in start without plugins; the finally
            // block puts it back for later tests.
            Directory.Move(plugins, plugins + ".off");
            try
            {
                var word = Connect("Microsoft Word", Document("report.docx"));
                Assert.Contains("visible=\"false\"", word.ADXGetCustomUI("Microsoft.Word.Document"));
                Assert.False(word.CommandBars.Single().Visible);
                Assert.Empty(word.CommandBars.Single().Controls);
            }
            finally
            {
                Directory.Move(plugins + ".off", plugins);
            }
        }

        [Theory]
        [InlineData("Microsoft Word")]
        [InlineData("Microsoft Excel")]
        [InlineData("Microsoft PowerPoint")]
        [InlineData("Outlook")]
        [InlineData("Microsoft Access")]
        [InlineData("Microsoft Publisher")]
        [InlineData("Microsoft FrontPage")]
        [InlineData("Visio")]
        [InlineData("MapPoint")]
        [InlineData("Microsoft Project")]
        public void ClicksRunThePluginOnTheActiveDocument(string host)
        {
            string document = Document(host.Replace(' ', '_') + " notes.txt");
            // Outlook's document is the selected mail, saved under its subject in the temp folder.
            string file = host == "Outlook"
                ? Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(document) + ".msg")
                : document;
            var module = Connect(host, document);
            // The ribbon is requested before the clicks are sent.
            module.ADXGetCustomUI(host);

            module.ADXRibbonClick("Archive");
            // One ribbon click and one command bar click, so two identical archive lines are
            // expected.
            module.ADXCommandBarClick(module.CommandBars.Single().Controls.Single());

            // For Outlook, the file is the saved .msg in the temp folder, so the folder part is
            // the temp folder.
            string expected = "archived: window=4242 source=" + host + " file=" + file + " folder=" + Path.GetDirectoryName(file);
            Assert.Equal(new[] { expected, expected }, WaitForArchive(2));
            // The last line of the archived copy must equal the original document's text.
            Assert.Equal("content of " + Path.GetFileName(document),
                File.ReadAllText(Path.Combine(archive, Path.GetFileName(file))).Split('\n').Last());
            module.ADXDisconnect();
        }

        /// <summary>
        /// An unsaved document, no workbook or drawing open, no Outlook selection, and (marked
        /// "contact") a selected Outlook item that is not a mail.
        /// </summary>
        [Theory]
        [InlineData("Microsoft Word", "")]
        [InlineData("Microsoft Excel", null)]
        [InlineData("Visio", null)]
        [InlineData("Outlook", null)]
        [InlineData("Outlook", "contact")]
        public void NoSavedDocumentAsksToSaveInsteadOfRunningThePlugin(string host, string document)
        {
            object application = Applications.Create(host, document);
            if (document == "contact")
                ((Microsoft.Office.Interop.Outlook.Application)application).ActiveExplorer().Selection = new Microsoft.Office.Interop.Outlook.Selection(new object());
            var module = Connect(host, application);
            module.ADXGetCustomUI(host);
            string shown = null;
            // The modal message box blocks the click call. This timer ticks inside the box's
            // message loop, records each open form's type and closes it, so the click can return.
            var closer = new System.Windows.Forms.Timer { Interval = 200 };
            closer.Tick += (sender, e) =>
            {
                foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
                {
                    shown = form.GetType().Name;
                    form.Close();
                }
            };
            closer.Start();
            module.ADXRibbonClick("Archive");
            closer.Stop();

            Assert.Equal("MessageBoxForm", shown);
            // No archive log is created when the user is asked to save instead.
            Assert.Empty(WaitForArchive(0));
        }

        private class InspectedModule : AddinModule
        {
            public System.Collections.Generic.IList<DalvoZa.PluginManagement.Menu.PluginMenuItem> MenuItems
            {
                // Exposes the factory's menu items so the test can check their icons before and
                // after disconnecting.
                get { return CurrentFactory.MenuItems; }
            }
        }

        [Fact]
        public void DisconnectDisposesEachButtonsMenuItem()
        {
            var module = new InspectedModule();
            // The module is created directly rather than through the registered list, with a zero
            // window handle.
            module.ADXConnect(Applications.Create("Microsoft Excel", Document("book.xlsx")), "Microsoft Excel", "16.0", IntPtr.Zero);
            module.ADXGetCustomUI("Microsoft.Excel.Workbook");
            Assert.NotNull(module.MenuItems.Single().MenuIcon);
            module.ADXDisconnect();
            // Disconnecting clears each item's icon.
            Assert.Null(module.MenuItems.Single().MenuIcon);
        }

        [Fact]
        public void HandlerErrorsReachADXErrorWhichLogsHostThenError()
        {
            var module = Connect("Microsoft Excel", Document("book.xlsx"));
            // Under Mono each client's Dispose throws once the verb has run (ReleaseComObject takes
            // only COM objects), so every click raises an error in its handler.
            module.ADXCommandBarClick(module.CommandBars.Single().Controls.Single());
            // Waits until the verb has written its line, so both event log entries exist before
            // they are read.
            WaitForArchive(1);

            var entries = new EventLog("Application").Entries.Cast<EventLogEntry>().ToList();
            // Exactly two entries: the host name and version as information, then the handler's
            // error with a stack through Execute.
            Assert.Equal(2, entries.Count);
            Assert.Equal("Microsoft Excel 16.0", entries[0].Message);
            Assert.Equal(EventLogEntryType.Information, entries[0].EntryType);
            Assert.Equal("ARC.EventSource", entries[1].Source);
            Assert.Equal(EventLogEntryType.Error, entries[1].EntryType);
            Assert.Contains("at DalvoZa.OfficeAddinModule.AddinModule.Execute", entries[1].Message);
            module.ADXDisconnect();
        }
    }
}
