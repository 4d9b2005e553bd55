/*
 * Gives the Publisher host a client that holds the document active at construction. ActiveDocument
 * returns its full name, and Dispose releases and clears that COM reference.
 */
using System.Runtime.InteropServices;
using Publisher = Microsoft.Office.Interop.Publisher;

namespace DalvoZa.OfficeAddinModule.Clients
{
    class PublisherClient : BaseClient
    {
        private Publisher.Document activeDocument;

        internal PublisherClient(object application)
        {
            var publisher = application as Publisher._Application;
            this.Name = publisher.Name;
            this.activeDocument = publisher.ActiveDocument;
        }

        public override string ActiveDocument
        {
            get { return this.activeDocument.FullName; }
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
