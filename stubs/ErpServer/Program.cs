// Stand-in for two outside servers that 001_ZALTEVIK talks to through RestSharp 106:
//  - the online ERP server (Session.ApiUrl = <base>/api/, Session.ApiBaseUrl = <base>/): every route of
//    RequestHelper/SyncRequests/SetupRequests, plus the two plain downloads (item-images zip, company logo);
//  - the Fattmerchant payment API (Session.FattmerchantApiBaseUrl = <base>/fattmerchant/).
// Answers are computed from data.json (beside this file, copied to the output) and from what registers post,
// which is kept in memory for the life of the process. The activation (licence) routes always refuse.
// Loopback only. Start: dotnet run --project stubs/ErpServer -- --urls http://127.0.0.1:5080
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

// Runs a loopback-only web server, exiting with 1 when a configured URL is not loopback, that
// answers register ERP and card-payment requests from a JSON data file read at startup. Downloads
// filter the file's tables by company id and return cloned rows; uploads, payments, charges and
// image zips are kept only in process memory. Uploaded rows are keyed by the cid, wid and rid
// headers plus the row id; new sales headers and cashouts take numbers from a shared counter, and
// new sale details become stock movements added to the file's stock in quantity-on-hand answers.
// Most handlers share one lock.
var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
string urls = builder.Configuration["urls"] ?? "http://127.0.0.1:5080";
foreach (string u in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
{
    string host = Uri.TryCreate(u, UriKind.Absolute, out Uri uri) ? uri.Host.Trim('[', ']') : "";
    if (host != "localhost" && !(IPAddress.TryParse(host, out IPAddress ip) && IPAddress.IsLoopback(ip)))
    {
        Console.Error.WriteLine("Refusing to listen on " + u + ": loopback addresses only.");
        return 1;
    }
}
builder.WebHost.UseUrls(urls);
var app = builder.Build();

string dataPath = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
JsonObject D = JsonNode.Parse(File.ReadAllText(dataPath)).AsObject();
object gate = new object();
var uploads = new Dictionary<string, Dictionary<string, JsonObject>>();   // table -> "cid-wid-rid-localId" -> row
var moves = new List<(long wh, long item, double qty)>();                  // stock movements from uploaded details
var giftPayments = new List<JsonObject>();
var squarePayments = new List<JsonObject>();
var charges = new List<JsonObject>();
var zips = new Dictionary<string, byte[]>();
long erpNumber = 100000, zipSeq = 0;
string[] snackTables = { "printer_setup", "snack_item_categories", "snack_item_categories_addons", "snack_item_categories_items",
    "snack_item_categories_items_default_ingredients", "snack_item_categories_items_major_selections", "snack_item_categories_items_quick_notes" };
var ci = CultureInfo.InvariantCulture;

// ---- helpers ----
JsonArray Arr(string key) => D[key] as JsonArray ?? (JsonArray)(D[key] = new JsonArray());
IEnumerable<JsonObject> Rows(string key) => Arr(key).OfType<JsonObject>();
JsonArray Of(string key, long company) => new JsonArray(Rows(key)
    .Where(r => company <= 0 || r["company_id"] == null || L(r["company_id"]) == company).Select(r => r.DeepClone()).ToArray());
long H(HttpContext c, string name) => long.TryParse(c.Request.Headers[name].ToString(), out long v) ? v : 0;
var jsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
IResult J(JsonNode n, int status = 200) => Results.Content(n.ToJsonString(jsonOut), "application/json", null, status);
IResult Fail(string field, string msg) => J(new JsonObject { ["success"] = "0", ["errors"] = new JsonObject { [field] = msg } });
string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", ci);
string Today() => DateTime.Now.ToString("yyyy-MM-dd", ci);
JsonObject Register(HttpContext c) => Rows("Registers").FirstOrDefault(r => L(r["company_id"]) == H(c, "cid")
    && L(r["pos_id"]) == H(c, "wid") && L(r["register_number"]) == H(c, "rid"));
string Flag(JsonObject reg, string key) => reg != null && L(reg[key]) == 1 ? "1" : "0";
JsonObject Item(long id) => Rows("Items").FirstOrDefault(i => L(i["id"]) == id);
double Qoh(long wh, long item) => Rows("Stock").Where(s => L(s["warehouse_id"]) == wh && L(s["item_id"]) == item).Sum(s => Num(s["qty"]))
    + moves.Where(m => m.wh == wh && m.item == item).Sum(m => m.qty);

JsonArray Permissions(long company)
{
    var rows = new JsonArray();
    long id = 0;
    string[] catalog = S(D["PermissionCatalog"]).Split(' ', StringSplitOptions.RemoveEmptyEntries);
    foreach (JsonObject g in Rows("Grants").Where(g => company <= 0 || L(g["company_id"]) == company))
    {
        var allow = S(g["allow"]).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        foreach (string p in catalog)
            rows.Add(new JsonObject
            {
                ["id"] = ++id, ["company_id"] = L(g["company_id"]), ["user_id"] = L(g["user_id"]),
                ["action"] = p.Split('.')[0], ["permission"] = p.Split('.')[1],
                ["allowed"] = allow.Contains("*") || allow.Contains(p) ? "1" : "0"
            });
    }
    return rows;
}

JsonObject GiftCard(string number)
{
    JsonObject card = Rows("GiftCards").FirstOrDefault(g => S(g["cardNumber"]) == number);
    if (card == null) return null;
    double paid = giftPayments.Where(p => S(p["cardNumber"]) == number).Sum(p => Num(p["amount"]));
    long company = L(card["company_id"]);
    return new JsonObject
    {
        ["company_id"] = company.ToString(ci), ["saCurrencyId"] = L(card["currency_id"]).ToString(ci),
        ["companyName"] = S(Rows("Companies").FirstOrDefault(x => L(x["id"]) == company)?["name"]),
        ["cardNumber"] = number, ["salesDate"] = S(card["salesDate"]),
        ["cardAmount"] = Num(card["cardAmount"]), ["totalPaid"] = Math.Round(paid, 2), ["cardBalance"] = Math.Round(Num(card["cardAmount"]) - paid, 2)
    };
}

JsonObject BasicInformation(HttpContext c, long company, bool full)
{
    string[] lists = full
        ? new[] { "Brands", "Companies", "Currencies", "CreditCardAccounts", "DiscountsMatrix", "MixAndMatch", "Bundles", "RewardPointsDefinitions",
            "BuyItemGetItem", "LoyaltyCards", "Groups", "LocalPOSPaymentOptions", "LocalPOSPaymentSettings", "References", "Salesmen",
            "StockParameters", "SubGroups", "Warehouses", "Zones", "CashoutAccounts", "Users", "UsersProfiles" }
        : new[] { "Brands", "Currencies", "CreditCardAccounts", "DiscountsMatrix", "Groups", "LocalPOSPaymentOptions", "LocalPOSPaymentSettings",
            "Salesmen", "StockParameters", "SubGroups", "LoyaltyCards", "RewardPointsDefinitions", "CashoutAccounts" };
    var o = new JsonObject();
    JsonObject reg = Register(c);
    if (full) { o["_POSMaster"] = Flag(reg, "master"); o["_POSActive"] = Flag(reg, "active"); }
    lock (gate)
    {
        foreach (string k in lists) o[k] = Of(k, company);
        o["LocalPOSPermissions"] = Permissions(company);
        o["RewardPointsPreferences"] = D["RewardPointsPreferences"].DeepClone();
        if (full)
        {
            o["PrizeItemsSubGroups"] = D["PrizeItemsSubGroups"].DeepClone();
            // Snack-restaurant menu tables go to registers that are not the master (the master uploads them).
            if (Flag(reg, "master") == "0") foreach (string t in snackTables) o[t] = Of(t, 0);
        }
    }
    return o;
}

byte[] ImagesZip(IEnumerable<JsonObject> items)
{
    using var ms = new MemoryStream();
    using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
        foreach (JsonObject i in items)
        {
            long id = L(i["id"]);
            using Stream s = zip.CreateEntry(S(i["itemPhoto"])).Open();
            s.Write(Png(64, 64, (byte)(90 + id * 37 % 160), (byte)(200 - id * 53 % 120), (byte)(120 + id * 71 % 130)));
        }
    return ms.ToArray();
}

// ---- authentication: any well-formed request passes; the hash is not verified ----
app.Use(async (c, next) =>
{
    if (c.Request.Path.StartsWithSegments("/api"))
    {
        string auth = c.Request.Headers["Authorizetion"].ToString();
        bool ok = auth.StartsWith("bearer", StringComparison.OrdinalIgnoreCase)
            && new[] { "uid", "cid", "wid", "rid" }.All(h => long.TryParse(c.Request.Headers[h].ToString(), out _));
        if (!ok)
        {
            await J(new JsonObject { ["success"] = "0", ["errors"] = new JsonObject { ["auth"] = "Missing or malformed Authorizetion/uid/cid/wid/rid headers" } }, 401).ExecuteAsync(c);
            return;
        }
    }
    else if (c.Request.Path.StartsWithSegments("/fattmerchant"))
    {
        string auth = c.Request.Headers["Authorization"].ToString();
        if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || auth.Length <= 7)
        {
            await J(new JsonObject { ["message"] = "Unauthenticated." }, 401).ExecuteAsync(c);
            return;
        }
    }
    await next();
});

// ---- licence server: always refuses, serves no key ----
app.MapPost("/api/activation/{endPoint}", (string endPoint) =>
    Fail("activation", "Activation refused: this server does not activate registers or issue pass keys (" + endPoint + ")."));

// ---- downloads ----
app.MapGet("/api/data_sync/fetch_basic_information/{company_id}", (HttpContext c, long company_id) => J(BasicInformation(c, company_id, true)));
app.MapGet("/api/setup/basic_information/{company_id}", (HttpContext c, long company_id) => J(BasicInformation(c, company_id, false)));
app.MapGet("/api/setup/settings_basic_info", () =>
{
    lock (gate)
        return J(new JsonObject
        {
            ["Companies"] = Of("Companies", 0), ["References"] = Of("References", 0), ["Warehouses"] = Of("Warehouses", 0), ["Zones"] = Of("Zones", 0),
            ["CashGroups"] = new JsonArray(Rows("Clients").Where(x => S(x["cashGrp"]) == "Yes").Select(x => x.DeepClone()).ToArray())
        });
});
app.MapGet("/api/setup/fetch_users/{company_id?}", (HttpContext c, long? company_id) =>
{
    JsonObject reg = Register(c);
    JsonArray perms = Permissions(company_id ?? 0);
    return J(new JsonObject
    {
        ["_POSActive"] = Flag(reg, "active"), ["_POSMaster"] = Flag(reg, "master"), ["Users"] = Of("Users", 0), ["UsersProfiles"] = Of("UsersProfiles", 0),
        ["LocalPOSPermissions"] = perms.Count > 0 ? perms : JsonValue.Create("")
    });
});
app.MapGet("/api/setup/fetch_cash_clients/{cash_group_id}", (long cash_group_id) =>
{
    lock (gate)
        return J(new JsonArray(Rows("Clients").Where(x => L(x["client_id"]) == cash_group_id && S(x["cashGrp"]) != "Yes").Select(x => x.DeepClone()).ToArray()));
});
app.MapGet("/api/setup/fetch_clients/{company_id}", (long company_id) => { lock (gate) return J(Of("Clients", company_id)); });
app.MapGet("/api/data_sync/fetch_clients/{company_id}", (long company_id) => { lock (gate) return J(Of("Clients", company_id)); });
app.MapGet("/api/setup/fetch_items/{company_id}", (long company_id) => J(Of("Items", company_id)));
app.MapGet("/api/data_sync/fetch_items/{company_id}", (long company_id) =>
    J(new JsonObject { ["records"] = Of("Items", company_id), ["deleted"] = Arr("DeletedItems").DeepClone() }));
app.MapGet("/api/data_sync/fetch_items_images/{company_id}/{all?}", (long company_id, string all) =>
{
    var items = Rows("Items").Where(i => S(i["itemPhoto"]) != "" && (all == "all" || company_id <= 0 || L(i["company_id"]) == company_id)).ToList();
    var map = new JsonObject();
    foreach (JsonObject i in items) map[L(i["id"]).ToString(ci)] = S(i["itemPhoto"]);
    string name = "";
    if (items.Count > 0)
        lock (gate) { name = "items_images_" + company_id + "_" + (++zipSeq) + ".zip"; zips[name] = ImagesZip(items); }
    return J(new JsonObject { ["itemImages"] = map, ["numberOfImages"] = items.Count.ToString(ci), ["fileName"] = name, ["fileURL"] = items.Count > 0 ? "files/items_images/" : "" });
});
app.MapGet("/files/items_images/{name}", (string name) =>
{
    lock (gate) return zips.TryGetValue(name, out byte[] z) ? Results.File(z, "application/zip", name) : Results.NotFound();
});
app.MapGet("/api/data_sync/remove_items_images_file/{company_id}/{fileName}", (long company_id, string fileName) =>
{
    lock (gate) return zips.Remove(fileName) ? J(new JsonObject { ["success"] = "1" }) : Fail("fileName", "No such file: " + fileName);
});
app.MapGet("/api/data_sync/fetch_company_logo_url", (HttpContext c) =>
{
    JsonObject logo = Rows("Logos").FirstOrDefault(x => L(x["company_id"]) == H(c, "cid"));
    if (logo == null) return J(new JsonObject { ["logoExists"] = "0" });
    byte[] png = LogoPng(logo);
    return J(new JsonObject
    {
        ["logoExists"] = "1", ["logoURL"] = c.Request.Scheme + "://" + c.Request.Host + "/files/logo/" + L(logo["company_id"]) + ".png",
        ["fileMd5Hash"] = Convert.ToHexStringLower(MD5.HashData(png))
    });
});
app.MapGet("/files/logo/{company_id}.png", (long company_id) =>
{
    JsonObject logo = Rows("Logos").FirstOrDefault(x => L(x["company_id"]) == company_id);
    return logo == null ? Results.NotFound() : Results.File(LogoPng(logo), "image/png");
});

// ---- upload of register data (multipart: zipFiles[<table>] flags + zip of <table>.txt JSON arrays) ----
app.MapPost("/api/data_sync/save_register_sales", async (HttpContext c) =>
{
    IFormCollection form = await c.Request.ReadFormAsync();
    long cid = H(c, "cid"), wid = H(c, "wid"), rid = H(c, "rid");
    var flagged = form.Keys.Where(k => k.StartsWith("zipFiles[") && form[k] == "1").Select(k => k[9..^1]).ToList();
    var tables = new Dictionary<string, JsonArray>();
    var errors = new JsonObject();
    IFormFile file = form.Files.FirstOrDefault();
    if (file != null)
        try
        {
            using var zip = new ZipArchive(file.OpenReadStream(), ZipArchiveMode.Read);
            foreach (ZipArchiveEntry e in zip.Entries)
            {
                using var r = new StreamReader(e.Open());
                if (JsonNode.Parse(r.ReadToEnd()) is JsonArray a) tables[Path.GetFileNameWithoutExtension(e.Name)] = a;
                else errors[e.Name] = "not a JSON array";
            }
        }
        catch (Exception ex) { errors[file.FileName ?? "zip"] = "unreadable archive: " + ex.Message; }
    foreach (string t in flagged.Where(t => !tables.ContainsKey(t))) errors[t] = "flagged but missing from the archive";
    if (errors.Count > 0) return J(new JsonObject { ["errors"] = errors });

    var o = new JsonObject();
    var processed = new List<string>();
    lock (gate)
    {
        foreach (var (table, rows) in tables.OrderBy(t => t.Key == "smvtheaders" ? 0 : 1))
        {
            if (!uploads.TryGetValue(table, out var store)) uploads[table] = store = new Dictionary<string, JsonObject>();
            var echo = new JsonArray();
            foreach (JsonObject row in rows.OfType<JsonObject>().Select(r => r.DeepClone().AsObject()))
            {
                string key = cid + "-" + wid + "-" + rid + "-" + S(row["id"]);
                bool isNew = !store.TryGetValue(key, out JsonObject old);
                if (table is "smvtheaders" or "cashouts")
                    row["erpMvtNumber"] = isNew ? ++erpNumber : L(old["erpMvtNumber"]);
                store[key] = row;
                if (table is "smvtheaders" or "cashouts") echo.Add(new JsonObject { ["id"] = L(row["id"]), ["mvtNumber"] = L(row["erpMvtNumber"]) });
                else if (table == "shifts") echo.Add(L(row["id"]));
                else if (table == "nonscannableitems") echo.Add(new JsonObject { ["id"] = L(row["id"]) });
                if (!isNew) continue;
                if (table == "smvtdetails")
                {
                    double inOut = row["inOut"] == null || S(row["inOut"]) == "" ? -1 : Num(row["inOut"]);
                    moves.Add((L(row["warehouse_id"]), L(row["item_id"]), Num(row["qty"]) * inOut));
                    string card = S(row["giftCardNumber"]);
                    if (card != "" && !Rows("GiftCards").Any(g => S(g["cardNumber"]) == card))
                    {
                        JsonObject hdr = uploads.GetValueOrDefault("smvtheaders")?.GetValueOrDefault(cid + "-" + wid + "-" + rid + "-" + S(row["header_id"]));
                        long company = L(row["company_id"]) > 0 ? L(row["company_id"]) : cid;
                        Arr("GiftCards").Add(new JsonObject
                        {
                            ["cardNumber"] = card, ["company_id"] = company,
                            ["currency_id"] = hdr != null && L(hdr["currency_id"]) > 0 ? L(hdr["currency_id"]) : L(Rows("Companies").FirstOrDefault(x => L(x["id"]) == company)?["localCurrency"]),
                            ["salesDate"] = hdr != null && S(hdr["movementDate"]) != "" ? S(hdr["movementDate"]) : Today(),
                            ["cardAmount"] = Math.Round(Num(row["qty"]) * Num(row["unitPriceLC"]), 2)
                        });
                    }
                }
                else if (table == "smvtrewardpts")
                    Arr("RewardPoints").Add(new JsonObject { ["cashClientCode"] = L(row["cashClientCode"]), ["points"] = Num(row["points"]), ["valueDate"] = S(row["valueDate"]) });
                else if (snackTables.Contains(table))
                {
                    Arr(table).OfType<JsonObject>().Where(x => L(x["id"]) == L(row["id"])).ToList().ForEach(x => Arr(table).Remove(x));
                    Arr(table).Add(row.DeepClone());
                }
            }
            if (table is "smvtheaders" or "cashouts" or "shifts" or "nonscannableitems") o[table] = echo;
            processed.Add(table + ".txt (" + rows.Count + ")");
        }
    }
    o["processedFiles"] = string.Join(", ", processed);
    return J(o);
});

// ---- other register requests ----
app.MapPost("/api/cc_payments/push_payment", async (HttpContext c) =>
{
    IFormCollection f = await c.Request.ReadFormAsync();
    if (f["provider"].ToString() == "" || Num(f["amount"].ToString()) <= 0) return J(new JsonObject { ["id"] = "0", ["errors"] = "provider and a positive amount are required" });
    lock (gate)
    {
        var p = new JsonObject
        {
            ["id"] = (squarePayments.Count + 1).ToString(ci), ["pUID"] = Guid.NewGuid().ToString("N"), ["provider"] = f["provider"].ToString(),
            ["company_id"] = H(c, "cid").ToString(ci), ["warehouse_id"] = H(c, "wid").ToString(ci), ["registerNumber"] = H(c, "rid").ToString(ci),
            ["amount"] = f["amount"].ToString(), ["tipsAmount"] = f["tipsAmount"].ToString(), ["currency_id"] = f["currency_id"].ToString(),
            ["account_id"] = f["account_id"].ToString(), ["tenderId"] = "", ["transactionId"] = "", ["description"] = "Sale " + f["mvtNumber"],
            ["status"] = "pending", ["isCollected"] = "0", ["addedOn"] = Now(), ["collectedOn"] = ""
        };
        squarePayments.Add(p);
        return J(p.DeepClone());
    }
});
app.MapGet("/api/cc_payments/fetch_payment", (string id, string pUID) =>
{
    lock (gate)
    {
        JsonObject p = squarePayments.FirstOrDefault(x => S(x["id"]) == id && S(x["pUID"]) == pUID);
        return p == null ? J(new JsonObject { ["id"] = "0" }) : J(p.DeepClone());
    }
});
app.MapGet("/api/data_sync/fetch_giftcard_balance", (string cardNumber) =>
{
    lock (gate) return J(GiftCard(cardNumber ?? "") ?? new JsonObject { ["cardNumber"] = "" });
});
app.MapGet("/api/data_sync/is_giftcard_sold", (string cardNumber) =>
{
    lock (gate) return J(new JsonObject { ["exists"] = GiftCard(cardNumber ?? "") != null });
});
app.MapGet("/api/data_sync/fetch_reward_points_balance", (long clientCode) =>
{
    lock (gate)
    {
        var pts = Rows("RewardPoints").Where(r => L(r["cashClientCode"]) == clientCode).ToList();
        double active = pts.Where(r => string.CompareOrdinal(S(r["valueDate"]), Today()) <= 0).Sum(r => Num(r["points"]));
        return J(new JsonObject { ["active"] = (long)Math.Floor(active), ["inactive"] = (long)Math.Floor(pts.Sum(r => Num(r["points"])) - active) });
    }
});
app.MapPost("/api/data_sync/add_giftcard_payment", async (HttpContext c) =>
{
    IFormCollection f = await c.Request.ReadFormAsync();
    string number = f["cardNumber"].ToString();
    double amount = Num(f["cardAmount"].ToString());
    lock (gate)
    {
        JsonObject card = GiftCard(number);
        string error = card == null ? "Gift card " + number + " was never sold."
            : amount <= 0 ? "The amount must be greater than zero."
            : L(f["currency_id"].ToString()) > 0 && S(card["saCurrencyId"]) != L(f["currency_id"].ToString()).ToString(ci) ? "The gift card is in another currency."
            : amount > Num(card["cardBalance"]) + 0.005 ? "The amount exceeds the card balance of " + Num(card["cardBalance"]).ToString("0.00", ci) + "."
            : null;
        if (error != null)
        {
            var e = new JsonObject { ["Error"] = new JsonObject { ["amount"] = error } };
            if (card != null) e["Card"] = card;
            return J(e);
        }
        var p = new JsonObject
        {
            ["id"] = giftPayments.Count + 1, ["company_id"] = L(card["company_id"]), ["cardNumber"] = number, ["client_id"] = f["client_id"].ToString(),
            ["amount"] = amount, ["scAmount"] = amount, ["stock_mvtheader_id"] = "", ["createdOn"] = Now()
        };
        giftPayments.Add(p);
        return J(new JsonObject { ["Card"] = GiftCard(number), ["CardPayment"] = p.DeepClone() });
    }
});
app.MapPost("/api/clients/save_cash_client", async (HttpContext c) =>
{
    IFormCollection f = await c.Request.ReadFormAsync();
    string F(string k) => f["client[" + k + "]"].ToString().Trim();
    if (F("name") == "") return Fail("name", "The client name is required.");
    lock (gate)
    {
        long id = L(F("id")), cid = H(c, "cid");
        JsonObject reg = Register(c), row;
        if (id > 0)
        {
            row = Rows("Clients").FirstOrDefault(x => L(x["id"]) == id);
            if (row == null) return Fail("id", "Client " + id + " does not exist.");
        }
        else
        {
            long groupId = L(F("client_id")) > 0 ? L(F("client_id")) : L(reg?["default_cash_group_id"]);
            JsonObject group = Rows("Clients").FirstOrDefault(x => L(x["id"]) == groupId && S(x["cashGrp"]) == "Yes");
            if (group == null) return Fail("client_id", "No cash group " + groupId + ".");
            long company = L(group["company_id"]);
            row = new JsonObject
            {
                ["id"] = Rows("Clients").Max(x => L(x["id"])) + 1, ["company_id"] = company, ["currency_id"] = L(group["currency_id"]),
                ["client_id"] = groupId, ["code"] = Rows("Clients").Where(x => L(x["company_id"]) == company).Max(x => L(x["code"])) + 1,
                ["type"] = "Ca", ["cashGrp"] = "No", ["maturDay"] = 0
            };
            Arr("Clients").Add(row);
        }
        foreach (string k in new[] { "name", "add1", "phone1", "phone2", "email", "priority", "comm", "financialRegistrationNumber" }) row[k] = F(k);
        foreach (string k in new[] { "salesman_id", "reference_id", "limit" }) if (F(k) != "") row[k] = L(F(k));
        var o = new JsonObject { ["success"] = "1", ["client"] = row.DeepClone() };
        string cardNbr = f["loyaltyCard[cardNbr]"].ToString().Trim();
        if (cardNbr != "")
        {
            long clientId = L(row["id"]), active = f["loyaltyCard[isActive]"] == "0" ? 0 : 1;
            JsonObject taken = Rows("LoyaltyCards").FirstOrDefault(x => S(x["cardNbr"]) == cardNbr && L(x["client_id"]) != clientId && L(x["isActive"]) == 1);
            if (taken != null)
                o["card"] = new JsonObject { ["success"] = "0", ["errors"] = new JsonObject { ["cardNbr"] = "Card " + cardNbr + " is allocated to another client." }.ToJsonString(jsonOut) };
            else
            {
                JsonObject a = Rows("LoyaltyCards").FirstOrDefault(x => S(x["cardNbr"]) == cardNbr && L(x["client_id"]) == clientId);
                if (a == null)
                    Arr("LoyaltyCards").Add(a = new JsonObject
                    {
                        ["id"] = Rows("LoyaltyCards").Select(x => L(x["id"])).DefaultIfEmpty(0).Max() + 1, ["company_id"] = L(row["company_id"]),
                        ["allocationDate"] = Today(), ["cardNbr"] = cardNbr, ["referrer_client_id"] = clientId, ["client_id"] = clientId
                    });
                a["isActive"] = active;
                o["card"] = new JsonObject { ["success"] = "1", ["data"] = a.ToJsonString(jsonOut) };
            }
        }
        return J(o);
    }
});
app.MapPost("/api/clients/save_discount_matrix", async (HttpContext c) =>
{
    IFormCollection f = await c.Request.ReadFormAsync();
    string F(string k) => f["discount[" + k + "]"].ToString().Trim();
    JsonNode Opt(string k, bool dbl) => F(k) == "" ? null : dbl ? JsonValue.Create(Num(F(k))) : JsonValue.Create(L(F(k)));
    // Dates are stored (and downloaded) as yyyy-MM-dd, as the POS compares them; an empty to date is stored as null, which
    // the POS reads as open-ended. The answer gives the dates back as MM/dd/yyyy, the form the POS posts and reads them in.
    string Day(string k, string form = "yyyy-MM-dd") => DateTime.TryParse(F(k), ci, DateTimeStyles.None, out DateTime d) ? d.ToString(form, ci) : null;
    if (Day("fromDate") == null || (F("toDate") != "" && Day("toDate") == null))
        return Fail("fromDate", "A valid from date is required, and a valid to date when one is given.");
    if (Num(F("discount")) <= 0 && Num(F("sellingPrice")) <= 0) return Fail("discount", "Give a discount or a selling price.");
    if (L(F("client_id")) <= 0 && L(F("cash_client_id")) <= 0) return Fail("client_id", "Give a client or a cash client.");
    lock (gate)
    {
        long cid = L(F("company_id")) > 0 ? L(F("company_id")) : H(c, "cid");
        long itemId = L(F("item_id"));
        string itemCode = F("itemCode"), search = f["searchItemCode"].ToString().Trim();
        if (search != "")
        {
            JsonObject item = Rows("Items").FirstOrDefault(i => L(i["company_id"]) == cid && (S(i["code"]) == search || S(i["barCode"]) == search));
            if (item == null) return Fail("itemCode", "No item has code or barcode " + search + ".");
            itemId = L(item["id"]); itemCode = S(item["code"]);
        }
        long id = L(F("id"));
        JsonObject row = id > 0 ? Rows("DiscountsMatrix").FirstOrDefault(x => L(x["id"]) == id) : null;
        if (id > 0 && row == null) return Fail("id", "Discount " + id + " does not exist.");
        if (row == null) Arr("DiscountsMatrix").Add(row = new JsonObject { ["id"] = Rows("DiscountsMatrix").Select(x => L(x["id"])).DefaultIfEmpty(0).Max() + 1 });
        row["company_id"] = cid; row["fromDate"] = Day("fromDate"); row["toDate"] = F("toDate") == "" ? null : Day("toDate");
        foreach (string k in new[] { "client_id", "cash_client_id", "group_id", "sub_group_id", "brand_id", "priority" }) row[k] = Opt(k, false);
        row["item_id"] = itemId > 0 ? JsonValue.Create(itemId) : null; row["itemCode"] = itemCode;
        row["discount"] = Opt("discount", true); row["sellingPrice"] = Opt("sellingPrice", true);
        JsonObject answer = row.DeepClone().AsObject();
        answer["fromDate"] = Day("fromDate", "MM/dd/yyyy"); answer["toDate"] = F("toDate") == "" ? null : Day("toDate", "MM/dd/yyyy");
        return J(new JsonObject { ["success"] = "1", ["discount"] = answer });
    }
});
app.MapPost("/api/clients/delete_discount_matrix", async (HttpContext c) =>
{
    long id = L((await c.Request.ReadFormAsync())["id"].ToString());
    lock (gate)
    {
        JsonObject row = Rows("DiscountsMatrix").FirstOrDefault(x => L(x["id"]) == id);
        if (row == null) return Fail("id", "Discount " + id + " does not exist.");
        Arr("DiscountsMatrix").Remove(row);
        return J(new JsonObject { ["success"] = "1" });
    }
});
app.MapPost("/api/data_sync/pos_shift_inventory", async (HttpContext c) =>
{
    IFormCollection f = await c.Request.ReadFormAsync();
    long wh = L(f["warehouse_id"].ToString()), itemId = L(f["item_id"].ToString());
    lock (gate)
    {
        if (Item(itemId) == null) return J(new JsonObject { ["success"] = "0", ["Error"] = "Item " + itemId + " does not exist." });
        if (f["shift"].ToString() == "") return J(new JsonObject { ["success"] = "0", ["Error"] = "The shift is required." });
        double qoh = Qoh(wh, itemId);
        return J(new JsonObject { ["success"] = "1", ["qoh"] = qoh });
    }
});
app.MapGet("/api/reports/pos_shift_negative_inventory_by_warehouse", (string shift) =>
{
    // shift = "<warehouse_id>-<register, 3 digits>-<user_o_id>-<openedOnDate> <openedOnTime>"
    string[] p = (shift ?? "").Split('-', 4);
    if (p.Length < 4 || !long.TryParse(p[0], out long wh)) return Fail("shift", "Malformed shift key.");
    string[] opened = p[3].Split(' ', 2);
    lock (gate)
    {
        JsonObject found = uploads.GetValueOrDefault("shifts")?.Values.FirstOrDefault(s => L(s["warehouse_id"]) == wh && L(s["registerNumber"]) == L(p[1])
            && L(s["user_o_id"]) == L(p[2]) && S(s["openedOnDate"]) == opened[0] && S(s["openedOnTime"]) == (opened.Length > 1 ? opened[1] : ""));
        var head = new JsonObject();
        if (found != null) foreach (var kv in found) head[kv.Key] = kv.Value is JsonValue v && v.GetValueKind() == System.Text.Json.JsonValueKind.String ? S(v) : kv.Value?.ToJsonString();
        else { head["warehouse_id"] = wh.ToString(ci); head["registerNumber"] = L(p[1]).ToString(ci); head["user_o_id"] = p[2]; head["openedOnDate"] = opened[0]; head["openedOnTime"] = opened.Length > 1 ? opened[1] : ""; }
        var table = new JsonArray();
        foreach (JsonObject i in Rows("Items").Where(i => S(i["service"]) != "Yes"))
        {
            double q = Qoh(wh, L(i["id"]));
            if (q < 0) table.Add(new JsonObject { ["item_id"] = L(i["id"]), ["code"] = S(i["code"]), ["name"] = S(i["name"]), ["qoh"] = q });
        }
        return J(new JsonObject { ["shift"] = head, ["shiftNegativeInventory"] = new JsonObject { ["Table0"] = table } });
    }
});
app.MapGet("/api/testing_only/echo", (HttpContext c) =>
    J(new JsonObject { ["getData"] = string.Join("\\n", c.Request.Query.Select(q => q.Key + " = " + q.Value)) }));

// ---- Fattmerchant (plain stand-in: no card is read; a queued charge is approved at once) ----
app.MapGet("/fattmerchant/terminal/register", () => J(Arr("Terminals").DeepClone()));
app.MapPost("/fattmerchant/terminal/charge/queue", async (HttpContext c) =>
{
    IFormCollection f = await c.Request.ReadFormAsync();
    JsonObject terminal = Rows("Terminals").FirstOrDefault(t => S(t["id"]) == f["register"].ToString());
    double total = Num(f["total"].ToString());
    string invalid = terminal == null ? "register: the selected terminal does not exist" : total <= 0 ? "total: must be greater than 0" : null;
    if (invalid != null) return J(new JsonObject { ["id"] = "", ["success"] = false, ["message"] = "The given data was invalid.", ["validation"] = invalid }, 422);
    lock (gate)
    {
        var ch = new JsonObject
        {
            ["id"] = Guid.NewGuid().ToString(), ["type"] = "charge", ["success"] = true, ["message"] = "Approved", ["total"] = total,
            ["meta"] = new JsonObject { ["tax"] = Num(f["meta[tax]"].ToString()), ["subtotal"] = Num(f["meta[subtotal]"].ToString()), ["invoiceId"] = f["meta[invoiceId]"].ToString() },
            ["register"] = S(terminal["id"]), ["printReceipt"] = f["printReceipt"].ToString(), ["created_at"] = Now(),
            ["response"] = new JsonObject { ["AuthCode"] = RandomNumberGenerator.GetInt32(100000, 999999).ToString(ci), ["PNRef"] = (charges.Count + 70000001).ToString(ci) }
        };
        charges.Add(ch);
        return J(new JsonObject { ["id"] = S(ch["id"]), ["success"] = true, ["message"] = "Charge queued on " + S(terminal["nickname"]) });
    }
});
app.MapGet("/fattmerchant/transaction/{id}", (string id) =>
{
    lock (gate)
    {
        JsonObject ch = charges.FirstOrDefault(x => S(x["id"]) == id);
        return ch == null ? J(new JsonObject { ["id"] = id, ["success"] = false, ["message"] = "Transaction not found" }, 404) : J(ch.DeepClone());
    }
});
app.MapGet("/fattmerchant/transaction", (string type, string total, string startDate, string order) =>
{
    lock (gate)
    {
        var list = charges.Where(x => (string.IsNullOrEmpty(type) || S(x["type"]) == type)
                && (string.IsNullOrEmpty(total) || Math.Abs(Num(x["total"]) - Num(total)) < 0.005)
                && (string.IsNullOrEmpty(startDate) || string.CompareOrdinal(S(x["created_at"]), startDate) >= 0))
            .OrderBy(x => S(x["created_at"])).ToList();
        if (!"ASC".Equals(order, StringComparison.OrdinalIgnoreCase)) list.Reverse();
        return J(new JsonObject
        {
            ["current_page"] = 1, ["from"] = list.Count > 0 ? 1 : 0, ["to"] = list.Count, ["total"] = list.Count,
            ["data"] = new JsonArray(list.Select(x => x.DeepClone()).ToArray())
        });
    }
});

app.Run();
return 0;

// ---- value helpers (JSON from data.json or posted text) ----
static string S(JsonNode n) => n == null ? "" : n is JsonValue v && v.TryGetValue(out string s) ? s : n.ToJsonString();
static double Num(object o)
{
    string s = o is JsonNode n ? S(n) : o?.ToString() ?? "";
    return double.TryParse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
}
static long L(object o) => (long)Math.Round(Num(o));

static byte[] LogoPng(JsonObject logo) => Png((int)L(logo["width"]), (int)L(logo["height"]), 255, 255, 255);

// A plain RGB PNG of one colour, built by hand (signature, IHDR, zlib IDAT, IEND).
static byte[] Png(int w, int h, byte r, byte g, byte b)
{
    var raw = new byte[h * (1 + 3 * w)];
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++) { int i = y * (1 + 3 * w) + 1 + 3 * x; raw[i] = r; raw[i + 1] = g; raw[i + 2] = b; }
    using var z = new MemoryStream();
    using (var zs = new ZLibStream(z, CompressionLevel.Optimal)) zs.Write(raw);
    var png = new MemoryStream();
    png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
    void Chunk(string type, byte[] data)
    {
        byte[] t = Encoding.ASCII.GetBytes(type);
        png.Write(BE((uint)data.Length)); png.Write(t); png.Write(data);
        uint crc = 0xFFFFFFFF;
        foreach (byte by in t.Concat(data)) { crc ^= by; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1)); }
        png.Write(BE(~crc));
    }
    Chunk("IHDR", BE((uint)w).Concat(BE((uint)h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
    Chunk("IDAT", z.ToArray());
    Chunk("IEND", Array.Empty<byte>());
    return png.ToArray();
}
static byte[] BE(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
