/*
 * Gives the MapPoint host a client that holds the map active at construction. ActiveDocument
 * returns the map's full name, and Dispose releases that COM reference.
 */
using System.Runtime.InteropServices;
using MapPoint = Microsoft.Office.Interop.MapPoint;

namespace DalvoZa.OfficeAddinModule.Clients
{
    class MapPointClient : BaseClient
    {
        private MapPoint.Map activeMap;

        internal MapPointClient(object application)
        {
            var mapPoint = application as MapPoint._Application;
            this.Name = mapPoint.Name;
            this.activeMap = mapPoint.ActiveMap;
        }

        public override string ActiveDocument
        {
            get { return activeMap.FullName; }
        }

        public override void Dispose()
        {
            if (this.activeMap != null)
            {
                Marshal.ReleaseComObject(this.activeMap);
                this.activeMap = null;
            }
        }
    }
}
