// Stand-in for the inPos fiscal device, which can't be had here. It listens on 127.0.0.1 and
// answers InposConnector's command lines ("CMD:payload", reply "OKAAY:..." or "ERROR:..."):
// pairing only for its own serial number, departments kept in memory, and a DocumentResponse
// computed from each document request (total less its line and document discounts, receipt
// number that advances, Z number, time, one payment response per request payment).
// Start: dotnet InposDevice.dll <port> <serial>
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;

var port = args.Length > 0 ? int.Parse(args[0]) : 59000;
var serial = args.Length > 1 ? args[1] : "T60008697969";
var state = new object();
JsonNode departments = new JsonArray();
int receiptNo = 1, zNo = 1;

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"inPos stand-in {serial} on 127.0.0.1:{port}");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Serve(client));
}

void Serve(TcpClient client)
{
    using var stream = client.GetStream();
    using var reader = new StreamReader(stream);
    using var writer = new StreamWriter(stream) { AutoFlush = true };
    var paired = false;
    string? line;
    while ((line = reader.ReadLine()) != null)
    {
        var cmd = line.Length >= 6 && line[5] == ':' ? line[..5] : "";
        var data = cmd.Length > 0 ? line[6..] : line;
        string reply;
        lock (state)
            reply = cmd == "START" ? ((paired = data == serial) ? "OKAAY:" : "ERROR:Sicil numarası eşleşmiyor")
                : !paired ? "ERROR:Eşleşme yok"
                : Answer(cmd, data);
        writer.WriteLine(reply);
    }
}

string Answer(string cmd, string data)
{
    switch (cmd)
    {
        case "PINGG":
            return "OKAAY:";
        case "SEDEP":
            var items = JsonNode.Parse(data)?["Items"];
            if (items is not JsonArray list || list.Count == 0)
                return "ERROR:Departman listesi boş";
            departments = list.DeepClone();
            return "OKAAY:";
        case "RPRTX":
            return "OKAAY:";
        case "RPRTZ":
            zNo++;
            receiptNo = 1;
            return "OKAAY:";
        case "CDOCU":
            return Document(JsonNode.Parse(data)!);
        default:
            return "ERROR:Desteklenmeyen komut " + cmd;
    }
}

string Document(JsonNode request)
{
    var items = request["Items"]?.AsArray() ?? new JsonArray();
    var payments = request["Payments"]?.AsArray() ?? new JsonArray();
    decimal Dec(JsonNode? n) => n?.GetValue<decimal>() ?? 0;
    // A discount (DocumentItemDiscount) of Type PERCENT (0) takes Percentage percent, VALUE (1) its Amount.
    decimal Less(decimal amount, JsonNode? discount) => discount == null ? amount
        : amount - (Dec(discount["Type"]) == 0 ? Math.Round(amount * Dec(discount["Percentage"]) / 100m, 2) : Dec(discount["Amount"]));
    var total = Less(items.Sum(i => Less(Math.Round(Dec(i!["Quantity"]) * Dec(i["Price"]), 2), i["Discount"])), request["Discount"]);
    var paid = payments.Sum(p => Dec(p!["Amount"]));
    if (items.Count == 0 || paid < total)
        return $"ERROR:Ödeme eksik: {paid} / {total}";
    var response = new JsonObject
    {
        ["Success"] = true,
        ["DocumentId"] = request["DocumentId"]?.DeepClone(),
        ["FisNo"] = (receiptNo++).ToString(),
        ["Zno"] = zNo.ToString(),
        ["OkcSerialNo"] = serial,
        ["Time"] = DateTime.Now,
        ["Payments"] = new JsonArray(payments.Select(p => (JsonNode)new JsonObject
        {
            ["DocumentPaymentId"] = p!["DocumentPaymentId"]?.DeepClone(),
            ["Type"] = p["Type"]?.DeepClone(),
            ["PaidTotal"] = Dec(p["Amount"]),
            ["Success"] = true
        }).ToArray())
    };
    return "OKAAY:" + response.ToJsonString();
}
