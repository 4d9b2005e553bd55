/*
 * Gives the PowerPoint host a client that holds the presentation active at construction.
 * ActiveDocument returns its full name, and Dispose releases and clears that COM reference.
 */
using System.Runtime.InteropServices;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace DalvoZa.OfficeAddinModule.Clients
{
    class PowerPointClient : BaseClient
    {
        private PowerPoint.Presentation activePresentation;

        internal PowerPointClient(object application)
        {
            var powerPoint = application as PowerPoint._Application;
            this.Name = powerPoint.Name;
            // Read once, so a presentation opened later is not seen by this client.
            this.activePresentation = powerPoint.ActivePresentation;
        }

        public override string ActiveDocument
        {
            get { return activePresentation.FullName; }
        }

        public override void Dispose()
        {
            if (this.activePresentation != null)
            {
                Marshal.ReleaseComObject(this.activePresentation);
                this.activePresentation = null;
            }
        }
    }
}
