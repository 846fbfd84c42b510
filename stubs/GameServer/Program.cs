// Stand-in for the game's server: the REST+JSON routes the BS* services and the FetchService family call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
WebApplication app = builder.Build();
GameStore store = new GameStore();

// Remote config files: --config DIR, by default the repo's Resources/JSON.
string projectDir = typeof(GameStore).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ProjectDir").Value;
string configDir = Path.GetFullPath(app.Configuration["config"] ?? Path.Combine(projectDir, "..", "..", "Resources", "JSON"));

app.Use(async (context, next) =>
{
    try
    {
        await next(context);
    }
    catch (Exception e)
    {
        bool refused = e is ApiError;
        int status = refused ? ((ApiError)e).Status : e is JsonException || e is FormatException ? 400 : 500;
        if (!refused) Console.WriteLine(e);
        context.Response.StatusCode = status;
        await context.Response.WriteAsJsonAsync(new Dictionary<string, string> { ["error"] = e.Message });
    }
});

// ACCOUNTS

app.MapPost("/users", async (HttpRequest req) =>
{
    JsonObject body = await Body(req);
    return Reply(store.Run(() => store.CreateUser(Str(body, "name"), Str(body, "email"), Str(body, "userUniq"), Id(body, "userId"),
        body["invited"]?.GetValue<bool>() ?? false, Header(req, "X-Password"), Header(req, "X-Facebook-Token"))));
});

app.MapPost("/users/login", async (HttpRequest req) =>
{
    JsonObject body = await Body(req);
    float? rating = body["rating"] != null ? (float)body["rating"].GetValue<double>() : null;
    return Reply(store.Run(() => store.Login(Str(body, "uuid"), Str(body, "userUniq"), Id(body, "userId"), Str(body, "pushToken"), rating,
        Header(req, "X-Password"), Header(req, "X-Facebook-Token"))));
});

app.MapGet("/users/{uuid}", (HttpRequest req, string uuid) =>
    Reply(store.Run(() => store.GetUser(uuid, Header(req, "X-Secret")))));

app.MapPut("/users/{uuid}", async (HttpRequest req, string uuid) =>
{
    JsonObject body = await Body(req);
    return Reply(store.Run(() => store.UpdateUser(Me(req, uuid), Str(body, "name"), Str(body, "email"), Str(body, "userUniq"), Id(body, "userId"))));
});

app.MapPut("/users/{uuid}/friends", async (HttpRequest req, string uuid) =>
{
    JsonObject body = await Body(req);
    List<string> ids = (body["facebookIds"] as JsonArray ?? new JsonArray()).Select(id => id.ToString()).ToList();
    return Reply(store.Run(() => store.SubmitFriends(Me(req, uuid), ids)));
});

app.MapPost("/feedback", async (HttpRequest req) =>
{
    JsonObject body = await Body(req);
    return Reply(store.Run(() => store.PostFeedback(Str(body, "userUuid"), Header(req, "X-Secret"), Str(body, "message"))));
});

// GAMES

app.MapGet("/users/{uuid}/games", (HttpRequest req, string uuid) =>
{
    string since = req.Query["changedSince"];
    DateTime? changedSince = since != null
        ? DateTime.Parse(since, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal) : null;
    return Reply(store.Run(() => store.GetGames(Me(req, uuid), changedSince)));
});

app.MapPost("/users/{uuid}/games", async (HttpRequest req, string uuid) =>
{
    JsonObject body = await Body(req);
    JsonObject other = body["opponent"] as JsonObject ?? new JsonObject();
    return Reply(store.Run(() => store.CreateGame(Me(req, uuid), Str(other, "uuid"), Str(other, "userUniq"), Id(other, "userId"),
        Str(body, "challengeGame"), Str(body, "data"))));
});

app.MapPost("/users/{uuid}/games/matchmaking", (HttpRequest req, string uuid) =>
    Reply(store.Run(() => store.Matchmake(Me(req, uuid)))));

app.MapGet("/users/{uuid}/games/{game}/data", (HttpRequest req, string uuid, string game) =>
    Reply(store.Run(() => store.GetGameData(Me(req, uuid), game))));

app.MapPut("/users/{uuid}/games/{game}", async (HttpRequest req, string uuid, string game) =>
{
    JsonObject body = await Body(req);
    return Reply(store.Run(() => store.UpdateGame(Me(req, uuid), game, Str(body, "data"), Str(body, "status"), Str(body, "shortData"))));
});

app.MapDelete("/users/{uuid}/games/{game}", (HttpRequest req, string uuid, string game) =>
    Reply(store.Run(() => store.DeleteGame(Me(req, uuid), game))));

app.MapPost("/users/{uuid}/games/{game}/notify", (HttpRequest req, string uuid, string game) =>
    Reply(store.Run(() => store.NotifyGame(Me(req, uuid), game))));

// REMOTE CONFIG: a name without extension also finds NAME.txt or NAME.json.

app.MapGet("/config/{file}", (string file) =>
{
    string name = Path.GetFileName(file);
    string path = new[] { name, name + ".txt", name + ".json" }.Select(n => Path.Combine(configDir, n)).FirstOrDefault(File.Exists);
    if (path == null) throw new ApiError(404, "No config file " + name);
    return Results.Text(File.ReadAllText(path), "text/plain");
});

Console.WriteLine("game server stand-in, config files from " + configDir);
app.Run();

// The path's user, who must send the secret their login returned.
User Me(HttpRequest req, string uuid) => store.Authorize(uuid, Header(req, "X-Secret"));

static IResult Reply(JsonObject json) => Results.Text(json.ToJsonString(), "application/json");

static string Header(HttpRequest req, string name) => req.Headers.TryGetValue(name, out var value) && value.Count > 0 ? value[0] : null;

static async Task<JsonObject> Body(HttpRequest req)
{
    string text = await new StreamReader(req.Body).ReadToEndAsync();
    return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject ?? throw new ApiError(400, "Body must be a JSON object");
}

static string Str(JsonObject json, string key) => json[key] == null ? null : json[key].GetValueKind() == JsonValueKind.String ? json[key].GetValue<string>() : json[key].ToJsonString();

static ulong? Id(JsonObject json, string key) => Str(json, key) is string text ? ulong.Parse(text, CultureInfo.InvariantCulture) : null;
