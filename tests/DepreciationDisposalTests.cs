// Depreciation (document type 6) and disposal (document type 7), over HTTP.
using System.Net;
using System.Text.Json.Nodes;
using Xunit;

namespace Ixtenex.Asset.Tests;

/// <summary>
/// Each test builds its own category and assets with Api.Unique codes, so loads scoped to that
/// category hold only this test's rows even though the database keeps earlier runs' data.
/// </summary>
public class DepreciationDisposalTests
{
    /// <summary>
    /// A depreciable category whose id scopes LoadDepreciation and PostDepreciation through
    /// iAssetType.
    /// </summary>
    static Task<int> Category() =>
        Api.Id(Api.Post("Assets/PostAssetCategory", new { sName = Api.Unique("Cat"), sCode = Api.Unique("C"), bDepreciable = true, iUser = 1 }));

    // PostAsset takes a multipart form whose first field is the asset's JSON.
    static async Task<(int Id, string Code)> Asset(int category, double value, double scrap, double lifeYears, string purchased)
    {
        // The monthly charge follows from value, scrap and life in years: (value - scrap) / (years
        // * 12).
        var code = Api.Unique("A");
        var id = await Api.Id(Api.PostAsset(new { sName = "Asset " + code, sCode = code, iAssetType = category, iPurchaseDate = purchased,
            fPurchaseValue = value, fScrapValue = scrap, fLifePeriod = lifeYears, bDepreciable = true, iUser = 1 }));
        return (id, code);
    }

    /// <summary>
    /// transId 0 posts a new document, and a saved id updates that document. Day 28 exists in every
    /// month, so the date is valid for February too.
    /// </summary>
    static Task<Reply> Depreciate(int transId, int category, int month, int year) => Api.Post("Assets/PostDepreciation",
        new { iTransId = transId, iDate = $"{year}-{month:00}-28", iAssetType = category, iMonth = month, iYear = year, iUser = 1, sNarration = "test" });

    /// <summary>
    /// The saved document comes back as a Header table and a Body table of lines, parsed from
    /// ResultData.
    /// </summary>
    static async Task<JsonNode> Details(string transId, int docType)
    {
        var r = await Api.Get($"Assets/GetTransDetails?iId={transId}&iDoctype={docType}");
        Assert.Equal("Success", r.Status);
        return r.DataJson;
    }

    /// <summary>
    /// The navigation endpoints put a single id or document number, serialized, inside ResultData,
    /// so it is parsed and then read as a string.
    /// </summary>
    static async Task<string> Nav(string query) => (string)(await Api.Get("Assets/" + query)).DataJson;

    [Fact]
    public async Task Depreciation_LoadPostUpdateAndNavigate()
    {
        var cat = await Category();
        // Bought 2024-01-15, it is owed for February. The other asset is bought 2024-03-01 and
        // first appears in the March load.
        var (asset, _) = await Asset(cat, 1300, 100, 1, "2024-01-15");
        var (later, _) = await Asset(cat, 1000, 0, 10, "2024-03-01");

        // February: only the asset bought by then, (1300 - 100) / 12 a month
        var load = await Api.Get($"Assets/LoadDepreciation?iAssetType={cat}&iMonth=2&iYear=2024");
        var row = Assert.Single(load.DataJson.AsArray());
        Assert.Equal(asset, (int)row["iAsset"]);
        Assert.Equal(100, (double)row["Value"], 2);
        // The row spans the whole month. 2024 is a leap year, which gives the 29th.
        Assert.Equal("2024-02-01", (string)row["FromDate"]);
        Assert.Equal("2024-02-29", (string)row["ToDate"]);

        var post = await Depreciate(0, cat, 2, 2024);
        Assert.Equal("Inserted successfully", post.Message);
        var id = post.Data;
        // Once a month is posted for the category it is no longer owed, so the load answers No
        // Data. A second new posting for the same month is refused with HTTP 400.
        Assert.Equal("No Data", (await Api.Get($"Assets/LoadDepreciation?iAssetType={cat}&iMonth=2&iYear=2024")).Message);
        Assert.Equal(HttpStatusCode.BadRequest, (await Depreciate(0, cat, 2, 2024)).Code);

        // an update keeps the posting's own asset (the load no longer lists it)
        Assert.Equal("updated successfully", (await Depreciate(int.Parse(id), cat, 2, 2024)).Message);
        var doc = await Details(id, 6);
        var line = Assert.Single(doc["Body"].AsArray());
        Assert.Equal(asset, (int)line["iFixedAsset"]);
        Assert.Equal(100, (double)line["fAmt"], 2);
        Assert.Equal("2024-02-01", (string)line["FromDate"]);

        // March owes both, the later one 1000 / 120
        var march = (await Api.Get($"Assets/LoadDepreciation?iAssetType={cat}&iMonth=3&iYear=2024")).DataJson.AsArray();
        // 1000 / 120 = 8.333..., compared to two decimals.
        Assert.Equal(8.33, (double)march.Single(r => (int)r["iAsset"] == later)["Value"], 2);

        var docNo = (int)doc["Header"][0]["iDocNo"];
        // GetDocNoSearch maps a document number back to its transaction id.
        Assert.Equal(id, await Nav($"GetDocNoSearch?docno={docNo}&iDocType=6"));
        // docNo exists, so it is the nearest number on either side. itype 1 steps back from docNo
        // + 1 and itype 2 steps forward from docNo - 1, and both land on it.
        Assert.Equal($"{docNo}", await Nav($"Get_PrevNext_TransDocNo?iDocType=6&iDocNo={docNo + 1}&itype=1"));
        Assert.Equal($"{docNo}", await Nav($"Get_PrevNext_TransDocNo?iDocType=6&iDocNo={docNo - 1}&itype=2"));
        // The top number lies above this document's, and stepping forward from it finds nothing.
        var top = await Nav("Get_Top_TransDocNo?iDocType=6");
        Assert.True(int.Parse(top) > docNo);
        Assert.Equal("No Data", (await Api.Get($"Assets/Get_PrevNext_TransDocNo?iDocType=6&iDocNo={top}&itype=2")).Message);
        // The summary is a plain JSON array in the body, not inside ResultData.
        var summary = (await Api.Get("Assets/GetTransSummary?iUserId=1&iType=6")).Body.AsArray();
        Assert.Contains(summary, s => (int)s["TransId"] == int.Parse(id));
    }

    [Fact]
    public async Task Disposal_StockValueSaveAndReadBack()
    {
        var cat = await Category();
        // No scrap and one year of life: 1200 / 12 = 100 a month. Creating the asset puts no
        // quantity in stock.
        var (asset, code) = await Asset(cat, 1200, 0, 1, "2024-01-10");
        Assert.Equal("No Pending Qty", (await Api.Get($"Assets/DisposalQtyChk?iAsset={asset}")).Message);

        // An approved document of type 1 brings 2 units of the asset into stock, which
        // DisposalQtyChk then reports as Available.
        var gr = await Api.Post("Assets/PostTrans", new { iDocType = 1, iDate = "2024-01-10", iUser = 1,
            TransBody = new[] { new { iFixedAsset = asset, iTag3 = 1, fQty = 2.0, fRate = 1200.0, iApproved = 1, sName = code } } });
        Assert.Equal("Success", gr.Status);
        var chk = await Api.Get($"Assets/DisposalQtyChk?iAsset={asset}");
        Assert.Equal("Available", chk.Message);
        Assert.Equal(2, (double)chk.DataJson[0]["fQty"]);

        // value after a month's depreciation: 1200 - 100
        Assert.Equal("Success", (await Depreciate(0, cat, 1, 2024)).Status);
        // January is charged in full although the asset was bought on the 10th.
        var value = (await Api.Get($"Assets/GetAssetDisposalValue?iAsset={asset}")).DataJson[0];
        Assert.Equal(100, (double)value["fDepreciation"], 2);
        Assert.Equal(1100, (double)value["fAssetValue"], 2);
        // The search by the asset's unique code finds exactly this asset, with its 2 units.
        var found = Assert.Single((await Api.Get($"Assets/GetDisposalAsset?iSearch=2&iCompany=0&searchText={code}")).DataJson.AsArray());
        Assert.Equal(2, (double)found["fQty"]);

        // One disposal line for the asset. Id 0 inserts, and a saved id replaces the document's
        // lines.
        Task<Reply> Dispose(int id, double qty) => Api.Post("Assets/PostDisposal", new { iTransId = id, iDate = "2024-02-05", iUser = 1,
            sNarration = "scrapped", TransBody = new[] { new { iFixedAsset = asset, fQty = qty, fAssetValue = 1100.0, fAmt = 300.0 } } });
        // Disposing of 3 units when 2 are held fails, and the reply's message is just Error.
        Assert.Equal("Error", (await Dispose(0, 3)).Message); // more than in stock
        var saved = await Dispose(0, 2);
        Assert.Equal("Inserted successfully", saved.Message);
        Assert.Equal("No Pending Qty", (await Api.Get($"Assets/DisposalQtyChk?iAsset={asset}")).Message);

        // an update replaces the lines: one unit back in stock
        Assert.Equal("Updated successfully", (await Dispose(int.Parse(saved.Data), 1)).Message);
        // After the update: 2 held - 1 disposed = 1 pending.
        Assert.Equal(1, (double)(await Api.Get($"Assets/DisposalQtyChk?iAsset={asset}")).DataJson[0]["fQty"]);
        var doc = await Details(saved.Data, 7);
        Assert.Equal("scrapped", (string)doc["Header"][0]["sNarration"]);
        var line = Assert.Single(doc["Body"].AsArray());
        Assert.Equal(300, (double)line["fAmt"]);
        Assert.Equal(1, (double)line["fQty"]);

        var docNo = (int)doc["Header"][0]["iDocNo"];
        Assert.Equal(saved.Data, await Nav($"GetDocNoSearch?docno={docNo}&iDocType=7"));
        Assert.Equal($"{docNo}", await Nav($"Get_PrevNext_TransDocNo?iDocType=7&iDocNo={docNo + 1}&itype=1"));
        Assert.True(int.Parse(await Nav("Get_Top_TransDocNo?iDocType=7")) > docNo);
        var summary = (await Api.Get("Assets/GetTransSummary?iUserId=1&iType=7")).Body.AsArray();
        // The summary Amount of this disposal equals its line's fAmt, 300.
        Assert.Equal(300, (double)summary.Single(s => (int)s["TransId"] == int.Parse(saved.Data))["Amount"]);

        // disposed of entirely, the asset no longer depreciates
        Assert.Equal(asset, (int)(await Api.Get($"Assets/LoadDepreciation?iAssetType={cat}&iMonth=3&iYear=2024")).DataJson[0]["iAsset"]);
        // With one unit still held the asset heads March's load. Updating the disposal to both
        // units removes that row.
        Assert.Equal("Updated successfully", (await Dispose(int.Parse(saved.Data), 2)).Message);
        Assert.Equal("No Data", (await Api.Get($"Assets/LoadDepreciation?iAssetType={cat}&iMonth=3&iYear=2024")).Message);
    }
}
