/*
 * Gives the Access host a client. The constructor reads the application's name and its
 * CodeProject; ActiveDocument returns that project's full path, and Dispose releases the project's
 * COM reference.
 */
using System.Runtime.InteropServices;
using Access = Microsoft.Office.Interop.Access;

namespace DalvoZa.OfficeAddinModule.Clients
{
    class AccessClient : BaseClient
    {
        private Access._CurrentProject currentProject;

        internal AccessClient(object application)
        {
            var access = application as Access._Application;
            this.Name = access.Name;
            this.currentProject = access.CodeProject;
        }

        public override string ActiveDocument
        {
            get { return currentProject.FullName; }
        }

        public override void Dispose()
        {
            if (this.currentProject != null)
            {
                Marshal.ReleaseComObject(this.currentProject);
                this.currentProject = null;
            }
        }
    }
}
