// Documents 1-5 (receipt, issue, return, opening, transfer): saving, stock checks, navigation, delete and suspend, over HTTP.
using System.Net;
using System.Text.Json.Nodes;
using Xunit;

namespace Ixtenex.Asset.Tests;

/// <summary>
/// Each test builds its own company, warehouses and asset through Setup, posts documents over HTTP,
/// and then checks the result through separate read endpoints (details, summary, stock, navigation)
/// rather than through the save reply.
/// </summary>
public class TransactionsTests
{
    // A company with two warehouses, and a fixed asset.
    static async Task<(int Co, int W1, int W2, int Asset)> Setup()
    {
        var co = await Api.Master(14);
        // Each call posts a new warehouse with iId 0 and a fresh code from Api.Unique under the
        // same company, so the two awaited calls on the next line give two different warehouse
        // ids.
        Task<int> Warehouse() => Api.Id(Api.Post("Assets/PostWarehouse", new { iId = 0, sName = "W", sCode = Api.Unique("W"), iUser = 1, iCompany = co }));
        return (co, await Warehouse(), await Warehouse(), await Api.Master(5));
    }

    /// <summary>
    /// An id of 0 inserts a new receipt (doc type 1) and any other id updates that document. The
    /// narration is "gr" plus the id, so a fresh insert reads back as "gr0".
    /// </summary>
    static Task<Reply> Receipt(int id, int supplier, params object[] lines) => Api.Post("Assets/PostTrans",
        new { iTransId = id, iDocType = 1, iDate = "2024-05-02", iAccount = supplier, iUser = 1, sNarration = "gr" + id, TransBody = lines });

    /// <summary>
    /// Builds one approved receipt line at a fixed rate of 10. The po and link arguments are only
    /// set by the purchase-order test, where link carries the iTransDtId of the order line being
    /// received against.
    /// </summary>
    static object In(int asset, int co, int wh, double qty, string po = null, int link = 0) =>
        new { iFixedAsset = asset, iTag1 = co, iTag3 = wh, fQty = qty, fRate = 10.0, iApproved = 1, sName = "item", sPoNo = po, iLinkId = link };

    // An issue (2), return (3), opening (4) or transfer (5) of the lines given.
    static Task<Reply> Move(int type, int id, params object[] lines) => Api.Post("Assets/PostTransIssue",
        new { iTransId = id, iDocType = type, iDate = "2024-05-03", iUser = 1, sNarration = "move", TransBody = lines });

    /// <summary>
    /// iTag3 is the warehouse the quantity leaves. iTag7 is the destination and stays 0 except for
    /// transfers.
    /// </summary>
    static object Out(int asset, int co, int from, double qty, int to = 0) =>
        new { iFixedAsset = asset, iTag1 = co, iTag3 = from, iTag7 = to, fQty = qty, sRemarks = "r", iReturnDate = "2024-06-01" };

    static async Task<JsonNode> Details(int id, int type) => (await Api.Get($"Assets/GetTransDetails?iId={id}&iDoctype={type}")).DataJson;

    /// <summary>
    /// Fetches the whole summary list for the type and picks the row for this id; Single throws if
    /// the id is missing or appears twice.
    /// </summary>
    static async Task<JsonNode> Summary(int type, int id) =>
        (await Api.Get($"Assets/GetTransSummary?iUserId=1&iType={type}")).Body.AsArray().Single(r => (int)r["TransId"] == id);

    /// <summary>
    /// Reads fQty from the first data row. A nonzero leaveOut passes a transaction id whose own
    /// lines are left out of the count: after issuing 3 of 5, Stock gives 2, and leaving out that
    /// issue gives 5.
    /// </summary>
    static async Task<double> Stock(int asset, int wh, int leaveOut = 0) => (double)(await Api.Get(
        $"Assets/CheckAssetDepreciation?iAsset={asset}&iTransId={leaveOut}&iDoctype=2&iCompany=0&iProject=0&iWarehouse={wh}")).DataJson[0]["fQty"];

    [Fact]
    public async Task GoodsReceipt_SavedReadBackAndUpdated()
    {
        var (co, w1, w2, asset) = await Setup();
        var other = await Api.Master(5);
        var supplier = await Api.Master(15);
        var saved = await Receipt(0, supplier,
            new { iFixedAsset = asset, iTag1 = co, iTag3 = w1, fQty = 3.0, fRate = 10.0, iApproved = 1, sName = "one", sPoNo = "P1", fVat = 1.5 },
            new { iFixedAsset = other, iTag1 = co, iTag3 = w1, fQty = 5.0, fRate = 20.0, iApproved = 1, sName = "two", sPoNo = "P2", fVat = 2.0 });
        Assert.Equal("Inserted successfully", saved.Message);
        var id = int.Parse(saved.Data);

        var row = await Summary(1, id);
        Assert.Equal("Approved", (string)row["status"]);
        Assert.StartsWith("Name ", (string)row["Supplier"]);
        // 3 × 10 + 1.5 VAT + 5 × 20 + 2.0 VAT = 30 + 1.5 + 100 + 2 = 133.5.
        Assert.Equal(133.5, (double)row["Amount"]);
        Assert.True(row.AsObject().ContainsKey("ApprovedBy") && row.AsObject().ContainsKey("ApprovedOn"));

        // the three line TVPs are paired by position
        var doc = await Details(id, 1);
        Assert.Equal("gr0", (string)doc["Header"][0]["sNarration"]);
        var body = doc["Body"].AsArray();
        // The doubles are formatted without trailing zeros, so a VAT of 2.0 appears as "2" in the
        // expected string.
        Assert.Equal(new[] { "one 3 10 P1 1.5", "two 5 20 P2 2" },
            body.Select(l => $"{l["sName"]} {(double)l["fQty"]} {(double)l["fRate"]} {l["sPoNo"]} {(double)l["fVat"]}"));

        // an update keeps the line sent with its id, drops the missing one and adds the new one
        var kept = (int)body[0]["iTransDtId"];
        // The first line keeps its id with a new quantity of 4. The "two" line is not sent, so it
        // should go. The new "three" line has no id and iApproved 0, which is what turns the
        // summary status to Pending below.
        var updated = await Receipt(id, supplier,
            new { iTransDtId = kept, iFixedAsset = asset, iTag1 = co, iTag3 = w1, fQty = 4.0, fRate = 10.0, iApproved = 1, sName = "one" },
            new { iFixedAsset = other, iTag1 = co, iTag3 = w2, fQty = 6.0, fRate = 30.0, iApproved = 0, sName = "three" });
        Assert.Equal("Updated successfully", updated.Message);
        Assert.Equal($"{id}", updated.Data);
        body = (await Details(id, 1))["Body"].AsArray();
        Assert.Equal(new[] { $"{kept} one 4 {w1}", $"{(int)body[1]["iTransDtId"]} three 6 {w2}" },
            body.Select(l => $"{l["iTransDtId"]} {l["sName"]} {(double)l["fQty"]} {l["iTag3"]}"));
        // The added line receives a fresh iTransDtId rather than reusing the kept one.
        Assert.NotEqual(kept, (int)body[1]["iTransDtId"]);
        Assert.Equal("Pending", (string)(await Summary(1, id))["status"]);

        // Updating through an id no document has (int.MaxValue) is refused with BadRequest instead
        // of inserting.
        Assert.Equal(HttpStatusCode.BadRequest, (await Receipt(int.MaxValue, supplier, In(asset, co, w1, 1))).Code);
    }

    [Fact]
    public async Task PurchaseOrderLine_PendingQuantityAndAssetLink()
    {
        var (co, w1, _, asset) = await Setup();
        var supplier = await Api.Master(15);
        var po = Api.Unique("PO");
        // An order line with no asset (0) and quantity 5 under a unique PO number; its line id
        // becomes the link for later receipts.
        var order = await Api.Id(Receipt(0, supplier, In(0, co, w1, 5, po)));
        var line = (int)(await Details(order, 1))["Body"][0]["iTransDtId"];
        Task<Reply> Pending() => Api.Get($"Assets/PendingQtyChk?pono={po}&SupplierName=&iCompany={co}&iLinkId={line}");

        var found = Assert.Single((await Api.Get($"Assets/GetPendingPO_search?sId={supplier}&cId={co}&pId=0")).DataJson.AsArray());
        Assert.Equal(5, (double)found["fPendingQty"]);
        // Receiving 2 against the order line leaves 5 − 2 = 3 pending, which the next check
        // returns as the string "3".
        await Api.Id(Receipt(0, supplier, In(asset, co, w1, 2, po, line)));
        var pending = await Pending();
        Assert.Equal("Available", pending.Message);
        Assert.Equal("3", (string)pending.DataJson);

        // The remaining 3 clear the line, so the pending check and the supplier's pending-PO
        // search both report nothing left.
        await Api.Id(Receipt(0, supplier, In(asset, co, w1, 3, po, line)));
        Assert.Equal("No Pending Qty", (await Pending()).Message);
        Assert.Equal("No Data", (await Api.Get($"Assets/GetPendingPO_search?sId={supplier}&cId={co}&pId=0")).Message);

        // The transaction id is appended last, so the same query can be tried with the right order
        // id and with a different one.
        var link = $"Assets/UpdateAssetGR?iDoctype=1&iFixedAsset={asset}&iTransDtId={line}&fQty=5&iTransId=";
        Assert.Equal("Updated", (await Api.Get(link + order)).Message);
        Assert.Equal(asset, (int)(await Details(order, 1))["Body"][0]["iFixedAsset"]);
        // The same line id paired with another transaction id is refused with ExpectationFailed.
        Assert.Equal(HttpStatusCode.ExpectationFailed, (await Api.Get(link + (order + 1))).Code);
    }

    [Fact]
    public async Task Issue_LimitedToStockAndLockedByLaterDocuments()
    {
        var (co, w1, _, asset) = await Setup();
        await Api.Id(Receipt(0, 0, In(asset, co, w1, 5)));
        var issued = await Move(2, 0, Out(asset, co, w1, 3));
        Assert.Equal("Inserted Successfully", issued.Message);
        var id = int.Parse(issued.Data);

        var doc = (await Api.Get($"Assets/GetTransIssueDetails?iId={id}")).DataJson;
        Assert.Equal(2, (int)doc["Header"][0]["iDocType"]);
        var line = Assert.Single(doc["Body"].AsArray());
        Assert.Equal((3.0, "2024-06-01"), ((double)line["fQty"], (string)line["iReturnDate"]));
        // Stock falls from 5 to 2 after the issue of 3, and the asset details report the same
        // figure.
        Assert.Equal(2, await Stock(asset, w1));
        Assert.Equal(5, await Stock(asset, w1, id));
        Assert.Equal(2, (double)(await Api.Get($"Assets/GetAssetDetails?iFixedasset={asset}")).DataJson[0]["fStock"]);
        // Issue summary rows carry no status field, unlike receipt rows.
        Assert.False((await Summary(2, id)).AsObject().ContainsKey("status"));

        // more than the warehouse holds, also when split over two lines
        foreach (var lines in new[] { new[] { Out(asset, co, w1, 2.5) }, new[] { Out(asset, co, w1, 1), Out(asset, co, w1, 1.5) } })
        {
            // Only 2 remain, so 2.5 is refused, both as one line and as 1 + 1.5 over two lines;
            // the check works on the total of the lines, not each line alone.
            var refused = await Move(2, 0, lines);
            Assert.Equal((HttpStatusCode.BadRequest, "Quantity not available"), (refused.Code, refused.Message));
        }

        // an update counts the stock without its own document; a later document on the asset locks it
        Assert.Equal("Updated Successfully", (await Move(2, id, Out(asset, co, w1, 5))).Message);
        // The update to 5 is allowed because stock is counted without this issue's own 3 (5
        // available), and it leaves 0 in the warehouse.
        Assert.Equal(0, await Stock(asset, w1));
        // A return of 1 on the same asset is saved after the issue, and from then on the issue can
        // no longer be updated.
        await Api.Id(Move(3, 0, Out(asset, co, w1, 1)));
        var locked = await Move(2, id, Out(asset, co, w1, 4));
        Assert.Equal((HttpStatusCode.BadRequest, "Voucher have another transaction!!"), (locked.Code, locked.Message));
    }

    [Fact]
    public async Task Transfer_MovesStockToTheDestination()
    {
        var (co, w1, w2, asset) = await Setup();
        await Api.Id(Receipt(0, 0, In(asset, co, w1, 4)));
        // A transfer of all 4 from w1 to w2 posted as doc type 5.
        var id = await Api.Id(Move(5, 0, Out(asset, co, w1, 4, w2)));
        var doc = await Details(id, 5);
        Assert.Equal(w2, (int)doc["Body"][0]["iTag7"]);
        Assert.Equal((0.0, 4.0), (await Stock(asset, w1), await Stock(asset, w2)));
        // w1 is now empty, so an issue from it is refused, while w2 can supply the full 4.
        Assert.Equal("Quantity not available", (await Move(2, 0, Out(asset, co, w1, 1))).Message);
        Assert.Equal("Inserted Successfully", (await Move(2, 0, Out(asset, co, w2, 4))).Message);
    }

    [Fact]
    public async Task Navigation_TopPrevNextAndDocNoSearch()
    {
        var (co, w1, _, asset) = await Setup();
        // Two opening documents (type 4) in a row give document numbers a < b.
        var first = await Api.Id(Move(4, 0, Out(asset, co, w1, 1)));
        var second = await Api.Id(Move(4, 0, Out(asset, co, w1, 1)));
        int DocNo(JsonNode d) => (int)d["Header"][0]["iDocNo"];
        var (a, b) = (DocNo(await Details(first, 4)), DocNo(await Details(second, 4)));
        async Task<string> Nav(string q) => (string)(await Api.Get("Assets/" + q)).DataJson;

        // itype 1 asks for the previous number before b and itype 2 for the next after a. The
        // checks accept any number in between, not only a or b.
        Assert.InRange(int.Parse(await Nav($"Get_PrevNext_TransDocNo?iDocType=4&iDocNo={b}&itype=1")), a, b - 1);
        Assert.InRange(int.Parse(await Nav($"Get_PrevNext_TransDocNo?iDocType=4&iDocNo={a}&itype=2")), a + 1, b);
        // The top number lies beyond the last saved one: nothing comes after it and searching for
        // it finds no document.
        var top = int.Parse(await Nav("Get_Top_TransDocNo?iDocType=4"));
        Assert.True(top > b);
        Assert.Equal("No Data", (await Api.Get($"Assets/Get_PrevNext_TransDocNo?iDocType=4&iDocNo={top}&itype=2")).Message);
        // Searching by document number returns the transaction id of that document.
        Assert.Equal($"{second}", await Nav($"GetDocNoSearch?docno={b}&iDocType=4"));
        Assert.Equal("Not Available", (await Api.Get($"Assets/GetDocNoSearch?docno={top}&iDocType=4")).Message);
    }

    [Fact]
    public async Task DeleteAndSuspend_RefusedWhileALaterDocumentStandsOnTheLines()
    {
        var (co, w1, _, asset) = await Setup();
        var receipt = await Api.Id(Receipt(0, 0, In(asset, co, w1, 5)));
        var issue = await Api.Id(Move(2, 0, Out(asset, co, w1, 2)));
        Task<Reply> Act(string what, int id, int type) => Api.Get($"Assets/{what}Trans?iTransId={id}&iUserId=1&iDoctype={type}");

        // The receipt cannot be deleted or suspended while the issue draws on its stock.
        var refused = await Act("Delete", receipt, 1);
        Assert.Equal((HttpStatusCode.ExpectationFailed, "Can't Delete"), (refused.Code, refused.Message));
        refused = await Act("Suspend", receipt, 1);
        Assert.Equal((HttpStatusCode.ExpectationFailed, "Can't Suspend"), (refused.Code, refused.Message));
        // The issue's id sent with the receipt doc type 1 is refused as well.
        Assert.Equal("Can't Delete", (await Act("Delete", issue, 1)).Message); // not a receipt

        // a suspended document leaves the stock and no longer stands on anything
        Assert.Equal("Suspended", (await Act("Suspend", issue, 2)).Message);
        // Once the issue is suspended its 2 units count again, giving the full 5, and the receipt
        // can then be deleted.
        Assert.Equal(5, await Stock(asset, w1));
        Assert.Equal("Deleted", (await Act("Delete", receipt, 1)).Message);
        Assert.Equal("No Data", (await Api.Get($"Assets/GetTransDetails?iId={receipt}&iDoctype=1")).Message);
        Assert.Equal("Deleted", (await Act("Delete", issue, 2)).Message);
    }

    [Fact]
    public async Task Depreciation_DeleteRefusedWhileALaterPostingStands()
    {
        var cat = await Api.Id(Api.Post("Assets/PostAssetCategory", new { sName = "Cat", sCode = Api.Unique("C"), bDepreciable = true, iUser = 1 }));
        var code = Api.Unique("A");
        // A depreciable asset in the new category, bought in January at 1200 with a life period of
        // 1.
        await Api.Id(Api.PostAsset(new { sName = code, sCode = code, iAssetType = cat,
            iPurchaseDate = "2024-01-05", fPurchaseValue = 1200.0, fLifePeriod = 1.0, bDepreciable = true, iUser = 1 }));
        // Posts depreciation for the category for one month of 2024, dated the 28th of that month.
        Task<int> Post(int month) => Api.Id(Api.Post("Assets/PostDepreciation", new { iTransId = 0, iDate = $"2024-{month:00}-28",
            iAssetType = cat, iMonth = month, iYear = 2024, iUser = 1, sNarration = "t" }));
        var (jan, feb) = (await Post(1), await Post(2));

        // January cannot be deleted or suspended on its own while the February posting stands
        // after it.
        Assert.Equal(HttpStatusCode.ExpectationFailed, (await Api.Get($"Assets/DeleteTrans?iTransId={jan}&iUserId=1&iDoctype=6")).Code);
        Assert.Equal(HttpStatusCode.ExpectationFailed, (await Api.Get($"Assets/SuspendTrans?iTransId={jan}&iUserId=1&iDoctype=6")).Code);
        // Passing both ids, comma-separated, in one call deletes them together, and February is
        // gone afterwards.
        Assert.Equal("Deleted", (await Api.Get($"Assets/DeleteTrans?iTransId={jan},{feb}&iUserId=1&iDoctype=6")).Message);
        Assert.Equal("No Data", (await Api.Get($"Assets/GetTransDetails?iId={feb}&iDoctype=6")).Message);
    }
}
