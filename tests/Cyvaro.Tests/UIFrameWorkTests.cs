/*
 * Checks the static UIFrameWork helpers that connect DataTables to WebForms list controls. They
 * fill lists (optionally with an "All" entry), select items by value or text, and move items
 * between master and detail lists. They also write the detail list or checked rows back to tables,
 * copy descriptions by ID, and format times. Table, Select and Values are small helpers that build
 * inputs and flatten list contents into comparable strings.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using CyvaRo.FrameWork.UIControls;
using Xunit;

namespace Cyvaro.Tests
{
    public class UIFrameWorkTests
    {
        /// <summary>
        /// Takes alternating id and text arguments, so the count must be even.
        /// </summary>
        private static DataTable Table(string idCol, string textCol, params object[] idTextPairs)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(idCol, typeof(int));
            dt.Columns.Add(textCol, typeof(string));
            for (int i = 0; i < idTextPairs.Length; i += 2)
                dt.Rows.Add(idTextPairs[i], idTextPairs[i + 1]);
            return dt;
        }

        /// <summary>
        /// FindByValue returns null for a value that is not in the list, so only values that exist
        /// may be passed.
        /// </summary>
        private static void Select(ListBox list, params string[] values)
        {
            foreach (string value in values)
                list.Items.FindByValue(value).Selected = true;
        }

        private static string Values(ListControl list)
        {
            string[] values = new string[list.Items.Count];
            for (int i = 0; i < values.Length; i++)
                values[i] = list.Items[i].Value;
            return string.Join(",", values);
        }

        [Fact]
        public void ListsBindWithAllEntryAndSelectByValueOrText()
        {
            DataTable states = Table("ID", "Name", 1, "Open", 2, "Closed", 3, "Held");
            DropDownList ddl = new DropDownList();
            // The filter "ID > 1" leaves Closed and Held, sorted by Name. An "All" item with value
            // -1 is placed in front of them.
            UIFrameWork.LoadParentControl(ddl, "ID", "Name", states, "ID > 1", "Name");
            Assert.Equal("-1,2,3", Values(ddl));
            Assert.Equal("All", ddl.Items[0].Text);
            // A drop-down selects its first item by default, and that item is All.
            Assert.True(UIFrameWork.IsSelectedItemAll(ddl));

            Assert.True(UIFrameWork.SelectItemByValueInDropDownList(ddl, "3"));
            Assert.Equal("Held", ddl.SelectedItem.Text);
            Assert.False(UIFrameWork.IsSelectedItemAll(ddl));
            Assert.True(UIFrameWork.SelectItemByTextInDropDownList(ddl, "Closed"));
            Assert.Equal("2", ddl.SelectedValue);
            // The All item cannot be chosen through these helpers, even though its value exists.
            // The selection stays at 2, as checked below.
            Assert.False(UIFrameWork.SelectItemByValueInDropDownList(ddl, "-1"));
            Assert.False(UIFrameWork.SelectItemByTextInDropDownList(ddl, ""));
            Assert.False(UIFrameWork.SelectItemByValueInDropDownList(ddl, "99") || UIFrameWork.SelectItemByTextInDropDownList(ddl, "Steel"));
            Assert.Equal("2", ddl.SelectedValue);

            ListBox list = new ListBox();
            UIFrameWork.LoadParentControl(list, "ID", "Name", states, "", "ID DESC");
            // The empty filter keeps all rows, and "ID DESC" reverses them; All still comes first.
            Assert.Equal("-1,3,2,1", Values(list));
            // A ListBox starts with nothing selected, so it does not count as having All selected.
            Assert.False(UIFrameWork.IsSelectedItemAll(list));

            CheckBoxList trades = new CheckBoxList();
            // The text column comes before the value column here, and no All item is added.
            UIFrameWork.FillCSITradesInfo(states, trades, "Name", "ID");
            Assert.Equal("1,2,3", Values(trades));
            // A text column the table does not have makes data binding throw HttpException.
            Assert.Throws<System.Web.HttpException>(() => UIFrameWork.FillCSITradesInfo(states, trades, "Missing", "ID"));
        }

        [Fact]
        public void MasterAndDetailListsShowMoveAndApplyItems()
        {
            DataTable master = Table("ID", "Name", 1, "North", 2, "South", 3, "East", 4, "West");
            DataTable detail = Table("ID", "Name", 2, "South (old)");
            detail.Columns.Add("UserID", typeof(string));
            detail.Rows[0]["UserID"] = "u1";
            detail.AcceptChanges();
            ListBox left = new ListBox();
            ListBox right = new ListBox();

            // Master rows whose ID appears in the detail table go to the right list only. They are
            // also removed from the master DataTable itself, leaving 3 rows.
            Assert.True(UIFrameWork.DisplayMasterNDetailedCtrls(left, right, master, detail, "Name", "Name",
                "ID", "ID", "", "", "ID", "ID"));
            Assert.Equal("1,3,4", Values(left));
            Assert.Equal("2", Values(right));
            Assert.Equal(3, master.Rows.Count);

            Select(left, "3", "4");
            // The selected items leave the left list and are appended to the right list in their
            // current order.
            UIFrameWork.AddSelectedItems2DetailedCtrl(left, right);
            Assert.Equal("1", Values(left));
            Assert.Equal("2,3,4", Values(right));

            // Renaming item 2 lets the apply step show that it updates the Name of an existing
            // detail row.
            right.Items.FindByValue("2").Text = "South";
            Select(right, "3");
            // Only the selected items are dropped from the detail list.
            UIFrameWork.RemoveSelectedItemsFromDetailedCtrl(right);
            Assert.Equal("2,4", Values(right));

            // Row 2 is updated to Name "South", and row 4 is added with UserID taken from the
            // name/value pairs. Item 3 was removed before applying, so 2 rows remain.
            Assert.True(UIFrameWork.ApplyDetailedCtlChanges(right, detail, "Name", "ID", "", "ID", new string[,] { { "UserID", "u1" } }));
            Assert.Equal(2, detail.Rows.Count);
            Assert.Equal("South", detail.Select("ID = 2")[0]["Name"]);
            Assert.Equal("u1", detail.Select("ID = 4")[0]["UserID"]);

            right.Items.Clear();
            // An empty list leaves no current rows in the detail table; Select() skips rows marked
            // as deleted.
            UIFrameWork.ApplyDetailedCtlChanges(right, detail, "Name", "ID", "", "ID", null);
            Assert.Empty(detail.Select());
        }

        [Fact]
        public void ListItemTransferMovesSelectedRowsBetweenDataSets()
        {
            DataSet source = new DataSet();
            source.Tables.Add(Table("ID", "Name", 1, "North", 2, "South", 3, "East"));
            DataSet target = new DataSet();
            target.Tables.Add(Table("ID", "Name", 3, "East"));
            ListBox from = new ListBox();
            ListBox to = new ListBox();
            UIFrameWork.DisplayDetailedCtrl(from, source.Tables[0], "Name", "ID", "", "ID");

            // With nothing selected, a transfer changes neither list nor either DataSet.
            UIFrameWork.ListItemTransfer(from, to, source, target, "ID", "Name", "ID", true);
            Assert.Equal("1,2,3", Values(from));

            Select(from, "2", "3");
            // Both selected rows leave the source, but ID 3 already exists in the target, so only
            // ID 2 is added there and shown in the right list.
            UIFrameWork.ListItemTransfer(from, to, source, target, "ID", "Name", "ID", true);
            Assert.Equal("1", Values(from));
            Assert.Equal(1, source.Tables[0].Rows.Count);
            Assert.Equal(2, target.Tables[0].Rows.Count);
            Assert.Equal("South", target.Tables[0].Select("ID = 2")[0]["Name"]);
            Assert.Equal("2", Values(to));
        }

        [Fact]
        public void LoadDetailControlLeavesChosenTradesOutOfTheLeftList()
        {
            DataTable all = Table("SITEID", "Trade", 1, "Electrical", 2, "Plumbing", 3, "Roofing");
            DataTable chosen = Table("SITEID", "Trade", 2, "Plumbing");
            ListBox left = new ListBox();
            ListBox right = new ListBox();
            // Trade 2 is already chosen and stays out of the left list; the rest are sorted by
            // Trade descending, Roofing before Electrical.
            UIFrameWork.LoadDetailcontrol(left, right, "SITEID", "Trade", "", "Trade DESC", all, chosen);
            Assert.Equal("3,1", Values(left));
            Assert.Equal("2", Values(right));
        }

        [Fact]
        public void RegionCheckBoxesAreShownAndSelectedOnesSaved()
        {
            DataTable regions = Table("RegionID", "Region", 10, "North", 20, "South", 30, "East");
            DataTable subscribed = Table("RegionID", "Region", 20, "South", 30, "East");
            // Region 20 is both subscribed and inside the filter, so only it is checked. Region 30
            // is subscribed but filtered out, so it stays unchecked.
            Assert.True(UIFrameWork.DisplaySubscribedRegions(regions, subscribed, "RegionID < 30", "RegionID", "RegionID", "Checked", 0));
            Assert.Equal(new object[] { false, true, false },
                new object[] { regions.Rows[0]["Checked"], regions.Rows[1]["Checked"], regions.Rows[2]["Checked"] });

            // Calling it when the Checked column already exists leaves region 20's checked value
            // in place.
            UIFrameWork.AddCheckBoxCol2DataSet(regions, "Checked", 1);
            Assert.Equal(true, regions.Rows[1]["Checked"]);

            DataTable saved = new DataTable();
            saved.Columns.Add("UserID", typeof(string));
            saved.Columns.Add("Region", typeof(int));
            // Only checked rows are saved: RegionID goes into the Region column, and each pair
            // sets a column such as UserID.
            Assert.True(UIFrameWork.SaveSelectedRegions(regions, saved, "Checked", new string[,] { { "UserID", "u7" } }, "RegionID", "Region"));
            Assert.Equal(1, saved.Rows.Count);
            Assert.Equal(20, saved.Rows[0]["Region"]);
            Assert.Equal("u7", saved.Rows[0]["UserID"]);

            regions.Rows[1]["Checked"] = false;
            // With no row checked, the save returns false.
            Assert.False(UIFrameWork.SaveSelectedRegions(regions, saved, "Checked", null, "RegionID", "Region"));
        }

        [Fact]
        public void DescriptionsAreFilledFromTheMasterById()
        {
            DataTable master = Table("PropID", "Desc", 1, "Office", 2, "Retail");
            DataTable target = Table("ID", "Label", 2, "", 1, "", 3, "keep");
            // Only rows matching "ID < 3" get a description looked up by PropID. Row 3 keeps its
            // "keep" label.
            bool filled = UIFrameWork.GetPropertyDescFromPropertyIDs(target, "ID < 3", "ID", "Label", master, "PropID", "Desc");
            Assert.Equal(new object[] { "Retail", "Office", "keep" },
                new object[] { target.Rows[0]["Label"], target.Rows[1]["Label"], target.Rows[2]["Label"] });

            DataTable csi = Table("ID", "Label", 1, "");
            // An empty filter covers every row of the table.
            Assert.True(filled && UIFrameWork.GetCSIPropertyDescFromPropertyIDs(csi, "", "ID", "Label", master, "PropID", "Desc"));
            Assert.Equal("Office", csi.Rows[0]["Label"]);
        }

        [Fact]
        public void SplitDateAndTimeRoundsUpToTheNextHour()
        {
            string time = null;
            // Seconds are ignored, so 07:00:59 stays 07:00.
            Assert.True(UIFrameWork.SpiltDateNTime(new DateTime(2024, 5, 1, 7, 0, 59), ref time));
            Assert.Equal("07:00", time);
            // Any minute past the hour rounds up: 07:01 becomes 08:00.
            UIFrameWork.SpiltDateNTime(new DateTime(2024, 5, 1, 7, 1, 0), ref time);
            Assert.Equal("08:00", time);
        }
    }
}
