// Stand-in for the Bouncer lease server (not in this repo): HTTP routes and key check.
using Microsoft.AspNetCore.Mvc;

namespace BouncerServer;

public record LeaseBody(string Resource, string Owner, string? MountId, string? Scope, int TimeoutSeconds);
public record RefreshBody(string Owner, int TimeoutSeconds);
public record OpenBody(string Resource, string Owner, string? MountId, uint GrantedAccess, uint ShareAccess);
public record RangeBody(string Resource, string Owner, string? MountId, long Offset, long Length, bool Exclusive);

public static class ServerApp
{
    /// <summary>Builds the server from its arguments: --port (loopback port) and --key (expected X-Bouncer-Key).</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var port = builder.Configuration.GetValue<int>("port");
        var key = builder.Configuration["key"];
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var app = builder.Build();
        var table = new LeaseTable();

        app.Use(async (ctx, next) =>
        {
            if (!string.IsNullOrEmpty(key) && !string.Equals(ctx.Request.Headers["X-Bouncer-Key"].ToString(), key, StringComparison.Ordinal))
            {
                ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            await next();
        });

        app.MapGet("/v1/health", () => table.Health());
        app.MapPost("/v1/leases", (LeaseBody b) => table.Acquire(b));
        app.MapPost("/v1/leases/{id}/refresh", (string id, RefreshBody b) => table.Refresh(id, b.Owner, b.TimeoutSeconds));
        app.MapDelete("/v1/leases/{id}", (string id, string owner) => Results.StatusCode(table.Release(id, owner)));
        app.MapPost("/v1/opens", (OpenBody b) => table.Open(b));
        app.MapDelete("/v1/opens/{id}", (string id) => { table.Close(id); return Results.NoContent(); });
        app.MapPost("/v1/byteranges", (RangeBody b) => table.TryLockRange(b) ? Results.Ok() : Results.Conflict());
        app.MapDelete("/v1/byteranges", ([FromBody] RangeBody b) => { table.UnlockRange(b); return Results.NoContent(); });
        app.MapGet("/v1/byteranges", (string resource) => table.Ranges(resource));
        return app;
    }
}
