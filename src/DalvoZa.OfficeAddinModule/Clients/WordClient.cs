/*
 * Gives the Word host a client that holds the document active at construction. ActiveDocument
 * returns its full path, and Dispose releases and clears that COM reference.
 */
using System.Runtime.InteropServices;
using Word = Microsoft.Office.Interop.Word;

namespace DalvoZa.OfficeAddinModule.Clients
{
    class WordClient : BaseClient
    {
        private Word.Document activeDocument;

        internal WordClient(object application)
        {
            var word = application as Word._Application;
            this.Name = word.Name;
            this.activeDocument = word.ActiveDocument;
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
