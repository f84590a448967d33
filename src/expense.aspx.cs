/*
 * Renders an editable expense grid of shops by expense items for the month and year picked in the
 * dropdowns. Each request with a staff session opens the MySQL connection held in conn, which
 * every query method here shares, and then rebuilds the grid. On first load it fills the shop,
 * category and date dropdowns, restoring earlier choices when the query string carries
 * act=refresh. The grid is built from GetShop, GetExpenseData and, per cell, GetExpenseAmount.
 * Page_Unload closes the connection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using System.Text;
using System.Globalization;
using MySql.Data.MySqlClient;

using POSMySQL.POSControl;


public partial class ExpanseManage : System.Web.UI.Page
{
    private StringBuilder sqlInsert;
    private CultureInfo culture;
    private CDBUtil dbUtil = new CDBUtil();
    private MySqlConnection conn = new MySqlConnection();
    private FormatClass formatClass = new FormatClass();
    private UtilityFunction posUtil = new UtilityFunction();
    /// <summary>
    /// Invariant culture keeps the year strings as plain Gregorian digits whatever the thread
    /// culture is.
    /// </summary>
    private IFormatProvider dateProvider = CultureInfo.InvariantCulture;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Without a StaffID in session, no connection is opened and the user is sent to the login
        // page.
        if (this.Session["StaffID"] != null)
        {
            try
            {
                conn = dbUtil.EstablishConnection();
                // formatClass is passed by ref and then supplies the CurrencyFormat string used
                // for the amount boxes.
                posUtil.FormatParam(ref formatClass, Convert.ToInt32(Session["LangID"]), conn);
                culture = new CultureInfo("en-US");

            }
            catch { }

            // Binding runs only on the first request; on postbacks the dropdowns keep their posted
            // selections, and rebinding would reset them to All.
            if (!IsPostBack)
            {
                BindShop();
                BindExpenseCat();
                CreateDateDropdownList();

                if (Request.Params.Get("act") != null)
                {
                    if (Request.Params.Get("act") == "refresh")
                    {
                        // The query string values must match an existing item value in each list
                        // for the selection to apply.
                        ddlShop.SelectedValue = Request.Params.Get("shopId");
                        ddlExpenseCat.SelectedValue = Request.Params.Get("expCatId");
                        ddlMonth.SelectedValue = Request.Params.Get("expMonth");
                        ddlYear.SelectedValue = Request.Params.Get("expYear");
                    }
                }
            }
            // Runs on every request, postbacks included; the change handlers fire after Page_Load
            // and rebuild the table with the new selection.
            GenExpenseHtmlTable();
            
            
        }
        else Response.Redirect("../Login.aspx");
    }
    
    protected void ddlShop_OnChange(Object sender, EventArgs e)
    {
        // Rebinding categories resets the category choice to All ("0"), so after a shop change the
        // grid shows every category.
        BindExpenseCat();
        GenExpenseHtmlTable();
    }

    protected void ddlExpenseCat_Onchange(Object sender, EventArgs e)
    {
        BindExpenseData();
        GenExpenseHtmlTable();
    }
    
    protected void ddlExpenseData_Onchange(Object sender, EventArgs e)
    {
        
    }

    /// <summary>
    /// Builds the whole table as a string of markup and injects it into expenseTable, so the grid
    /// is not a server control and its values reach the server only through form posts.
    /// </summary>
    protected void GenExpenseHtmlTable()
    {
        decimal amt = 0;
        StringBuilder sb = new StringBuilder();
        DataTable dt, dtCat, shopTable;
        shopTable = GetShop();
        dt = GetExpenseData();

        sb.Append("<table width=\"100%\" id=\"tbExpense\" class=\"blue\">");



        // With All categories, two header rows are built: each category heading spans as many
        // columns as it has live items. For example, category A with 2 items and B with 3 gives A
        // colspan 2 and B colspan 3, then five item names in the second row.
        if (ddlExpenseCat.SelectedValue == "0")
        {
            sb.Append("<tr>");
            // rowspan 2 makes the Shop heading cover both header rows.
            sb.Append("<th style=\"width:10%;\" rowspan=\"2\" class=\"smallTdHeader\">Shop</th>");
            dtCat = GetExpenseCat();
            for (int i = 0; i < dtCat.Rows.Count; i++)
            {
                int colspan = CountExpenseData(Convert.ToInt32(dtCat.Rows[i]["ExpenseCategoryID"]));
                sb.Append("<th colspan=\"" + colspan + "\" class=\"smallTdHeader\">" + HttpUtility.HtmlEncode(dtCat.Rows[i]["ExpenseCategoryName"].ToString()) + "</th>");

            }
            sb.Append("</tr>");

            sb.Append("<tr>");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                sb.AppendLine("<th class=\"smallTdHeader\">" + HttpUtility.HtmlEncode(dt.Rows[i]["ExpenseName"].ToString()) + " </th>");
            }
            sb.Append("</tr>");


        }
        else
        {
            sb.Append("<tr>");
            sb.Append("<th class=\"smallTdHeader\" style=\"width:10%;\">Shop</th>");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                sb.AppendLine("<th class=\"smallTdHeader\">" + HttpUtility.HtmlEncode(dt.Rows[i]["ExpenseName"].ToString()) + " </th>");
            }
            sb.Append("</tr>");
        }

        sb.Append("<tbody>");
        // One row per shop and one cell per expense item; each cell carries the shop and item ids
        // in hidden inputs beside the amount box.
        for(int i=0;i<shopTable.Rows.Count;i++)
        {
            sb.Append("<tr class=\"data\" id=\"shop_"+i+"\">");
            sb.Append("<td class=\"smalltext\">" + HttpUtility.HtmlEncode(shopTable.Rows[i]["ProductLevelName"].ToString()) + "</td>");
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                // This issues one query per cell, so 10 shops and 5 items cost 50 round trips.
                amt = GetExpenseAmount(shopTable.Rows[i]["ProductLevelID"].ToString(), dt.Rows[j]["ExpenseDataID"].ToString());
                sb.Append("<td style=\"text-align:center;\">");
                sb.Append("<input type=\"hidden\" name=\"shopId\" id=\"txtShopId_" + j + "\" value=\"" + shopTable.Rows[i]["ProductLevelID"] + "\"/>");
                sb.Append("<input type=\"hidden\" name=\"expenseDataId\" id=\"txtExpenseId_" + j + "\" value=\"" + dt.Rows[j]["ExpenseDataID"] + "\"/>");
                // A cell with no stored record shows 0 in the currency format.
                sb.Append("<input type=\"text\" class=\"text\" id=\"txtAmount_" + j + "\" value=\"" + amt.ToString(formatClass.CurrencyFormat) + "\" style=\"width:90%; text-align:right;\" /></td>");
            }
            sb.Append("</tr>");
        }
        sb.Append("</tbody>");

        sb.Append("</table>");

        expenseTable.InnerHtml = sb.ToString();
    }

    protected void BindShop()
    {
        BackOfficeClass.Configuration.CCategory categoryObj = new BackOfficeClass.Configuration.CCategory();
        // Same access call GetShop makes for the All Shop choice, so the list and the grid's shop
        // rows come from one source.
        DataTable dt = categoryObj.GetProductLevelAccess(-999, Convert.ToInt32(this.Session["StaffRole"]), conn);
        ddlShop.DataSource = dt;
        ddlShop.DataTextField = "ProductLevelName";
        ddlShop.DataValueField = "ProductLevelID";
        ddlShop.DataBind();
        

        // The value "0" is the All marker that GetShop tests for.
        ListItem item = new ListItem("-- All Shop --", "0");
        this.ddlShop.Items.Insert(0, item);
        ddlShop.SelectedValue = "0";
    }

    protected void BindExpenseCat()
    {
        string sqlExpCat = "SELECT * FROM expensecategory WHERE Deleted=0 ORDER BY Ordering";
        DataTable dtExpCat = dbUtil.List(sqlExpCat, conn);
        ddlExpenseCat.DataSource = dtExpCat;
        ddlExpenseCat.DataValueField = "ExpenseCategoryID";
        ddlExpenseCat.DataTextField = "ExpenseCategoryName";
        ddlExpenseCat.DataBind();
        
        ListItem item = new ListItem("-- All --", "0");
        this.ddlExpenseCat.Items.Insert(0, item);
        ddlExpenseCat.SelectedValue = "0";
    }

    protected void AddExpenseShopData(decimal expenseAmount, int expenseMonth, int expenseYear)
    {
        
    }


    protected DataTable GetExpenseCat()
    {
        DataTable dt;
        string sql=" SELECT * FROM expensecategory WHERE Deleted=0 ORDER BY Ordering";
        dt = dbUtil.List(sql, conn);
        return dt;
    }

    /// <summary>
    /// Returns the number of non-deleted items in the category, or 0 when the reader yields no row
    /// or a null count.
    /// </summary>
    protected int CountExpenseData(int expenseCateId)
    {
        int rs = 0;
        string sql = "SELECT COUNT(ExpenseDataID) AS Count FROM expensedata WHERE ExpenseCategoryID=" + expenseCateId + " AND Deleted=0";
        MySqlCommand cmd = new MySqlCommand(sql, conn);
        using (MySqlDataReader dr = cmd.ExecuteReader())
        {
            if (dr.Read() && dr["Count"] != DBNull.Value)
                rs = Convert.ToInt32(dr["Count"]);
        }
        return rs;
    }

    /// <summary>
    /// Matches on shop, item and the month and year read from ddlMonth and ddlYear, so
    /// CreateDateDropdownList must have filled those lists first. Only the first matching
    /// non-deleted row is read; with none, the result stays 0.
    /// </summary>
    protected decimal GetExpenseAmount(string shopId, string expenseDataId)
    {
        decimal rs = new decimal();
        string sql;
        MySqlCommand cmd;
        MySqlDataReader dr;

        sql = "SELECT * FROM expenseshopdata WHERE ShopID=@ShopID \n" +
              "  AND ExpenseDataID=@ExpenseDataID AND ExpenseMonth=@ExpenseMonth \n" +
              "  AND ExpenseYear=@ExpenseYear AND Deleted=0";
        cmd = new MySqlCommand(sql, conn);
        cmd.Parameters.AddWithValue("@ShopID", shopId);
        cmd.Parameters.AddWithValue("@ExpenseDataID", expenseDataId);
        cmd.Parameters.AddWithValue("@ExpenseMonth", ddlMonth.SelectedValue);
        cmd.Parameters.AddWithValue("@ExpenseYear", ddlYear.SelectedValue);
        dr = cmd.ExecuteReader();
        try
        {
            if (dr.Read())
            {
                
                rs = Convert.ToDecimal(dr["ExpenseAmount"]);
            }
 
        }
        finally { if (dr != null) dr.Dispose(); }
        return rs;
    }

    protected DataTable GetExpenseData()
    {
        DataTable dt;
        string sql=" SELECT * FROM expensedata WHERE Deleted=0 ";
        // "0" means All, so no category filter is added.
        if (ddlExpenseCat.SelectedValue != "0")
        {
            // int.Parse keeps only a numeric id in the SQL; a non-numeric value throws
            // FormatException.
            sql+=" AND ExpenseCategoryID=" + int.Parse(ddlExpenseCat.SelectedValue);
        }
        dt = dbUtil.List(sql, conn);
        return dt;
    }

    protected DataTable GetShop()
    {
        DataTable dt=new DataTable();
        string sql;
        int allShops = -999;

        // A chosen shop must also be flagged as a shop, not deleted and shown in reports;
        // otherwise the table comes back empty and the grid has header rows only.
        if (ddlShop.SelectedValue != "0")
        {
            sql = " SELECT * FROM ProductLevel WHERE IsShop=1 AND Deleted=0 AND ShowInReport=1 ";
            sql += " AND ProductLevelID=" + int.Parse(ddlShop.SelectedValue);
            dt =dbUtil.List(sql, conn);
        }
        else {
            BackOfficeClass.Configuration.CCategory clsCategory = new BackOfficeClass.Configuration.CCategory();
            dt = clsCategory.GetProductLevelAccess(allShops, Convert.ToInt32(this.Session["StaffRole"]), conn);
        
        }
        return dt;
    }

    protected void BindExpenseData()
    {
        string sql = "SELECT * FROM expensedata WHERE ExpenseCategoryID="+int.Parse(ddlExpenseCat.SelectedValue)+" \n"+
                     "  ORDER BY Ordering";
        DataTable dt = dbUtil.List(sql, conn);
    }

    public void CreateDateDropdownList()
    {
        // Days run 1 to 31 for every month; the list does not depend on the chosen month.
        for (int i = 1; i <= 31; i++)
        {
            ListItem item = new ListItem(i.ToString(), i.ToString());
            ddlDay.Items.Add(item);
        }
        ddlDay.SelectedValue = DateTime.Now.Day.ToString();

        for (int i = 1; i <= 12; i++)
        {
            // Month names use the thread's current culture because no format provider is passed;
            // the value stays the month number 1 to 12.
            ListItem item = new ListItem(new DateTime(DateTime.Now.Year, i, DateTime.DaysInMonth(DateTime.Now.Year, i)).ToString("MMMM"), i.ToString());
            ddlMonth.Items.Add(item);
        }
        ddlMonth.SelectedValue = DateTime.Now.Month.ToString();

        // The loop runs from three years back up to the current year, giving four entries; the
        // current year is then selected.
        for (int i = int.Parse(DateTime.Now.ToString("yyyy", dateProvider)) - 3; i < int.Parse(DateTime.Now.ToString("yyyy", dateProvider)) + 1; i++)
        {
            ListItem item = new ListItem(new DateTime(i, 1, 1).ToString("yyyy", dateProvider), new DateTime(i, 1, 1).ToString("yyyy", dateProvider));
            ddlYear.Items.Add(item);
        }
        ddlYear.SelectedValue = DateTime.Now.ToString("yyyy", dateProvider);
    }
    protected void Page_Unload(object sender, EventArgs e)
    {
        // Closes the single connection that every query method in the request used.
        conn.Close();
    }

}
