/*
 * Drives the expense page over HTTP with xUnit. Each test signs in with a form post to Login.aspx,
 * and the shared client keeps the resulting cookie. The test then reads the page it lands on,
 * replays ASP.NET dropdown postbacks or follows a query-string link. Finally it compares the grid,
 * the headers and the selected filters with fixed expected text.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

// Runs against the site that start.sh serves, on the rows of tests/data.sql.
public class ExpensePageTests
{
    private const string Page = "http://127.0.0.1:8080/src/expenseManage.aspx";
    /// <summary>
    /// This is the month after the current one, wrapping from December to January: in month 3 it
    /// gives 3 % 12 + 1 = 4, and in month 12 it gives 1.
    /// </summary>
    private static readonly string NextMonth = (DateTime.Now.Month % 12 + 1).ToString();
    /// <summary>
    /// xUnit builds a new instance for each test, so each test has its own cookie container and
    /// sign-in state is not shared between tests.
    /// </summary>
    private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

    private string SignIn(string role, string lang)
    {
        // The staff ID is fixed at 7, while the role and language come from the calling test.
        var form = new Dictionary<string, string> { { "StaffID", "7" }, { "StaffRole", role }, { "LangID", lang } };
        return client.PostAsync("http://127.0.0.1:8080/Login.aspx", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    private string Choose(string html, string dropdown, string value)
    {
        // Fails early unless the dropdown posts back on change, because the form below imitates
        // that postback.
        Assert.Matches("name=\"" + dropdown + "\" onchange=\"[^\"]*__doPostBack", html);
        var form = new Dictionary<string, string> { { "__EVENTTARGET", dropdown }, { "__EVENTARGUMENT", "" }, { dropdown, value } };
        // View state and event validation are copied from the previous page so the server accepts
        // the postback. Only the chosen dropdown's value is posted.
        foreach (string field in new[] { "__VIEWSTATE", "__EVENTVALIDATION" })
            form[field] = Regex.Match(html, "id=\"" + field + "\" value=\"([^\"]*)\"").Groups[1].Value;
        return client.PostAsync(Page, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    // Each row as "Shop amount amount ...", rows joined by ";".
    private static string Grid(string html)
    {
        var rows = new List<string>();
        foreach (Match row in Regex.Matches(html, "<tr class=\"data\".*?</tr>"))
        {
            // The shop name comes from the first smalltext cell, and HTML entities stay encoded,
            // which is why expected strings contain &amp;.
            string text = Regex.Match(row.Value, "class=\"smalltext\">([^<]*)<").Groups[1].Value;
            // Amount inputs are read in page order, which matches the column order of the headers.
            foreach (Match amount in Regex.Matches(row.Value, "id=\"txtAmount_\\d+\" value=\"([^\"]*)\""))
                text += " " + amount.Groups[1].Value;
            rows.Add(text);
        }
        return string.Join(";", rows);
    }

    private static string Selected(string html, string dropdown)
    {
        // Singleline lets .*? cross line breaks, so this returns the first selected option after
        // the dropdown's name, or an empty string if there is none.
        return Regex.Match(html, "name=\"" + dropdown + "\".*?selected=\"selected\" value=\"([^\"]*)\"", RegexOptions.Singleline).Groups[1].Value;
    }

    [Fact]
    public void WithoutSignInRedirectsToLogin()
    {
        // A separate client that has no cookie and does not follow redirects, so the 302 itself
        // can be checked.
        var noRedirect = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        HttpResponseMessage response = noRedirect.GetAsync(Page).Result;
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.EndsWith("/Login.aspx", response.Headers.Location.ToString());
    }

    /// <summary>
    /// The same data in two language formats: 1234.5 shows as 1,234.50 under language 1 and as
    /// 1234.5 under language 2.
    /// </summary>
    [Theory]
    [InlineData("1", "Central 1,234.50 0.00 0.00;Harbour &amp; Pier 0.00 0.00 300.00")]
    [InlineData("2", "Central 1234.5 0.0 0.0;Harbour &amp; Pier 0.0 0.0 300.0")]
    public void GridShowsThisMonthForTheRolesShopsInTheLanguagesFormat(string lang, string grid)
    {
        string html = SignIn("1", lang);
        // Each category header spans one column per item: Utility covers Water and Gas & Power,
        // and Staff & Pay covers Wages.
        Assert.Contains("<th colspan=\"2\" class=\"smallTdHeader\">Utility</th><th colspan=\"1\" class=\"smallTdHeader\">Staff &amp; Pay</th>", html);
        Assert.Contains(">Water </th>\n<th class=\"smallTdHeader\">Gas &amp; Power </th>\n<th class=\"smallTdHeader\">Wages </th>", html);
        Assert.DoesNotContain("Bonus", html);
        Assert.Equal(grid, Grid(html));
    }

    [Fact]
    public void ChoosingACategoryShowsItsItemsOnly()
    {
        string html = Choose(SignIn("1", "1"), "ddlExpenseCat", "2");
        Assert.DoesNotContain("colspan", html);
        Assert.DoesNotContain("Water", html);
        Assert.Equal("Central 0.00;Harbour &amp; Pier 300.00", Grid(html));
    }

    [Fact]
    public void ChoosingAShopShowsItsRowWithEveryCategory()
    {
        string html = Choose(Choose(SignIn("1", "1"), "ddlExpenseCat", "2"), "ddlShop", "1");
        // After a shop is picked, the category filter is back at 0 and every category is shown.
        Assert.Equal("0", Selected(html, "ddlExpenseCat"));
        Assert.Contains(">Utility</th>", html);
        Assert.Equal("Central 1,234.50 0.00 0.00", Grid(html));
    }

    [Fact]
    public void ChoosingAnotherMonthShowsItsAmounts()
    {
        string html = Choose(SignIn("1", "1"), "ddlMonth", NextMonth);
        Assert.Equal("Central 0.00 0.00 0.00;Harbour &amp; Pier 0.00 55.00 0.00", Grid(html));
    }

    [Fact]
    public void RefreshLinkSelectsItsFilters()
    {
        SignIn("1", "1");
        string year = DateTime.Now.Year.ToString();
        // The query string sets all four filters in a single GET, with no postback.
        string html = client.GetStringAsync(Page + "?act=refresh&shopId=2&expCatId=1&expMonth=" + NextMonth + "&expYear=" + year).Result;
        Assert.Equal("2 1 " + NextMonth + " " + year, Selected(html, "ddlShop") + " " + Selected(html, "ddlExpenseCat") + " " + Selected(html, "ddlMonth") + " " + Selected(html, "ddlYear"));
        Assert.Contains(">Gas &amp; Power </th>", html);
        Assert.Equal("Harbour &amp; Pier 0.00 55.00", Grid(html));
    }
}
