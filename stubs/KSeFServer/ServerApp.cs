// Stand-in for the KSeF e-invoicing API servers (not reachable): HTTP routes.
using System.Text.Json.Nodes;

namespace KSeFServer;

public static class ServerApp
{
    /// <summary>Maps the paths the client calls onto the state; the session token comes in the SessionToken header.</summary>
    public static WebApplication Build(int port, KSeFState state)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var app = builder.Build();

        static string Token(HttpRequest r) => r.Headers["SessionToken"].ToString();
        static IResult Json(Reply reply) => reply.Content != null
            ? Results.Bytes(reply.Content, "application/octet-stream")
            : Results.Json(reply.Body, statusCode: reply.Status);
        static async Task<JsonNode?> ReadJson(HttpRequest r)
        {
            try { return JsonNode.Parse(await new StreamReader(r.Body).ReadToEndAsync()); }
            catch (System.Text.Json.JsonException) { return null; }
        }

        app.MapPost("/api/online/Session/AuthorisationChallenge", async (HttpRequest r) =>
        {
            var body = await ReadJson(r);
            return Json(state.Challenge(body?["contextIdentifier"]?["type"]?.GetValue<string>(), body?["contextIdentifier"]?["identifier"]?.GetValue<string>()));
        });
        app.MapPost("/api/online/Session/InitToken", async (HttpRequest r) =>
        {
            var buffer = new MemoryStream();
            await r.Body.CopyToAsync(buffer);
            return Json(state.InitToken(buffer.ToArray()));
        });
        app.MapGet("/api/online/Session/Terminate", (HttpRequest r) => Json(state.Terminate(Token(r))));
        app.MapPut("/api/online/Invoice/Send", async (HttpRequest r) => Json(state.Send(Token(r), await ReadJson(r))));
        app.MapGet("/api/online/Invoice/Status/{reference}", (HttpRequest r, string reference) => Json(state.InvoiceStatus(Token(r), reference)));
        app.MapGet("/api/online/Invoice/Get/{ksefNumber}", (HttpRequest r, string ksefNumber) => Json(state.InvoiceGet(Token(r), ksefNumber)));
        app.MapPost("/api/online/Query/Invoice/Sync", async (HttpRequest r, int? pageSize, int? pageOffset) =>
            Json(state.Query(Token(r), await ReadJson(r), pageSize ?? 100, pageOffset ?? 0)));
        app.MapGet("/api/common/Status", (HttpRequest r, int? pageSize, int? pageOffset) => Json(state.ActiveStatus(Token(r), pageSize ?? 10, pageOffset ?? 0)));
        app.MapGet("/api/common/Status/{reference}", (string reference) => Json(state.CommonStatus(reference)));
        return app;
    }
}
