/*
 * Client for a remote lease service that wraps one HttpClient and exchanges JSON with endpoints
 * under v1/. The constructor sets the base address and API-key header once, and every later call
 * relies on them being set. Lease acquire and refresh throw on any non-success status. Release
 * instead reports the outcome as a bool.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Networking.Bouncer.Models;

namespace Foundation.Networking.Bouncer;

public sealed partial class BouncerClient : IBouncerClient
{
    private readonly HttpClient _http;
    private readonly BouncerClientOptions _opts;

    public BouncerClient(HttpClient http, BouncerClientOptions opts)
    {
        _http = http;
        _opts = opts;
        // A base address that is already set is kept, for example one set by AddBouncerClient, and
        // opts.BaseUrl is used only when none is set.
        if (_http.BaseAddress is null)
        {
            _http.BaseAddress = new System.Uri(opts.BaseUrl);
        }

        if (!string.IsNullOrEmpty(opts.ApiKey))
        {
            // Default headers go out with every request from this HttpClient.
            _http.DefaultRequestHeaders.TryAddWithoutValidation("X-Bouncer-Key", opts.ApiKey);
        }
    }

    public async Task<LeaseResponse> AcquireLeaseAsync(LeaseRequest request, CancellationToken ct = default)
    {
        var resp = await _http.PostAsJsonAsync("v1/leases", request, ct).ConfigureAwait(false);
        // A non-2xx status throws HttpRequestException before the body is read.
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<LeaseResponse>(ct).ConfigureAwait(false);
    }

    public async Task<LeaseResponse> RefreshLeaseAsync(string leaseId, string owner, int timeoutSeconds, CancellationToken ct = default)
    {
        // PostAsJsonAsync uses web JSON defaults, so this body becomes
        // {"owner":…,"timeoutSeconds":…}.
        var resp = await _http.PostAsJsonAsync($"v1/leases/{leaseId}/refresh", new { owner, timeoutSeconds }, ct).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<LeaseResponse>(ct).ConfigureAwait(false);
    }

    public async Task<bool> ReleaseLeaseAsync(string leaseId, string owner, CancellationToken ct = default)
    {
        // The owner travels as an escaped query parameter because this DELETE request has no body.
        using var req = new HttpRequestMessage(HttpMethod.Delete, $"v1/leases/{leaseId}?owner={System.Uri.EscapeDataString(owner)}");
        using var resp = await _http.SendAsync(req, ct).ConfigureAwait(false);
        // Failure statuses return false here rather than throwing.
        return resp.IsSuccessStatusCode;
    }

    public async Task<BouncerHealth> GetHealthAsync(CancellationToken ct = default)
    {
        // GetFromJsonAsync throws on a non-success status.
        return await _http.GetFromJsonAsync<BouncerHealth>("v1/health", ct).ConfigureAwait(false);
    }
}
