// Stands in for the outside HTTP APIs the app calls, so it can run and be tested on this machine:
// sign-in (app token, authorize and end-session pages, revocation), account API, donor API v4,
// CMS content, appointments, map v3, must-upgrade status, URL shortener and podcasts.
// Every answer is computed from data.json (dates are days relative to today); what the app writes
// is kept in memory until the server stops. The app reaches it through QUASAREL_SERVER (ConfigLocal).
// Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--data other.json] [--status:InMaintenance=true]
using System.Globalization;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Primitives;

var app = WebApplication.CreateBuilder(args).Build();
var data = JsonNode.Parse(File.ReadAllText(app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json")))!.AsObject();
var inv = CultureInfo.InvariantCulture;
var today = DateTime.Today;
var jsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var places = data["places"]!.AsArray().Select(p => p!.AsObject()).ToList();
var donors = data["donors"]!.AsArray().Select(d => d!.AsObject()).ToList();
var countries = data["countries"]!.AsObject();
var key = Encoding.UTF8.GetBytes(S(data["secret"]));
var life = (int)data["tokenLifetime"]!;
var revoked = new HashSet<string>();
var shortUrls = new List<string>();
var gate = new SemaphoreSlim(1);
var nextDonor = donors.Count;
// Status fields may be set from the command line too, e.g. --status:InMaintenance=true --status:MinVersion=9.0
foreach (var (k, v) in app.Configuration.GetSection("status").AsEnumerable(true)) data["status"]![k] = bool.TryParse(v, out var on) ? on : v;
const string NameId = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier";

// Collects and their slots, from each place's collects: open days, hours and the slot length per donation type.
var collects = new List<Collect>();
var slots = new List<Slot>();
foreach (var p in places)
    foreach (var c in p["collects"]!.AsArray().Select(c => c!.AsObject()))
    {
        var col = new Collect((int)c["id"]!, p, c, today.AddDays((int)c["from"]!), today.AddDays((int)c["to"]!));
        collects.Add(col);
        var days = c["days"]?.AsArray().Select(d => (int)d!).ToList();
        for (var day = Max(col.Open, today.AddDays(-1)); day <= Min(col.Close, today.AddDays(120)); day = day.AddDays(1))
            if (days == null || days.Contains((int)day.DayOfWeek == 0 ? 7 : (int)day.DayOfWeek))
                foreach (var (start, end) in Hours(c, day))
                    foreach (var type in p["types"]!.AsArray().Select(S))
                    {
                        var step = (int)data["slotMinutes"]![type]!;
                        for (var t = start; t.AddMinutes(step) <= end; t = t.AddMinutes(step))
                            slots.Add(new Slot(slots.Count + 1, col.Id, t, t.AddMinutes(step), type));
                    }
    }
var rdvs = new List<JsonObject>();
foreach (var a in data["appointments"]!.AsArray())
{
    var d = donors.First(d => S(d["IdMdd"]) == S(a!["donor"]));
    var at = today.AddDays((int)a!["day"]!).Add(TimeSpan.Parse(S(a["time"]), inv));
    var s = slots.First(s => s.Collect == (int)a["collect"]! && s.Type == S(a["type"]) && s.Start >= at && s.Free);
    s.Free = false;
    rdvs.Add(new JsonObject
    {
        ["id"] = (int)a["id"]!, ["idCréneau"] = s.Id, ["idCollecte"] = s.Collect, ["estHeureFixe"] = true, ["nom"] = S(d["Nom"]),
        ["prénom"] = S(d["Prenom"]), ["Courriel"] = S(d["Email"]), ["Mobile"] = S(d["TelephoneMobile"]), ["dateDeNaissance"] = S(d["DateNaissance"]),
        ["Entreprise"] = null, ["idWebDonneur"] = S(d["IdMdd"]), ["envoiMail"] = true, ["envoiSms"] = true, ["Application"] = "ApplicationMobile",
    });
}

// One request at a time, so the in-memory writes need no further locking (audio streams excepted).
app.Use(async (ctx, next) =>
{
    if (ctx.Request.Path.StartsWithSegments("/podcasts/audio")) { await next(); return; }
    await gate.WaitAsync();
    try { await next(); } finally { gate.Release(); }
});

// Sign-in: app token by client credentials, a sign-in page for donors (implicit flow), end-session, revocation.
app.MapPost("/connect/token", async (HttpRequest r) =>
{
    var f = await r.ReadFormAsync();
    if (Client(r, f) is not { } id) return J(new JsonObject { ["error"] = "invalid_client" }, 400);
    if (f["grant_type"] != "client_credentials") return J(new JsonObject { ["error"] = "unsupported_grant_type" }, 400);
    return J(new JsonObject { ["access_token"] = Jwt(new() { ["sub"] = id, ["client_id"] = id }), ["token_type"] = "Bearer", ["expires_in"] = life });
});
app.MapGet("/connect/authorize", (HttpRequest r) => SignInPage(r.Query, null));
app.MapPost("/connect/authorize", async (HttpRequest r) =>
{
    var f = await r.ReadFormAsync();
    string user = f["username"].ToString(), state = f["state"].ToString(), scope = f["scope"].ToString();
    var d = donors.FirstOrDefault(d => (S(d["IdMdd"]) == user || Same(S(d["Email"]), user)) && S(d["password"]) == f["password"]);
    if (d == null || BadAuthorize(f)) return SignInPage(f, "Identifiant ou mot de passe incorrect.");
    var token = Jwt(new() { ["sub"] = S(d["IdMdd"]), ["idMdd"] = S(d["IdMdd"]), [NameId] = S(d["IdMdd"]), ["client_id"] = f["client_id"].ToString(), ["scope"] = scope });
    // Any redirect_uri is followed here, since BadAuthorize only checks that one is present,
    // whereas an OAuth 2.0 authorization server redirects only to a URI registered for the client.
    return Results.Redirect($"{f["redirect_uri"]}#access_token={token}&token_type=Bearer&expires_in={life}&scope={Uri.EscapeDataString(scope)}&state={Uri.EscapeDataString(state)}");
});
app.MapGet("/connect/endsession", (HttpRequest r) =>
{
    foreach (var hint in new[] { "id_token_hint", "access_token" }) if (r.Query[hint].ToString() != "") revoked.Add(r.Query[hint].ToString());
    string back = r.Query["post_logout_redirect_uri"].ToString(), state = r.Query["state"].ToString();
    if (back == "") return Results.Content("<p>Vous êtes déconnecté.</p>", "text/html; charset=utf-8");
    // Any post_logout_redirect_uri is followed, while OpenID Connect logout redirects only to a
    // URI registered for the client.
    return Results.Redirect(state == "" ? back : $"{back}?state={Uri.EscapeDataString(state)}");
});
// The second path is the one the app builds from UserAuthServerUrl + "connect/revocation" (no slash between).
foreach (var path in new[] { "/connect/revocation", "/OIDC.Serverconnect/revocation" })
    app.MapPost(path, async (HttpRequest r) =>
    {
        var f = await r.ReadFormAsync();
        if (Client(r, f) == null) return J(new JsonObject { ["error"] = "invalid_client" }, 400);
        revoked.Add(f["token"].ToString());
        return Results.Ok();
    });

// Account API (OidcApiServer).
app.MapPost("/api/Account/ChangeMyPassword", async (HttpRequest r) =>
{
    var b = await Body(r);
    if (Donor(r) is not { } d) return Results.Unauthorized();
    if (S(b["currentPassword"]) != S(d["password"]) || S(b["password"]) == "") return J(new JsonObject { ["error"] = "Mot de passe actuel incorrect ou nouveau mot de passe vide." }, 400);
    d["password"] = S(b["password"]);
    return Results.Ok();
});
app.MapDelete("/api/Account/DeleteMe", (HttpRequest r) =>
{
    if (Donor(r) is not { } d) return Results.Unauthorized();
    donors.Remove(d);
    return J(new JsonObject { ["Succeeded"] = true, ["Errors"] = new JsonArray() });
});
app.MapPost("/api/Account/CreateDonneur", async (HttpRequest r) =>
{
    var b = await Body(r);
    if (Claims(r) == null) return Results.Unauthorized();
    string email = S(b["Email"]), pass = S(b["Password"]);
    if (email == "" || email != S(b["ConfirmEmail"]) || pass == "" || pass != S(b["ConfirmPassword"])) return Results.BadRequest();
    if (donors.Any(d => Same(S(d["Email"]), email))) return Results.Conflict();
    donors.Add(new JsonObject
    {
        ["IdMdd"] = $"{++nextDonor + 3000}WEBD", ["DUID"] = Guid.NewGuid().ToString(), ["password"] = pass, ["Nom"] = S(b["Nom"]), ["Prenom"] = S(b["Prenom"]),
        ["DateNaissance"] = S(b["DateNaissance"]), ["CodePostal"] = S(b["CodePostal"]), ["Email"] = email, ["PaysISO"] = "FR", ["Poids"] = 0, ["Taille"] = 0,
        ["preferences"] = new JsonObject { ["IsCanalEmail"] = true, ["IsCanalSMS"] = false, ["IsCanalTel"] = false, ["IsCanalCourrier"] = false, ["TransmissionADSB"] = false },
        ["donations"] = new JsonArray(), ["favorites"] = new JsonArray(),
    });
    return Results.Ok();
});
app.MapGet("/api/Account/ForgotPassword/{user}", (string user, HttpRequest r) =>
    Claims(r) == null ? Results.Unauthorized() : donors.Any(d => S(d["IdMdd"]) == user || Same(S(d["Email"]), user)) ? J(new JsonObject()) : Results.NotFound());
app.MapGet("/api/Account/ForgotUsername/{email}", (string email, HttpRequest r) =>
    Claims(r) == null ? Results.Unauthorized() : donors.Any(d => Same(S(d["Email"]), email)) ? J(new JsonObject()) : Results.NotFound());

// Donor API v4: the signed-in donor is the idMdd claim of the bearer token.
string[] profileKeys = ["Rue", "CodePostal", "BoitePostale", "Etage", "Immeuble", "Ville", "PaysISO", "TelephoneFixe", "TelephoneMobile", "TelephoneProfessionnel", "Email", "Poids", "Taille"];
var v4 = app.MapGroup("/donneurs/api");
v4.MapGet("Donneur/Informations", (HttpRequest r) => AsDonor(r, d => J(Infos(d))));
v4.MapGet("Donneur/Profil", (HttpRequest r) => AsDonor(r, d => J(Pick(d, profileKeys))));
v4.MapMethods("Donneur/Profil", ["PATCH"], async (HttpRequest r) =>
{
    var b = await Body(r);
    return AsDonor(r, d =>
    {
        foreach (var k in profileKeys.Where(b.ContainsKey)) d[k] = b[k]?.DeepClone();
        var civ = new Dictionary<int, string> { [100000000] = "Monsieur", [100000001] = "Madame", [100000002] = "Autre" };
        if (civ.TryGetValue((int?)b["Civilite"] ?? 0, out var label)) d["Civilite"] = label;
        return J(new JsonObject());
    });
});
v4.MapGet("Donneur/preferences", (HttpRequest r) => AsDonor(r, d => J(d["preferences"])));
v4.MapMethods("Donneur/preferences", ["PATCH"], async (HttpRequest r) =>
{
    var b = await Body(r);
    return AsDonor(r, d =>
    {
        var p = d["preferences"]!.AsObject();
        foreach (var k in new[] { "IsCanalEmail", "IsCanalSMS", "IsCanalTel", "IsCanalCourrier" }.Where(b.ContainsKey)) p[k] = b[k]?.DeepClone();
        if (b.ContainsKey("Adsb")) p["TransmissionADSB"] = b["Adsb"]?.DeepClone();
        return J(new JsonObject());
    });
});
v4.MapGet("Donneur/Dons", (HttpRequest r) => AsDonor(r, d =>
{
    var o = new JsonObject();
    foreach (var t in new[] { "Sang", "Plasma", "Plaquette" })
        o[t] = Arr(d["donations"]!.AsArray().Where(x => S(x!["type"]) == t).Select(x => new JsonObject
        {
            ["typeDon"] = t == "Plaquette" ? "Plaquettes" : t, ["dateDon"] = Dt(today.AddDays((int)x!["day"]!)), ["villeDon"] = S(x["city"]), ["IdMDD"] = S(d["IdMdd"]),
        }));
    return J(o);
}));
v4.MapGet("lieuxprelevement", (HttpRequest r) => AsDonor(r, d =>
    J(Arr(d["favorites"]!.AsArray().Select(i => Pick(places.First(p => (int)p["Id"]! == (int)i!), "GroupCode", "LpCode", "RegionCode", "Name", "Latitude", "Longitude"))))));
v4.MapPost("lieuxprelevement", async (HttpRequest r) =>
{
    var b = await Body(r);
    return AsDonor(r, d => Favorite(d, b, true));
});
v4.MapDelete("lieuxprelevement", async (HttpRequest r) =>
{
    var b = await Body(r);
    return AsDonor(r, d => Favorite(d, b, false));
});
// Donation pledges (no sign-in needed), kept with their id and printed.
var pledges = new List<JsonObject>();
v4.MapPost("Promesse", async (HttpRequest r) =>
{
    var b = await Body(r);
    if (S(b["Nom"]) == "" || S(b["Prenom"]) == "" || S(b["Email"]) == "") return Results.BadRequest();
    pledges.Add(b);
    b["Id"] = pledges.Count;
    app.Logger.LogInformation("Promesse {Pledge}", b.ToJsonString());
    return J(new JsonObject { ["Id"] = pledges.Count });
});
v4.MapGet("Reference/Pays", () => J(new JsonObject(countries.Select(c => KeyValuePair.Create(c.Key, (JsonNode?)S(c.Value!["name"]))))));

// CMS content, built from the data's texts; rich text is sent as docbook XML as the CMS does.
var cms = app.MapGroup("/cms");
cms.MapGet("content-load/actualite", () => J(Keyed(data["news"]!.AsArray().Select(n => new JsonObject
{
    ["Titre_actu"] = new JsonObject { ["Text"] = S(n!["title"]) },
    ["Date_actu"] = new JsonObject { ["Value"] = new JsonObject { ["Timestamp"] = new DateTimeOffset(today.AddDays((int)n["day"]!)).ToUnixTimeSeconds(), ["Offset"] = 0,
        ["Timezone"] = new JsonObject { ["Name"] = TimeZoneInfo.Local.Id, ["Transitions"] = false, ["Location"] = false } } },
    ["Chapo_actu"] = new JsonObject { ["Xml"] = Xml(null, [S(n["chapo"])]) },
    ["Image_actu"] = new JsonObject { ["Uri"] = S(n["image"]), ["AlternativeText"] = S(n["title"]) },
    ["Texte_actu"] = new JsonObject { ["Xml"] = Xml(null, n["text"]!.AsArray().Select(S)) },
}))));
cms.MapGet("content-load/temoignage", () => J(Keyed(data["testimonies"]!.AsArray().Select(t => new JsonObject
{
    ["Titre"] = new JsonObject { ["Text"] = S(t!["title"]) }, ["Content"] = new JsonObject { ["Xml"] = Xml(null, t["text"]!.AsArray().Select(S)) },
}))));
cms.MapGet("content-load/contact_page", () => J(Keyed(data["centres"]!.AsArray().Select(c => new JsonObject
{
    ["Titre_contact_page"] = new JsonObject { ["Text"] = S(c!["title"]) },
    ["Texte_contact_page"] = new JsonObject { ["Xml"] = Xml(S(c["title"]), c["lines"]!.AsArray().Select(S)) },
}))));
cms.MapGet("content-load/faq", () => J(Keyed(data["faq"]!.AsArray().Select(s => new JsonObject
{
    ["Titre"] = S(s!["Titre"]), ["Visible"] = true,
    ["Category_list"] = Keyed(s["categories"]!.AsArray().Select(c => new JsonObject
    {
        ["Titre"] = S(c!["Titre"]),
        ["Question_list"] = Keyed(c["questions"]!.AsArray().Select(q => new JsonObject
        {
            ["Id_question"] = S(q!["Id_question"]), ["Question"] = S(q["Question"]), ["Reponse"] = S(q["Reponse"]),
            ["Mots_cles"] = Keyed(q["keywords"]!.AsArray().Select(k => new JsonObject { ["Value"] = S(k) })),
        })),
    })),
}))));
cms.MapGet("content-load/donner/{type?}", (string? type) => data["quizzes"]![type ?? "sang"] is JsonArray steps ? J(Keyed(steps.Select(st => new JsonObject
{
    ["Titre"] = S(st!["Titre"]), ["Texte"] = S(st["Texte"]), ["Visible"] = true, ["Image"] = new JsonObject(),
    ["Question_list"] = Keyed(st["questions"]!.AsArray().Select(k =>
    {
        var q = data["quizQuestions"]![S(k)]!.AsObject();
        var o = Pick(q, "Titre_question", "Texte_question", "Texte_information");
        o["Choix_femme_homme"] = new JsonObject { ["Selection"] = new JsonObject { ["0"] = (int?)q["gender"] ?? 0 } };
        o["Block_lien_list"] = Keyed((q["links"]?.AsArray() ?? []).Select(l => l!.DeepClone().AsObject()));
        o["Reponse_list"] = Keyed(q["answers"]!.AsArray().Select(a => a!.DeepClone().AsObject()));
        return o;
    })),
}))) : Results.NotFound());
cms.MapGet("liste-pays", () => J(new JsonObject(countries.Select(c => KeyValuePair.Create(c.Key, (JsonNode?)S(c.Value!["name"]))))));
cms.MapGet("liste-regions-par-pays", () => J(new JsonObject(countries.Select(c => KeyValuePair.Create(c.Key,
    (JsonNode?)new JsonObject { ["nom_pays"] = S(c.Value!["name"]), ["region"] = c.Value["regions"]?.DeepClone() ?? new JsonObject() })))));
cms.MapGet("liste-contre-indication/{code}", (string code) =>
    J(Keyed((data["contraindications"]![code]?.AsArray() ?? []).Select(x => x!.DeepClone().AsObject()))));

// Must-upgrade status: its versions choose donor API v4 and map v3 in the app.
app.MapGet("/mustupgrade/api/status/AppMobile/{platform?}", () => J(data["status"]));

// Appointments: collects with their slots; a booked slot is no longer free.
var rdv = app.MapGroup("/rdv-api/v1");
rdv.MapGet("Collectes/{id:int}/info", (int id) => collects.FirstOrDefault(c => c.Id == id) is { } c ? J(CollectJson(c, null)) : Results.NotFound());
rdv.MapGet("Collectes/{id:int}", (int id, HttpRequest r) => collects.FirstOrDefault(c => c.Id == id) is { } c ? J(CollectJson(c, r)) : Results.NotFound());
rdv.MapGet("Collectes/{gr}/{lp}/{region}", (string gr, string lp, string region, HttpRequest r) =>
{
    DateTime from = Day(r.Query["CréneauxDateDébut"]) ?? today, to = Day(r.Query["CréneauxDateFin"]) ?? today.AddDays(84);
    return J(Arr(collects.Where(c => S(c.Place["GroupCode"]) == gr && S(c.Place["LpCode"]) == lp && S(c.Place["RegionCode"]) == region && c.Open <= to && c.Close >= from)
        .Select(c => CollectJson(c, r))));
});
rdv.MapGet("Collectes/dansGroupe", (HttpRequest r) =>
{
    DateTime from = Day(r.Query["DateOuvertureMinimale"]) ?? today, to = Day(r.Query["DateOuvertureMaximale"]) ?? today.AddYears(1);
    return J(Arr(collects.Where(c => r.Query["GroupeCode"].Contains(S(c.Place["GroupCode"])) && c.Open <= to && c.Close >= from).Select(c => CollectJson(c, null))));
});
rdv.MapGet("RendezVous/creneau/{id:int}", (int id) => id >= 1 && id <= slots.Count ? J(SlotJson(slots[id - 1])) : Results.NotFound());
rdv.MapGet("RendezVous/WebDonneur/{idMdd}", (string idMdd, HttpRequest r) =>
{
    var from = Day(r.Query["dateMinimumRdv"]) ?? DateTime.MinValue;
    return J(Arr(rdvs.Where(a => S(a["idWebDonneur"]) == idMdd && slots[(int)a["idCréneau"]! - 1].Start >= from)));
});
rdv.MapGet("RendezVous/{hash}/{id:int}", (string hash, int id) => hash == Hash(id) && rdvs.FirstOrDefault(a => (int)a["id"]! == id) is { } a ? J(a) : Results.NotFound());
rdv.MapPost("RendezVous", async (HttpRequest r) =>
{
    var b = await Body(r);
    if (Claims(r) == null) return Results.Unauthorized();
    if (Take(b, null) is { } error) return error;
    b["id"] = rdvs.Select(a => (int)a["id"]!).DefaultIfEmpty().Max() + 1;
    rdvs.Add(b);
    return J((int)b["id"]!);
});
rdv.MapPut("RendezVous/{hash}", async (string hash, HttpRequest r) =>
{
    var b = await Body(r);
    if (Claims(r) == null) return Results.Unauthorized();
    var id = (int?)b["id"] ?? 0;
    if (hash != Hash(id) || rdvs.FirstOrDefault(a => (int)a["id"]! == id) is not { } old) return Results.NotFound();
    if (Take(b, old) is { } error) return error;
    rdvs[rdvs.IndexOf(old)] = b;
    return J(b);
});
rdv.MapDelete("RendezVous/{hash}/{id:int}", (string hash, int id, HttpRequest r) =>
{
    if (Claims(r) == null) return Results.Unauthorized();
    if (hash != Hash(id) || rdvs.FirstOrDefault(a => (int)a["id"]! == id) is not { } a) return Results.NotFound();
    slots[(int)a["idCréneau"]! - 1].Free = true;
    rdvs.Remove(a);
    return J(true);
});

// Map v3: places in a square, by id or codes, the square to show around a point, town search.
var carto = app.MapGroup("/carto-api/v3");
carto.MapGet("samplingCollection/getmapsquare", (HttpRequest r) =>
{
    double lat = Num(r, "CenterLatitude"), lon = Num(r, "CenterLongitude");
    string city = r.Query["City"].ToString(), zip = r.Query["PostCode"].ToString();
    var near = places.Where(p => Offers(p, r) && (city == "" || Same(S(p["City"]), city)) && (zip == "" || S(p["ZipCode"]).StartsWith(zip)))
        .OrderBy(p => Km(lat, lon, Lat(p), Lon(p))).Take(3).ToList();
    var lats = near.Select(Lat).ToList(); var lons = near.Select(Lon).ToList();
    if ((city == "" && zip == "") || near.Count == 0) { lats.Add(lat); lons.Add(lon); }
    var pad = Math.Max(0.01, near.Count == 1 ? Num(r, "PaddingOneRes", 0.02) : Num(r, "Padding", 0.2) * Math.Max(lats.Max() - lats.Min(), lons.Max() - lons.Min()));
    return J(new JsonObject { ["NorthEastLatitude"] = lats.Max() + pad, ["NorthEastLongitude"] = lons.Max() + pad, ["SouthWestLatitude"] = lats.Min() - pad, ["SouthWestLongitude"] = lons.Min() - pad });
});
carto.MapGet("SamplingCollection/SearchInSquare", (HttpRequest r) =>
{
    double n = Num(r, "NorthEastLatitude"), e = Num(r, "NorthEastLongitude"), s = Num(r, "SouthWestLatitude"), w = Num(r, "SouthWestLongitude");
    double ulat = Num(r, "UserLatitude", (n + s) / 2), ulon = Num(r, "UserLongitude", (e + w) / 2);
    var found = places.Where(p => Lat(p) <= n && Lat(p) >= s && Lon(p) <= e && Lon(p) >= w && Offers(p, r) && Within(p, r).Any()).OrderBy(p => Km(ulat, ulon, Lat(p), Lon(p)));
    var limit = (int)Num(r, "Limit");
    return PlacesResult(limit > 0 ? found.Take(limit) : found, r);
});
carto.MapGet("SamplingCollection/SearchByFileNumber", (HttpRequest r) => PlacesResult(places.Where(p => (int)p["Id"]! == (int)Num(r, "FileNumber")), r));
carto.MapGet("SamplingLocation/SearchByGroupLocationCode", (HttpRequest r) => PlacesResult(places.Where(p => S(p["LpCode"]) == r.Query["SamplingLocationCode"]
    && S(p["GroupCode"]) == r.Query["GroupCode"] && (r.Query["RegionCode"].ToString() == "" || S(p["RegionCode"]) == r.Query["RegionCode"])), r));
carto.MapGet("city/searchbyinput", (string? searchString) =>
{
    var q = Fold(searchString ?? "").Trim();
    return J(Arr(places.GroupBy(p => S(p["ZipCode"])).Select(g => g.First())
        .Where(p => q != "" && (Fold(S(p["City"])).StartsWith(q) || S(p["ZipCode"]).StartsWith(q)))
        .Select(p => new JsonObject { ["Nom"] = S(p["City"]), ["CodePostal"] = S(p["ZipCode"]), ["Lat"] = Lat(p), ["Lon"] = Lon(p) })));
});

// URL shortener: signed requests (md5 of timestamp + secret); short links redirect to the long ones.
app.MapGet("/yourls/api.php", (HttpRequest r) =>
{
    // The timestamp's age is not checked, so an old signed request is still accepted, while YOURLS
    // refuses a signed request whose timestamp has expired.
    var sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(r.Query["timestamp"] + S(data["shortenerSecret"])))).ToLowerInvariant();
    if (r.Query["signature"] != sign) return J(new JsonObject { ["message"] = "Please log in", ["errorCode"] = 403 }, 403);
    var url = r.Query["url"].ToString();
    if (!url.Contains("://")) url = Uri.UnescapeDataString(url);
    if (r.Query["action"] != "shorturl" || !Uri.IsWellFormedUriString(url, UriKind.Absolute)) return J(new JsonObject { ["message"] = "Missing or malformed URL", ["errorCode"] = 400 }, 400);
    if (!shortUrls.Contains(url)) shortUrls.Add(url);
    // Keywords here are the URL's position in the list written in hex, so the first long URL gives
    // 1 and the sixteenth gives 10, while YOURLS by default counts its keywords in base 36.
    var code = (shortUrls.IndexOf(url) + 1).ToString("x");
    return J(new JsonObject { ["status"] = "success", ["shorturl"] = $"{r.Scheme}://{r.Host}/s/{code}", ["title"] = url, ["url"] = new JsonObject { ["keyword"] = code, ["url"] = url } });
});
app.MapGet("/s/{code}", (string code) =>
    int.TryParse(code, NumberStyles.HexNumber, inv, out var i) && i >= 1 && i <= shortUrls.Count ? Results.Redirect(shortUrls[i - 1]) : Results.NotFound());

// Podcasts: one show and its episodes; the audio is silence of the episode's length.
var show = data["podcast"]!["show"]!.AsObject();
var episodes = data["podcast"]!["episodes"]!.AsArray().Select(e => e!.AsObject()).ToList();
app.MapGet("/podcasts/v1/shows/slug/{slug}", (string slug, HttpRequest r) => slug != S(show["slug"]) ? Results.NotFound() : J(new JsonObject
{
    ["data"] = new JsonObject
    {
        ["id"] = S(show["id"]), ["name"] = S(show["name"]), ["slug"] = slug, ["description"] = S(show["description"]), ["type"] = "episodic",
        ["image_url"] = Abs(r, S(show["image"])), ["podcasts_count"] = episodes.Count.ToString(),
        ["listening_links"] = new JsonObject { ["data"] = Arr(show["links"]!.AsObject().Select(l => new JsonObject { ["key"] = l.Key, ["url"] = S(l.Value) })) },
    },
}));
app.MapGet("/podcasts/v1/shows/{id}/podcasts", (string id, HttpRequest r) =>
    id != S(show["id"]) ? Results.NotFound() : J(new JsonObject { ["data"] = Arr(episodes.Select(e => Episode(e, r))) }));
// The app reads this one without a "data" wrapper.
app.MapGet("/podcasts/v1/shows/{id}/podcasts/{pid}", (string id, string pid, HttpRequest r) =>
    id == S(show["id"]) && episodes.FirstOrDefault(e => S(e["id"]) == pid) is { } e ? J(Episode(e, r)) : Results.NotFound());
app.MapGet("/podcasts/audio/{id}.wav", (string id) => episodes.FirstOrDefault(e => S(e["id"]) == id) is { } e ? Results.File(Wav((int)e["seconds"]!), "audio/wav", enableRangeProcessing: true) : Results.NotFound());

// Images of the CMS and podcasts are blank placeholders.
var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg==");
app.MapFallback("{**path}", (HttpRequest r) => HttpMethods.IsGet(r.Method) && Path.GetExtension(r.Path.Value ?? "") is ".png" or ".jpg" or ".jpeg" ? Results.File(png, "image/png") : Results.NotFound());

app.Run();

// Helpers.
static string S(JsonNode? n) => n?.ToString() ?? "";
static DateTime Max(DateTime a, DateTime b) => a > b ? a : b;
static DateTime Min(DateTime a, DateTime b) => a < b ? a : b;
static string Dt(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
static bool Same(string a, string b) => Fold(a) == Fold(b);
static string Fold(string s) => new string(s.Normalize(NormalizationForm.FormD).Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray()).ToLowerInvariant();
static double Lat(JsonObject p) => (double)p["Latitude"]!;
static double Lon(JsonObject p) => (double)p["Longitude"]!;
static DateTime? Day(StringValues v) => DateTime.TryParse(v.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var d) ? d.Date : null;
static double Num(HttpRequest r, string k, double def = 0) => double.TryParse(r.Query[k], NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : def;
static bool Flag(HttpRequest r, string k, bool def = true) => bool.TryParse(r.Query[k], out var b) ? b : def;
static string Hash(int id) => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes($"donneur_id_{id}"))).ToLowerInvariant();
static string Abs(HttpRequest r, string path) => $"{r.Scheme}://{r.Host}/{path}";
static JsonObject Pick(JsonObject s, params string[] keys) => new(keys.Select(k => KeyValuePair.Create(k, s[k]?.DeepClone())));
static JsonArray Arr(IEnumerable<JsonNode?> items) => new(items.Select(i => i?.Parent == null ? i : i.DeepClone()).ToArray());
static JsonObject Keyed(IEnumerable<JsonObject> items) => new(items.Select((n, i) => KeyValuePair.Create((i + 1).ToString(), (JsonNode?)n)));
static double Km(double la1, double lo1, double la2, double lo2)
{
    double r = Math.PI / 180, a = Math.Pow(Math.Sin((la2 - la1) * r / 2), 2) + Math.Cos(la1 * r) * Math.Cos(la2 * r) * Math.Pow(Math.Sin((lo2 - lo1) * r / 2), 2);
    return 12742 * Math.Asin(Math.Sqrt(a));
}
static IEnumerable<(DateTime, DateTime)> Hours(JsonObject collect, DateTime day) => collect["hours"]!.AsArray().Select(h => S(h).Split('-'))
    .Select(h => (day.Add(TimeSpan.Parse(h[0], CultureInfo.InvariantCulture)), day.Add(TimeSpan.Parse(h[1], CultureInfo.InvariantCulture))));
static string Xml(string? title, IEnumerable<string> paras) =>
    "<section xmlns=\"http://docbook.org/ns/docbook\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" xmlns:ezxhtml=\"http://ez.no/xmlns/ezpublish/docbook/xhtml\" version=\"5.0-variant ezpublish-1.0\">"
    + (title == null ? "" : $"<title ezxhtml:level=\"3\">{SecurityElement.Escape(title)}</title>") + string.Concat(paras.Select(p => $"<para>{SecurityElement.Escape(p)}</para>")) + "</section>";
static byte[] Wav(int seconds)
{
    var b = new byte[44 + 8000 * seconds];
    using var w = new BinaryWriter(new MemoryStream(b));
    w.Write("RIFF"u8); w.Write(b.Length - 8); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
    w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8); w.Write("data"u8); w.Write(b.Length - 44);
    Array.Fill(b, (byte)128, 44, b.Length - 44);
    return b;
}

IResult J(JsonNode? n, int status = 200) => Results.Text(n?.ToJsonString(jsonOut) ?? "null", "application/json", Encoding.UTF8, status);

async Task<JsonObject> Body(HttpRequest r)
{
    var text = await new StreamReader(r.Body).ReadToEndAsync();
    var options = new JsonNodeOptions { PropertyNameCaseInsensitive = true };
    var n = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, options);
    // The account API receives some bodies as a JSON string holding the JSON object.
    if (n is JsonValue v && v.TryGetValue<string>(out var inner)) n = JsonNode.Parse(inner, options);
    return n as JsonObject ?? new JsonObject(options);
}

string Jwt(JsonObject claims)
{
    var issued = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    claims["iat"] = issued; claims["exp"] = issued + life; claims["jti"] = Guid.NewGuid().ToString("N");
    var head = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + B64(Encoding.UTF8.GetBytes(claims.ToJsonString()));
    return head + "." + Sign(head);
}
string Sign(string text) => B64(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(text)));
static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');

// The verified claims of the bearer token, or null when it is missing, forged, revoked or expired.
JsonObject? Claims(HttpRequest r)
{
    var h = r.Headers.Authorization.ToString();
    // The scheme is matched case-sensitively, so a header of "bearer x" yields no token, though
    // HTTP authentication scheme names are case-insensitive, and the Basic check in Client reads
    // its scheme the same way.
    var t = h.StartsWith("Bearer ") ? h[7..].Trim() : "";
    var parts = t.Split('.');
    if (parts.Length != 3 || revoked.Contains(t) || Sign(parts[0] + "." + parts[1]) != parts[2]) return null;
    var p = parts[1].Replace('-', '+').Replace('_', '/');
    var c = JsonNode.Parse(Convert.FromBase64String(p.PadRight(p.Length + (4 - p.Length % 4) % 4, '=')))!.AsObject();
    return (long)c["exp"]! > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? c : null;
}
JsonObject? Donor(HttpRequest r) => Claims(r)?["idMdd"] is JsonNode id ? donors.FirstOrDefault(d => S(d["IdMdd"]) == S(id)) : null;
IResult AsDonor(HttpRequest r, Func<JsonObject, IResult> f) => Donor(r) is { } d ? f(d) : Results.Unauthorized();

// The client id when the credentials (form fields or Basic header) match the data's clients.
string? Client(HttpRequest r, IFormCollection f)
{
    string? id = f["client_id"], secret = f["client_secret"];
    var h = r.Headers.Authorization.ToString();
    if (h.StartsWith("Basic "))
    {
        var pair = Encoding.UTF8.GetString(Convert.FromBase64String(h[6..])).Split(':', 2);
        (id, secret) = (Uri.UnescapeDataString(pair[0]), Uri.UnescapeDataString(pair.ElementAtOrDefault(1) ?? ""));
    }
    return id != null && data["clients"]![id] is JsonNode s && S(s) == secret ? id : null;
}

bool BadAuthorize(IEnumerable<KeyValuePair<string, StringValues>> q)
{
    var p = q.ToDictionary(k => k.Key, k => k.Value.ToString());
    return data["clients"]![p.GetValueOrDefault("client_id") ?? ""] == null || p.GetValueOrDefault("response_type") != "token" || string.IsNullOrEmpty(p.GetValueOrDefault("redirect_uri"));
}

IResult SignInPage(IEnumerable<KeyValuePair<string, StringValues>> q, string? error)
{
    if (BadAuthorize(q)) return Results.BadRequest("invalid_request");
    var e = (string s) => System.Net.WebUtility.HtmlEncode(s);
    var hidden = string.Concat(q.Where(k => k.Key is not ("username" or "password")).Select(k => $"<input type=\"hidden\" name=\"{e(k.Key)}\" value=\"{e(k.Value.ToString())}\">"));
    var hint = q.FirstOrDefault(k => k.Key is "login_hint" or "username").Value.ToString();
    return Results.Content($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Connexion</title></head><body><h1>Connexion</h1>{(error == null ? "" : $"<p>{e(error)}</p>")}"
        + $"<form method=\"post\">{hidden}<p><label>Identifiant ou e-mail <input name=\"username\" value=\"{e(hint)}\"></label></p>"
        + "<p><label>Mot de passe <input name=\"password\" type=\"password\"></label></p><button>Se connecter</button></form></body></html>", "text/html; charset=utf-8");
}

JsonObject Infos(JsonObject d)
{
    var o = Pick(d, "DUID", "IdMdd", "Civilite", "Nom", "NomMarital", "Prenom", "DateNaissance", "LieuNaissance", "GroupeSanguin", "Rhesus", "GroupeSanguinMessage");
    var dons = d["donations"]!.AsArray().Select(x => (Type: S(x!["type"]), Date: today.AddDays((int)x["day"]!))).ToList();
    foreach (var t in new[] { "Sang", "Plasma", "Plaquette" })
    {
        o[$"NombreDon{t}"] = dons.Count(x => x.Type == t);
        var next = dons.Select(x => x.Date.AddDays((int)data["eligibilityDays"]![x.Type]![t]!)).Append(today).Max();
        o[$"DateProchaineEligibilite{t}"] = Dt(next);
        o[$"LabelEligibilite{t}Mob"] = next <= today ? "Vous pouvez donner dès aujourd'hui" : $"Vous pourrez donner à partir du {next:dd/MM/yyyy}";
        var booked = rdvs.Where(a => S(a["idWebDonneur"]) == S(d["IdMdd"])).Select(a => slots[(int)a["idCréneau"]! - 1])
            .Where(s => s.Start >= DateTime.Now && s.Type.StartsWith(t)).Select(s => (DateTime?)s.Start).Min();
        o[$"DateProchainRdv{t}"] = booked == null ? null : Dt(booked.Value);
    }
    o["NombreDonTotal"] = dons.Count;
    o["NombreMaladesSoignes"] = 3 * dons.Count;
    o["LabelEligibiliteSang"] = S(o["LabelEligibiliteSangMob"]);
    o["LabelEligibilitePlaque"] = S(o["LabelEligibilitePlaquetteMob"]);
    return o;
}

IResult Favorite(JsonObject d, JsonObject b, bool add)
{
    if (places.FirstOrDefault(p => S(p["GroupCode"]) == S(b["GrCode"]) && S(p["LpCode"]) == S(b["LpCode"])) is not { } place) return Results.NotFound();
    var favorites = d["favorites"]!.AsArray();
    var held = favorites.FirstOrDefault(i => (int)i! == (int)place["Id"]!);
    if (add && held == null) favorites.Add((int)place["Id"]!);
    if (!add && held != null) favorites.Remove(held);
    return J(new JsonObject());
}

// Books the body's slot (idCréneau of idCollecte), freeing the old appointment's slot; an error result when it cannot.
IResult? Take(JsonObject b, JsonObject? old)
{
    var id = (int?)b["idCréneau"] ?? 0;
    if (id < 1 || id > slots.Count || slots[id - 1].Collect != ((int?)b["idCollecte"] ?? 0)) return Results.BadRequest("Créneau inconnu");
    var slot = slots[id - 1];
    var same = old != null && (int)old["idCréneau"]! == id;
    if (!slot.Free && !same) return Results.Conflict("Créneau déjà réservé");
    if (slot.Start < DateTime.Now) return Results.BadRequest("Créneau passé");
    if (old != null) slots[(int)old["idCréneau"]! - 1].Free = true;
    slot.Free = false;
    return null;
}

JsonObject SlotJson(Slot s) => new()
{
    ["ID"] = s.Id, ["dateHeureDébut"] = Dt(s.Start), ["dateHeureFin"] = Dt(s.End), ["estDisponible"] = s.Free, ["typeDon"] = s.Type, ["estHeureFixe"] = true,
};

// A collect; with a request, its slots between CréneauxDateDébut and CréneauxDateFin (past ones only when InclureCréneauxExpirés).
JsonObject CollectJson(Collect c, HttpRequest? r)
{
    var p = c.Place;
    DateTime from = Day(r?.Query["CréneauxDateDébut"] ?? "") ?? today, to = Day(r?.Query["CréneauxDateFin"] ?? "") ?? today.AddDays(84);
    var expired = r != null && Flag(r, "InclureCréneauxExpirés", false);
    return new JsonObject
    {
        ["id"] = c.Id, ["estSiteFixe"] = (bool)p["fixed"]!, ["nom"] = S(p["Name"]), ["Latitude"] = Lat(p), ["Longitude"] = Lon(p),
        ["adresse"] = S(p["Address1"]), ["adresseComplémentaire"] = S(p["Address2"]), ["codePostal"] = S(p["ZipCode"]), ["ville"] = S(p["City"]),
        ["téléphone"] = S(p["PhoneNumber"]), ["dateOuverture"] = Dt(c.Open), ["dateCloture"] = Dt(c.Close), ["dateDebutOnline"] = Dt(c.Online), ["dateFinOnline"] = Dt(c.Close),
        ["typesDons"] = p["types"]!.DeepClone(), ["infosComplémentaires"] = c.Src["info"]?.DeepClone(),
        ["créneaux"] = Arr(r == null ? [] : slots.Where(s => s.Collect == c.Id && s.Start.Date >= from && s.Start.Date <= to && (expired || s.Start > DateTime.Now)).Select(SlotJson)),
        ["grCode"] = S(p["GroupCode"]), ["lpCode"] = S(p["LpCode"]), ["RegionCode"] = S(p["RegionCode"]), ["Password"] = null,
        ["hidden"] = false, ["Publier"] = true, ["CollectesEvenementielles"] = new JsonArray(),
    };
}

bool Offers(JsonObject p, HttpRequest r)
{
    var t = p["types"]!.AsArray().Select(S).ToList();
    return Flag(r, "GiveBlood") && t.Contains("Sang") || Flag(r, "GivePlasma") && t.Contains("Plasma") || Flag(r, "GivePlatelets") && t.Contains("Plaquettes");
}

IEnumerable<Collect> Within(JsonObject p, HttpRequest r)
{
    DateTime from = Day(r.Query["MinDate"]) ?? today, to = Day(r.Query["MaxDate"]) ?? today.AddDays(84);
    return collects.Where(c => c.Place == p && c.Open <= to && c.Close >= from);
}

// A map place, with its collects in the MinDate..MaxDate range and, when ShowWeeklySchedule, its opening hours.
JsonObject PlaceJson(JsonObject p, HttpRequest r)
{
    var o = Pick(p, "Id", "RegionCode", "GroupCode", "LpCode", "Name", "Address1", "Address2", "ZipCode", "City", "PhoneNumber", "Latitude", "Longitude");
    var types = p["types"]!.AsArray().Select(S).ToList();
    o["RegionName"] = S(data["regions"]![S(p["RegionCode"])]);
    o["FullAddress"] = $"{S(p["Address1"])}, {S(p["ZipCode"])} {S(p["City"])}"; o["IsFixed"] = (bool)p["fixed"]!;
    o["GiveBlood"] = types.Contains("Sang"); o["GivePlasma"] = types.Contains("Plasma"); o["GivePlatelet"] = types.Contains("Plaquettes");
    double ulat = Num(r, "UserLatitude"), ulon = Num(r, "UserLongitude");
    o["Distance"] = ulat == 0 && ulon == 0 ? 0 : Math.Round(Km(ulat, ulon, Lat(p), Lon(p)), 2);
    var within = Within(p, r).ToList();
    // The collect's text: its days within the dates asked, then its hours.
    DateTime from = Day(r.Query["MinDate"]) ?? today, to = Day(r.Query["MaxDate"]) ?? today.AddDays(84);
    static string Days(DateTime a, DateTime b) => a.Date == b.Date ? $"{a:dd/MM/yyyy}" : $"du {a:dd/MM/yyyy} au {b:dd/MM/yyyy}";
    o["Collections"] = Arr(within.Select(c => new JsonObject
    {
        ["Id"] = c.Id, ["HasAppointment"] = c.Online <= DateTime.Now && c.Close >= today, ["Date"] = Dt(c.Open), ["EndDate"] = Dt(c.Close),
        ["Horaires"] = Days(Max(c.Open, from), Min(c.Close, to)) + " " + string.Join(" / ", c.Src["hours"]!.AsArray().Select(S)),
    }));
    if (Flag(r, "ShowWeeklySchedule", false) && (bool)p["fixed"]! && within.FirstOrDefault() is { } week)
    {
        var days = week.Src["days"]!.AsArray().Select(d => (int)d!).ToList();
        var names = new[] { "lundi", "mardi", "mercredi", "jeudi", "vendredi", "samedi", "dimanche" };
        o["WeeklySchedule"] = Arr(Enumerable.Range(1, 7).Select(i =>
        {
            var s = new JsonObject { ["DayName"] = names[i - 1] };
            if (!days.Contains(i)) return s;
            var h = Hours(week.Src, today).ToList();
            (s["MorningStart"], s["MorningEnd"]) = (Dt(h[0].Item1), Dt(h[0].Item2));
            if (h.Count > 1) (s["AfternoonStart"], s["AfternoonEnd"]) = (Dt(h[1].Item1), Dt(h[1].Item2));
            s["FormattedDailySchedule"] = string.Join(" / ", h.Select(x => $"{x.Item1:HH\\:mm} - {x.Item2:HH\\:mm}"));
            return s;
        }));
    }
    return o;
}

IResult PlacesResult(IEnumerable<JsonObject> found, HttpRequest r) => J(new JsonObject
{
    ["SamplingLocationEntities_SF"] = Arr(found.Where(p => (bool)p["fixed"]!).Select(p => PlaceJson(p, r))),
    ["SamplingLocationCollections"] = Arr(found.Where(p => !(bool)p["fixed"]!).Select(p => PlaceJson(p, r))),
    ["SamplingLocationEntities"] = new JsonArray(),
});

JsonObject Episode(JsonObject e, HttpRequest r)
{
    var published = Dt(today.AddDays((int)e["day"]!).AddHours(8));
    return new JsonObject
    {
        ["id"] = S(e["id"]), ["show_id"] = S(show["id"]), ["name"] = S(e["name"]), ["description"] = S(e["description"]),
        ["html_description"] = $"<p>{SecurityElement.Escape(S(e["description"]))}</p>", ["duration"] = (int)e["seconds"]!,
        ["image_url"] = Abs(r, S(show["image"])), ["audio_url"] = Abs(r, $"podcasts/audio/{S(e["id"])}.wav"), ["privacy"] = "public", ["state"] = "active",
        ["published_at"] = published, ["created_at"] = published, ["updated_at"] = published,
    };
}

record Collect(int Id, JsonObject Place, JsonObject Src, DateTime Open, DateTime Close)
{
    public DateTime Online => Open.AddDays(-((int?)Src["online"] ?? 60));
}

record Slot(int Id, int Collect, DateTime Start, DateTime End, string Type)
{
    public bool Free { get; set; } = true;
}
