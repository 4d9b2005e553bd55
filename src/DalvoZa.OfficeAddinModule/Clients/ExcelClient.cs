/*
 * Gives the Excel host a client that holds the workbook active at construction. ActiveDocument
 * returns that workbook's full path, and Dispose releases and clears it.
 */
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;

namespace DalvoZa.OfficeAddinModule.Clients
{
    class ExcelClient : BaseClient
    {
        private Excel.Workbook activeWorkbook;

        internal ExcelClient(object application)
        {
            var excel = application as Excel._Application;

            this.Name = excel.Name;
            // Read once, so a workbook opened after this client was made is not seen.
            this.activeWorkbook = excel.ActiveWorkbook;
        }

        public override string ActiveDocument
        {
            // Null when no workbook is open.
            get { return this.activeWorkbook == null ? null : this.activeWorkbook.FullName; }
        }

        public override void Dispose()
        {
            if (this.activeWorkbook != null)
            {
                // Releases the reference so Excel is not kept holding the workbook object.
                Marshal.ReleaseComObject(this.activeWorkbook);
                this.activeWorkbook = null;
            }
        }
    }
}
