// Stand-in for the school API, which is not in the tree and cannot be had: a minimal API that answers
// the paths the app's HTTP clients call (api-routes.txt, read from the clients), keeps what the app writes
// in memory, one collection per store key, starting from api-seed.json, and signs in the seeded users.
// Start: dotnet run --project stubs/Allevik.Api -- --urls http://127.0.0.1:5080
using Allevik.Api;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var routes = RouteTable.Load(Path.Combine(AppContext.BaseDirectory, "api-routes.txt"));
var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "api-seed.json"), routes.Ids);
var api = new Api(routes, store);
app.Run(api.HandleAsync);
app.Run();

public partial class Program { }

namespace Allevik.Api
{
    public record Route(string Method, string[] Segments, string Key, string Op, string Shape, string[] Words);

    public class RouteTable(List<Route> routes, Dictionary<string, string> ids)
    {
        public static RouteTable Load(string file)
        {
            var lines = File.ReadLines(file).Where(l => l.Length > 0 && l[0] != '#').Select(l => l.Split(' ')).ToList();
            return new(lines.Where(p => p[0] != "ID")
                .Select(p => new Route(p[0], p[1].Split('/', StringSplitOptions.RemoveEmptyEntries), p[2], p[3], p[4], p[5..]))
                .ToList(), lines.Where(p => p[0] == "ID").ToDictionary(p => p[1], p => string.Join(' ', p[2..]), StringComparer.OrdinalIgnoreCase));
        }

        public IReadOnlyList<Route> All => routes;

        /// <summary>The id field of each store that names one (ID lines: store key, field, "text" where the id is a string).</summary>
        public Dictionary<string, string> Ids => ids;

        /// <summary>Finds the route of a request; {name} segments bind to values; a segment name?field asks for that field among the values (the query's).</summary>
        public Route? Match(string method, string path, Dictionary<string, string> bound)
        {
            var segs = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            foreach (var r in routes)
            {
                if (r.Method != method || r.Segments.Length != segs.Length) continue;
                var ok = true;
                for (int i = 0; i < segs.Length && ok; i++)
                    ok = r.Segments[i].StartsWith('{') || string.Equals(r.Segments[i].Split('?')[0], segs[i], StringComparison.OrdinalIgnoreCase)
                        && (!r.Segments[i].Contains('?') || bound.ContainsKey(r.Segments[i].Split('?')[1]));
                if (!ok) continue;
                for (int i = 0; i < segs.Length; i++)
                    if (r.Segments[i].StartsWith('{')) bound[r.Segments[i].Trim('{', '}')] = Uri.UnescapeDataString(segs[i]);
                return r;
            }
            return null;
        }
    }
}
