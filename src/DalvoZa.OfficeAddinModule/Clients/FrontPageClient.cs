/*
 * Gives the FrontPage host a client that holds the active HTML document from construction.
 * ActiveDocument returns the path part of that document's location, and Dispose releases it.
 */
using System.Runtime.InteropServices;
using FrontPageEditor;
using FrontPage = Microsoft.Office.Interop.FrontPage;

namespace DalvoZa.OfficeAddinModule.Clients
{
    class FrontPageClient : BaseClient
    {
        private IHTMLDocument2 activeDocument;

        internal FrontPageClient(object application)
        {
            var frontPage = application as FrontPage._Application;
            this.Name = frontPage.Name;
            this.activeDocument = frontPage.ActiveDocument;
        }

        public override string ActiveDocument
        {
            // Only the pathname of the location is returned, with no scheme or host.
            get { return activeDocument.location.pathname; }
        }

        public override void Dispose()
        {
            if (this.activeDocument != null)
            {
                Marshal.ReleaseComObject(this.activeDocument);
                this.activeDocument = null;
            }
        }
    }
}
