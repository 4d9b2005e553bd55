/*
 * Builds a three-row Region/Amount table, renders a SalesReport over it into an HTML string and
 * prints the result. SalesReport's constructor first lays out the page: a heading, then a panel
 * holding the grid and the total label, then a closing line. It then gives ReportPage the data
 * set, the Region break column and group totals of Amount. ProcessGroupBreak fills the label from
 * the current row's region and GroupTotals["Amount"].
 */
using System;
using System.Data;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using Cyvaro.FrameWork.ReportClass;

namespace CyvaroExample
{
    /// <summary>
    /// A sales report by region: a page break on each region, with the region total written
    /// under each page.
    /// </summary>
    class SalesReport : ReportPage
    {
        private readonly Label lblTotal = new Label();

        public SalesReport(DataSet sales)
        {
            Controls.Add(new LiteralControl("<h1>Sales by region</h1>"));
            Panel template = new Panel();
            ReportDataGrid = new DataGrid();
            template.Controls.Add(ReportDataGrid);
            template.Controls.Add(lblTotal);
            Controls.Add(template);
            Controls.Add(new LiteralControl("<p>End of report</p>"));

            ReportDataSet = sales;
            TrackColumnBreaks("1", "Region");
            TrackTotals("Amount", TotalsScopeEnum.Group);
        }

        protected override void ProcessGroupBreak()
        {
            lblTotal.Text = "Total " + CurrentDataRow["Region"] + ": " + GroupTotals["Amount"];
        }
    }

    class Program
    {
        static void Main()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Region", typeof(string));
            dt.Columns.Add("Amount", typeof(decimal));
            dt.Rows.Add("North", 120.50m);
            dt.Rows.Add("North", 80.00m);
            dt.Rows.Add("South", 42.25m);
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);

            StringWriter html = new StringWriter();
            // RenderControl writes the whole control tree into the StringWriter, so printing html
            // afterwards shows the full report text.
            new SalesReport(ds).RenderControl(new HtmlTextWriter(html));
            Console.WriteLine(html);
        }
    }
}
