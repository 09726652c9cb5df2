// Stand-in for the SMS gateway, an outside server that cannot be had: a minimal API that answers the three
// paths SmsService (015) posts its form to (send, credit, report) with the JSON the app reads (SmsResponseDto,
// CreditDetailDto, SmsReportDto). Sends are kept in memory per auth_token and counted against the token's
// credits, which start from appsettings.json ("Credits": token -> credits); the report lists them, newest first.
// Start: dotnet run --project stubs/SmsGateway -- --urls http://127.0.0.1:5070
using System.Text.Json.Nodes;

namespace SmsGateway;

public class Program
{
    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var app = builder.Build();
        var gateway = new Gateway(app.Configuration);
        app.MapPost("/v3/send", gateway.SendAsync);
        app.MapPost("/v1/credit", gateway.CreditAsync);
        app.MapPost("/v1/report/api", gateway.ReportAsync);
        app.Run();
    }
}

public record Sms(int Id, string Receiver, string Network, string Message, int Credit, DateTime At);

public class Account(int credits)
{
    public int Credits { get; set; } = credits;
    public List<Sms> Sent { get; } = [];
}

public class Gateway(IConfiguration config)
{
    // The characters that fit in 1 to 6 messages, English and Nepali (Unicode), as the app's SMS dialog lists them.
    private static readonly int[] English = [160, 306, 459, 612, 765, 918], Unicode = [70, 134, 201, 268, 325, 402];
    private readonly Dictionary<string, Account> accounts = [];
    private int lastId;

    public async Task<IResult> SendAsync(HttpRequest request)
    {
        var form = await request.ReadFormAsync();
        if (AccountOf(form) is not { } account) return Refused();
        var text = form["text"].ToString();
        var numbers = form["to"].ToString().Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        var valid = numbers.Where(n => NetworkOf(n) is not null).ToList();
        var credit = 1 + (text.Any(c => c > 127) ? Unicode : English).Count(limit => text.Length > limit);
        var kept = new JsonArray();
        lock (account)
        {
            var refusal = valid.Count == 0 ? "No valid mobile number to send to."
                : text.Length == 0 ? "The message is empty."
                : valid.Count * credit > account.Credits ? $"Insufficient credit: {valid.Count * credit} needed, {account.Credits} left."
                : null;
            if (refusal is null)
                foreach (var number in valid)
                {
                    account.Sent.Add(new Sms(Interlocked.Increment(ref lastId), number, NetworkOf(number)!, text, credit, DateTime.Now));
                    account.Credits -= credit;
                    kept.Add(new JsonObject { ["mobile"] = number, ["network"] = NetworkOf(number), ["status"] = "queued" });
                }
            return Results.Json(new JsonObject
            {
                ["error"] = refusal is not null,
                ["message"] = refusal ?? $"{valid.Count} message(s) queued for delivery.",
                ["data"] = new JsonObject
                {
                    ["valid"] = kept,
                    ["invalid"] = new JsonArray([.. numbers.Where(n => NetworkOf(n) is null).Select(n => new JsonObject { ["mobile"] = n, ["status"] = "invalid" })]),
                },
            });
        }
    }

    public async Task<IResult> CreditAsync(HttpRequest request)
    {
        if (AccountOf(await request.ReadFormAsync()) is not { } account) return Refused();
        lock (account) return Results.Json(new JsonObject { ["available_credit"] = account.Credits, ["total_sms_sent"] = account.Sent.Count });
    }

    public async Task<IResult> ReportAsync(HttpRequest request)
    {
        var form = await request.ReadFormAsync();
        if (AccountOf(form) is not { } account) return Refused();
        var size = config.GetValue("ReportPageSize", 20);
        var page = int.TryParse(form["page"], out var p) && p > 0 ? p : 1;
        lock (account)
            return Results.Json(new JsonObject
            {
                ["error"] = false,
                ["response_code"] = "200",
                ["total_page"] = (account.Sent.Count + size - 1) / size,
                ["data"] = new JsonArray([.. account.Sent.AsEnumerable().Reverse().Skip((page - 1) * size).Take(size).Select(s => new JsonObject
                {
                    ["id"] = s.Id,
                    ["receiver"] = s.Receiver,
                    ["network"] = s.Network,
                    ["message"] = s.Message,
                    ["api_credit"] = s.Credit.ToString(),
                    ["delivery_at"] = s.At.ToString("yyyy-MM-dd HH:mm:ss"),
                })]),
            });
    }

    /// <summary>The account of the form's auth_token, its credits set on first use; null for a token with no credits set.</summary>
    private Account? AccountOf(IFormCollection form)
    {
        var token = form["auth_token"].ToString();
        lock (accounts)
        {
            if (accounts.TryGetValue(token, out var account)) return account;
            if (token.Length == 0 || config.GetSection("Credits").GetValue<int?>(token) is not { } credits) return null;
            return accounts[token] = new Account(credits);
        }
    }

    // Refused with 200 and the error flag and message the callers show: the app sends through its API client, whose
    // pipeline takes a 401 for its own session (refreshes the sign-in, "Your session has expired").
    private static IResult Refused() =>
        Results.Json(new JsonObject { ["error"] = true, ["response_code"] = "401", ["message"] = "Invalid auth token." });

    /// <summary>The network of a Nepali mobile number (10 digits, by its prefix); null for any other number.</summary>
    private static string? NetworkOf(string number) => number.Length != 10 || !number.All(char.IsAsciiDigit) ? null : number[..3] switch
    {
        "984" or "985" or "986" or "974" or "975" or "976" => "NTC",
        "980" or "981" or "982" or "970" => "Ncell",
        "961" or "962" or "988" => "Smart",
        _ => null,
    };
}
