using System.Text.Json.Nodes;

namespace Allevik.Api;

/// <summary>
/// The API stand-in's memory: one list of JSON objects per store key, filled from seed.json at start.
/// </summary>
public class Store
{
    private readonly Dictionary<string, List<JsonObject>> sets = new(StringComparer.OrdinalIgnoreCase);
    public object Gate { get; } = new();
    public JsonObject Seed { get; }

    public const string Apps = "authorization/applications/application", Menus = "authorization/applications/mainmenu",
        SubMenus = "authorization/applications/submenu", Actions = "authorization/applications/action",
        Users = "authorization/account";

    /// <summary>The id field of the stores whose items no rule of <see cref="IdName"/> names ("field" or "field text").</summary>
    private readonly Dictionary<string, string> ids;

    private Store(JsonObject seed, Dictionary<string, string> ids) => (Seed, this.ids) = (seed, ids);

    public static Store Load(string file, Dictionary<string, string>? ids = null)
    {
        var seed = JsonNode.Parse(File.ReadAllText(file))!.AsObject();
        var store = new Store(seed, ids ?? []);
        foreach (var user in seed["users"]?.AsArray().OfType<JsonObject>() ?? [])
            store.Put(Users, (JsonObject)user.DeepClone());
        foreach (var (key, items) in seed["collections"]?.AsObject() ?? [])
            foreach (var item in items!.AsArray().OfType<JsonObject>())
                store.Put(key, (JsonObject)item.DeepClone());
        // The menus are seeded as a tree and kept flat, each level under its parent's id.
        foreach (var app in seed["applications"]?.AsArray().OfType<JsonObject>() ?? [])
        {
            var a = store.Put(Apps, Without(app, "mainMenus"));
            foreach (var menu in app["mainMenus"]?.AsArray().OfType<JsonObject>() ?? [])
            {
                var m = Without(menu, "applicationSubMenus");
                m["applicationId"] = a["applicationId"]?.DeepClone();
                m = store.Put(Menus, m);
                foreach (var sub in menu["applicationSubMenus"]?.AsArray().OfType<JsonObject>() ?? [])
                {
                    var s = Without(sub, "actions");
                    s["mainMenuId"] = m["mainMenuId"]?.DeepClone();
                    s = store.Put(SubMenus, s);
                    foreach (var action in sub["actions"]?.AsArray().OfType<JsonObject>() ?? [])
                    {
                        var c = (JsonObject)action.DeepClone();
                        c["subMenuId"] = s["subMenuId"]?.DeepClone();
                        store.Put(Actions, c);
                    }
                }
            }
        }
        return store;
    }

    private static JsonObject Without(JsonObject o, string name)
    {
        var copy = (JsonObject)o.DeepClone();
        copy.Remove(name);
        return copy;
    }

    /// <summary>The keys of the stores kept so far.</summary>
    public List<string> Keys { get { lock (Gate) return [.. sets.Keys]; } }

    public List<JsonObject> Of(string key)
    {
        lock (Gate)
        {
            if (!sets.TryGetValue(key, out var list)) sets[key] = list = [];
            return list;
        }
    }

    /// <summary>
    /// The id of an item: the field the route table names for its store, else "id", else "{noun}Id" of the store key,
    /// else its first property if it ends in "Id", else an "id" the stand-in adds.
    /// </summary>
    public string IdName(JsonObject item, string key)
    {
        if (ids.TryGetValue(key, out var named)) return Key(item, named.Split(' ')[0]) ?? named.Split(' ')[0];
        var noun = key[(key.LastIndexOf('/') + 1)..] + "id";
        var names = item.Select(p => p.Key).ToList();
        return names.FirstOrDefault(n => n.Equals("id", StringComparison.OrdinalIgnoreCase))
            ?? names.FirstOrDefault(n => n.Equals(noun, StringComparison.OrdinalIgnoreCase))
            // A plural store ("assignments") keeps items named by the singular id ("assignmentId").
            ?? names.FirstOrDefault(n => noun.EndsWith("sid") && n.Equals(noun[..^3] + "id", StringComparison.OrdinalIgnoreCase))
            ?? names.Take(1).FirstOrDefault(n => n.EndsWith("id", StringComparison.OrdinalIgnoreCase))
            ?? "id";
    }

    public static string? Text(JsonNode? node) => node is JsonValue v ? v.ToString() : null;

    /// <summary>An absent value: null, empty, 0, the empty GUID or the least date.</summary>
    public static bool IsBlank(string? text) =>
        string.IsNullOrEmpty(text) || text == "0" || text == Guid.Empty.ToString() || text.StartsWith("0001-01-01");

    /// <summary>
    /// Stores an item: an empty id is filled (a new GUID where the id is a string or its store's ID line says
    /// "text", else the next number); an item whose id is already stored updates that item (keeping its held
    /// values from the new item's blanks where keep is set).
    /// </summary>
    public JsonObject Put(string key, JsonObject item, bool keep = false)
    {
        lock (Gate)
        {
            var list = Of(key);
            var idName = IdName(item, key);
            if (IsBlank(Text(item[idName])))
                item[idName] = item[idName] is JsonValue v && v.GetValueKind() == System.Text.Json.JsonValueKind.String
                    || ids.GetValueOrDefault(key)?.EndsWith(" text") == true
                    ? Guid.NewGuid().ToString()
                    : list.Select(i => long.TryParse(Text(i[IdName(i, key)]), out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
            var id = Text(item[idName]);
            var existing = Held(key, id);
            if (existing is null)
            {
                list.Add(item);
                return item;
            }
            foreach (var (name, value) in item.ToList())
            {
                item.Remove(name);
                if (keep && IsBlank(Text(value)) && Key(existing, name) is { } held && !IsBlank(Text(existing[held]))) continue;
                existing[name] = value;
            }
            return existing;
        }
    }

    /// <summary>The item a store keeps under an id (compared ignoring case), if any.</summary>
    public JsonObject? Held(string key, string? id)
    {
        lock (Gate) return Of(key).FirstOrDefault(i => string.Equals(Text(i[IdName(i, key)]), id, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>The item's name of a field, matched without regard to case.</summary>
    public static string? Key(JsonObject item, string name) =>
        item.Select(p => p.Key).FirstOrDefault(n => n.Equals(name, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Items whose fields match the filters. A filter applies to the items having a field of its name
    /// ("id" names the item's id); blank values filter nothing. Returns how many filters applied.
    /// </summary>
    public List<JsonObject> Filter(IEnumerable<JsonObject> items, string key, IDictionary<string, string> filters, out int applied)
    {
        var hits = 0;
        var result = items.Where(item => filters.All(f =>
        {
            if (IsBlank(f.Value)) return true;
            var name = f.Key.Equals("id", StringComparison.OrdinalIgnoreCase) ? IdName(item, key) : Key(item, f.Key);
            if (name is null || !item.ContainsKey(name)) return true;
            hits++;
            var field = item[name];
            return field is JsonArray a
                ? a.Any(e => string.Equals(Text(e), f.Value, StringComparison.OrdinalIgnoreCase))
                : string.Equals(Text(field), f.Value, StringComparison.OrdinalIgnoreCase);
        })).ToList();
        applied = hits;
        return result;
    }
}
