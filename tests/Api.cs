// Calls the running program over HTTP (base URL from IXTENEX_BASE_URL, default http://127.0.0.1:8080/).
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace Ixtenex.Asset.Tests;

public record Reply(HttpStatusCode Code, JsonNode Body)
{
    public string Status => (string)Body?["Status"];
    public string Message => (string)Body?["MessageDescription"];
    public string Data => (string)Body?["ResultData"];
    // ResultData that holds a serialized table (or data set)
    public JsonNode DataJson => JsonNode.Parse(Data);
}

public static class Api
{
    /// <summary>
    /// One shared client for every test; a call slower than 60 seconds fails with a timeout.
    /// </summary>
    public static readonly HttpClient Http = new()
    {
        BaseAddress = new Uri(Environment.GetEnvironmentVariable("IXTENEX_BASE_URL") ?? "http://127.0.0.1:8080/"),
        Timeout = TimeSpan.FromSeconds(60)
    };

    static async Task<Reply> Read(HttpResponseMessage r)
    {
        var text = await r.Content.ReadAsStringAsync();
        // An empty body gives a null Body, so Status, Message and Data come back null rather than
        // throwing.
        return new Reply(r.StatusCode, text.Length == 0 ? null : JsonNode.Parse(text));
    }

    public static async Task<Reply> Get(string pathAndQuery) => await Read(await Http.GetAsync(pathAndQuery));

    public static async Task<Reply> Post(string path, object body) => await Read(await Http.PostAsJsonAsync(path, body));

    // The id a successful save answers with.
    public static async Task<int> Id(Task<Reply> save)
    {
        var r = await save;
        Assert.True(r.Status == "Success", $"{r.Code} {r.Message} {r.Data}");
        // Throws when ResultData is not a plain integer, so a save that answers with anything else
        // fails the test here.
        return int.Parse(r.Data);
    }

    // A new master of that iMaster number, with a code of its own.
    public static Task<int> Master(int iMaster, string name = null)
    {
        var code = Unique("M");
        // Same name pattern as SaveMaster in the masters tests.
        return Id(Post("Assets/PostMaster", new { iMaster, sName = name ?? "Name " + code, sCode = code, iUser = 1 }));
    }

    // PostAsset: a multipart form whose first field is the asset's JSON, then the file if one is given.
    public static async Task<Reply> PostAsset(object asset, string fileName = null, byte[] file = null)
    {
        // The field must be named "asset" and come before any file part.
        using var form = new MultipartFormDataContent { { JsonContent.Create(asset), "asset" } };
        if (fileName != null)
            form.Add(new ByteArrayContent(file), "image", fileName);
        return await Read(await Http.PostAsync("Assets/PostAsset", form));
    }

    // A code no earlier run has used, so tests don't trip over rows already in the database.
    public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..10];
}
