// Stands in for the organisation's backend (content, articles, members, documents, passes, media),
// the app stores' version pages and the video site's watch page, which cannot be reached from here.
// Every answer is computed from the JSON files and images under data/.
using System.Collections.Concurrent;
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Backend;

public static class BackendServer
{
    static readonly JsonNodeOptions IgnoreCase = new() { PropertyNameCaseInsensitive = true };

    /// <summary>Starts the server on <paramref name="url"/>, reading data from <paramref name="dataDir"/> (default: data/ beside the assembly).</summary>
    public static async Task<WebApplication> StartAsync(string url = "http://127.0.0.1:5199", string? dataDir = null)
    {
        dataDir ??= Path.Combine(AppContext.BaseDirectory, "data");
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        // Session GUID -> member user name. Issued sessions are kept in a file too, so that they
        // outlive a restart of this stand-in as a real backend's sessions do.
        var sessionFile = Path.Combine(Path.GetTempPath(), "renvirel-backend-sessions.txt");
        var sessions = new ConcurrentDictionary<string, string>(File.Exists(sessionFile)
            ? File.ReadAllLines(sessionFile).Select(l => l.Split(' ')).Where(p => p.Length == 2).Select(p => KeyValuePair.Create(p[0], p[1]))
            : []);

        JsonObject Load(string file) => (JsonObject)ResolveDates(JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, file)), IgnoreCase)!);

        // ---- content and articles ----
        app.MapGet("/v1/content", () =>
        {
            var data = Load("content.json");
            var root = new JsonObject();
            foreach (var (name, value) in data.ToList())
            {
                if (name == "Updated") continue;
                data.Remove(name);
                root[name] = name == "Dictionaries"
                    ? new JsonArray(((JsonObject)value!).Select((d, i) => (JsonNode)new JsonObject
                    { ["Id"] = (i + 1).ToString(), ["Key"] = d.Key, ["Value"] = d.Value!.DeepClone(), ["Updated"] = data["Updated"]!.DeepClone() }).ToArray())
                    : value;
            }
            return Json(root);
        });

        app.MapGet("/v1/article", (HttpRequest req, string? region) =>
        {
            if (RegionArticles(region) is not { } articles) return Error(400, "REGION", $"Unknown region '{region}'.");
            var content = Load("content.json");
            var paths = Load("articles.json")["Paths"]!;
            var types = Load("articles.json")["Types"]!.AsArray().Select(t => (string)t!).ToList();
            var ids = articles.Select(a => (string)a["Id"]!).ToHashSet();
            string Titles(JsonObject a, string list, string table) => string.Join(", ", Ids(a, list)
                .Select(id => (string?)content[table]!.AsArray().FirstOrDefault(x => (string?)x!["Id"] == id)?["Title"]).Where(t => t != null));
            JsonArray Relations(string list, bool inRegionOnly = false) => new(articles.SelectMany(a => Ids(a, list)
                .Where(o => !inRegionOnly || ids.Contains(o))
                .Select(o => (JsonNode)new JsonObject { ["ArticleId"] = a["Id"]!.DeepClone(), ["ObjectId"] = o })).ToArray());

            var root = new JsonObject
            {
                ["Articles"] = new JsonArray(articles.Select(a =>
                {
                    var type = (string)a["Type"]!;
                    var slug = type.ToLowerInvariant().Replace(' ', '-');
                    var video = (string?)a["Video"];
                    return (JsonNode)new JsonObject
                    {
                        ["Id"] = a["Id"]!.DeepClone(), ["ParentId"] = (string?)a["Parent"] ?? slug, ["Title"] = a["Title"]!.DeepClone(),
                        ["Metadescription"] = a["Summary"]?.DeepClone() ?? "",
                        ["Metakeywords"] = string.Join(", ", new[] { Titles(a, "Topics", "Topics"), Titles(a, "Interests", "Interests") }.Where(s => s != "")),
                        ["Updated"] = (a["Updated"] ?? a["Date"])!.DeepClone(), ["Body"] = a["Body"]!.DeepClone(), ["Date"] = a["Date"]!.DeepClone(),
                        ["Url"] = $"https://www.renvirel.example/{(string?)paths[type] ?? slug}/{a["Id"]}",
                        ["Video"] = string.IsNullOrEmpty(video) ? "" : $"{req.Scheme}://{req.Host}{video}",
                        ["AudioFile"] = (string?)a["AudioFile"] ?? "", ["Image"] = (string?)a["Image"] ?? "",
                        ["SortOrder"] = (int?)a["SortOrder"] ?? 0, ["ArticleType"] = types.IndexOf(type) + 1, ["ArticleTypeName"] = type,
                        ["SitecoreItemPath"] = $"/content/{slug}/{a["Id"]}", ["SitecoreTemplateName"] = type,
                        ["AdvertType"] = (int?)a["AdvertType"] ?? 0, ["ArticleRelationType"] = (int?)a["ArticleRelationType"] ?? 0,
                        ["YouTubeVideoLength"] = ""
                    };
                }).ToArray()),
                ["AuthorArticleRelations"] = Relations("Authors"),
                ["RolesArticleRelations"] = Relations("Roles"),
                ["RegionsArticleRelations"] = Relations("Regions"),
                ["InterestsArticleRelations"] = Relations("Interests"),
                ["TopicsArticleRelations"] = Relations("Topics"),
                ["ArticleToArticleRelations"] = Relations("Related", inRegionOnly: true),
                ["SupportToArticleRelations"] = Relations("Support"),
            };
            return Json(root);
        });

        app.MapGet("/v1/popular", (string? region) =>
        {
            if (RegionArticles(region) is not { } articles) return Error(400, "REGION", $"Unknown region '{region}'.");
            return Json(new JsonObject
            {
                ["Articles"] = new JsonArray(articles.Where(a => (int?)a["PageViews"] > 0).OrderByDescending(a => (int)a["PageViews"]!)
                    .Select(a => (JsonNode)new JsonObject { ["Id"] = a["Id"]!.DeepClone(), ["PageViews"] = a["PageViews"]!.DeepClone() }).ToArray())
            });
        });

        app.MapGet("/v1/mediasync", (string? region) =>
        {
            if (RegionArticles(region) is not { } articles) return Error(400, "REGION", $"Unknown region '{region}'.");
            var names = articles.Select(a => (string?)a["Image"])
                .Concat(Load("content.json")["Images"]!.AsArray().Select(i => (string?)i!["Url"]))
                .Where(n => !string.IsNullOrEmpty(n)).Distinct();
            using var buffer = new MemoryStream();
            using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create, true))
                foreach (var name in names)
                    zip.CreateEntryFromFile(Path.Combine(dataDir, "media", name!), name!);
            return Results.File(buffer.ToArray(), "application/zip", "media.zip");
        });

        List<JsonObject>? RegionArticles(string? region)
        {
            if (!Load("content.json")["Regions"]!.AsArray().Any(r => (string?)r!["Id"] == region)) return null;
            return Load("articles.json")["Articles"]!.AsArray().Select(a => (JsonObject)a!).Where(a => Ids(a, "Regions").Contains(region)).ToList();
        }

        // ---- sign-in and member data ----
        app.MapPost("/v1/login", async (HttpRequest req) =>
        {
            var body = await ReadBody(req);
            string? user = (string?)body?["UserName"], password = (string?)body?["Password"];
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
                return Json(LoginFailure("Enter your user name and password."), 400);
            var member = Members().FirstOrDefault(m => string.Equals((string?)m["UserName"], user, StringComparison.OrdinalIgnoreCase));
            if (member == null || (string?)member["Password"] != password)
                return Json(LoginFailure("The user name or password is not correct."), 401);

            var session = Guid.NewGuid().ToString();
            sessions[session] = (string)member["UserName"]!;
            lock (sessions) File.AppendAllText(sessionFile, $"{session} {sessions[session]}\n");
            var current = CurrentProduct(member);
            return Json(new JsonObject
            {
                ["SessionGuid"] = session, ["IsMember"] = true, ["PartyId"] = member["MemberId"]!.DeepClone(), ["Role"] = member["Role"]!.DeepClone(),
                ["Segment"] = member["Segment"]!.DeepClone(), ["SubSegment"] = member["SubSegment"]!.DeepClone(),
                ["MemberStatus"] = member["MemberStatus"]!.DeepClone(),
                ["MembershipStatus"] = current == null ? "No current membership" : (double)current["totalOutstandingBalance"]! > 0 ? "Balance due" : "Paid",
                ["Country"] = member["Country"]!.DeepClone(), ["Firstname"] = member["Firstname"]!.DeepClone(),
                ["Lastname"] = member["Lastname"]!.DeepClone(), ["Membernumber"] = member["Membernumber"]!.DeepClone(), ["ValidationDescription"] = ""
            });
        });

        app.MapGet("/v2/members/{id}/products", (HttpRequest req, string id, string? effectiveDate, string? status) =>
        {
            if (SignedIn(req, id) is not { } member) return NotSignedIn(req, id);
            var statuses = (status ?? "").Trim('[', ']').Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (statuses.Length == 0) return Error(400, "STATUS", "Give at least one status code.");
            if (!DateTime.TryParseExact(effectiveDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                return Error(400, "DATE", "effectiveDate must be yyyyMMdd.");
            var products = Products(member).Where(p => statuses.Contains((string?)p["statusCode"]) && Date(p["effectiveDate"]) <= date);
            return Json(new JsonObject
            {
                ["ValidationCode"] = "", ["ValidationDescription"] = "", ["Successful"] = true,
                ["ProductList"] = new JsonArray(products.Select(p => { var o = p.DeepClone(); o["WorkCircumstances"] ??= new JsonArray(); return o; }).ToArray())
            });
        });

        app.MapPost("/v2/products/{reference}/documents", async (HttpRequest req, string reference) =>
        {
            var member = Members().FirstOrDefault(m => Products(m).Any(p => (string?)p["displayReference"] == reference));
            if (member == null) return Error(404, "PRODUCT", $"No product '{reference}'.");
            if (SignedIn(req, (string)member["UserName"]!) == null) return Error(403, "SESSION", "This session may not read this product.");
            var body = await ReadBody(req);
            if ((string?)body?["ParentRefTypeCodeIn"] != "600" || (string?)body?["DocumentName"] != "Statement_Of_Membership_Only")
                return Error(404, "DOCUMENT", "Only the statement of membership (parent type 600) is available.");
            var product = Products(member).First(p => (string?)p["displayReference"] == reference);
            var pdf = string.Equals((string?)body?["ReturnPDF"], "true", StringComparison.OrdinalIgnoreCase) ? Convert.ToBase64String(Pdf(
            [
                "Statement of membership",
                $"{member["Firstname"]} {member["Lastname"]}, membership number {member["Membernumber"]}",
                $"{ProductName(product)} ({reference}), {product["statusDescription"]}",
                $"Cover from {Date(product["effectiveDate"]):d MMMM yyyy} to {Date(product["expiryDate"]):d MMMM yyyy}",
                $"Issued {DateTime.Today:d MMMM yyyy}"
            ])) : "";
            return Json(new JsonObject
            {
                ["Successful"] = true, ["ValidationCode"] = "", ["ValidationDescription"] = "",
                ["Documents"] = new JsonObject { ["DisplayReference"] = reference, ["DocumentName"] = "Statement_Of_Membership_Only", ["PdfContent"] = pdf }
            });
        });

        app.MapGet("/v2/members/{id}/MembershipCardInfo", (HttpRequest req, string id) =>
            SignedIn(req, id) is not { } member ? NotSignedIn(req, id)
            : Card(member) is not { } card ? Error(404, "CARD", "No membership in force today.")
            : Json(new JsonObject { ["MembershipCardInfo"] = card }));

        app.MapGet("/v2/members/{id}/googlePassRENVIREL", (HttpRequest req, string id) =>
        {
            if (SignedIn(req, id) is not { } member) return NotSignedIn(req, id);
            if (Card(member) is not { } card) return Error(404, "CARD", "No membership in force today.");
            static string B64Url(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var claims = new JsonObject
            {
                ["iss"] = Load("members.json")["Organisation"]!.DeepClone(), ["typ"] = "savetowallet",
                ["payload"] = new JsonObject { ["genericObjects"] = new JsonArray(new JsonObject
                {
                    ["id"] = $"membership.{card["MembershipNumber"]}", ["cardTitle"] = card["CardName"]!.DeepClone(),
                    ["header"] = $"{card["Firstname"]} {card["Lastname"]}", ["barcode"] = card["MembershipNumber"]!.DeepClone(),
                    ["validTimeInterval"] = new JsonObject { ["start"] = card["StartDate"]!.DeepClone(), ["end"] = card["ExpiryDate"]!.DeepClone() }
                }) }
            };
            // The token is left unsigned: its header says alg none and its third part is empty.
            // Google Wallet's save-to-wallet JWTs must be signed with the issuer's service-account
            // key, so only the shape of the payload is imitated here.
            return Json(new JsonObject { ["Content"] = B64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + B64Url(claims.ToJsonString()) + "." });
        });

        app.MapGet("/v2/members/{id}/applePassRENVIREL", (HttpRequest req, string id) =>
        {
            if (SignedIn(req, id) is not { } member) return NotSignedIn(req, id);
            if (Card(member) is not { } card) return Error(404, "CARD", "No membership in force today.");
            var pass = Encoding.UTF8.GetBytes(new JsonObject
            {
                ["formatVersion"] = 1, ["passTypeIdentifier"] = "pass.com.renvirel.membership", ["serialNumber"] = card["MembershipNumber"]!.DeepClone(),
                ["organizationName"] = Load("members.json")["Organisation"]!.DeepClone(), ["description"] = card["CardName"]!.DeepClone(),
                ["expirationDate"] = card["ExpiryDate"]!.DeepClone(),
                ["generic"] = new JsonObject
                {
                    ["primaryFields"] = new JsonArray(new JsonObject { ["key"] = "name", ["label"] = "Member", ["value"] = $"{card["Firstname"]} {card["Lastname"]}" }),
                    ["secondaryFields"] = new JsonArray(new JsonObject { ["key"] = "number", ["label"] = "Membership number", ["value"] = card["MembershipNumber"]!.DeepClone() })
                }
            }.ToJsonString());
            // The archive holds just pass.json and a manifest of SHA-1 hashes, as a .pkpass does.
            // It has no signature file and no icon image, and pass.json has no teamIdentifier.
            // Apple Wallet opens only signed passes that carry an icon.
            using var buffer = new MemoryStream();
            using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create, true))
            {
                using (var s = zip.CreateEntry("pass.json").Open()) s.Write(pass);
                using (var s = zip.CreateEntry("manifest.json").Open())
                    s.Write(Encoding.UTF8.GetBytes(new JsonObject { ["pass.json"] = Convert.ToHexStringLower(SHA1.HashData(pass)) }.ToJsonString()));
            }
            return Json(new JsonObject { ["FileContents"] = Convert.ToBase64String(buffer.ToArray()) });
        });

        IEnumerable<JsonObject> Members() => Load("members.json")["Members"]!.AsArray().Select(m => (JsonObject)m!);

        JsonObject? Member(string id) => Members().FirstOrDefault(m =>
            string.Equals((string?)m["UserName"], id, StringComparison.OrdinalIgnoreCase) || (string?)m["MemberId"] == id);

        // The member named by {id} (user name or member id), when the request's session was issued to that member.
        JsonObject? SignedIn(HttpRequest req, string id)
        {
            var session = req.Headers["SessionEGUID"].FirstOrDefault(s => !string.IsNullOrEmpty(s)) ?? req.Headers["authentication_token"].FirstOrDefault();
            var member = Member(id);
            return member != null && session != null && sessions.TryGetValue(session, out var user) && user == (string?)member["UserName"] ? member : null;
        }

        IResult NotSignedIn(HttpRequest req, string id) =>
            Member(id) == null ? Error(404, "MEMBER", $"No member '{id}'.") : Error(401, "SESSION", "Sign in as this member first.");

        JsonObject? CurrentProduct(JsonObject member)
        {
            var inForce = Load("members.json")["InForceStatuses"]!.AsArray().Select(s => (string?)s).ToList();
            return Products(member).Where(p => inForce.Contains((string?)p["statusCode"]) && Date(p["effectiveDate"]) <= DateTime.Today && Date(p["expiryDate"]) > DateTime.Today)
                .OrderByDescending(p => Date(p["effectiveDate"])).FirstOrDefault();
        }

        string ProductName(JsonNode product) => (string?)Load("members.json")["ProductTypes"]![(string)product["productTypeCode"]!] ?? (string)product["productTypeCode"]!;

        JsonObject? Card(JsonObject member) => CurrentProduct(member) is not { } p ? null : new JsonObject
        {
            ["Firstname"] = member["Firstname"]!.DeepClone(), ["Lastname"] = member["Lastname"]!.DeepClone(),
            ["CardName"] = ProductName(p), ["MembershipNumber"] = member["Membernumber"]!.DeepClone(), ["UserName"] = member["UserName"]!.DeepClone(),
            ["StartDate"] = p["effectiveDate"]!.DeepClone(), ["ExpiryDate"] = p["expiryDate"]!.DeepClone(),
            ["TotalOutstandingBalance"] = p["totalOutstandingBalance"]!.DeepClone()
        };

        // ---- stores and the video site ----
        app.MapGet("/store/android", (string? id) => StoreApp(id) is not { } a
            ? Results.Content("<html><body><p>We couldn't find that app.</p></body></html>", "text/html", Encoding.UTF8, 404)
            : Results.Content($"<html><head><title>{a["Name"]}</title></head><body><h1>{a["Name"]}</h1>" +
                $"<script>var appVersion = [[\"{a["AndroidVersion"]}\"]];</script></body></html>", "text/html", Encoding.UTF8));

        app.MapGet("/store/apple/lookup", (string? bundleId) =>
        {
            var found = StoreApp(bundleId) is { } a
                ? new JsonArray(new JsonObject { ["bundleId"] = a["BundleId"]!.DeepClone(), ["trackName"] = a["Name"]!.DeepClone(), ["version"] = a["AppleVersion"]!.DeepClone() })
                : new JsonArray();
            return Json(new JsonObject { ["resultCount"] = found.Count, ["results"] = found });
        });

        JsonNode? StoreApp(string? bundleId) => Load("store.json")["Apps"]!.AsArray().FirstOrDefault(a => (string?)a!["BundleId"] == bundleId);

        JsonNode? Video(string? id) => Load("articles.json")["Videos"]!.AsArray().FirstOrDefault(v => (string?)v!["Id"] == id);

        app.MapGet("/video/watch", (string? v) => Video(v) is not { } video
            ? Results.Content("<html><body><p>This video isn't available.</p></body></html>", "text/html", Encoding.UTF8, 404)
            : Results.Content($"<html><head><title>{video["Title"]}</title></head><body><script>var player = {{\"videoDetails\":{{\"videoId\":\"{v}\",\"lengthSeconds\":\"{video["LengthSeconds"]}\"}}}};</script></body></html>",
                "text/html", Encoding.UTF8));

        app.MapGet("/video/embed/{id}", (string id) => Video(id) is not { } video
            ? Results.Content("<html><body><p>This video isn't available.</p></body></html>", "text/html", Encoding.UTF8, 404)
            : Results.Content($"<html><body><h1>{video["Title"]}</h1><p>{TimeSpan.FromSeconds((int)video["LengthSeconds"]!):g}</p></body></html>", "text/html", Encoding.UTF8));

        app.MapFallback((HttpRequest req) => Error(404, "NOTFOUND", $"No such call: {req.Method} {req.Path}"));

        await app.StartAsync();
        return app;
    }

    static IResult Json(JsonNode node, int status = 200) => Results.Content(node.ToJsonString(), "application/json", Encoding.UTF8, status);

    static IResult Error(int status, string code, string description) =>
        Json(new JsonObject { ["Successful"] = false, ["ValidationCode"] = code, ["ValidationDescription"] = description }, status);

    static JsonObject LoginFailure(string description) => new()
    { ["SessionGuid"] = "", ["IsMember"] = false, ["ValidationDescription"] = description };

    static async Task<JsonNode?> ReadBody(HttpRequest req)
    {
        try { return JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync(), IgnoreCase); }
        catch (System.Text.Json.JsonException) { return null; }
    }

    static IEnumerable<string> Ids(JsonNode article, string list) => article[list]?.AsArray().Select(x => (string)x!) ?? [];

    static IEnumerable<JsonObject> Products(JsonObject member) => member["Products"]!.AsArray().Select(p => (JsonObject)p!);

    static DateTime Date(JsonNode? node) => DateTime.Parse((string)node!, CultureInfo.InvariantCulture);

    /// <summary>Turns "today", "today+N" and "today-N" (days) into dates, so memberships stay current whenever the data is read.</summary>
    static JsonNode ResolveDates(JsonNode node)
    {
        switch (node)
        {
            case JsonObject o:
                foreach (var (k, v) in o.ToList()) if (v != null) o[k] = ResolveDates(v.DeepClone());
                break;
            case JsonArray a:
                for (var i = 0; i < a.Count; i++) if (a[i] != null) a[i] = ResolveDates(a[i]!.DeepClone());
                break;
            case JsonValue v when v.TryGetValue(out string? s) && Regex.Match(s, @"^today([+-]\d+)?$") is { Success: true } m:
                return DateTime.Today.AddDays(m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0).ToString("yyyy-MM-ddTHH:mm:ss");
        }
        return node;
    }

    /// <summary>A one-page PDF (Helvetica, one text line per entry) with its cross-reference table.</summary>
    static byte[] Pdf(IEnumerable<string> lines)
    {
        var text = "BT /F1 12 Tf 72 740 Td 18 TL" + string.Concat(lines.Select(l => $" ({l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")}) '")) + " ET";
        string[] objects =
        [
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            $"<< /Length {Encoding.Latin1.GetByteCount(text)} >>\nstream\n{text}\nendstream"
        ];
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets) pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }
}
