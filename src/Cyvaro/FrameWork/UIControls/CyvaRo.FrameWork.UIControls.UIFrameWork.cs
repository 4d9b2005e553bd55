/*
 * Static helpers that move DataTable rows in and out of ASP.NET list controls for a two-list
 * picking screen, where one list holds available entries and the other holds chosen ones. Loading
 * methods build a DataView from the caller's filter and sort, bind it to a list, and give parent
 * lists an extra "All" item valued "-1" at the top; IsSelectedItemAll and the SelectItemBy methods
 * use that value to recognise "All" or refuse it. Master/detail loading binds the detail list
 * first and then deletes from the master table the rows whose values the detail list already
 * holds, so chosen values drop off the available side. After a postback, the transfer methods move
 * selected items between the lists, and ApplyDetailedCtlChanges writes the detail list back into
 * its table. Most of these methods change the caller's DataTables in place.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace CyvaRo.FrameWork.UIControls
{
    /// <summary>
    /// Holds no state apart from the two constants. Every member except DeleteItems is static, so
    /// callers use the class without creating an instance.
    /// </summary>
    public class UIFrameWork
    {
        /// <summary>
        /// Display text of the "All" item inserted by LoadParentControl;
        /// SelectItemByTextInDropDownList does not refuse this text.
        /// </summary>
        private const string ALL_STATUS_CODE_DISPLAY = "All";
        /// <summary>
        /// Value that marks the "All" item: IsSelectedItemAll tests for it, and both SelectItemBy
        /// methods return false rather than select an item with it.
        /// </summary>
        private const string ALL_STATUS_CODE_VALUE = "-1";

        public UIFrameWork() { }

        #region public Methods

        /// <summary>
        /// Rebinds a DropDownList or ListBox from scratch and puts "All" first. The filter and sort
        /// strings are DataView RowFilter and Sort expressions. Because the switch compares exact
        /// runtime type names, a class derived from DropDownList or ListBox matches neither case,
        /// and any other control is left untouched without an error.
        /// </summary>
        public static void LoadParentControl(System.Web.UI.WebControls.WebControl control, string valueFieldColName, string displayFieldColName, DataTable table2Bind,
              string filterCondition, string sortCondition
        )
        {
            DataView dvParent = null;
            // CurrentRows leaves out rows marked Deleted but keeps added and modified ones, so
            // pending edits to table2Bind show up in the list.
            dvParent = new DataView(table2Bind,
                                filterCondition,
                                sortCondition,
                                DataViewRowState.CurrentRows
                            );

            switch (control.GetType().ToString())
            {
                case "System.Web.UI.WebControls.DropDownList":
                    {
                        DropDownList objListLeft = null;
                        objListLeft = (DropDownList)control;
                        // Clearing first removes the items from any earlier load, so repeated
                        // calls do not pile up old entries or extra "All" items.
                        objListLeft.Items.Clear();
                        if (objListLeft != null)
                        {
                            objListLeft.DataSource = dvParent;
                            objListLeft.DataValueField = valueFieldColName;
                            objListLeft.DataTextField = displayFieldColName;
                            objListLeft.DataBind();

                            // Inserted after DataBind so it lands ahead of the bound rows. For
                            // rows (1,"Open") and (2,"Closed") the list reads All(-1), Open(1),
                            // Closed(2).
                            ListItem item = new ListItem(ALL_STATUS_CODE_DISPLAY, ALL_STATUS_CODE_VALUE);
                            objListLeft.Items.Insert(0, item);
                        }
                    }
                    break;
                // Same steps as the DropDownList case; only the cast type differs.
                case "System.Web.UI.WebControls.ListBox":
                    {
                        ListBox objListLeft = null;
                        objListLeft = (ListBox)control;
                        objListLeft.Items.Clear();
                        if (objListLeft != null)
                        {
                            objListLeft.DataSource = dvParent;
                            objListLeft.DataValueField = valueFieldColName;
                            objListLeft.DataTextField = displayFieldColName;
                            objListLeft.DataBind();

                            ListItem item = new ListItem(ALL_STATUS_CODE_DISPLAY, ALL_STATUS_CODE_VALUE);
                            objListLeft.Items.Insert(0, item);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// True only for a DropDownList whose selected item has the value "-1". A ListBox, any
        /// other control type, or a list with no selection gives false. The test uses the value, so
        /// an item that merely reads "All" but has another value does not count.
        /// </summary>
        public static bool IsSelectedItemAll(System.Web.UI.WebControls.WebControl control)
        {
            switch (control.GetType().ToString())
            {
                case "System.Web.UI.WebControls.DropDownList":
                    {
                        DropDownList objListLeft = (DropDownList)control;
                        if (objListLeft.SelectedItem != null)
                        {
                            if (objListLeft.SelectedItem.Value == ALL_STATUS_CODE_VALUE)
                            {
                                return true;
                            }
                        }
                    }
                    break;
            }
            return false;
        }


        /// <summary>
        /// Fills the master list with the master rows whose values the detail list does not already
        /// hold. Each detail item's value is looked up in dtMaster and the first matching row is
        /// removed from the table itself, so the caller's dtMaster stays trimmed. With an empty
        /// dtMaster nothing is bound and listMaster keeps whatever items it had. The result is true
        /// on both paths.
        /// </summary>
        public static bool DisplayMasterCtrl(ListBox listMaster,
            ListBox listDetailed,
            DataTable dtMaster,
            string masterDisplayColName,
            string masterValueColName,
            string masterFilter,
            string masterSortCondition
        )
        {
            bool returnRes = false;

            if (dtMaster.Rows.Count > 0)
            {
                string filter = "";
                // Used only to test whether a detail value exists in the master. Its RowFilter is
                // replaced for each item.
                DataView dvMaster = new DataView(dtMaster,
                                                masterFilter,
                                                masterSortCondition,
                                                DataViewRowState.CurrentRows
                                            );

                foreach (ListItem item in listDetailed.Items)
                {
                    // Restarting from masterFilter on each item stops clauses from earlier items
                    // piling up.
                    filter = masterFilter;
                    // Only a column typed System.String gets its value quoted. Every other type is
                    // written as a bare literal.
                    if (dtMaster.Columns[masterValueColName].DataType == System.Type.GetType("System.String"))
                    {
                        if (filter != null && filter != "")
                        {
                            filter += " and ";
                        }
                        // For masterFilter "Active=1", a string column Code and item value "NY",
                        // this gives "Active=1 and Code='NY'".
                        filter = filter + masterValueColName + "='" + item.Value + "'";
                    }
                    else
                    {
                        if (filter != null && filter != "")
                        {
                            filter += " and ";
                        }
                        // For masterFilter "Active=1", an integer column RegionID and item value
                        // 5, this gives "Active=1 and RegionID=5"; with an empty masterFilter it
                        // is just "RegionID=5".
                        filter = filter + masterValueColName + "=" + item.Value;
                    }

                    dvMaster.RowFilter = filter;
                    if (dvMaster.Count > 0)
                    {
                        // Select runs the same filter on the table to get the DataRow itself,
                        // which the view count alone does not provide.
                        DataRow[] rows = dtMaster.Select(filter);
                        if (rows.GetUpperBound(0) >= 0)
                        {
                            // Only the first match is removed, so a value stored twice in dtMaster
                            // still shows up once. Rows.Remove takes the row out entirely rather
                            // than marking it Deleted.
                            dtMaster.Rows.Remove(rows[0]);
                        }
                    }
                }

                // Built fresh because dvMaster's RowFilter still holds the last item's filter and
                // would show only that value. masterFilter is applied again over the trimmed
                // table.
                DataView objDvLeft = new DataView(dtMaster,
                                                masterFilter,
                                                masterSortCondition,
                                                DataViewRowState.CurrentRows
                                            );

                listMaster.DataSource = objDvLeft;
                listMaster.DataTextField = masterDisplayColName;
                listMaster.DataValueField = masterValueColName;
                listMaster.DataBind();
            }

            returnRes = true;
            return returnRes;
        }

        /// <summary>
        /// Binds the detail list to dtDetailed through a filtered, sorted view, with no "All" item
        /// added. It leaves the table unchanged and returns true.
        /// </summary>
        public static bool DisplayDetailedCtrl(ListBox listDetailed,
            DataTable dtDetailed,
            string detailedDisplayColName,
            string detailedValueColName,
            string detailedFilter,
            string detailedSortCondition
        )
        {
            bool returnRes = false;

            DataView dvDetailed = new DataView(dtDetailed,
                                            detailedFilter,
                                            detailedSortCondition,
                                            DataViewRowState.CurrentRows
                                        );

            listDetailed.DataSource = dvDetailed;
            listDetailed.DataTextField = detailedDisplayColName;
            listDetailed.DataValueField = detailedValueColName;
            listDetailed.DataBind();

            returnRes = true;
            return returnRes;
        }

        /// <summary>
        /// Binds the detail list before the master list. DisplayMasterCtrl reads listDetailed.Items
        /// to decide which master rows to remove, so reversing the order would filter the master
        /// against the list's old contents. A false result from either step is traced with that
        /// step's column names. The master step runs only if the detail step succeeded, and the
        /// last step's result is returned.
        /// </summary>
        public static bool DisplayMasterNDetailedCtrls(ListBox listMaster,
            ListBox listDetailed,
            DataTable dtMaster,
            DataTable dtDetailed,
            string masterDisplayColName,
            string detailedDisplayColName,
            string masterValueColName,
            string detailedValueColName,
            string masterFilter,
            string detailedFilter,
            string masterSortCondition,
            string detailedSortCondition
        )
        {
            bool returnRes = false;

            returnRes = DisplayDetailedCtrl(
                                                listDetailed,
                                                dtDetailed,
                                                detailedDisplayColName,
                                                detailedValueColName,
                                                detailedFilter,
                                                detailedSortCondition);

            if (!returnRes)
            {
                // Records which step returned false along with the display and value column names
                // it was given.
                Cyvaro.FrameWork.LogManagement.LogManager.Trace("UIFrameWork.LoadNDisplayMasterDetailsFromDataSource",
                                                                    Cyvaro.FrameWork.LogManagement.TraceCategoryType.Debug,
                                                                    "Error",
                                                                    "DisplayDetailedCtrl",
                                                                    "DisplayColName", detailedDisplayColName,
                                                                    "ValueColName", detailedValueColName
                                                                    );
            }
            else
            {
                returnRes = DisplayMasterCtrl(
                                                    listMaster,
                                                    listDetailed,
                                                    dtMaster,
                                                    masterDisplayColName,
                                                    masterValueColName,
                                                    masterFilter,
                                                    masterSortCondition);

                if (!returnRes)
                {
                    Cyvaro.FrameWork.LogManagement.LogManager.Trace("UIFrameWork.LoadNDisplayMasterDetailsFromDataSource",
                                                                    Cyvaro.FrameWork.LogManagement.TraceCategoryType.Debug,
                                                                    "Error",
                                                                    "DisplayMasterCtrl",
                                                                    "DisplayColName", masterDisplayColName,
                                                                    "ValueColName", masterValueColName
                                                                    );
                }
            }
            return returnRes;
        }

        /// <summary>
        /// Removes the selected items from the detail list only; no table is touched until
        /// ApplyDetailedCtlChanges syncs it. Always returns true.
        /// </summary>
        public static bool RemoveSelectedItemsFromDetailedCtrl(ListBox listDetailed)
        {
            bool returnRes = false;

            for (int i = 0; i < listDetailed.Items.Count; i++)
            {
                if (listDetailed.Items[i].Selected)
                {
                    // The post-decrement undoes the shift caused by RemoveAt. With A and B
                    // selected and C not: at i=0 A is removed and i returns to 0, then B, now at
                    // index 0, is removed as well, and C is kept.
                    listDetailed.Items.RemoveAt(i--);
                }
            }
            returnRes = true;
            return returnRes;
        }

        /// <summary>
        /// Moves every selected master item to the end of the detail list, keeping the master order
        /// but not sorting the detail side. It does not check for duplicates, so a value already in
        /// the detail list is added a second time. Always returns true.
        /// </summary>
        public static bool AddSelectedItems2DetailedCtrl(ListBox listMaster, ListBox listDetailed)
        {
            bool returnRes = false;

            ListItem leftItem = null;
            ListItem rightItem = null;

            for (int i = 0; i < listMaster.Items.Count; i++)
            {
                leftItem = listMaster.Items[i];
                if (leftItem.Selected)
                {
                    // A new ListItem copies only text and value, so the moved item arrives
                    // unselected in the detail list.
                    rightItem = new ListItem(leftItem.Text, leftItem.Value);
                    listDetailed.Items.Add(rightItem);
                    // Decrementing i keeps the loop on the item that slid into the freed index.
                    listMaster.Items.RemoveAt(i--);
                }
            }
            returnRes = true;
            return returnRes;
        }

        /// <summary>
        /// Saves the selected item(s) from dtSource to dtTarget
        /// </summary>
        /// <param name="dtSource"></param>
        /// <param name="dtTarget"></param>
        /// <param name="CheckBoxColName">Indicates if the CheckBox was checked or not</param>
        /// <param name="extraCols">A 2D array which has 1st elemnt as the column name in dtTarget and 2nd one as
        /// the value of the column</param>
        /// <param name="SourceRegionColName"></param>
        /// <param name="TargetRegionColName"></param>
        /// <returns></returns>
        public static bool SaveSelectedRegions(DataTable dtSource, DataTable dtTarget,
                                        string CheckBoxColName, string[,] extraCols,
                                        string SourceRegionColName, string TargetRegionColName)
        {
            // Returns true only when at least one checked row was copied. With no row passing the
            // filter, dtTarget is left as it was and the result is false. It does not check for
            // duplicates, so calling it twice adds the same regions twice.
            bool returnRes = false;

            // Picks the rows whose checkbox column equals 1, in the table's own order because the
            // sort is empty.
            DataView dv = new DataView(dtSource, (CheckBoxColName + " = 1"), "", DataViewRowState.CurrentRows);

            if (dv.Count > 0)
            {
                foreach (DataRowView drv in dv)
                {
                    DataRow dr = dtTarget.NewRow();
                    if (extraCols != null)
                    {
                        // Rows of extraCols run across dimension 0. Column 0 holds the target
                        // column name and column 1 the value, so the second dimension needs at
                        // least two entries. For {{"UserID","7"}} each new row gets UserID set
                        // from "7".
                        int rowLowerBd = extraCols.GetLowerBound(0);
                        int rowUpperBd = extraCols.GetUpperBound(0);

                        for (int extraColCnt = rowLowerBd; extraColCnt <= rowUpperBd; extraColCnt++)
                        {
                            string colName = extraCols.GetValue(extraColCnt, 0).ToString();
                            string colValue = extraCols.GetValue(extraColCnt, 1).ToString();

                            // The value is stored as a string, and DataRow converts it to the
                            // target column's type when it is assigned.
                            dr[colName] = colValue;
                        }
                    }

                    // The source region value must convert to Int32; a DBNull or non-numeric value
                    // makes Convert.ToInt32 throw, after any earlier rows have already been added.
                    dr[TargetRegionColName] = Convert.ToInt32(drv[SourceRegionColName]);
                    dtTarget.Rows.Add(dr);
                    returnRes = true;
                }
            }
            return returnRes;
        }

        /// <summary>
        /// Adds any new items into dtDetailed, deletes unwanted items from dtDetailed and 
        /// resets the selected menus of "DetailedCtrl" which is a list box into which the available menus can
        /// be dragged and dropped. After form's submission, this method checks the existing menus against 
        /// those selected and adds new ones after removing those which are no longer selected/applicable.
        /// </summary>
        /// <param name="listDetailed"></param>
        /// <param name="dtDetailed"></param>
        /// <param name="detailedDisplayColName"></param>
        /// <param name="detailedValueColName"></param>
        /// <param name="detailedFilter"></param>
        /// <param name="detailedSortCondition"></param>
        /// <param name="extraCols">A 2D array which provides the details about any extra cols not in
        /// the "drag n drop" list box to save</param>
        /// <returns></returns>
        public static bool ApplyDetailedCtlChanges(ListBox listDetailed,
                        DataTable dtDetailed,
                        string detailedDisplayColName,
                        string detailedValueColName,
                        string detailedFilter,
                        string detailedSortCondition,
                        string[,] extraCols
                    )
        {
            // Works in two passes over views limited by detailedFilter. The first pass adds a row
            // for each list item missing from the table and refreshes the display text of the ones
            // found. The second pass removes table rows whose value is no longer in the list. Rows
            // outside detailedFilter are never touched. With detailedFilter "UserID=7", an integer
            // MenuID column and items 12 and 15 against stored rows 12 and 20, row 15 is added,
            // row 12's text is refreshed and row 20 is removed. Always returns true.
            bool returnRes = false;

            string filterString = "";
            string dataValueStr = "";

            // Add any new rows which do not exist already in dtDetailed
            DataView dvDetailed = new DataView(dtDetailed,
                                            detailedFilter,
                                            detailedSortCondition,
                                            DataViewRowState.CurrentRows
                                        );

            foreach (ListItem item in listDetailed.Items)
            {
                // Reset for each item so the previous item's value clause is not carried along.
                filterString = detailedFilter;
                dataValueStr = item.Value;
                if (dtDetailed.Columns[detailedValueColName].DataType == System.Type.GetType("System.String"))
                {
                    // Quotes only System.String columns. For value "AB" with detailedFilter
                    // "UserID=7" this yields "UserID=7 and MenuID='AB'".
                    dataValueStr = "'" + dataValueStr + "'";
                }
                if (!string.IsNullOrEmpty(filterString))
                {
                    filterString += " and ";
                }
                filterString = filterString + detailedValueColName + "=" + dataValueStr;

                dvDetailed.RowFilter = filterString;
                // The same view is reused by changing its RowFilter; a count of zero means no
                // current row in the filtered set has this value.
                if (dvDetailed.Count == 0)
                {
                    //If the item does not exist already in the "Detailed" table then add it as it is
                    //a new addition
                    AddNewRow(dtDetailed, detailedDisplayColName, item.Text,
                              detailedValueColName, item.Value, extraCols);
                }
                else
                {
                    //Do a select and ensure the display column value is updated to the master value
                    DataRow[] rows = dtDetailed.Select(filterString);
                    // Only the first matching row gets the new text if the value is stored more
                    // than once.
                    if (rows.GetLength(0) > 0)
                    {
                        // An empty display column name skips the text update, for tables that
                        // store only the value.
                        if (detailedDisplayColName != "")
                        {
                            rows[0][detailedDisplayColName] = item.Text;
                        }
                    }
                }
            }

            ListItem list1Item = null;
            // Rebuilt so its RowFilter is detailedFilter again instead of the last item's clause,
            // and so rows added in the first pass are included; those rows are in the list and
            // stay.
            dvDetailed = new DataView(dtDetailed,
                                            detailedFilter,
                                            detailedSortCondition,
                                            DataViewRowState.CurrentRows
                                        );
            // Runs from the last index down because each removal takes a row out of the view, and
            // counting down keeps the indexes not yet visited valid.
            for (int i = dvDetailed.Count - 1; i >= 0; i--)
            {
                DataRowView drv = dvDetailed[i];
                dataValueStr = drv[detailedValueColName].ToString();
                // The match is on the column value's string form, so it must equal the list item's
                // Value exactly.
                list1Item = listDetailed.Items.FindByValue(dataValueStr);
                if (list1Item == null)
                {
                    filterString = detailedFilter;
                    // Quotes only System.String columns, as in the first pass.
                    if (dtDetailed.Columns[detailedValueColName].DataType == System.Type.GetType("System.String"))
                    {
                        dataValueStr = "'" + dataValueStr + "'";
                    }
                    if (!string.IsNullOrEmpty(filterString))
                    {
                        filterString += " and ";
                    }
                    filterString = filterString + detailedValueColName + "=" + dataValueStr;
                    DataRow[] rows = dtDetailed.Select(filterString);
                    if (rows.GetLength(0) > 0)
                    {
                        // remove the row from the dataset dtDetailed, if the item removed in 
                        // in the list
                        //Removing rows from the collection alters the collection indexes, hence
                        //"DataTable.Rows.Remove(DataRow dr)" is used instead of "DataTable.Rows.RemoveAt(Int32 j)"

                        dtDetailed.Rows.Remove(rows[0]);
                    }
                }
            }

            returnRes = true;
            return returnRes;
        }

        /// <summary>
        /// Builds one row from the list item's text and value plus the extra columns, then appends
        /// it in the Added state. Extra columns are written last, so an entry naming the display or
        /// value column overrides the list item's text or value. Rows.Add throws if the row breaks
        /// a table constraint such as a duplicate primary key. Always returns true;
        /// ApplyDetailedCtlChanges ignores the result.
        /// </summary>
        private static bool AddNewRow(DataTable dtDetailed,
                                    string detailedDisplayColName,
                                    string detailedDisplayColValue,
                                    string detailedValueColName,
                                    string detailedValueColValue,
                                    string[,] extraCols
                        )
        {
            bool returnRes = false;

            DataRow dr = dtDetailed.NewRow();

            // An empty display column name leaves that column at its default.
            if (detailedDisplayColName != "")
            {
                dr[detailedDisplayColName] = detailedDisplayColValue;
            }
            dr[detailedValueColName] = detailedValueColValue;

            if (extraCols != null)
            {
                int rowLBd = extraCols.GetLowerBound(0);
                int rowUBd = extraCols.GetUpperBound(0);

                string dbCol = "";
                string dbVal = "";
                for (int i = rowLBd; i <= rowUBd; i++)
                {
                    // Each name and value entry must be non-null, because ToString is called on
                    // it.
                    dbCol = extraCols[i, 0].ToString();
                    dbVal = extraCols[i, 1].ToString();

                    dr[dbCol] = dbVal;
                }
            }

            dtDetailed.Rows.Add(dr);

            returnRes = true;
            return returnRes;
        }

        /// <param name="leftControl"></param>
        /// <param name="rightControl"></param>
        /// <param name="valueFieldColName"></param>
        /// <param name="displayFieldColName"></param>
        /// <param name="filterCondition"></param>
        /// <param name="sortCondition"></param>
        /// <param name="dtParent"></param>
        /// <param name="dtChild"></param>
        public static void LoadDetailcontrol(System.Web.UI.Control leftControl, System.Web.UI.Control rightControl,
                                            string valueFieldColName, string displayFieldColName,
                                            string filterCondition, string sortCondition,
                                            DataTable dtParent, DataTable dtChild)
        {
            // Acts only when leftControl is a ListBox, matched by exact type name. rightControl is
            // then cast to ListBox as well and must be one. filterCondition narrows the left list
            // only, while both lists use sortCondition.
            switch (leftControl.GetType().ToString())
            {
                case "System.Web.UI.WebControls.ListBox":
                    {
                        ListBox objListLeft = null;
                        ListBox objListRight = null;
                        objListLeft = (ListBox)leftControl;
                        objListRight = (ListBox)rightControl;


                        // The right list is loaded first. LoadLeft does not read it, though,
                        // because it works from dtChild directly.
                        LoadRight(objListRight, dtChild, valueFieldColName, displayFieldColName, sortCondition);
                        LoadLeft(objListLeft, dtParent, dtChild, valueFieldColName, displayFieldColName, filterCondition, sortCondition);
                    }
                    break;
            }
        }
        /// <summary>
        /// Binds through dtChild.DefaultView, so the sort set here stays on the table's shared
        /// default view, and any RowFilter already on that view still applies.
        /// </summary>
        public static void LoadRight(ListBox objListRight, DataTable dtChild, string valueFieldColName, string displayFieldColName, string sortCondition)
        {
            DataView objDvRight = dtChild.DefaultView;
            objDvRight.Sort = sortCondition;
            objListRight.DataSource = objDvRight;
            objListRight.DataTextField = displayFieldColName;
            objListRight.DataValueField = valueFieldColName;
            objListRight.DataBind();
        }

        /// <summary>
        /// Removes from dtParent every row whose valueFieldColName value is already in dtChild, so
        /// the left list shows only entries that have not been chosen. The rows are deleted from
        /// the caller's table.
        /// </summary>
        public static void LoadLeft(ListBox objListLeft, DataTable dtParent,
            DataTable dtChild, string valueFieldColName, string displayFieldColName,
            string filterString, string sortCondition)
        {
            // A null dtChild skips the removal step, and the whole dtParent is bound subject to
            // filterString.
            if (dtChild != null)
            {
                // Select with no arguments returns all current rows as an array, so removing rows
                // from dtParent during the loop cannot disturb it.
                DataRow[] rowSelected = dtChild.Select();
                for (int i = 0; i < rowSelected.Length; i++)
                {
                    DataRow rowChild = rowSelected[i];
                    // The child value is inserted unquoted, so this form of filter suits numeric
                    // value columns. For value 9 the filter is "RegionID = 9".
                    DataRow[] row = dtParent.Select(valueFieldColName + " = " + rowChild[valueFieldColName].ToString());

                    if (row.GetUpperBound(0) >= 0)
                    {
                        dtParent.Rows.Remove(row[0]);
                    }
                }
            }

            // Both the filter and the sort are written to dtParent's shared DefaultView, replacing
            // whatever it had, and they stay there after this call.
            DataView objDvLeft = dtParent.DefaultView;
            objDvLeft.RowFilter = filterString;
            objDvLeft.Sort = sortCondition;

            objListLeft.DataSource = objDvLeft;
            objListLeft.DataTextField = displayFieldColName;
            objListLeft.DataValueField = valueFieldColName;
            objListLeft.DataBind();
        }



        /// <summary>
        /// Generics Function to  Transfer  Items from one list to Another
        /// </summary>
        public static void ListItemTransfer(ListBox ListSource, ListBox ListDestination,
                                            DataSet dsSource, DataSet dsTarget,
                                            string valueFieldColName, string displayFieldColName,
                                            string sortCondition,
                                            bool addRow2TargetList)
        {
            // Copies each selected source item's rows from the first table of dsSource into the
            // first table of dsTarget, removes them from the source table, and then removes the
            // selected items from the source list. The target table must have every column of the
            // source table, because values are copied by column name. A selected item whose value
            // matches no source row is still removed from the list.
            bool hasSelection = ListSource.SelectedIndex > -1;
            if (hasSelection)
            {
                for (int i = 0; i < ListSource.Items.Count; i++)
                {
                    if (ListSource.Items[i].Selected)
                    {
                        ListItem li = new ListItem();
                        li.Text = ListSource.Items[i].Text;
                        li.Value = ListSource.Items[i].Value;
                        
                        // The item value goes into the filter unquoted, so the value column is
                        // expected to be numeric.
                        DataRow[] rowsSource = dsSource.Tables[0].Select(valueFieldColName + " = " + li.Value);

                        // rowsSource is an array taken before the loop, so removing row1 from the
                        // table inside the loop does not break the iteration.
                        foreach (DataRow row1 in rowsSource)
                        {
                            DataRow[] rowsDestination = dsTarget.Tables[0].Select(valueFieldColName + " = " + li.Value);
                            // The target gets a copy only when it has no row with this value yet.
                            // If two source rows share value 5, the first is copied and the list
                            // item is added once; the second finds the copy, is not copied, and is
                            // only removed from the source.
                            if (rowsDestination.GetUpperBound(0) == -1)
                            {
                                DataRow rParent = dsTarget.Tables[0].NewRow();
                                foreach (DataColumn col in dsSource.Tables[0].Columns)
                                {
                                    rParent[col.ColumnName] = row1[col.ColumnName];
                                }

                                dsTarget.Tables[0].Rows.Add(rParent);
                                dsTarget.Tables[0].DefaultView.Sort = sortCondition;
                                if (addRow2TargetList)
                                {
                                    // The same ListItem object is what the second loop would find
                                    // in the source, but the removal there goes by index in
                                    // ListSource, so the destination keeps it.
                                    ListDestination.Items.Add(li);
                                }
                            }

                            // Runs whether or not a copy was made, so a row already present in the
                            // target is still dropped from the source.
                            dsSource.Tables[0].Rows.Remove(row1);
                            dsSource.Tables[0].DefaultView.Sort = sortCondition;
                        }
                    }
                }
                // Removal happens in a separate pass so the first loop's indexes are not shifted
                // while it is still copying rows; i-- offsets each RemoveAt.
                for (int i = 0; i < ListSource.Items.Count; i++)
                {
                    if (ListSource.Items[i].Selected)
                    {
                        ListSource.Items.RemoveAt(i--);
                    }
                }
            }
        }


        /// <summary>
        /// Copies the description from dtMaster into each target row that matches targetFilter,
        /// joined on the ID. If several master rows match, the last one wins; a target with no
        /// match keeps its old value. The ID is placed unquoted in the filter. The result is true
        /// once the rows are filled.
        /// </summary>
        public static bool GetPropertyDescFromPropertyIDs(DataTable dtTarget, string targetFilter,
                                            string targetPropertyIDColName, string targetPropertyDescColName,
                                            DataTable dtMaster,
                                            string sourcePropertyIDColName, string sourcePropertyDescColName)
        {
            // The result is always true, including when no target row passes targetFilter.
            bool returnRes = false;

            string filterString = "";
            DataRow[] rowsSource = null;

            DataView dvTarget = new DataView(dtTarget, targetFilter, "", DataViewRowState.CurrentRows);
            foreach (DataRowView drvTarget in dvTarget)
            {
                filterString = sourcePropertyIDColName + "="
                    + drvTarget[targetPropertyIDColName].ToString();

                rowsSource = dtMaster.Select(filterString);
                foreach (DataRow row1 in rowsSource)
                {
                    // Writing through the DataRowView goes straight into the underlying row of
                    // dtTarget. A DBNull description becomes an empty string through ToString.
                    drvTarget[targetPropertyDescColName] = row1[sourcePropertyDescColName].ToString();
                }
            }

            returnRes = true;
            return returnRes;
        }

        /// <summary>
        /// Follows the same steps as GetPropertyDescFromPropertyIDs. For a target row with ID 4 and
        /// master rows (4,"Roof") and (4,"Wall"), the filter "ID=4" finds both and the target ends
        /// up with "Wall". Always returns true.
        /// </summary>
        public static bool GetCSIPropertyDescFromPropertyIDs(DataTable dtTarget, string targetFilter,
                                            string targetPropertyIDColName, string targetPropertyDescColName,
                                            DataTable dtMaster,
                                            string sourcePropertyIDColName, string sourcePropertyDescColName)
        {
            bool returnRes = false;

            string filterString = "";
            DataRow[] rowsSource = null;

            DataView dvTarget = new DataView(dtTarget, targetFilter, "", DataViewRowState.CurrentRows);
            foreach (DataRowView drvTarget in dvTarget)
            {
                filterString = sourcePropertyIDColName + "="
                    + drvTarget[targetPropertyIDColName].ToString();

                rowsSource = dtMaster.Select(filterString);
                foreach (DataRow row1 in rowsSource)
                {
                    // Each matching master row overwrites the previous one, so the last one in
                    // Select order is what remains.
                    drvTarget[targetPropertyDescColName] = row1[sourcePropertyDescColName].ToString();
                }
            }

            returnRes = true;
            return returnRes;
        }

        /// <summary>
        /// Makes sure the checkbox column exists, then sets it to 1 on each master region whose
        /// value appears among the filtered selected rows. Regions that are not selected keep the
        /// column default. A null dtSelectedRegions leaves only the column added. The result is
        /// always true.
        /// </summary>
        public static bool DisplaySubscribedRegions(
                DataTable dtAllSubscribedRegions,
                DataTable dtSelectedRegions, 
                string strSelectedFilter,
                string strMasterValueColName,
                string strSelectedValueColName,
                string strCheckBoxColName, int nCheckBoxDefaultValue
            )
        {
            bool returnRes = false;

            // Runs before the null check, so the column is present even when nothing is selected.
            AddCheckBoxCol2DataSet(dtAllSubscribedRegions, strCheckBoxColName, nCheckBoxDefaultValue);

            if (dtSelectedRegions != null)
            {
                DataView dvSelectedRegions = new DataView(dtSelectedRegions, strSelectedFilter,
                                    "", DataViewRowState.CurrentRows);
                if (dvSelectedRegions.Count > 0)
                {
                    string selectedValue = "";
                    string filterOnMasterReg = "";
                    DataRow[] rows1 = null;
                    foreach (DataRowView drv in dvSelectedRegions)
                    {
                        selectedValue = "";
                        filterOnMasterReg = "";
                        selectedValue = drv[strSelectedValueColName].ToString();
                        // Unquoted, so the master value column is expected to be numeric. With
                        // master column RegionID and selected value 9 the filter is "RegionID=9".
                        filterOnMasterReg = strMasterValueColName + "=" + selectedValue;

                        rows1 = dtAllSubscribedRegions.Select(filterOnMasterReg);
                        if (rows1.GetLength(0) > 0)
                        {
                            // Only the first master row with that value is marked; any duplicates
                            // keep the default.
                            rows1[0][strCheckBoxColName] = 1;
                        }
                    }
                }
            }

            returnRes = true;
            return returnRes;
        }


        /// <summary>
        /// Adds a Boolean column with the given default, and rows already in the table take that
        /// default when the column is added. If a column with this name already exists it is kept
        /// as it is, even if its type or default differs, so repeated calls do nothing further.
        /// </summary>
        public static void AddCheckBoxCol2DataSet(DataTable dtDefaultRegions,
                                                    string strCheckBoxColName,
                                                    int nCheckBoxDefaultValue)
        {
            if (dtDefaultRegions.Columns[strCheckBoxColName] == null)
            {
                DataColumn colNew = new DataColumn(strCheckBoxColName, System.Type.GetType("System.Boolean"));
                colNew.DefaultValue = nCheckBoxDefaultValue;
                dtDefaultRegions.Columns.Add(colNew);
            }
        }

        /// <summary>
        /// Binds a CheckBoxList to an unfiltered, unsorted view of the table, using the given text
        /// and value columns. Items are cleared first so a reload replaces the old entries. Any
        /// exception is traced and then thrown again to the caller.
        /// </summary>
        public static void FillCSITradesInfo(DataTable dtCSITradeInfo, CheckBoxList chkBoxLstCSITrades, string DisplayCSI, string CSITradeID)
        {
           
            DataView dvCSITradeInfo = null;

            try
            {
                dvCSITradeInfo = new DataView(dtCSITradeInfo);
                chkBoxLstCSITrades.Items.Clear();
                chkBoxLstCSITrades.DataSource = dvCSITradeInfo;
                chkBoxLstCSITrades.DataTextField = DisplayCSI;
                chkBoxLstCSITrades.DataValueField = CSITradeID;
                chkBoxLstCSITrades.DataBind();
            }
            catch (Exception ex)
            {
                Cyvaro.FrameWork.LogManagement.LogManager.Trace
                    ("Exception ocours inside UIFrameWork.FillCSITradesInfo", ex);
                throw ex;
            }

        }

        #endregion


        #region Private Methods

        //Deletes all selected items in a check box list iteratively
        private void DeleteItems(ListItemCollection items, string strSortCol, DataTable dt)
        {
            // Items are taken from the list and their rows deleted together, one item at a time.
            // An exception is traced and thrown again, and the changes made up to that point stay.
            try
            {
                DataView dv = new DataView(dt);
                // FindRows searches on the sort key, so strSortCol must be the column that holds
                // the item values.
                dv.Sort = strSortCol;

                DataRowView[] drvCollection = null;

                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].Selected)
                    {
                        // Get the ID
                        string strID = items[i].Value;

                        // Remove from list
                        items.RemoveAt(i--);

                        //Find records in DataView
                        drvCollection = dv.FindRows(strID);

                        // Go through each one and delete
                        if (drvCollection.Length > 0)
                        {
                            foreach (DataRowView drv in drvCollection)
                            {
                                // DataRowView.Delete marks a row Deleted, while a row still in the
                                // Added state is taken out of the table at once.
                                drv.Delete();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Cyvaro.FrameWork.LogManagement.LogManager.Trace
                    ("Exception ocours inside profile-edit.DeleteItems", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Selects the item whose value equals strValue and returns true. A null or empty value,
        /// "-1", an empty list or a value not in the list all return false and leave the current
        /// selection as it was. The previous item is deselected first because a DropDownList cannot
        /// render with two items selected. For items All(-1), Open(1) and Closed(2), the value "2"
        /// selects Closed, while "-1" returns false and leaves the selection unchanged.
        /// </summary>
        public static bool SelectItemByValueInDropDownList(DropDownList ddlList, string strValue)
        {
            bool returnVal = false;

            if ((strValue != null) && (strValue != string.Empty))
            {
                returnVal = true;
            }

            if ((strValue == ALL_STATUS_CODE_VALUE) || (ddlList.Items.Count == 0))
            {
                returnVal = false;
            }

            if (returnVal)
            {
                ListItem item = ddlList.Items.FindByValue(strValue);
                if (item != null)
                {
                    if (ddlList.SelectedItem != null)
                    {
                        ddlList.SelectedItem.Selected = false;
                    }
                    item.Selected = true;
                    returnVal = true;
                }
                else
                {
                    returnVal = false;
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Works like SelectItemByValueInDropDownList but matches on item text. The text is
        /// compared with the value constant "-1", not with "All", so strValue "All" finds the "All"
        /// item that LoadParentControl inserted and selects it.
        /// </summary>
        public static bool SelectItemByTextInDropDownList(DropDownList ddlList, string strValue)
        {
            bool returnVal = false;

            if ((strValue != null) && (strValue != string.Empty))
            {
                returnVal = true;
            }

            if ((strValue == ALL_STATUS_CODE_VALUE) || (ddlList.Items.Count == 0))
            {
                returnVal = false;
            }

            if (returnVal)
            {
                ListItem item = ddlList.Items.FindByText(strValue);
                if (item != null)
                {
                    if (ddlList.SelectedItem != null)
                    {
                        ddlList.SelectedItem.Selected = false;
                    }
                    item.Selected = true;
                    returnVal = true;
                }
                else
                {
                    returnVal = false;
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Rounds the time of day up to the next whole hour whenever minutes are past zero, and
        /// ignores the date and the seconds. So 14:00:45 gives "14:00" and 14:01 gives "15:00". The
        /// text comes back through strTime, and the result is always true.
        /// </summary>
        public static bool SpiltDateNTime(DateTime dtDateTime, ref string strTime)
        {
            bool returnVal = false;
            int hour = dtDateTime.Hour;
            int minute = dtDateTime.Minute;
            if (minute > 0)
            {
                hour++;
            }
            // The "00" format pads the hour to two digits, so 7 becomes "07", and 23:30 wraps to
            // "00:00". The minutes are always written as ":00".
            strTime = (hour % 24).ToString("00") + ":00";
            returnVal = true;
            return returnVal;
        }
        #endregion
    }
}
