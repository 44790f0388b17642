// Stand-in for the kiosk's back-office cloud, which can't be had here: the API calls ZensaroClient
// makes, the update feed, a plain kiosk page, and the SignalR hub "retail-pos-hub" that
// RetailPosSocket joins. A tester sends the hub's calls to a terminal and reads its replies through
// /test/... . Bound to 127.0.0.1.
// Start: dotnet Cloud.dll --urls http://127.0.0.1:5080 --users demo:secret [--version 9.9.9.9]
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSignalR();
var state = new CloudState(builder.Configuration);
builder.Services.AddSingleton(state);
var app = builder.Build();

string? Bearer(HttpRequest r) =>
    r.Headers.Authorization.ToString() is var h && h.StartsWith("Bearer ") ? h[7..] : r.Query["access_token"].FirstOrDefault();

app.MapPost("/api/token", async (HttpRequest r) =>
{
    var body = await JsonNode.ParseAsync(r.Body);
    var user = body?["username"]?.GetValue<string>() ?? "";
    var password = Encoding.UTF8.GetString(Convert.FromBase64String(body?["password"]?.GetValue<string>() ?? ""));
    if (!state.Users.TryGetValue(user, out var expected) || expected != password)
        return Results.Unauthorized();
    var expires = DateTime.Now.AddHours(1);
    var token = state.Sign($"{user}.{expires.Ticks}");
    return Results.Json(new { Token = token, ClientId = 7, ClientName = "Demo Market", Expires = expires, IsUser = true });
});

bool Authorized(HttpRequest r) => state.Valid(Bearer(r));

app.MapPost("/api/client/terminals/selectlist-exe", (HttpRequest r) =>
    Authorized(r) ? Results.Json(new { Items = state.Terminals.Values.Select(t => new { Id = t["Id"]!.GetValue<int>(), Name = t["Name"]!.GetValue<string>(), AppInstanceId = t["AppInstanceId"]?.GetValue<string>() }) })
    : Results.Unauthorized());

app.MapPost("/api/client/terminals/edit-settings/{id}", async (string id, HttpRequest r) =>
{
    if (!Authorized(r))
        return Results.Unauthorized();
    if (!int.TryParse(id, out var tid) || !state.Terminals.TryGetValue(tid, out var terminal))
        return Results.BadRequest(new { Result = -1, Err = "Terminal bulunamadı: " + id });
    var settings = await JsonNode.ParseAsync(r.Body);
    terminal["AppInstanceId"] = settings?["AppInstanceId"]?.DeepClone();
    terminal["Settings"] = settings;
    return Results.Json(new { Result = 1 });
});

app.MapGet("/test/terminals/{id:int}", (int id) => Results.Json(state.Terminals[id]));

app.MapGet("/update/kiosk.xml", () => Results.Text(
    $"<?xml version=\"1.0\"?><item><version>{state.LatestVersion}</version><url>http://127.0.0.1/download/Zensaro.Kiosk-{state.LatestVersion}.zip</url></item>", "text/xml"));

app.MapGet("/", (HttpRequest r) => Results.Text(
    $"<html><body><h1>Zensaro Kiosk</h1><p>client {r.Query["clientId"]}, terminal {r.Query["terminalId"]}</p>" +
    (r.Query["reset"] == "true" ? "<script>localStorage.clear();sessionStorage.clear();</script>" : "") + "</body></html>", "text/html"));

app.MapHub<RetailPosHub>("/retail-pos-hub");

// Tester: POST /test/send/{terminalId}/{method} with a RetailPosRequest body (empty for ExeClose and
// the scale calls); GET /test/replies/{terminalId} lists what the terminal sent back.
app.MapPost("/test/send/{terminalId}/{method}", async (string terminalId, string method, HttpRequest r, IHubContext<RetailPosHub> hub) =>
{
    var body = await new StreamReader(r.Body).ReadToEndAsync();
    var client = hub.Clients.Group("terminal-" + terminalId);
    if (string.IsNullOrWhiteSpace(body))
        await client.SendAsync(method);
    else
        await client.SendAsync(method, JsonNode.Parse(body));
    return Results.Ok();
});
app.MapGet("/test/replies/{terminalId}", (string terminalId) =>
    Results.Json(state.Replies.GetOrAdd(terminalId, _ => new ConcurrentQueue<JsonObject>()).ToArray()));

app.Run();

public class CloudState
{
    public readonly Dictionary<string, string> Users = new();
    public readonly ConcurrentDictionary<int, JsonObject> Terminals = new();
    public readonly ConcurrentDictionary<string, ConcurrentQueue<JsonObject>> Replies = new();
    public readonly string LatestVersion;

    // A token is "user.expiryTicks.signature", so it stays valid across a restart of the stand-in.
    private static readonly byte[] Key = Encoding.UTF8.GetBytes("cloud stand-in token key");

    public string Sign(string payload) => payload + "." + Convert.ToHexString(System.Security.Cryptography.HMACSHA256.HashData(Key, Encoding.UTF8.GetBytes(payload)));

    public bool Valid(string? token) =>
        token?.Split('.') is [var user, var ticks, _] && Sign($"{user}.{ticks}") == token
        && long.TryParse(ticks, out var t) && new DateTime(t) > DateTime.Now;

    public CloudState(IConfiguration config)
    {
        foreach (var pair in (config["users"] ?? "demo:secret").Split(','))
            Users[pair.Split(':')[0]] = pair.Split(':')[1];
        LatestVersion = config["version"] ?? "1.0.0.0";
        Terminals[1] = new JsonObject { ["Id"] = 1, ["Name"] = "Kasa 1" };
        Terminals[2] = new JsonObject { ["Id"] = 2, ["Name"] = "Kasa 2", ["AppInstanceId"] = "kasa-2-instance" };
    }
}

public class RetailPosHub(CloudState state) : Hub
{
    public override async Task OnConnectedAsync()
    {
        var http = Context.GetHttpContext()!;
        var auth = http.Request.Headers.Authorization.ToString();
        var token = auth.StartsWith("Bearer ") ? auth[7..] : http.Request.Query["access_token"].ToString();
        if (!state.Valid(token))
        {
            Context.Abort();
            return;
        }
        await Groups.AddToGroupAsync(Context.ConnectionId, "terminal-" + http.Request.Query["terminalId"]);
        Context.Items["terminal"] = http.Request.Query["terminalId"].ToString();
    }

    private void Keep(string method, JsonObject reply)
    {
        reply["Method"] ??= method;
        state.Replies.GetOrAdd((string)Context.Items["terminal"]!, _ => new()).Enqueue(reply);
    }

    public void ResultPing(JsonObject r) => Keep("ResultPing", r);
    public void ResultReport(JsonObject r) => Keep("ResultReport", r);
    public void ResultPay(JsonObject r) => Keep("ResultPay", r);
    public void ResultPrinter(JsonObject r) => Keep("ResultPrinter", r);
    public void SendWeight(JsonObject r) => Keep("SendWeight", r);
}
