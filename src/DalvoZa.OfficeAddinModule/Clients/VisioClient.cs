/*
 * Gives the Visio host a client that holds the document active at construction. ActiveDocument
 * returns its full name, or null when none was open; Dispose releases the reference.
 */
using System.Runtime.InteropServices;
using Visio = Microsoft.Office.Interop.Visio;

namespace DalvoZa.OfficeAddinModule.Clients
{
    class VisioClient : BaseClient
    {
        private Visio.Document activeDocument;

        internal VisioClient(object application)
        {
            var visio = application as Visio.IVApplication;
            // Name is a fixed literal, not read from the application object like the other
            // clients.
            this.Name = "Visio";
            this.activeDocument = visio.ActiveDocument;
        }

        public override string ActiveDocument
        {
            // Null when no drawing is open.
            get { return this.activeDocument == null ? null : this.activeDocument.FullName; }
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
