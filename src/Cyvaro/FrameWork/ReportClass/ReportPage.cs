using System;
using System.ComponentModel;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Cyvaro.FrameWork.ReportClass
{
	/// <summary>
	/// Selects which collection TrackTotals registers a key in; Page totals reset after each page,
	/// Group after each group break, Report never.
	/// </summary>
	public enum TotalsScopeEnum
	{
		Report 	= 0,
		Page	= 1,
		Group	= 2
	}


	/// <summary>
	// Summary description for ReportPage.
	/// </summary>
	public class ReportPage : System.Web.UI.Page
	{
		private int curRow;
		private DataRow m_drCurRow;
		protected System.Collections.SortedList colBrk;
		protected System.Collections.SortedList m_slPageTotals;
		protected System.Collections.SortedList m_slGroupTotals;
		protected System.Collections.SortedList m_slReportTotals;
		private string sGroupByField;
		private int m_LinesInPage;
		private bool m_bPageBreakOnGroup;
		protected DataTable m_ReportDataTable;
		protected DataSet m_ReportDataSet;
		protected DataGrid m_DataGrid; 
		private int m_PageNumber;
		private int nDataLinePerPage;
		private string m_PageControlID;

		[Browsable(true)]
		public bool PageBreakOnGroup
		{
			get
			{
				return m_bPageBreakOnGroup;
			}
			set
			{
				m_bPageBreakOnGroup = value;
			}
		}
		
		//-- Track Column Breaks
		public void TrackColumnBreaks(string key, string value)
		{
			if (colBrk == null)
				colBrk = new SortedList();
			// SortedList.Add throws on a duplicate key, and breaks are checked in key order, not
			// insertion order.
			colBrk.Add(key, value);
		}

		[Browsable(false)]
		public SortedList PageTotals
		{
			get
			{
				return m_slPageTotals;
			}
		}

		[Browsable(false)]
		public SortedList GroupTotals
		{
			get
			{
				return m_slGroupTotals;
			}
		}

		[Browsable(false)]
		public SortedList ReportTotals
		{
			get
			{
				return m_slReportTotals;
			}
		}

		private void ResetPageTotals()
		{
			if (m_slPageTotals != null)
			{
				string sKey;
				for (int indx=0; indx < m_slPageTotals.Count; indx++)
				{
					sKey = (string) m_slPageTotals.GetKey(indx);
					m_slPageTotals[sKey]= 0.00;


				}
			}
		}

		private void ResetGroupTotals()
		{
			if (m_slGroupTotals != null)
			{
				string sKey;
				for (int indx=0; indx < m_slGroupTotals.Count; indx++)
				{
					sKey = (string) m_slGroupTotals.GetKey(indx);
					m_slGroupTotals[sKey]=0.00;

				}
			}
		}


		public void TrackTotals(string key, TotalsScopeEnum scope)
		{
			switch (scope)
			{
				case TotalsScopeEnum.Page:
					if (m_slPageTotals == null)
						m_slPageTotals = new SortedList();
					// Each key must be a column name in the report data; adding the same key twice
					// throws.
					m_slPageTotals.Add(key, 0.00);
					break;
				case TotalsScopeEnum.Group:
					if (m_slGroupTotals == null)
						m_slGroupTotals = new SortedList();
					m_slGroupTotals.Add(key, 0.00);
					break;
				case TotalsScopeEnum.Report:
					if (m_slReportTotals == null)
						m_slReportTotals = new SortedList();
					m_slReportTotals.Add(key, 0.00);
					break;
			}
		}


		/// <summary>
		/// Adds this row's value of each tracked column to every page, group and report total; a
		/// value that cannot convert to decimal is written to the response and skipped.
		/// </summary>
		private void  AccumulateTotals(DataRow drRow){
			decimal ckValue = 0;
			decimal storeValue = 0; 
			string sKey;
			//Process page totals
			if (m_slPageTotals != null)
			{

				for (int indx=0; indx < m_slPageTotals.Count; indx++)
				{
					sKey = (string) m_slPageTotals.GetKey(indx);
					try
					{
						storeValue = Convert.ToDecimal(m_slPageTotals[sKey]);
						ckValue = Convert.ToDecimal(drRow[sKey]);
						storeValue += ckValue;
						m_slPageTotals[sKey]= storeValue;
					}
					catch( Exception e)
					{
						Response.Write("Got an error with conversion " + e.Message);
					}

				}
			}
			//Process group totals
			if (m_slGroupTotals != null)
			{
				ckValue = 0;
				storeValue = 0; 
				for (int indx=0; indx < m_slGroupTotals.Count; indx++)
				{
					sKey = (string) m_slGroupTotals.GetKey(indx);
					try
					{
						storeValue = Convert.ToDecimal(m_slGroupTotals[sKey]);
						ckValue = Convert.ToDecimal(drRow[sKey]);
						storeValue += ckValue;
						m_slGroupTotals[sKey]=storeValue;
					}
					catch( Exception e)
					{
						Response.Write("Got an error with conversion " + e.Message);
					}
				}
			}
			//Process report totals
			if (m_slReportTotals != null)
			{
				ckValue = 0;
				storeValue = 0; 
				for (int indx=0; indx < m_slReportTotals.Count; indx++)
				{
					sKey = (string) m_slReportTotals.GetKey(indx);
					try
					{
						storeValue = Convert.ToDecimal(m_slReportTotals[sKey]);
						ckValue = Convert.ToDecimal(drRow[sKey]);
						storeValue += ckValue;
						m_slReportTotals[sKey]= storeValue;
					}
					catch( Exception e)
					{
						Response.Write("Got an error with conversion " + e.Message);
					}
				}
			}

		}



		[Browsable (false)]
		public string FieldChanged
		{
			get
			{
				return sGroupByField;
			}
			set
			{
				sGroupByField = value;
			}
		}

		[Browsable (false)]
		public int CurrentRowNumber
		{
			get
			{
				return curRow;
			}
			set
			{
				curRow = value;
			}
		}

		[Browsable (false)]
		public DataRow CurrentDataRow
		{
			get
			{
				return m_drCurRow;
			}
		}
		
		private DataTable ReportDataTable
		{
			get
			{
				return m_ReportDataTable;
			}
			set
			{
				m_ReportDataTable = value;
			}
		}

		public DataSet ReportDataSet
		{
			get
			{
				return m_ReportDataSet;
			}
			set
			{
				m_ReportDataSet = value;
			}
		}

		public DataGrid ReportDataGrid
		{
			get
			{
				return m_DataGrid;
			}
			set
			{
				m_DataGrid = value;
			}
		}

		public int PageNumber
		{
			get
			{
				return m_PageNumber;
			}

		}
		public int DataLinesPerPage
		{
			get
			{
				return nDataLinePerPage;
			}
			set
			{
				nDataLinePerPage = value;
			}
		}


		[Description ("Control ID of the parent control containing all other controls used to produce current report page")]
		public string PageControlID
		{
			get
			{
				return m_PageControlID;
			}
			set
			{
				m_PageControlID = value;
			}
		}

		[Browsable(false)]
		protected Control GetCurrentPageControl()
		{
			Control oRetObj;
			// With no PageControlID, the second top-level control is the page template; ID lookup
			// also searches only under it.
			if (m_PageControlID =="" || m_PageControlID == null)
				oRetObj = this.Controls[1];
			else
			{
				oRetObj = this.Controls[1].FindControl(m_PageControlID);
				if (oRetObj == null)
					throw (new ApplicationException("PageControlID not found"));
			}
			return oRetObj;
		}


		public ReportPage()
		{
			nDataLinePerPage = 40;
			m_ReportDataTable = new DataTable();
			this.EnableViewState = false;
			m_PageControlID = "";
			m_bPageBreakOnGroup = true;

		}

		/// <summary>
		/// Compares the current row with the next one; on the last row it compares the row with
		/// itself, so no break is reported there.
		/// </summary>
		private bool CheckGroupBreak()
		{
			int nNextRowInDataSource = 0;
			//Find out if current row is last row in datasource
			//if so, you should compare with the last row on the datasource
			//else you should compare with the next row in the datasource
			bool bGroupBreakOccurred = false;
			if (colBrk != null)
			{
				if ((CurrentRowNumber + 1) < m_ReportDataSet.Tables[0].Rows.Count )
				{
					nNextRowInDataSource = CurrentRowNumber + 1;
				}
				else
				{
					nNextRowInDataSource = CurrentRowNumber;
					
				}

				DataRow drNextRow = m_ReportDataSet.Tables[0].Rows[nNextRowInDataSource];
				DataRow drCurRow = m_ReportDataSet.Tables[0].Rows[CurrentRowNumber];
				string sKey;
				string sColNameToCheck;
				for (int indx=0; indx < colBrk.Count; indx++)
				{
					sKey = (string) colBrk.GetKey(indx);
					sColNameToCheck = (string) colBrk.GetByIndex(indx);
					if (drNextRow[sColNameToCheck].ToString() != drCurRow[sColNameToCheck].ToString()){
						FieldChanged = sColNameToCheck;
						bGroupBreakOccurred = true;
						return bGroupBreakOccurred;
					}
				}
			}
			return bGroupBreakOccurred;
		}

		private bool CheckPageBreak()
		{
			bool bPageBreakOcurred = false;
			// Breaks when the line count reaches DataLinesPerPage minus one, tested after the
			// increment, e.g. 40 gives 39 rows per page. The last row never breaks, so Render's
			// closing page holds it.
			if ((DataLinesPerPage - 1) == m_LinesInPage && CurrentRowNumber + 1 < m_ReportDataSet.Tables[0].Rows.Count)
			{
				bPageBreakOcurred = true;
			}
			return bPageBreakOcurred;		
		}

		private void ProcessCurrentPageBreak(HtmlTextWriter writer)
		{
			ProcessPageBreak();			
            if(m_DataGrid != null)
                m_DataGrid.DataSource = m_ReportDataTable; 			
			DataBind();
			RenderLogicalPage (writer);
			PostProcessPageBreak();
			// The rows are cleared after rendering so the next page starts empty.
			m_ReportDataTable.Rows.Clear();
			m_LinesInPage = 0;
			ResetPageTotals();
			m_PageNumber ++;
		}

		
		/// <summary>
		/// Requires at least three top-level controls: index 0 is the header, 1 the page template
		/// and 2 the footer.
		/// </summary>
		protected override void Render (HtmlTextWriter writer)
		{

			//Render Header The report form
			m_PageNumber = 1;
			m_LinesInPage = 0;
			//Header


			Controls[0].RenderControl(writer);
			foreach (DataColumn dc in m_ReportDataSet.Tables[0].Columns)
			{
				try
				{
					// Columns are added on every render; a second render raises duplicate-name
					// errors that are written to the response.
					m_ReportDataTable.Columns.Add(dc.ColumnName, dc.DataType);
				}
				catch (Exception e1)
				{
					Response.Write("Column creation error " + e1.Message);
				}
			}
			for (int indx =0; indx < m_ReportDataSet.Tables[0].Rows.Count; indx ++)
			{

				DataRow drCurRow = m_ReportDataSet.Tables[0].Rows[indx];
				m_drCurRow = drCurRow;
				CurrentRowNumber = indx;
				//Accumulate page, group and report totals
				AccumulateTotals(drCurRow);
				//Process current row
				ProcessCurrentRow();
				m_LinesInPage ++;

				//Check to see if a break occurs..
				bool bGroupBreakOccurred = CheckGroupBreak();
				// A group break is processed first, and the page still breaks if that row fills it.
				if (bGroupBreakOccurred)
				{
					ProcessGroupBreak();
					//Check to see if setting that group break force a page break
					if (m_bPageBreakOnGroup || CheckPageBreak())
					{
						ProcessCurrentPageBreak(writer);
					}
					PostProcessGroupBreak();
					ResetGroupTotals();
				}
				else
				{
					bool bPageBreakOccurred = CheckPageBreak();
					if (bPageBreakOccurred)
					{
						ProcessCurrentPageBreak(writer);
					}
				}
			}
			//The last page, full or not, is processed with the available lines
			if (m_LinesInPage < DataLinesPerPage)
			{
				//Bind to current Report Detail and Render all the current line to the current page
                if (m_DataGrid != null)
                {
                    m_DataGrid.DataSource = m_ReportDataTable; 			
			        DataBind();
                }
				ProcessGroupBreak();
				ProcessPageBreak();
				ProcessReportEnd();
				RenderLogicalPage (writer);
				PostProcessGroupBreak();
				PostProcessPageBreak();
				m_ReportDataTable.Rows.Clear();
			}

			//Added last page indicator...
			writer.Write("<script language=JavaScript>var vLastPage=" + PageNumber.ToString() + ";</script>");
			Controls[2].RenderControl(writer);
		}

		private void RenderLogicalPage(HtmlTextWriter writer)
		{
			Control oCurPageControl = GetCurrentPageControl();

			//**************The code below was adapted from the respective renderChildren method of the HtmlTextWriter
			//Write empty tag to accomodate location
			writer.AddAttribute(HtmlTextWriterAttribute.Name, "Page" + m_PageNumber.ToString());
			// Writes an empty named anchor "Page" plus the page number so each page can be linked
			// to.
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			writer.RenderEndTag();
			//Render unique child controls, nested in the "Form", As "Panels", ending in page break.
			string sStyle = "PAGE-BREAK-AFTER: always";
			for (int i1 = 0; i1 < oCurPageControl.Controls.Count; i1++)
			{
				if (oCurPageControl.Controls[i1].ToString() == "System.Web.UI.WebControls.Panel")
				{
					if (oCurPageControl.Controls[i1].ID != null && oCurPageControl.Controls[i1].ID.StartsWith("Page"))
					{
						// Panels whose ID starts with "Page" are renamed per page so their IDs
						// differ across rendered pages.
						oCurPageControl.Controls[i1].ID = "Page" +  m_PageNumber;
					}
				}
				// Only the last child ends the page.
				if (i1 == oCurPageControl.Controls.Count - 1)
					writer.AddAttribute(HtmlTextWriterAttribute.Style, sStyle);
				oCurPageControl.Controls[i1].RenderControl(writer);
			}
			//*************End of Code Adapted from HtmlTextWriter********************
		}

		/// <summary>
		/// Empty so controls rendered outside the page's server form do not throw during manual
		/// rendering.
		/// </summary>
		public override void VerifyRenderingInServerForm(Control ctrl)
		{}

		protected virtual void ProcessPageBreak()
		{}

		protected virtual void ProcessGroupBreak()
		{}

		protected virtual void ProcessReportEnd()
		{}

		protected virtual void PostProcessGroupBreak()
		{}

		protected virtual void PostProcessPageBreak()
		{}
		/// <summary>
		/// The working table must have the same column layout as the source, which Render sets up
		/// before the first row.
		/// </summary>
		protected virtual void ProcessCurrentRow()
		{

			//Insert row with column names....
			DataRow drCurRow = m_ReportDataTable.NewRow();
			m_ReportDataTable.Rows.Add(drCurRow);

			for (int i=0; i != m_ReportDataSet.Tables[0].Columns.Count; i++)
			{
				drCurRow[i] = m_ReportDataSet.Tables[0].Rows[CurrentRowNumber][i];
			}
		}
	}
}
