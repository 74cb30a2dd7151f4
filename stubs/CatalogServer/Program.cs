// Stand-in for the catalogue server (library.renvoza.com), on loopback: the program reaches it
// through the http_proxy setting. It searches catalog.json and serves the files beside it.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.Create(args);
string folder = AppContext.BaseDirectory;
var items = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "catalog.json")))["items"].AsArray();

// Each search field and the item values it looks in.
string[] Values(JsonNode item, string field) => field switch
{
    "name" => new[] { (string)item["displayName"] },
    "description" => new[] { (string)item["description"] },
    "author" => new[] { (string)item["creator"] },
    "tag" => item["tags"].AsArray().Select(t => (string)t).ToArray(),
    _ => Array.Empty<string>(),
};

bool Matches(JsonNode item, string term, string[] fields) =>
    fields.Contains("id") && string.Equals((string)item["id"], term, StringComparison.OrdinalIgnoreCase)
    || fields.SelectMany(f => Values(item, f)).Any(v => v.Contains(term, StringComparison.OrdinalIgnoreCase));

app.MapGet("/search/", (string q, string field) =>
    Results.Json(new JsonObject { ["items"] = new JsonArray(items.Where(i => Matches(i, q ?? "", (field ?? "").Split(','))).Select(i => i.DeepClone()).ToArray()) }));
app.MapGet("/files/{name}", (string name) =>
    Results.File(Path.Combine(folder, "files", Path.GetFileName(name)), "application/octet-stream"));
app.Run();
