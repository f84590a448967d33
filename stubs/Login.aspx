<%@ Page Language="C#" %>
<%-- Stand-in for the back office's sign-in page: it takes the staff, role and language posted to it; no passwords, no staff table. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!String.IsNullOrEmpty(Request.Form["StaffID"]))
        {
            Session["StaffID"] = Request.Form["StaffID"];
            Session["StaffRole"] = Request.Form["StaffRole"];
            Session["LangID"] = Request.Form["LangID"];
            Response.Redirect("~/src/expenseManage.aspx");
        }
    }
</script>
<html>
<head><title>Sign in</title></head>
<body>
    <form method="post">
        Staff ID <input name="StaffID" /> Staff role <input name="StaffRole" /> Language <input name="LangID" />
        <input type="submit" value="Sign in" />
    </form>
</body>
</html>
