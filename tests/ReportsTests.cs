// Reports and dashboard, over HTTP with data made through the routes.
using System.Text.Json.Nodes;
using Xunit;

namespace Ixtenex.Asset.Tests;

public class ReportsTests
{
    /// <summary>
    /// Creates a depreciable category with a unique code and returns its id.
    /// </summary>
    static Task<int> Category(string name) =>
        Api.Id(Api.Post("Assets/PostAssetCategory", new { sName = name, sCode = Api.Unique("R"), iUser = 1, bDepreciable = true }));

    /// <summary>
    /// Creates a depreciable asset with a life of 1; tests that need no category pass 0. The
    /// default value of 1200 spread over one year gives the 100 a month the depreciation tests
    /// expect.
    /// </summary>
    static Task<int> Asset(string name, int company, int category, string purchased, double value = 1200) =>
        Api.Id(Api.PostAsset(new { sName = name, sCode = Api.Unique("A"), iAssetType = category, iCompany = company,
            iPurchaseDate = purchased, fPurchaseValue = value, bDepreciable = true, fLifePeriod = 1.0, fQty = 1.0, iUser = 1 }));

    // A goods receipt of one line; returns what the route answers (the trans id).
    static Task<int> Receipt(string date, int company, int asset, int warehouse = 0, int supplier = 0) =>
        Api.Id(Api.Post("Assets/PostTrans", new { iDocType = 1, iDate = date, iAccount = supplier, iUser = 1, sNarration = "rpt",
            TransBody = new[] { new { iFixedAsset = asset, iTag1 = company, iTag3 = warehouse, iApproved = 1, fQty = 2.0, fRate = 100.0,
                fVat = 10.0, sName = "Line", sPoNo = "PO1" } } }));

    // An issue (2), opening (4) or transfer (5) of one line.
    static Task<Reply> Move(int type, string date, int company, int asset, int from, int to = 0, int employee = 0, double qty = 1) =>
        Api.Post("Assets/PostTransIssue", new { iDocType = type, iDate = date, iUser = 1, TransBody = new[] {
            new { iFixedAsset = asset, iTag1 = company, iTag3 = from, iTag4 = employee, iTag7 = to, fQty = qty } } });

    /// <summary>
    /// Puts the HTTP code, message and data into the failure text so a failing report call shows
    /// why, then returns the rows.
    /// </summary>
    static JsonArray Rows(Reply r)
    {
        Assert.True(r.Status == "Success", $"{r.Code} {r.Message} {r.Data}");
        return r.DataJson.AsArray();
    }

    /// <summary>
    /// Reports answer an empty result as a Failure with No Data, not as an empty array.
    /// </summary>
    static void NoData(Reply r) => Assert.Equal(("Failure", "No Data"), (r.Status, r.Message));

    /// <summary>
    /// Filters one receipt by supplier, company and date range, then checks that suspending the
    /// receipt drops it from the report.
    /// </summary>
    [Fact]
    public async Task TransReport_lists_unsuspended_receipt_lines_by_supplier_and_date()
    {
        var co = await Api.Master(14, Api.Unique("Co"));
        var sup = await Api.Master(15, Api.Unique("Sup"));
        var asset = await Asset(Api.Unique("As"), co, 0, "2024-03-01");
        var id = await Receipt("2024-03-10", co, asset, 0, sup);
        var q = $"Assets/GetTransReport?FromDate=2024-03-01&ToDate=2024-03-31&iDocType=1&Companyid={co}";
        var row = Assert.Single(Rows(await Api.Get(q + $"&Supplierid={sup}")));
        // Amount is the line total with VAT: 2 x 100 + 10 = 210.
        Assert.Equal(("Line", 2.0, 210.0), ((string)row["AssetName"], (double)row["Qty"], (double)row["Amount"]));
        Assert.NotNull(row["Company"]); Assert.NotNull(row["Supplier"]);
        // TransId is not one of the report's columns.
        Assert.Null(row["TransId"]);
        NoData(await Api.Get(q.Replace("2024-03-01", "2024-02-01").Replace("2024-03-31", "2024-02-29")));
        // The query is still limited to company co, so no receipt there matches sup + 1.
        NoData(await Api.Get(q + $"&Supplierid={sup + 1}"));
        Assert.Equal("Success", (await Api.Get($"Assets/SuspendTrans?iTransId={id}&iUserId=1&iDoctype=1")).Status);
        NoData(await Api.Get(q));
    }

    /// <summary>
    /// Puts an opening stock of 2 into w1, then transfers from w1 to w2. It then reads both the
    /// transfer report and the asset register.
    /// </summary>
    [Fact]
    public async Task TransReport_other_types_and_register_follow_the_asset()
    {
        var co = await Api.Master(14, Api.Unique("Co"));
        var (w1, w2, emp) = (await Api.Master(17, Api.Unique("W")), await Api.Master(17, Api.Unique("W")), await Api.Master(13, Api.Unique("E")));
        var asset = await Asset(Api.Unique("As"), co, 0, "2024-01-01");
        Assert.Equal("Success", (await Move(4, "2024-01-02", co, asset, w1, qty: 2)).Status);
        Assert.Equal("Success", (await Move(5, "2024-01-03", co, asset, w1, w2)).Status);
        var q = $"Assets/GetTransReport?FromDate=2024-01-01&ToDate=2024-01-31&Companyid={co}&iDocType=";
        Assert.Equal(2.0, (double)Assert.Single(Rows(await Api.Get(q + 4)))["Qty"]);
        // Warehouseid matches the transfer's source warehouse: w1 finds the row, and the
        // destination w2 gives No Data.
        var t = Assert.Single(Rows(await Api.Get(q + 5 + $"&Warehouseid={w1}")));
        Assert.NotEqual((string)t["FromWarehouse"], (string)t["ToWarehouse"]);
        NoData(await Api.Get(q + 5 + $"&Warehouseid={w2}"));

        // After the transfer the register has a row for w2 only, and w1 gives No Data.
        var reg = $"Assets/GetAssetRegisterReport?Assetid={asset}";
        var now = Assert.Single(Rows(await Api.Get(reg + $"&Warehouseid={w2}")));
        Assert.Equal(("Transfer", 2.0), ((string)now["Document"], (double)now["Stock"]));
        Assert.Null(now["TransId"]);
        NoData(await Api.Get(reg + $"&Warehouseid={w1}"));

        // An issue from w2 to the employee shows in the issue report filtered by Employeeid. It is
        // also the only register row for the asset when no warehouse is given.
        Assert.Equal("Success", (await Move(2, "2024-01-04", co, asset, w2, 0, emp)).Status);
        var issue = Assert.Single(Rows(await Api.Get(q + 2 + $"&Employeeid={emp}")));
        Assert.NotNull(issue["Employee"]);
        Assert.Equal("Issue", (string)Assert.Single(Rows(await Api.Get(reg)))["Document"]);
    }

    /// <summary>
    /// Report numbers 42 and 49 give the company and warehouse lists. Both leave out the Id column,
    /// and the warehouse row carries its company's name.
    /// </summary>
    [Fact]
    public async Task MasterReport_strips_and_removes_columns()
    {
        var coName = Api.Unique("Co");
        var co = await Api.Master(14, coName);
        var wh = await Api.Id(Api.Post("Assets/PostWarehouse", new { sName = Api.Unique("W"), sCode = Api.Unique("W"), iUser = 1, iCompany = co }));
        var cos = Rows(await Api.Get("Assets/GetMasterReport?iMaster=42"));
        Assert.Contains(cos, r => (string)r["Name"] == coName && r["Id"] == null);
        var w = Rows(await Api.Get("Assets/GetMasterReport?iMaster=49")).Single(r => (string)r["Company"] == coName);
        Assert.Null(w["Id"]);
    }

    /// <summary>
    /// A FromDate after the purchase date leaves the asset out, even with the same ToDate.
    /// </summary>
    [Fact]
    public async Task AssetMasterReport_filters_by_company_and_purchase_date()
    {
        var co = await Api.Master(14, Api.Unique("Co"));
        var name = Api.Unique("As");
        await Asset(name, co, 0, "2024-03-05", 750);
        var q = $"Assets/GetAssetMasterReport?Companyid={co}&ToDate=2024-12-31&FromDate=";
        var row = Assert.Single(Rows(await Api.Get(q + "2024-03-01")));
        Assert.Equal((name, 750.0), ((string)row["Name"], (double)row["PurchaseValue"]));
        NoData(await Api.Get(q + "2024-04-01"));
    }

    // A depreciable asset (1200, one year) depreciated for January 2024: 100.
    static async Task<(int co, int cat, int asset)> Depreciated()
    {
        var co = await Api.Master(14, Api.Unique("Co"));
        var cat = await Category(Api.Unique("Cat"));
        var asset = await Asset(Api.Unique("As"), co, cat, "2024-01-10");
        // Depreciation is posted per category, month and year, and the fresh category confines the
        // run to this test's asset.
        var r = await Api.Post("Assets/PostDepreciation", new { iDate = "2024-01-31", iAssetType = cat, iMonth = 1, iYear = 2024, iUser = 1 });
        Assert.True(r.Status == "Success", $"{r.Code} {r.Message} {r.Data}");
        return (co, cat, asset);
    }

    /// <summary>
    /// January gives opening 0, charge 100, closing 100 and balance 1200 - 100 = 1100. February has
    /// no posting, so January's closing becomes its opening with a charge of 0. A year before the
    /// posting gives No Data.
    /// </summary>
    [Fact]
    public async Task DepreciationReport_splits_opening_period_and_balance()
    {
        var (_, cat, _) = await Depreciated();
        var q = $"Assets/DepreciationReport?AssetCategoryid={cat}";
        var jan = Assert.Single(Rows(await Api.Get(q + "&FromDate=2024-01-01&ToDate=2024-01-31")));
        Assert.Equal((0.0, 100.0, 100.0, 1100.0), ((double)jan["Opening"], (double)jan["Depreciation"], (double)jan["Closing"], (double)jan["DepreciationBalance"]));
        var feb = Assert.Single(Rows(await Api.Get(q + "&FromDate=2024-02-01&ToDate=2024-02-29")));
        Assert.Equal((100.0, 0.0, 100.0), ((double)feb["Opening"], (double)feb["Depreciation"], (double)feb["Closing"]));
        NoData(await Api.Get(q + "&FromDate=2023-01-01&ToDate=2023-12-31"));
    }

    /// <summary>
    /// iMenu 54 filtered by asset returns the posting line, dated on the depreciation date, with
    /// 100. iMenu 53 without the asset filter also gives one row of 100.
    /// </summary>
    [Fact]
    public async Task DepreciationRegistryReport_by_posting_and_by_project()
    {
        var (co, _, asset) = await Depreciated();
        var q = $"Assets/DepreciationRegistryReport?Companyid={co}&FromDate=2024-01-01&ToDate=2024-01-31&iMenu=";
        var line = Assert.Single(Rows(await Api.Get(q + $"54&Assetid={asset}")));
        Assert.Equal(("2024-01-31", 100.0), ((string)line["DocDate"], (double)line["Amount"]));
        Assert.Equal(100.0, (double)Assert.Single(Rows(await Api.Get(q + 53)))["Amount"]);
        NoData(await Api.Get(q.Replace("2024-01-01", "2023-01-01").Replace("2024-01-31", "2023-12-31") + 54));
    }

    [Fact]
    public async Task AssetDisposalReport_lists_disposed_assets()
    {
        var co = await Api.Master(14, Api.Unique("Co"));
        var asset = await Asset(Api.Unique("As"), co, 0, "2024-01-10");
        // The receipt puts stock in before the disposal. The report's Amount is fAmt (400), not
        // fAssetValue (500).
        await Receipt("2024-01-11", co, asset);
        var d = await Api.Post("Assets/PostDisposal", new { iDate = "2024-05-10", iCompany = co, iUser = 1, sNarration = "out",
            TransBody = new[] { new { iFixedAsset = asset, fQty = 1.0, fAssetValue = 500.0, fAmt = 400.0, sRemarks = "sold" } } });
        Assert.Equal("Success", d.Status);
        var q = $"Assets/AssetDisposalReport?Companyid={co}&ToDate=2024-12-31&FromDate=";
        var row = Assert.Single(Rows(await Api.Get(q + "2024-05-01")));
        Assert.Equal((1.0, 400.0, "sold"), ((double)row["Qty"], (double)row["Amount"], (string)row["Remarks"]));
        // The Asset column is not returned.
        Assert.Null(row["Asset"]);
        NoData(await Api.Get(q + "2024-06-01"));
    }

    /// <summary>
    /// Each dashboard count arrives as a one-element array holding Count. A receipt dated today
    /// must raise NewGRN, compared with &gt; because other receipts may be added at the same time.
    /// </summary>
    [Fact]
    public async Task TotalCount_counts_this_months_receipts()
    {
        static async Task<JsonNode> Counts()
        {
            var r = await Api.Get("Assets/TotalCount");
            Assert.Equal("Success", r.Status);
            return r.DataJson;
        }
        var before = await Counts();
        foreach (var t in new[] { "NewAsset", "TotalAsset", "NewGRN", "NewIssue", "NewReturn", "NewTransfer" }) Assert.Single(before[t].AsArray());
        var co = await Api.Master(14, Api.Unique("Co"));
        await Receipt(DateTime.Today.ToString("yyyy-MM-dd"), co, await Asset(Api.Unique("As"), co, 0, "2024-01-01"));
        Assert.True((int)(await Counts())["NewGRN"][0]["Count"] > (int)before["NewGRN"][0]["Count"]);
    }

    /// <summary>
    /// Fresh category and company names make this asset the only member of both groups, so each sum
    /// equals its value of 1234.
    /// </summary>
    [Fact]
    public async Task Graph_sums_asset_value_by_category_and_company()
    {
        var (coName, catName) = (Api.Unique("Co"), Api.Unique("Cat"));
        await Asset(Api.Unique("As"), await Api.Master(14, coName), await Category(catName), "2024-01-01", 1234);
        var g = (await Api.Get("Assets/GetGraph")).DataJson;
        Assert.Equal(1234.0, (double)g["AssetCategoryWise"].AsArray().Single(r => (string)r["Category"] == catName)["Value"]);
        Assert.Equal(1234.0, (double)g["AssetCompanyWise"].AsArray().Single(r => (string)r["Company"] == coName)["Value"]);
    }
}
