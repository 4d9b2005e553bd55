using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace CyvaRo.FrameWork.ReportClass
{
	/// <summary>
	/// Notes about usage:
	///   1. Any page created using ReportPage needs to have Control[1] set to a row summary
	///      This control will be rendered every time a logical page is produced
	///   2. On the page's Control(2), one should put anything that needs to be displayed on the
	///      last page as part of the Render/RenderChildren
	///  For example, if a report header is needed it should be wrapped as a panel by the user.
	///  if a report footer is needed it shoudl be wrapped as a panel by the user and put as Contrl(2)
	///  on the page
	/// </summary>
	public class ReportPage : System.Web.UI.Page
	{
		/// <summary>
		/// This variable holds the row number (zero based) of the associated data row
		/// </summary>
		private int curRow;
		/// <summary>
		/// Set at the start of each Render loop step, before AccumulateTotals and
		/// ProcessCurrentRow, so overrides can read the row through CurrentDataRow.
		/// </summary>
		private System.Data.DataRow m_drCurRow;

		/// <summary>
		/// Keys are only names. SortedList keeps them in key order, and CheckGroupBreak compares
		/// the values (column names) in that order, so the first key by sort order is the first
		/// column tested. A duplicate key throws from Add.
		/// </summary>
		protected System.Collections.SortedList colBrk;

		#region Totals Collections
		//	The following collections allow bit storage of column sums at different groupings,
		//	group totals, page totals and grand totals

		/// <summary>This key sorted list holds column page totals</summary>
		protected System.Collections.SortedList m_slPageTotals;

		/// <summary>This key sorted list holds column group totals</summary>
		protected System.Collections.SortedList m_slGroupTotals;
		
		/// <summary>This key sorted list holds column report totals (all records are same)</summary>
		protected System.Collections.SortedList m_slReportTotals;
		#endregion

		/// <summary>
		/// Column value describing the current group break.  If no group break, value is an empty string
		/// </summary>
		private string sGroupByField;

		#region Page manipulation
		/// <summary>
		/// Counts the data rows added to the current logical page. ProcessCurrentPageBreak resets
		/// it to zero.
		/// </summary>
		private int m_LinesInPage;

		// Record group break, kind of costs performance but also allows a page break on a group.
		private bool m_bPageBreakOnGroup;

		/// <summary>
		/// This property indicates whether the report should force a page break on group break.
		/// </summary>
		[Browsable(true)]		
		public bool PageBreakOnGroup
		{
			get{return m_bPageBreakOnGroup;}
			set{m_bPageBreakOnGroup=value;}
		}	

		/// <summary>
		/// Indicate which columns to track for column group breaks.  No group exists unless user specified columns to track
		/// </summary>
		/// <param name="key">The item for which to keep track</param>
		/// <param name="value">The group for which to keep track</param>
		public void TrackColumnBreaks(string key, string value)
		{
			//	I create the object if it don't exist at this point, although, it may never be neccesary
			//	I didn't want to have program require this to run unless it is used
			if (colBrk == null)
				colBrk=new System.Collections.SortedList();
			//	Set the key and group for which to track column group breaks
			colBrk.Add(key, value);
		}
		#endregion


		#region Total collections accessor methods

		/// <summary>
		/// Returns the running column totals for the current page
		/// </summary>
		[Browsable(false)]
		public System.Collections.SortedList PageTotals
		{
			get {return m_slPageTotals;}
		}

		/// <summary>
		/// Returns the running column totals for the current group
		/// </summary>
		[Browsable(false)]
		public System.Collections.SortedList GroupTotals
		{
			get {return m_slGroupTotals;}
		}

		/// <summary>
		/// Returns the running column totals for the whole report
		/// </summary>
		[Browsable(false)]
		public System.Collections.SortedList ReportTotals
		{
			get {return m_slReportTotals;}
		}

		/// <summary>
		/// Resets the running totals for the page scoped columns
		/// </summary>
		private void ResetPageTotals()
		{
			// Replacing the value by key while looping by index is fine here because SortedList
			// does not reorder on assignment. Totals go back to a double zero, while
			// AccumulateTotals stores decimals, so readers should convert rather than cast.
			string sKey;
			if (m_slPageTotals != null)
			{
				for (int i=0; i<m_slPageTotals.Count; i++)
				{
					sKey=(string)m_slPageTotals.GetKey(i);
					m_slPageTotals[sKey]=(double)0;
				}
			}
		}

		/// <summary>
		/// Resets the running totals for the group scoped columns
		/// </summary>
		private void ResetGroupTotals()
		{
			string sKey;
			if (m_slGroupTotals != null)
			{
				for (int i=0; i<m_slGroupTotals.Count; i++)
				{
					sKey=(string)m_slGroupTotals.GetKey(i);
					m_slGroupTotals[sKey]=(double)0;
				}
			}
		}

		/// <summary>
		/// Used by the user to specify a column to summarize
		/// </summary>
		/// <param name="key">Column name to start keeping sums on</param>
		/// <param name="scope">Scope can have a value of page, group or report</param>
		public void TrackTotals(string key, TotalsScopeEnum scope)
		{
			switch (scope)
			{
				case TotalsScopeEnum.Page:
					if (m_slPageTotals==null)
						m_slPageTotals=new System.Collections.SortedList();
					// Add throws if the same column is tracked twice in the same scope. The same
					// column can still be tracked in several scopes.
					m_slPageTotals.Add(key, (double)0);
					break;
				case TotalsScopeEnum.Group:
					if (m_slGroupTotals==null)
						m_slGroupTotals=new System.Collections.SortedList();
					m_slGroupTotals.Add(key, (double)0);
					break;
				case TotalsScopeEnum.Report:
					if (m_slReportTotals==null)
						m_slReportTotals=new System.Collections.SortedList();
					m_slReportTotals.Add(key, (double)0);
					break;
				default:
					break;
			}
		}
		#endregion

		#region Total accumulation
		/// <summary>
		/// Called to update the totals structure based on the current record
		/// </summary>
		/// <param name="drRow">Current data row passed over at Render time</param>
		private void AccumulateTotals(DataRow drRow)
		{
			// Each stored total is read back through Convert.ToDecimal, because it may hold either
			// the double zero from tracking or reset, or a decimal from an earlier row.
			decimal decZero=0;
			decimal decColVal=decZero;
			decimal decRunningTotal=decZero;

			// Update page totals
			if (m_slPageTotals!=null)
			{
				for (int i=0; i<m_slPageTotals.Count; i++)
				{
					string key=(string)m_slPageTotals.GetKey(i);
					try
					{
						decRunningTotal=Convert.ToDecimal(m_slPageTotals[key]);
						// A DBNull or non-numeric cell throws here. The message is written
						// straight into the response, and that column's total is left unchanged
						// for this row.
						decColVal=Convert.ToDecimal(drRow[key]);
						decRunningTotal=decRunningTotal + decColVal;
						m_slPageTotals[key]=decRunningTotal;
					}
					catch (Exception ex)
					{
						Response.Write("Got an error with conversion " + ex.Message);
					}

				}
			}

			// Update group totals
			decColVal=decZero;
			// These resets don't carry meaning, because each loop overwrites both variables before
			// use.
			decRunningTotal=decZero;
			if (m_slGroupTotals!=null)
			{
				for (int i=0; i<m_slGroupTotals.Count; i++)
				{
					string key=(string)m_slGroupTotals.GetKey(i);
					try
					{
						decRunningTotal=Convert.ToDecimal(m_slGroupTotals[key]);
						decColVal=Convert.ToDecimal(drRow[key]);
						decRunningTotal=decRunningTotal + decColVal;
						m_slGroupTotals[key]=decRunningTotal;
					}
					catch (Exception ex)
					{
						Response.Write("Got an error with conversion " + ex.Message);
					}
				}
			}

			decColVal=decZero;
			decRunningTotal=decZero;
			// Report totals are never reset during Render, so they sum every row of Tables[0].
			if (m_slReportTotals!=null)
			{
				for (int i=0; i<m_slReportTotals.Count; i++)
				{
					string key=(string)m_slReportTotals.GetKey(i);
					try
					{
						decRunningTotal=Convert.ToDecimal(m_slReportTotals[key]);
						decColVal=Convert.ToDecimal(drRow[key]);
						decRunningTotal=decRunningTotal + decColVal;
						m_slReportTotals[key]=decRunningTotal;
					}
					catch (Exception ex)
					{
						Response.Write("Got an error with conversion " + ex.Message);
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Public access to the last column encountered that caused a column break
		/// </summary>
		[Browsable(false)]
		public string FieldChanged
		{
			get{return sGroupByField;}
			set{sGroupByField=value;}
		}

		/// <summary>
		/// Public access to the current row in the traversal through the query results
		/// </summary>
		[Browsable(false)]
		public int CurrentRowNumber
		{
			get{return curRow;}
			set{curRow=value;}
		}

		/// <summary>
		/// Public access to the current data row in the traversal though the query results
		/// </summary>
		[Browsable(false)]
		public DataRow CurrentDataRow
		{
			get{return m_drCurRow;}
		}

		#region Data access properties
		/// <summary>
		/// Returns the DataTable object used to store the report columns each page
		/// </summary>
		private DataTable ReportDataTable 
		{
			get{ return m_ReportDataTable;}
			set{m_ReportDataTable=value;}
		}

		/// <summary>
		/// Returns the DataSet controlled by the ReportPage object.  Use this object
		/// for all data related access during report production
		/// </summary>
		public DataSet ReportDataSet
		{
			get{return m_ReportDataSet;}
			set{m_ReportDataSet=value;}
		}

		/// <summary>
		/// Returns the DataGrid object currently using ReportPageDataTable
		/// </summary>
		public DataGrid ReportDataGrid
		{
			get{return m_DataGrid;}
			set{m_DataGrid=value;}
		}
		#endregion
		#region Data collection members

		// Table used by ReportPage object as a temporary holding space for the data
		// columns of the report page.  This is not exposed to the user.  They are only allowed to manipulate
		// the ReportPageDataTable, ReportDataSet and ReportDataReader members
		protected System.Data.DataTable m_ReportDataTable;

		// This data set may be filled by either the page object or by the user prior to report production.
		// ReportPage's will ensure that it has access to all records in the result set from this one container
		protected System.Data.DataSet m_ReportDataSet;

		// DataGrid control used to render the data columns on each page
		protected System.Web.UI.WebControls.DataGrid m_DataGrid;		

		#endregion
		#region Page/parent control access

		// PageNumber indicates the current logical page number
		private int m_PageNumber;
		// DataLinesPerPage determines how many lines appear on a given report page
		private int nDataLinePerPage; // this is used for page breaking
		// this is the control ID of the root control which holds all other controls related
		// to the production of a report page
		private string m_PageControlID;

		/// <summary>
		/// Returns the actual logical page number.
		/// </summary>
		public int PageNumber
		{
			get{return m_PageNumber;}
		}

		/// <summary>
		/// Sets the number of lines per page
		/// </summary>
		public int DataLinesPerPage
		{
			get{return nDataLinePerPage;}
			set{nDataLinePerPage=value;}
		}

		/// <summary>
		/// Determines the control which holds all other controls composing the logical report page's structure
		/// </summary>
		[System.ComponentModel.Description("Control ID of the parent control containing all other controls used to produce current report page")]
		public string PageControlID
		{
			get{return m_PageControlID;}
			set{m_PageControlID=value;}
		}
		/// <summary>
		/// Returns a reference to the control on the current aspx page which represents the root control for a logical report page
		/// </summary>
		/// <returns>Root control holding all other controls needed to define logical report page</returns>
		[Browsable(false)]
		protected Control GetCurrentPageControl()
		{
			Control page;
			// With no PageControlID, Controls[1] itself is the page template. Otherwise the ID is
			// looked up only inside Controls[1], and a miss throws.
			if (m_PageControlID=="" || m_PageControlID==null)
				page=this.Controls[1];
			else 
			{
				page=this.Controls[1].FindControl(m_PageControlID);
				if (page==null) throw new ApplicationException("PageControlID not found");
			}
			return page;
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor --initialize members
		/// </summary>
		public ReportPage()
		{
			nDataLinePerPage=40; // set the default lines per page
			m_ReportDataTable=new DataTable(); // create the empty data table for the page
			// Render writes the page template once per logical page. With view state off, the same
			// controls can be re-rendered without carrying state between pages.
			this.EnableViewState=false; // turn off view state on this object to allow the individual pages to be rendered
            m_PageControlID="";
			// By default every group break also ends the page.
			m_bPageBreakOnGroup=true;
		}
		#endregion

		#region Report Event determination
		/// <summary>
		/// Determines if a group break has occured at the current row
		/// </summary>
		/// <returns>Boolean indicating whether a break has occurred at the current data row</returns>
		private bool CheckGroupBreak()
		{
			string sKey;
			string Field;
			int nCompRow=0; // the row in the DataSet to compare against
			System.Data.DataRow drNextRow, drCurRow; // containers to access each DataRow in DataSet
			bool retVal=false; // Default return value when no break occurs
			if (colBrk!=null)
			{
				// The first line in the sort list colBrk contains a key which may match multiple columns
				// this allows for multiple breaks at different depths.
				// colBrk.Count will equal the number of breaks to deal with (how deep you want to compare):

				//  If this is not the last row they will not be equal
				if (CurrentRowNumber+1<m_ReportDataSet.Tables[0].Rows.Count)
				{
					nCompRow=CurrentRowNumber + 1;
				} 
				else 
				{
					nCompRow = CurrentRowNumber;
				}
				drNextRow=m_ReportDataSet.Tables[0].Rows[nCompRow];
				drCurRow=m_ReportDataSet.Tables[0].Rows[CurrentRowNumber];

				// This loop cycles trough the depth of break detail desired to compare
				for (int i=0; i<colBrk.Count; i++)
				{
					sKey=(string)colBrk.GetKey(i);
					Field=(string)colBrk.GetByIndex(i);
					// Values are compared as strings, so null and an empty string count as equal,
					// and so do values that format the same. The first changed column wins, and
					// only it goes into FieldChanged.
					if (drNextRow[Field].ToString() != drCurRow[Field].ToString())
					{
						this.FieldChanged=Field;
						retVal=true;
						return retVal;
					}
				}
			} 
			return retVal;
		}

		/// <summary>
		/// Determines if the current report page has filled up with data.
		/// </summary>
		/// <returns>Whether the current logical page is filled with data</returns>
		private bool CheckPageBreak()
		{
			bool retVal=false;
			// Runs after m_LinesInPage has been incremented, so at the default of 40 the break
			// comes once 39 rows are on the page. Because the test is ==, a page that somehow got
			// past the limit would never break. The last row never breaks, so Render's closing
			// page holds it.
			if (this.DataLinesPerPage-1==m_LinesInPage && CurrentRowNumber+1<m_ReportDataSet.Tables[0].Rows.Count)
			{
				retVal=true;
			}
			return retVal;
		}
		#endregion

		#region Event handler methods

		private void ProcessCurrentPageBreak(HtmlTextWriter writer)
		{
			// Order matters. Subclass page-end work runs before binding, so rows or totals it adds
			// are shown. The table and page totals are cleared only after PostProcessPageBreak has
			// seen them.
			ProcessPageBreak();// run any specialized processing
			if (m_DataGrid!=null)
				m_DataGrid.DataSource=m_ReportDataTable;
			// Bind the page data
			this.DataBind();
			RenderLogicalPage(writer);
			PostProcessPageBreak();
			m_ReportDataTable.Rows.Clear();
			m_LinesInPage=0;
			ResetPageTotals();
			// Incremented only after rendering, so the anchor and panel IDs written by
			// RenderLogicalPage use the page that was just finished.
			m_PageNumber++;
		}

		#endregion

		/// <summary>
		/// Overrides the Render looping method with enhanced one for pagination and event cues for inheritor classes.
		/// </summary>
		/// <param name="writer">HtmlTextWriter object.  This is the base writer object for all output from an ASP.NET web form</param>
		protected override void Render(HtmlTextWriter writer)
		{
			int i;
			DataRow drCurRow; // container object to access each data row

			// Setup local state controler variables
			bool bGrpBrkExists=false;
			bool bPgBrkExists=false;

			// Initialize global page variables
			m_PageNumber=1;
			m_LinesInPage=0;

			// Render the leading control
			this.Controls[0].RenderControl(writer);

			// make sure all desired columns are moved to ReportDataTable so binding and rendering
			// loops will be using only desired columns
			foreach (DataColumn dc in m_ReportDataSet.Tables[0].Columns)
			{
				try
				{
					m_ReportDataTable.Columns.Add(dc.ColumnName, dc.DataType);
				} 
				catch (Exception ex)
				{
					Response.Write("Column creation error " + ex.Message);
				}
			}

			// Loop the records until end of result set
			for (i=0; i<m_ReportDataSet.Tables[0].Rows.Count; i++)
			{
				drCurRow=m_ReportDataSet.Tables[0].Rows[i];
				m_drCurRow=drCurRow;
				CurrentRowNumber=i;
				
				// Totals include the current row before ProcessCurrentRow and the break handlers
				// run, so group and page totals seen at a break already count the last row.
				AccumulateTotals(drCurRow);

				// This method both creates a DataRow in the companion DataTable for the page and populates it.
				// This is the only area where report programmers have access to the current data row for the report
				ProcessCurrentRow();
				
				m_LinesInPage++;

				// Determine if we should make any logical page breaks
				bGrpBrkExists=CheckGroupBreak();
				if (bGrpBrkExists)
				{
					// Do end of group status here
					// e.g. send sub-total line to DataTable
					ProcessGroupBreak();
					// Order is group end, then optional page output, then PostProcessGroupBreak,
					// then the group reset, so the rendered page can still show the group totals.
					// The page also breaks when this row fills it.
					if (this.m_bPageBreakOnGroup == true || CheckPageBreak())
					{
						ProcessCurrentPageBreak(writer);
					}
					PostProcessGroupBreak();
					// Without the group reset, ResetPageTotals alone would let the next group's
					// totals carry on.
					ResetGroupTotals();
				} else {
					// There is no group break, but maybe the page filled up
					bPgBrkExists=CheckPageBreak();
					if (bPgBrkExists)
					{
						ProcessCurrentPageBreak(writer);
					}						
				}
			}
			// Create the last page, full or partial, from the remaining data rows
			if (this.m_LinesInPage < this.DataLinesPerPage)
			{
				if (m_DataGrid!=null)
				{
					m_DataGrid.DataSource=m_ReportDataTable;
					// DataBind is called only when a grid exists, unlike ProcessCurrentPageBreak,
					// which always binds.
					this.DataBind();
				}
				ProcessGroupBreak();
				ProcessPageBreak(); // run any specialized processing
				ProcessReportEnd();
				RenderLogicalPage(writer);
				PostProcessGroupBreak();
				PostProcessPageBreak();
				m_ReportDataTable.Rows.Clear();
			}
			// The number of the final logical page is exposed to client script so it can jump to
			// the "Page" + n anchors.
			writer.Write("<script language=JavaScript>var vLastPage=" 
				+ this.PageNumber.ToString() 
				+ ";</script>");
			this.Controls[2].RenderControl(writer);
		}

		#region Raise report events
		/// <summary>
		/// Determines what needs to be done in order to process and render a logical report page
		/// </summary>
		/// <param name="writer">HtmlTextWriter object passed down from the Render method</param>
		private void RenderLogicalPage(HtmlTextWriter writer)
		{
			Control page=GetCurrentPageControl();

			// Surround the control with a page number identifier so we can jump to page via JS
			writer.AddAttribute(HtmlTextWriterAttribute.Name, "Page" + m_PageNumber.ToString());
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			writer.RenderEndTag();

			// End surronding
			string sStyle="PAGE-BREAK-AFTER: always";
			for (int i=0; i<page.Controls.Count; i++)
			{
				// This worked, but is not efficient.  I need other stuff that is more OO
				if (page.Controls[i].ToString() == "System.Web.UI.WebControls.Panel")
				{
					// Only panels whose ID already starts with "Page" are renamed per page.
					if (page.Controls[i].ID!=null && page.Controls[i].ID.StartsWith("Page"))
					{
						page.Controls[i].ID="Page" + m_PageNumber;
					}
				}
				// The page-break style goes on the last child control only.
				if (i==page.Controls.Count-1)
					writer.AddAttribute(HtmlTextWriterAttribute.Style, sStyle);
				page.Controls[i].RenderControl(writer);
			}
		}
		#endregion
		#region template methods

		/// <summary>
		/// Required by .NET 1.1 to properly handle the DataGrid during report production
		/// </summary>
		/// <param name="ctrl">Control being rendered</param>
		public override void VerifyRenderingInServerForm(Control ctrl)
		{
		}
		/// <summary>
		/// Event dispatcher during report production when a new logical page is being produced
		/// </summary>
		protected virtual void ProcessPageBreak()
		{
		}
		/// <summary>
		/// Event dispatcher during report production when a group break has occurred
		/// </summary>
		protected virtual void ProcessGroupBreak()
		{
		}
		/// <summary>
		/// Event dispatcher during report production when all data has been rendered
		/// </summary>
		protected virtual void ProcessReportEnd()
		{
		}
		/// <summary>
		/// Event dispatcher during report production when all a group break has occurred and is
		/// finished rendering
		/// </summary>
		protected virtual void PostProcessGroupBreak()
		{
		}
		/// <summary>
		/// Event dispatcher during report production when a logical page has finished processing
		/// </summary>
		protected virtual void PostProcessPageBreak()
		{
		}
		/// <summary>
		/// Default row info transfer method.  Creates a new data row and populates it with current
		/// report data row's information for as many columns as will fit.  If an inheritor requires tighter
		/// control of what goes into the page's DataTable or how many columns to use, override this method
		/// </summary>
		protected virtual void ProcessCurrentRow()
		{
			DataRow drTmpTable=m_ReportDataTable.NewRow();
			m_ReportDataTable.Rows.Add(drTmpTable);
			for (int i=0; i < m_ReportDataSet.Tables[0].Columns.Count; i++)
			{
				drTmpTable[i]=m_ReportDataSet.Tables[0].Rows[CurrentRowNumber][i];
			}
		}
		#endregion //template methods		
	}
}
