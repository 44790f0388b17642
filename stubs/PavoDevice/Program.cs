// Stand-in for the Pavo payment device's HTTPS API, which can't be had here. It answers every path
// PavoConnector and the kiosk's PavoClient post to, on 127.0.0.1 with a self-signed certificate,
// and computes each reply from the request: sale totals from the lines and price effects, a sale
// number and financial document that advance, pairing refused for another serial number.
// Start: dotnet PavoDevice.dll --urls https://127.0.0.1:4567 --serial PAV860024965
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var serial = builder.Configuration["serial"] ?? "PAV860024965";
using var key = RSA.Create(2048);
var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
var cert = X509CertificateLoader.LoadPkcs12(
    request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1)).Export(X509ContentType.Pfx), null);
builder.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(h => h.ServerCertificate = cert));
var app = builder.Build();

var sales = new List<JsonObject>();
int zNo = 1;
var mediators = new JsonArray(
    Mediator(1, "Nakit", 1), Mediator(2, "Kredi Kartı", 2), Mediator(3, "Yemek Kartı", 3),
    Mediator(4, "Açık Hesap", 4), Mediator(5, "Havale/EFT", 4));

static JsonObject Mediator(int id, string name, int type) => new() { ["Id"] = id, ["Name"] = name, ["PaymentTypeId"] = type };

JsonObject Reply(JsonNode? handle, JsonObject? data = null, string? error = null)
{
    var reply = new JsonObject { ["HasError"] = error != null, ["Message"] = error, ["TransactionHandle"] = handle?.DeepClone() };
    if (error != null) reply["ErrorCode"] = 1;
    if (data != null) reply["Data"] = data;
    return reply;
}

static decimal Dec(JsonNode? n) => n == null ? 0 : n.GetValue<decimal>();

// Applies a price effect (Rate in percent or Amount) as a discount to a price.
static decimal Apply(JsonNode? effect, decimal price) =>
    effect == null ? price
    : effect["Rate"] is JsonNode rate ? Math.Round(price - price * Dec(rate) / 100m, 2)
    : price - Dec(effect["Amount"]);

JsonObject Sale(JsonNode sale, decimal gross, decimal total, int typeId)
{
    var no = sales.Count + 1;
    var result = new JsonObject
    {
        ["Id"] = no, ["SaleNumber"] = $"S{no:D6}", ["SaleDate"] = DateTime.Now, ["TypeId"] = typeId,
        ["StatusId"] = 2, ["GrossPrice"] = gross, ["TotalPrice"] = total,
        ["OrderNo"] = sale["OrderNo"]?.DeepClone(), ["TerminalSerialNo"] = serial,
        ["AddedPayments"] = new JsonArray((sale["PaymentInformations"]?.AsArray() ?? new JsonArray())
            .Select(p => (JsonNode)new JsonObject { ["PaymentAmount"] = Dec(p!["Amount"]), ["PaymentTypeId"] = p["Mediator"]!.GetValue<int>() }).ToArray()),
        ["FinancialDocuments"] = new JsonArray(new JsonObject
        {
            ["Id"] = no, ["InvoiceNo"] = $"PAV{DateTime.Now:yyyy}{no:D9}", ["DocumentNo"] = $"{zNo:D4}-{no:D4}",
            ["InquiryLink"] = $"https://127.0.0.1/sale/{no}"
        }),
        ["SaleInquieryLink"] = $"https://127.0.0.1/sale/{no}"
    };
    sales.Add(result);
    return result;
}

void Post(string path, Func<JsonNode, JsonNode?, JsonObject> answer) =>
    app.MapPost(path, async (HttpRequest http) =>
    {
        var body = await JsonNode.ParseAsync(http.Body) ?? new JsonObject();
        var handle = body["TransactionHandle"];
        if (handle?["SerialNumber"]?.GetValue<string>() != serial)
            return Results.Json(Reply(handle, error: "Seri numarası eşleşmiyor"));
        return Results.Json(answer(body, handle));
    });

Post("/Pairing", (b, h) => Reply(h));
Post("/RebootDevice", (b, h) => Reply(h));
Post("/GetDeviceInfo", (b, h) => Reply(h, new JsonObject
{
    ["SerialNumber"] = serial, ["NetworkStatus"] = true,
    ["ListTerminals"] = new JsonArray(
        new JsonObject { ["AcquirerId"] = 62, ["AcquirerName"] = "GARANTI", ["TerminalId"] = "T0062" },
        new JsonObject { ["AcquirerId"] = 64, ["AcquirerName"] = "IS BANKASI", ["TerminalId"] = "T0064" })
}));
Post("/PaymentMediators", (b, h) => Reply(h, new JsonObject { ["PaymentMediators"] = mediators.DeepClone() }));

JsonObject CompleteSale(JsonNode b, JsonNode? h)
{
    var sale = b["Sale"]!;
    var items = sale["AddedSaleItems"]?.AsArray() ?? new JsonArray();
    if (items.Count == 0)
        return Reply(h, error: "Satış satırı yok");
    var gross = items.Sum(i => Dec(i!["ItemQuantity"]) * Dec(i["UnitPriceAmount"]));
    var total = Apply(sale["PriceEffect"], items.Sum(i => Apply(i!["PriceEffect"], Dec(i["ItemQuantity"]) * Dec(i["UnitPriceAmount"]))));
    var paid = sale["PaymentInformations"]?.AsArray().Sum(p => Dec(p!["Amount"])) ?? 0;
    if (paid < total)
        return Reply(h, error: $"Ödeme eksik: {paid} / {total}");
    return Reply(h, Sale(sale, gross, total, 1));
}
Post("/CompleteSale", CompleteSale);
Post("/InitiateSale", CompleteSale);

Post("/CurrentSale", (b, h) =>
{
    var sale = b["Sale"]!;
    var total = Dec(sale["TotalAmount"]);
    var paid = sale["PaymentInformations"]?.AsArray().Sum(p => Dec(p!["Amount"])) ?? 0;
    return total <= 0 || paid != total ? Reply(h, error: "Tahsilat tutarı ödemelerle uyuşmuyor") : Reply(h, Sale(sale, total, total, 3));
});

Post("/CancelSale", (b, h) =>
{
    var invoice = b["Sale"]?["InvoiceNo"]?.GetValue<string>();
    var original = sales.FirstOrDefault(s => s["FinancialDocuments"]![0]!["InvoiceNo"]!.GetValue<string>() == invoice);
    if (original == null)
        return Reply(h, error: "Satış bulunamadı");
    var total = Dec(original["TotalPrice"]);
    return Reply(h, Sale(new JsonObject(), total, total, b["Sale"]!["IsVoid"]?.GetValue<bool>() == true ? 4 : 5));
});

Post("/GetSaleResult", (b, h) =>
{
    var q = b["Sale"]!;
    var found = sales.FirstOrDefault(s => q["Id"] is JsonNode id ? s["Id"]!.GetValue<int>() == id.GetValue<int>()
        : q["SaleNumber"] is JsonNode no ? s["SaleNumber"]!.GetValue<string>() == no.GetValue<string>()
        : s["OrderNo"]?.GetValue<string>() == q["OrderNo"]?.GetValue<string>());
    return found == null ? Reply(h, error: "Satış bulunamadı") : Reply(h, (JsonObject)found.DeepClone());
});

Post("/CreateReport", (b, h) =>
{
    var type = b["ReportType"]?.GetValue<string>();
    var today = sales.Count;
    return type switch
    {
        "XReport" => Reply(h, new JsonObject { ["ReportResult"] = $"X RAPORU Z:{zNo} SATIS:{today}" }),
        "ZReport" => Reply(h, new JsonObject { ["ReportResult"] = $"Z RAPORU Z:{zNo++} SATIS:{today}" }),
        _ => Reply(h, error: "Bilinmeyen rapor tipi")
    };
});

Post("/PerformBatchEod", (b, h) =>
{
    var reply = Reply(h);
    reply["EodResult"] = new JsonArray(new JsonObject { ["MediatorId"] = "2", ["IsSucceeded"] = true });
    return reply;
});

app.Run();
