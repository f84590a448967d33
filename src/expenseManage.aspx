<%@ Page Language="C#" AutoEventWireup="true"  CodeFile="expense.aspx.cs" Inherits="ExpanseManage" %>
<%@ Import Namespace="MySql.Data.MySqlClient" %>
<%@ Import Namespace="System" %>
<%@ Import Namespace="System.Data.Common" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Text" %>
<html>
<head runat="server">
    <title>Expense</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlShop" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlShop_OnChange" />
        <asp:DropDownList ID="ddlExpenseCat" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlExpenseCat_Onchange" />
        <asp:DropDownList ID="ddlDay" runat="server" />
        <asp:DropDownList ID="ddlMonth" runat="server" AutoPostBack="true" />
        <asp:DropDownList ID="ddlYear" runat="server" AutoPostBack="true" />
        <div id="expenseTable" runat="server"></div>
    </form>
</body>
</html>
