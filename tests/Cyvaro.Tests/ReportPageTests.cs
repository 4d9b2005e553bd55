/*
 * Checks how ReportPage splits one DataGrid's rows into logical pages and calls overridable hooks
 * at each page break, group break and report end. Subclasses log the tracked Amount totals from
 * those hooks and add subtotal rows to the report table. The tests then compare the log order, the
 * page anchors, the page-break styles, the closing script and the subtotal rows in the rendered
 * HTML.
 */
using System.Collections;
using System.Data;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;

namespace Cyvaro.Tests
{
    public class ReportPageTests
    {
        /// <summary>
        /// Six rows in three regions: A is 1+2=3, B is 3, C is 4+5+6=15, and the whole report is
        /// 21.
        /// </summary>
        private static DataSet Sales()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Region", typeof(string));
            dt.Columns.Add("Amount", typeof(decimal));
            dt.Rows.Add("A", 1m);
            dt.Rows.Add("A", 2m);
            dt.Rows.Add("B", 3m);
            dt.Rows.Add("C", 4m);
            dt.Rows.Add("C", 5m);
            dt.Rows.Add("C", 6m);
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// The grid sits in a panel with ID PageTemplate next to an empty panel, between two
        /// literals. The HTML checks rely on this layout: the heading comes first and the closing
        /// paragraph comes last.
        /// </summary>
        private static void Lay(Page page, DataGrid grid)
        {
            page.Controls.Add(new LiteralControl("<h1>Sales</h1>"));
            Panel template = new Panel();
            template.ID = "PageTemplate";
            template.Controls.Add(grid);
            template.Controls.Add(new Panel());
            page.Controls.Add(template);
            page.Controls.Add(new LiteralControl("<p>End of report</p>"));
        }

        /// <summary>
        /// Renders the whole control tree into one string, with no HTTP request involved.
        /// </summary>
        private static string Render(Page page)
        {
            StringWriter html = new StringWriter();
            page.RenderControl(new HtmlTextWriter(html));
            return html.ToString();
        }

        /// <summary>
        /// Three data lines per page, no forced page break on group change, a group break whenever
        /// Region changes, and Amount totalled per page, per group and for the whole report.
        /// </summary>
        private class SalesReport : Cyvaro.FrameWork.ReportClass.ReportPage
        {
            public readonly ArrayList Log = new ArrayList();

            public SalesReport()
            {
                DataGrid grid = new DataGrid();
                ReportDataGrid = grid;
                Lay(this, grid);
                ReportDataSet = Sales();
                DataLinesPerPage = 3;
                PageBreakOnGroup = false;
                TrackColumnBreaks("1", "Region");
                TrackTotals("Amount", Cyvaro.FrameWork.ReportClass.TotalsScopeEnum.Page);
                TrackTotals("Amount", Cyvaro.FrameWork.ReportClass.TotalsScopeEnum.Group);
                TrackTotals("Amount", Cyvaro.FrameWork.ReportClass.TotalsScopeEnum.Report);
            }

            protected override void ProcessPageBreak()
            {
                Log.Add("page " + PageNumber + " total " + PageTotals["Amount"]);
            }

            protected override void ProcessGroupBreak()
            {
                Log.Add("group " + CurrentDataRow["Region"] + " total " + GroupTotals["Amount"]);
                // Appends a subtotal row to the report's table. The rendered "Total B" row shows
                // that the next data row does not replace it.
                m_ReportDataTable.Rows.Add("Total " + CurrentDataRow["Region"], GroupTotals["Amount"]);
            }

            protected override void ProcessReportEnd()
            {
                Log.Add("report total " + ReportTotals["Amount"]);
            }
        }

        [Fact]
        public void RendersLogicalPagesWithGroupAndPageBreaksAndTotals()
        {
            SalesReport report = new SalesReport();
            // The logged totals trace as follows: page 1 sums A 1+2=3; page 2 sums B 3 and C 4 to
            // 7; page 3 sums C 5+6 to 11. The group totals are 3, 3 and 15.
            string html = Render(report);

            // A group break on the row that fills a page also ends the page, and the last row,
            // though it fills page 3, goes out with the report end and no empty page after it.
            Assert.Equal(new object[] { "group A total 3", "page 1 total 3", "group B total 3", "page 2 total 7",
                "group C total 15", "page 3 total 11", "report total 21" }, report.Log.ToArray());
            // FieldChanged holds the name of the tracked column, "Region", not the value that
            // changed.
            Assert.Equal("Region", report.FieldChanged);
            Assert.StartsWith("<h1>Sales</h1><a name=\"Page1\"></a>", html);
            // The script with vLastPage set to the page count is rendered after the grid's panel
            // and before the closing literal.
            Assert.EndsWith("var vLastPage=3;</script><p>End of report</p>", html);
            int page2 = html.IndexOf("name=\"Page2\"");
            // The Page2 anchor falls between the A 2 row and the B 3 row, so A's subtotal closed
            // page 1.
            Assert.True(html.IndexOf("<td>A</td><td>2</td>") < page2 && page2 < html.IndexOf("<td>B</td><td>3</td>"));
            // The next data row does not overwrite a subtotal row added at a group break.
            Assert.Contains("<td>Total B</td><td>3</td>", html);
            // Splitting on the style and subtracting one counts how often it occurs: one
            // page-break style for each of the three pages.
            Assert.Equal(3, html.Split(new[] { "PAGE-BREAK-AFTER: always" }, System.StringSplitOptions.None).Length - 1);
        }

        /// <summary>
        /// Keeps the default paging settings and logs from the Post hooks. Those hooks can see
        /// ReportDataGrid.Items, the rows bound for the page just finished.
        /// </summary>
        private class GroupedReport : CyvaRo.FrameWork.ReportClass.ReportPage
        {
            public readonly ArrayList Log = new ArrayList();

            public GroupedReport()
            {
                DataGrid grid = new DataGrid();
                ReportDataGrid = grid;
                Lay(this, grid);
                ReportDataSet = Sales();
                TrackColumnBreaks("1", "Region");
                TrackTotals("Amount", CyvaRo.FrameWork.ReportClass.TotalsScopeEnum.Page);
                TrackTotals("Amount", CyvaRo.FrameWork.ReportClass.TotalsScopeEnum.Group);
                TrackTotals("Amount", CyvaRo.FrameWork.ReportClass.TotalsScopeEnum.Report);
            }

            protected override void ProcessGroupBreak()
            {
                m_ReportDataTable.Rows.Add("Total " + CurrentDataRow["Region"], GroupTotals["Amount"]);
            }

            protected override void PostProcessPageBreak()
            {
                Log.Add("page " + PageNumber + " total " + PageTotals["Amount"] + " rows " + ReportDataGrid.Items.Count);
            }

            protected override void PostProcessGroupBreak()
            {
                // Logs FieldChanged, so every group entry reads "Region" whichever group ended.
                Log.Add("group " + FieldChanged + " total " + GroupTotals["Amount"]);
            }

            protected override void ProcessReportEnd()
            {
                Log.Add("report total " + ReportTotals["Amount"]);
            }
        }

        [Fact]
        public void SecondReportPageBreaksThePageOnEachGroup()
        {
            GroupedReport report = new GroupedReport();
            string html = Render(report);

            // With the defaults, each group change starts a new page: page 1 holds 3 grid rows and
            // page 2 holds 2. On the last page, the report end is logged before the final group
            // and page post-hooks.
            Assert.Equal(new object[] { "page 1 total 3 rows 3", "group Region total 3", "page 2 total 3 rows 2",
                "group Region total 3", "report total 21", "group Region total 15", "page 3 total 15 rows 3" }, report.Log.ToArray());
            Assert.Contains("<a name=\"Page3\"></a>", html);
            Assert.Contains("var vLastPage=3;", html);
            Assert.EndsWith("<p>End of report</p>", html);

            // Without page breaks on groups, the row that fills a page still ends it, and the last
            // row's page is the closing one.
            GroupedReport byLines = new GroupedReport();
            // Both settings are changed after construction, before rendering, so paging here
            // depends on the line count and not on group changes.
            byLines.PageBreakOnGroup = false;
            byLines.DataLinesPerPage = 3;
            html = Render(byLines);
            // Page 2 now spans B and C 4 (3+4=7 over 3 rows), and page 3 holds the remaining C 5
            // and 6 (11 over 2 rows).
            Assert.Equal(new object[] { "page 1 total 3 rows 3", "group Region total 3", "group Region total 3",
                "page 2 total 7 rows 3", "report total 21", "group Region total 15", "page 3 total 11 rows 2" }, byLines.Log.ToArray());
            Assert.Contains("<td>Total B</td><td>3</td>", html);
            Assert.Equal(3, html.Split(new[] { "PAGE-BREAK-AFTER: always" }, System.StringSplitOptions.None).Length - 1);
        }
    }
}
