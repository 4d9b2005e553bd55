/*
 * Gives the Project host a client that holds the project active at construction. ActiveDocument
 * returns its full name, which Execute treats as a file path. Dispose releases that COM reference.
 */
using System.Runtime.InteropServices;
using MSProject = Microsoft.Office.Interop.MSProject;

namespace DalvoZa.OfficeAddinModule.Clients
{
    class MSProjectClient : BaseClient
    {
        private MSProject.Project activeProject;

        internal MSProjectClient(object application)
        {
            var project = application as MSProject._MSProject;
            this.Name = project.Name;
            this.activeProject = project.ActiveProject;
        }

        public override string ActiveDocument
        {
            get
            {
                return activeProject.FullName;
            }
        }

        public override void Dispose()
        {
            if (this.activeProject != null)
            {
                Marshal.ReleaseComObject(this.activeProject);
                this.activeProject = null;
            }
        }
    }
}
