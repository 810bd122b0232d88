/*
 * Logs in through the UserLogin route and reads the menu routes for the seeded users. It checks
 * user ids and names, and the Failure replies for a wrong password, a login sent in the URL and an
 * unknown user.
 */
using Xunit;

namespace Ixtenex.Asset.Tests;

// Login and the seeded administrator's menus (seed: src/Ixtenex.Asset.WebAPI/Database/02_security.sql).
public class SecurityTests
{
    /// <summary>
    /// The anonymous object's property names become the JSON field names that the route reads from
    /// the body.
    /// </summary>
    static Task<Reply> Login(string sLoginName, string sPassword) => Api.Post("Assets/UserLogin", new { sLoginName, sPassword });

    [Fact]
    public async Task Login_accepts_the_right_password_only()
    {
        var ok = await Login("admin", "admin@123");
        Assert.Equal("Success", ok.Status);
        Assert.Equal(1, (int)ok.DataJson[0]["iId"]);
        Assert.Equal("Administrator", (string)ok.DataJson[0]["sUserName"]);

        var wrong = await Login("admin", "nope");
        Assert.Equal(("Failure", "Incorrect Username or Password"), (wrong.Status, wrong.Message));

        // "sa" is refused unless its password is the wsap setting
        var sa = await Login("sa", "nope");
        Assert.Equal(("Failure", "Incorrect Username or Password"), (sa.Status, sa.Message));

        var saOk = await Login("sa", "Ixtenex@sa"); // Web.config's wsap
        Assert.Equal("Success", saOk.Status);
        Assert.Equal(2, (int)saOk.DataJson[0]["iId"]);
        Assert.Equal("System Administrator", (string)saOk.DataJson[0]["sUserName"]);

        // the password travels in the body only, never in a URL (where server and proxy logs keep it)
        var inUrl = await Api.Get("Assets/UserLogin?sLoginName=admin&sPassword=admin@123");
        // A GET to the login route answers 405, so credentials are only taken by POST.
        Assert.Equal(System.Net.HttpStatusCode.MethodNotAllowed, inUrl.Code);
    }

    [Fact]
    public async Task Menus_of_the_seeded_user()
    {
        var all = await Api.Get("Assets/GetAllMenus");
        Assert.Equal("Success", all.Status);
        // Menu 14 sits under parent 1 in the full menu list.
        Assert.Contains(all.DataJson.AsArray(), m => (int)m["iId"] == 14 && (int)m["iParent"] == 1);

        var main = await Api.Get("Assets/GetMenu_BasedOnUser?iUser=1");
        // Assert.Equal compares the sequences in order, so the order of the main menus is part of
        // the check.
        Assert.Equal(new[] { "Masters", "Transactions", "Reports", "Dashboard" }, main.DataJson.AsArray().Select(m => (string)m["sName"]));

        var sub = await Api.Get("Assets/GetSubMenu_BasedOnUser?iUser=1&iParent=1");
        Assert.Contains(sub.DataJson.AsArray(), m => (string)m["sName"] == "Fixed Asset");
        // Every submenu returned for iParent 1 must carry that parent.
        Assert.All(sub.DataJson.AsArray(), m => Assert.Equal(1, (int)m["iParent"]));

        var buttons = await Api.Get("Assets/GetButton_BasedOnUser?iUser=1");
        Assert.Contains(buttons.DataJson.AsArray(), b => (int)b["iMenuId"] == 5 && (string)b["sName"] == "Save");
    }

    [Fact]
    public async Task An_unknown_user_has_no_menus()
    {
        // A negative user id matches no user, and each menu route answers No Data rather than an
        // empty list.
        foreach (var route in new[] { "GetMenu_BasedOnUser?iUser=-5", "GetSubMenu_BasedOnUser?iUser=-5&iParent=1", "GetButton_BasedOnUser?iUser=-5" })
        {
            var r = await Api.Get("Assets/" + route);
            Assert.Equal(("Failure", "No Data"), (r.Status, r.Message));
        }
    }
}
