/*
 * Shows a random selection of items from a configured SharePoint list view as a grid.
 * CreateChildControls reads its settings from WebPartControl, checks the list, view, item count
 * and cache minutes, then gets a table either directly from RandomTable or through
 * GetRandomizedListAsTableFromCache, which keeps it in the ASP.NET runtime cache. RandomTable uses
 * Shuffle to pick distinct row indices and copies those rows into a new table whose columns are
 * named by field titles. While the grid binds, gridView_RowDataBound rewrites configured cells as
 * links or images, using GetCellByName to find them. Any failure ends as a localized message in
 * lblError.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections.ObjectModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Caching;
using ZALNEVIO.Labs.SharePoint.Extensions;
using ZALNEVIO.Labs.SharePoint.Extensions.Helper;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Text.RegularExpressions;
using ZALNEVIO.Labs.SharePoint.Logger;


namespace ZALNEVIO.Labs.ProjectRepository.WebParts.ListRandomWebPart.ListRandomWebPart
{
    public class ListRandomWebPartUserControl : UserControl
    {
        /// <summary>
        /// Prefix of every cache key built in CreateChildControls, keeping this control's entries
        /// apart from other users of the shared runtime cache.
        /// </summary>
        private static string key = @"71C403F8-F458-42AA-8B6C-3193A7883BFC";
        private static SPLogger logger = new SPLogger();
        /// <summary>
        /// Source of every setting read here; it is dereferenced without a null check, so it must
        /// be assigned before CreateChildControls runs.
        /// </summary>
        public ListRandomWebPart WebPartControl { get; set; }
        public const string RESOURCES_FILE = "ZALNEVIO.Labs.ProjectRepository.WebParts.ListRandomWebPart";
        private SPGridView gridView;
        protected Label lblError;
        protected Label lblRandomList;
        
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
              
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            gridView = new SPGridView();
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            try
            {
                if (CheckList())
                {
                    SPWeb web = SPContext.Current.Web;
                    // CheckList has already confirmed that this lookup finds a list.
                    SPList list = web.GetListByInternalName(WebPartControl.ListName);
                    SPView view = null;
                    if (string.IsNullOrEmpty(WebPartControl.ViewName))
                    {
                        view = list.DefaultView;

                    }
                    else
                    {
                        // Matching ignores case and the loop does not stop at a hit, so if several
                        // views match, the last one wins; if none match, view stays null and
                        // ERROR4 is shown.
                        foreach (SPView currentview in list.Views)
                        {

                            if (currentview.Title.ToLowerInvariant() == WebPartControl.ViewName.ToLowerInvariant())
                                view = currentview;
                        }
                    }
                    int shownItems = WebPartControl.NumberOfShownItems;
                    int minutes = WebPartControl.NumberOfCacheMinutes;                                
                    // The item count must be at least 1, while the cache minutes may be 0, which
                    // means no caching.
                    if ((shownItems > 0) && (minutes >= 0))
                    {
                        if (view == null)
                            lblError.Text = SPUtilityHelper.GetLocalizedString("ERROR4", RESOURCES_FILE);
                        else
                        {
                            DataTable randomList;
                            if (minutes == 0)
                                randomList = RandomTable(list, view, shownItems);
                            else
                                randomList = GetRandomizedListAsTableFromCache(key + list.ID + view.ID + shownItems + web.CurrentUser.LoginName, list, view, shownItems, minutes);                                       
                            // Columns are declared by hand from the table, so headers and data
                            // fields are the display titles set by RandomTable.
                            gridView.AutoGenerateColumns = false;
                            foreach (DataColumn column in randomList.Columns)
                            {
                                BoundField field = new BoundField();
                                field.HeaderText = column.ColumnName;
                                field.DataField = column.ColumnName;
                                gridView.Columns.Add(field);
                            }
                            gridView.DataSource = randomList;
                            this.Controls.Add(gridView);
                            // Binding raises RowDataBound once per row, which is where link and
                            // picture cells are rewritten.
                            gridView.DataBind();


                        }
                    }
                    else
                    {
                        if (shownItems <= 0)
                            lblError.Text = SPUtilityHelper.GetLocalizedString("ITEM_COUNT_TOOL_TIP", RESOURCES_FILE);
                        // If both values are invalid, this message replaces the item-count
                        // message.
                        if (minutes < 0)
                            lblError.Text = SPUtilityHelper.GetLocalizedString("MINUTES_COUNT_TOOL_TIP", RESOURCES_FILE);
                    }
                }
                else
                    lblError.Text = SPUtilityHelper.GetLocalizedString("ERROR3", RESOURCES_FILE);
            }

            catch (Exception ex)
            {
                // Any exception, including those from SharePoint calls, is reduced to a localized
                // prefix plus the exception message.
                lblError.Text = SPUtilityHelper.GetLocalizedString("ERROR", RESOURCES_FILE) + ": " + ex.Message;

            }

        }



        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The setting is a comma-separated list of column titles; a null setting yields no
                // names, and blank entries are skipped.
                string iFrameColumnName = WebPartControl.iFrameColumnName ?? string.Empty;
                string[] aiFrameColumnNames = iFrameColumnName.Split(char.Parse(","));
                foreach (string name in aiFrameColumnNames)
                {
                    string currentColumnName = name.Trim();
                    if (!string.IsNullOrEmpty(currentColumnName))
                    {
                        DataControlFieldCell cell = GetCellByName(e.Row, currentColumnName);
                        
                        if (cell != null)
                        {                            
                            string cellText = cell.Text;                           
                            if (!string.IsNullOrEmpty(cellText) && cellText.Contains(";#"))
                            {                                
                                // A value such as "a;#u;#Home" splits into "a", "u" and "Home",
                                // giving a link to u with the text Home; without a third part, the
                                // link text is u.
                                string[] cellValues = Regex.Split(cellText, ";#");                                
                                // only http(s) or relative addresses become links
                                if (!Regex.IsMatch(cellValues[1], "^(https?:|[^:/?#]*([/?#]|$))", RegexOptions.IgnoreCase))
                                    continue;
                                if (cellValues.Length > 2 && !string.IsNullOrEmpty(cellValues[2]))
                                    cell.Text = "<a href='" + cellValues[1] + "'>" + cellValues[2] + "</a>";
                                else
                                    cell.Text = "<a href='" + cellValues[1] + "'>" + cellValues[1] + "</a>";
                            }
                        }
                    }
                }
                string pictureColumnName = WebPartControl.PictureColumnName;
                if (!string.IsNullOrEmpty(pictureColumnName))
                {
                    DataControlFieldCell cell = GetCellByName(e.Row, pictureColumnName);
                    if (cell != null)
                    {
                        string cellText = cell.Text;
                        // The text is split at commas; when its first part is not empty, the
                        // second part becomes the source of a 62 by 62 pixel image.
                        if (!string.IsNullOrEmpty(cellText) && cellText.Contains(","))
                        {
                            string[] cellValues = Regex.Split(cellText, ",");
                            if (!string.IsNullOrEmpty(cellValues[0]))
                                cell.Text = "<img src='" + cellValues[1] + "' width='62px' height='62px' />";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares the string form of each cell's containing field with the name and returns the
        /// first match, or null when no cell matches.
        /// </summary>
        public static DataControlFieldCell GetCellByName(GridViewRow Row, string CellName)
        {
            foreach (DataControlFieldCell cell in Row.Cells)
            {
                if (cell.ContainingField.ToString() == CellName)
                    return cell;
            }
            return null;
        }

        /// <summary>
        /// Builds the result in two passes: first the columns, then one row per chosen index. With
        /// 10 items and shownItems 3, Shuffle might return 7, 2, 5, and rows 7, 2 and 5 of the
        /// view's table are copied in that order.
        /// </summary>
        private static DataTable RandomTable(SPList list, SPView view, int shownItems)
        {
            SPListItemCollection items = list.GetItems(view);
            Collection<int> randomItems = Shuffle(items.Count, shownItems);
            DataTable itemsTable = items.GetDataTable();
            DataTable newDataTable = new DataTable();
            //we solve the column names
            List<string> columnNames = new List<string>();
            foreach (DataColumn column in itemsTable.Columns)
            {
                string columnName = GetFieldTitleByInternalName(list, column.ColumnName);
                // Several internal names can share one display title; only the first column with
                // that title is kept, so titles stay unique column names.
                if (!columnNames.Contains(columnName))
                {
                    columnNames.Add(columnName);
                    newDataTable.Columns.Add(columnName, column.DataType);
                }
            }
            for (int i = 0; i < randomItems.Count; i++)
            {
                DataRow newRow = newDataTable.NewRow();
                // The list is reset for every row so that the same first-wins choice is made as
                // when the columns were created.
                columnNames = new List<string>();
                foreach (DataColumn column in itemsTable.Columns)
                {
                    string columnName = GetFieldTitleByInternalName(list, column.ColumnName);
                    if (!columnNames.Contains(columnName))
                    {
                        columnNames.Add(columnName);
                        newRow[columnName] = itemsTable.Rows[randomItems[i]][column.ColumnName];
                    }
                }
                newDataTable.Rows.Add(newRow);
            }
            // Marks the copied rows as unchanged, so the table holds no pending edits when it is
            // cached or bound.
            newDataTable.AcceptChanges();

            return newDataTable;
        }

        /// <summary>
        /// Returns the field's title, or the internal name when no field is found or its title is
        /// empty; the result is an empty string when the list is null or the name is empty.
        /// </summary>
        private static string GetFieldTitleByInternalName(SPList list, string internalName)
        {
            string returnString = string.Empty;
            if (list != null && !string.IsNullOrEmpty(internalName))
            {
                SPField field = list.Fields.GetFieldByInternalName(internalName);
                if (field != null)
                    returnString = field.Title;
                if (string.IsNullOrEmpty(returnString))
                    returnString = internalName;
            }
            return returnString;
        }


        private bool CheckList()
        {
            bool returnValue = true;
            // Returns false for a blank list name or a name that finds no list in the current web.
            if (string.IsNullOrWhiteSpace(WebPartControl.ListName) || SPContext.Current.Web.GetListByInternalName(WebPartControl.ListName) == null)
            {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Picks distinct indices below itemCount by drawing again whenever a draw repeats.
        /// Clamping maxItemCount keeps the loop finite: itemCount 3 with maxItemCount 5 returns all
        /// of 0, 1 and 2 in random order, and itemCount 0 returns an empty collection.
        /// </summary>
        public static Collection<int> Shuffle(int itemCount, int maxItemCount)
        {
            if (itemCount < 0)
                throw new ArgumentException("Value must be greater than or equal to 0", "itemCount");
            if (maxItemCount < 0)
                throw new ArgumentException("Value must be greater than or equal to 0", "maxItemCount");
            Collection<int> returnValue = new Collection<int>();
            if (maxItemCount > itemCount)
                maxItemCount = itemCount;
            Random random = new Random();
            while (returnValue.Count < maxItemCount)
            {
                int randomNumber = random.Next(itemCount);
                if (!returnValue.Contains(randomNumber))
                    returnValue.Add(randomNumber);
            }
            return returnValue;
        }

        public static DataTable GetRandomizedListAsTableFromCache(string key, SPList list, SPView view, int shownItems, int minutes)
        {
            System.Web.Caching.Cache webCache = HttpRuntime.Cache;
            // A cached table is the same instance for every request with this key.
            DataTable returnTable = (DataTable)webCache.Get(key);


            if (returnTable == null)
            {
                returnTable = RandomTable(list, view, shownItems);
                // The expiry is absolute, counted from when the table was built, with no sliding
                // renewal, so a new random selection appears only after it lapses.
                DateTime expirationDate = DateTime.UtcNow.Add(TimeSpan.FromMinutes(minutes));
                if (returnTable != null)
                    webCache.Insert(key, returnTable, null, expirationDate, Cache.NoSlidingExpiration);

            }

            return returnTable;
        }

    }

}
