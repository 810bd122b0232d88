/*
 * Exercises the generic master routes over HTTP and checks the status and message strings the API
 * replies with. Each test builds its own rows with codes made by Api.Unique, so repeated runs do
 * not clash on codes. It then reads those rows back through the summary, details and lookup
 * routes. SaveMaster, Details and Delete wrap the three generic routes with user 1. The dedicated
 * Post* routes are called directly where a master has fields of its own. ImgPath reads the
 * server's image folder from its Web.config so the upload test can look at the disk.
 */
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Xunit;

namespace Ixtenex.Asset.Tests;

// Masters: PostMaster / the dedicated Post* saves, summary, details, delete and the lookup lists (03_masters.sql).
public class MastersTests
{
    // iMaster numbers of every generic procedure family (7 and 43 reach the plural and singular Condition views)
    static readonly int[] Masters = { 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 25, 39, 43 };

    /// <summary>
    /// Saves a generic master row, where id 0 inserts and a non-zero id updates that row. A null
    /// name becomes "Name " plus the code, which the summary check relies on. An empty string is
    /// not null, so ?? keeps it, and that is how the "Name is required" case is reached.
    /// </summary>
    static async Task<Reply> SaveMaster(int master, string code, string name = null, int id = 0) =>
        await Api.Post("Assets/PostMaster", new { iMaster = master, iId = id, sName = name ?? "Name " + code, sCode = code, sAltName = "alt", iUser = 1 });


    /// <summary>
    /// Fails the test unless the status is Success, so callers can index the first row of DataJson
    /// directly. For a row that should be missing, call Api.Get and check the "No Data" message
    /// instead.
    /// </summary>
    static async Task<JsonNode> Details(int id, int master)
    {
        var r = await Api.Get($"Assets/GetMasterDetails?iId={id}&iMaster={master}");
        Assert.Equal("Success", r.Status);
        return r.DataJson[0];
    }

    /// <summary>
    /// The ids are passed as text so that one call can carry a comma-separated list, as the
    /// list-delete test does.
    /// </summary>
    static Task<Reply> Delete(string ids, int master) => Api.Get($"Assets/DeleteMaster?iId={ids}&iUserId=1&iMaster={master}");

    /// <summary>
    /// Runs insert, summary, details and two deletes for each number in Masters in turn. Only the
    /// first delete's assertion names the master number, so a failure elsewhere does not say which
    /// family broke.
    /// </summary>
    [Fact]
    public async Task PostMaster_saves_every_master_which_then_reads_back_and_deletes()
    {
        foreach (var m in Masters)
        {
            var code = Api.Unique("M");
            var id = await Api.Id(SaveMaster(m, code));
            // The summary returns the master's rows for user 1, so the new row is picked out by
            // Id, and Single also fails if that id appears twice. The summary names its columns
            // Code, Name and AltName, while details uses sCode.
            var summary = (await Api.Get($"Assets/GetMasterSummary?iUserId=1&iMaster={m}")).Body.AsArray();
            var row = summary.Single(x => (int)x["Id"] == id);
            Assert.Equal((code, "Name " + code, "alt"), ((string)row["Code"], (string)row["Name"], (string)row["AltName"]));
            Assert.Equal(code, (string)(await Details(id, m))["sCode"]);

            // The first delete must answer Deleted. A second delete of the same id below answers
            // Can't Delete, the same message a row in use gets.
            var del = await Delete(id.ToString(), m);
            Assert.True(del.Status == "Success" && del.Message == "Deleted", $"master {m}: {del.Message}");
            // After the delete, details answers with the No Data message instead of a row, so the
            // Details helper, which asserts Success, can't be used here.
            Assert.Equal("No Data", (await Api.Get($"Assets/GetMasterDetails?iId={id}&iMaster={m}")).Message);
            Assert.Equal("Can't Delete", (await Delete(id.ToString(), m)).Message);
        }
    }

    /// <summary>
    /// Uses master 25 throughout. Updating a row with its own id and its unchanged code is allowed.
    /// The same code sent through an insert or through another row's id is refused.
    /// </summary>
    [Fact]
    public async Task PostMaster_updates_refuses_a_used_code_and_validates()
    {
        var code = Api.Unique("D");
        var id = await Api.Id(SaveMaster(25, code));
        var upd = await SaveMaster(25, code, "Renamed", id);
        // The update replies with the row's id as text in Data, so it is compared with
        // id.ToString().
        Assert.Equal(("Success", "Updated successfully", id.ToString()), (upd.Status, upd.Message, upd.Data));
        Assert.Equal("Renamed", (string)(await Details(id, 25))["sName"]);

        // Id 0 makes this an insert, and an insert with a code already in master 25 is refused.
        var dup = await SaveMaster(25, code);
        Assert.Equal(("Failure", "Code Already Exist"), (dup.Status, dup.Message));
        // Api.Master gives a different row of master 25, so putting the code onto it clashes even
        // though the save is an update.
        var other = await Api.Master(25);
        Assert.Equal("Code Already Exist", (await SaveMaster(25, code, "x", other)).Message);
        // the same code in another master is fine
        await Api.Id(SaveMaster(13, code));

        // A fresh code makes sure the failure comes from the empty name and not from a duplicate
        // code.
        var empty = await SaveMaster(25, Api.Unique("D"), "");
        Assert.Equal(("Failure", "Name is required"), (empty.Status, empty.Message));
    }

    /// <summary>
    /// Each dedicated route stores fields that PostMaster does not send. Each row is read back
    /// through the generic details route under its own master number: building 12, room 9, category
    /// 6, account 15, warehouse 17 and project 16.
    /// </summary>
    [Fact]
    public async Task Dedicated_saves_keep_their_own_fields()
    {
        var company = await Api.Master(14);
        var location = await Api.Master(10);
        var floor = await Api.Master(11);
        var building = await Api.Id(Api.Post("Assets/PostBuilding", new { iId = 0, sName = "B", sCode = Api.Unique("B"), iUser = 1, iLocation = location }));
        Assert.Equal(location, (int)(await Details(building, 12))["iLocation"]);
        var room = await Api.Id(Api.Post("Assets/PostRoom", new { iId = 0, sName = "R", sCode = Api.Unique("R"), iUser = 1, iBuilding = building, iFloor = floor }));
        var r = await Details(room, 9);
        Assert.Equal((building, floor), ((int)r["iBuilding"], (int)r["iFloor"]));
        var cat = await Api.Id(Api.Post("Assets/PostAssetCategory", new { iId = 0, sName = "K", sCode = Api.Unique("K"), iUser = 1, bDepreciable = true }));
        Assert.True((bool)(await Details(cat, 6))["bDepreciable"]);
        // The request field sMail comes back from details as sMailId, so the names differ between
        // the save and the read.
        var acc = await Api.Id(Api.Post("Assets/PostAccount", new { iId = 0, sName = "A", sCode = Api.Unique("A"), iUser = 1, iAcType = 1, sCity = "Dubai", sMail = "a@b.c" }));
        var a = await Details(acc, 15);
        Assert.Equal((1, "Dubai", "a@b.c"), ((int)a["iAcType"], (string)a["sCity"], (string)a["sMailId"]));
        var wh = await Api.Id(Api.Post("Assets/PostWarehouse", new { iId = 0, sName = "W", sCode = Api.Unique("W"), iUser = 1, iCompany = company }));
        Assert.Equal(company, (int)(await Details(wh, 17))["iCompany"]);

        // PostProject sends no @iType: the update follows iId, and a base-set save through PostMaster keeps the company
        var pcode = Api.Unique("P");
        var project = await Api.Id(Api.Post("Assets/PostProject", new { iId = 0, sName = "P", sCode = pcode, iUser = 1, iCompany = company }));
        // Sending the project's own id with its unchanged code must answer Updated successfully
        // with that id, not Code Already Exist.
        var upd = await Api.Post("Assets/PostProject", new { iId = project, sName = "P2", sCode = pcode, iUser = 1, iCompany = company });
        Assert.Equal(("Updated successfully", project.ToString()), (upd.Message, upd.Data));
        // The PostMaster save carries no iCompany. The details check that follows shows the
        // company set through PostProject stays while the name changes to P3.
        await Api.Id(SaveMaster(16, pcode, "P3", project));
        var p = await Details(project, 16);
        Assert.Equal(("P3", company), ((string)p["sName"], (int)p["iCompany"]));
    }

    [Fact]
    public async Task PostAsset_saves_the_uploaded_image_and_the_asset()
    {
        var company = await Api.Master(14);
        var code = Api.Unique("FA");
        var file = Api.Unique("img") + ".png";
        // Api.PostAsset takes the asset fields, the file name and the file bytes. sImagePath
        // equals the uploaded name, and the details check later expects that same name stored on
        // the row.
        var reply = await Api.PostAsset(new { iId = 0, sName = "Laptop " + code, sCode = code, iCompany = company, iPurchaseDate = "2024-03-05",
            fPurchaseValue = 1500.5, sImagePath = file, bDepreciable = true, iUser = 1, fLifePeriod = 5, iAssetAc = 0, fQty = 2, sInvNo = "INV-1" },
            file, new byte[] { 137, 80, 78, 71, 1, 2, 3 });
        Assert.Equal("Inserted successfully", reply.Message);

        Assert.True(File.Exists(Path.Combine(ImgPath(), "Asset", file)));

        // only images are stored, never over another file, and only with an asset that is saved
        var doc = Api.Unique("doc") + ".txt";
        var wrongType = await Api.PostAsset(new { sName = "Doc", sCode = Api.Unique("FA"), iUser = 1, sImagePath = doc }, doc, new byte[] { 1 });
        Assert.Equal(("Failure", "Invalid file type"), (wrongType.Status, wrongType.Message));
        // This upload reuses the first file name. It is refused, and the next assertion shows the
        // file on disk still holds the first upload's bytes.
        var sameName = await Api.PostAsset(new { sName = "Other", sCode = Api.Unique("FA"), iUser = 1, sImagePath = file }, file, new byte[] { 9 });
        Assert.Equal(("Failure", "File already exists"), (sameName.Status, sameName.Message));
        Assert.Equal(new byte[] { 137, 80, 78, 71, 1, 2, 3 }, File.ReadAllBytes(Path.Combine(ImgPath(), "Asset", file)));
        var other = Api.Unique("img") + ".jpg";
        // A new image name with the code already used by the first asset is refused. The following
        // assertion shows that neither this image nor the refused .txt file was written.
        var refused = await Api.PostAsset(new { sName = "Copy", sCode = code, iUser = 1, sImagePath = other }, other, new byte[] { 9 });
        Assert.Equal(("Failure", "Code Already Exist"), (refused.Status, refused.Message));
        Assert.False(File.Exists(Path.Combine(ImgPath(), "Asset", other)) || File.Exists(Path.Combine(ImgPath(), "Asset", doc)));
        // The insert reply carries the new asset's id as text in Data, and master 5 reads it back
        // through the generic details route.
        var a = await Details(int.Parse(reply.Data), 5);
        Assert.Equal(("Laptop " + code, "2024-03-05", 1500.5, 2.0, file, company),
            ((string)a["sName"], (string)a["dPurchaseDate"], (double)a["fPurchaseValue"], (double)a["fQty"], (string)a["sImagePath"], (int)a["iCompany"]));

        // the asset lookup: a receipt lists the company's assets; an issue only those in stock (this one has none)
        var gr = await Api.Get($"Assets/GetAsset?iSearch=2&iCompany={company}&iDocType=1&searchText={code}");
        // The receipt lookup (iDocType 1) lists the asset with fQty 0 although the asset was saved
        // with fQty 2, so this quantity is not the asset's own fQty. The issue lookup (iDocType 2)
        // then finds nothing.
        Assert.Equal(0.0, (double)gr.DataJson.AsArray().Single()["fQty"]);
        Assert.Equal("No Data", (await Api.Get($"Assets/GetAsset?iSearch=2&iCompany={company}&iDocType=2&searchText={code}")).Message);
    }

    /// <summary>
    /// Deleting a list is all or nothing. The warehouse links company to it, so the pair is refused
    /// and other still exists. Once the warehouse is deleted, the same pair deletes and Data
    /// reports the count 2.
    /// </summary>
    [Fact]
    public async Task DeleteMaster_refuses_rows_in_use_and_takes_a_list()
    {
        var company = await Api.Master(14);
        var wh = await Api.Id(Api.Post("Assets/PostWarehouse", new { iId = 0, sName = "W", sCode = Api.Unique("W"), iUser = 1, iCompany = company }));
        var other = await Api.Master(14);
        var refused = await Delete($"{other},{company}", 14);
        Assert.Equal(("Failure", "Can't Delete"), (refused.Status, refused.Message));
        Assert.Equal("Success", (await Api.Get($"Assets/GetMasterDetails?iId={other}&iMaster=14")).Status);

        Assert.Equal("Deleted", (await Delete(wh.ToString(), 17)).Message);
        // The space after the comma shows that the id list may carry blanks.
        var ok = await Delete($"{other}, {company}", 14);
        Assert.Equal(("Deleted", "2"), (ok.Message, ok.Data));
    }

    /// <summary>
    /// Every row shares one tag in its code or name, so each lookup can be narrowed to this test's
    /// rows through searchText.
    /// </summary>
    [Fact]
    public async Task Lookups_find_rows_by_search_text_type_and_company()
    {
        var tag = Api.Unique("Q");
        var company = await Api.Id(SaveMaster(14, tag + "c1", "Co " + tag));
        var company2 = await Api.Id(SaveMaster(14, tag + "c2"));
        await Api.Id(Api.Post("Assets/PostWarehouse", new { iId = 0, sName = "Wh " + tag, sCode = tag + "w1", iUser = 1, iCompany = company }));
        await Api.Id(Api.Post("Assets/PostWarehouse", new { iId = 0, sName = "Wh " + tag, sCode = tag + "w2", iUser = 1, iCompany = company2 }));
        await Api.Id(Api.Post("Assets/PostProject", new { iId = 0, sName = "Pr " + tag, sCode = tag + "p1", iUser = 1, iCompany = company2 }));
        await Api.Id(Api.Post("Assets/PostAccount", new { iId = 0, sName = "Sup " + tag, sCode = tag + "s1", iUser = 1, iAcType = 1 }));
        // iAcType 1 makes the supplier found by GetSupplier. iAcType 3 is found by GetAccumDepr
        // but not by GetDeprPLAc, as the assertions below show.
        await Api.Id(Api.Post("Assets/PostAccount", new { iId = 0, sName = "Acc " + tag, sCode = tag + "a1", iUser = 1, iAcType = 3 }));
        await Api.Id(SaveMaster(10, tag + "l1", "Loc " + tag));

        // Returns the sCode of each row. When the route does not answer Success, for example with
        // No Data, it returns an empty array so Assert.Empty can express "no match".
        async Task<string[]> Codes(string route)
        {
            var r = await Api.Get("Assets/" + route);
            return r.Status == "Success" ? r.DataJson.AsArray().Select(x => (string)x["sCode"]).ToArray() : Array.Empty<string>();
        }
        Assert.Equal(new[] { tag + "s1" }, await Codes($"GetSupplier?iSearch=0&searchText={tag}"));
        Assert.Equal(new[] { tag + "a1" }, await Codes($"GetAccumDepr?iSearch=0&searchText={tag}"));
        Assert.Empty(await Codes($"GetDeprPLAc?iSearch=0&searchText={tag}"));
        // Warehouses and projects are filtered by company. Only w1 belongs to company, and the
        // project belongs to company2 alone.
        Assert.Equal(new[] { tag + "w1" }, await Codes($"GetWarehouse?iSearch=0&iCompany={company}&searchText={tag}"));
        Assert.Equal(new[] { tag + "p1" }, await Codes($"GetProject?iSearch=0&iCompany={company2}&searchText={tag}"));
        Assert.Empty(await Codes($"GetProject?iSearch=0&iCompany={company}&searchText={tag}"));
        // iSearch 1 = by name, 2 = by code
        Assert.Equal(new[] { tag + "c1" }, await Codes($"GetCompany?iSearch=1&searchText=Co {tag}"));
        // The name text searched by code finds nothing, so iSearch picks which column is matched.
        Assert.Empty(await Codes($"GetCompany?iSearch=2&searchText=Co {tag}"));
        // The search text tag + "l" matches the location whose code is tag + "l1".
        Assert.Equal(new[] { tag + "l1" }, await Codes($"GetLocation?iSearch=2&searchText={tag}l"));

        // The seeded account type named Supplier has id 1, the same iAcType used for the supplier
        // above.
        var types = await Api.Get("Assets/GetAccountType?iSearch=1&searchText=Supplier");
        Assert.Equal(1, (int)types.DataJson[0]["iId"]);
    }

    // Imgpath of src/Ixtenex.Asset.WebAPI/Web.config, found by walking up from the working directory.
    static string ImgPath()
    {
        // Walks from the working directory up to the root and stops at the first folder holding
        // the config, so the tests find it from any folder below the repository.
        for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
        {
            var config = Path.Combine(dir.FullName, "src", "Ixtenex.Asset.WebAPI", "Web.config");
            if (File.Exists(config))
                return XDocument.Load(config).Descendants("add").First(e => (string)e.Attribute("key") == "Imgpath").Attribute("value").Value;
        }
        // Reached only when no folder on the way up holds the config.
        throw new FileNotFoundException("Web.config");
    }
}
