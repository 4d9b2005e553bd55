/*
 * Gives Outlook a document path by saving the first selected item, when it is a mail, as a .msg
 * file in the temp folder. The constructor gets the active explorer, then its selection, then the
 * first item. Each of these is a COM object, and Dispose releases all three in the reverse order.
 * Reading ActiveDocument writes a file every time; the name comes from the mail's subject, with
 * characters not allowed in file names replaced.
 */
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DalvoZa.OfficeAddinModule.Clients
{
    class OutlookClient : BaseClient
    {
        private Outlook.Explorer activeExplorer;
        private Outlook.Selection activeSelection;
        private Outlook.MailItem mailMessage;

        /// <summary>
        /// COM collections start at index 1, so Item(1) is the first selected item; an empty
        /// selection, or anything that is not a mail, leaves the field null.
        /// </summary>
        internal OutlookClient(object application)
        {
            var outlook = application as Outlook._Application;

            this.Name = outlook.Name;
            this.activeExplorer = outlook.ActiveExplorer();
            this.activeSelection = this.activeExplorer.Selection;
            // The Count check avoids asking an empty selection for Item(1).
            if (this.activeSelection.Count > 0)
            {
                this.mailMessage = this.activeSelection.Item(1) as Outlook.MailItem;
            }
        }

        public override string ActiveDocument
        {
            get
            {
                // Without a selected mail there is no document.
                if (this.mailMessage == null)
                {
                    return null;
                }

                string subject = this.mailMessage.Subject;
                // For example, the subject "Re: Q3/report." becomes "Re_ Q3_report." here and "Re_
                // Q3_report.msg" below.
                foreach (char invalidChar in Path.GetInvalidFileNameChars())
                {
                    subject = subject.Replace(invalidChar, '_');
                }

                // Trailing dots are trimmed before the extension is added. A subject made only of
                // dots gives the name ".msg".
                string path = Path.Combine(
                    Path.GetTempPath(),
                    subject.TrimEnd('.') + ".msg");
                // Every read of this property saves the mail again to a path built from its
                // subject.
                this.mailMessage.SaveAs(path, Missing.Value);
                return path;
            }
        }

        public override void Dispose()
        {
            // Released in the reverse order of construction: the mail, then the selection, then
            // the explorer.
            if (this.mailMessage != null)
            {
                Marshal.ReleaseComObject(this.mailMessage);
                this.mailMessage = null;
            }

            if (this.activeSelection != null)
            {
                Marshal.ReleaseComObject(this.activeSelection);
                this.activeSelection = null;
            }

            if (this.activeExplorer != null)
            {
                Marshal.ReleaseComObject(this.activeExplorer);
                this.activeExplorer = null;
            }
        }
    }
}
