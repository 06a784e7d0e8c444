using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Networking.Bouncer.Models;

namespace Foundation.Networking.Bouncer;

public sealed partial class BouncerClient
{
    public async Task<OpenResponse> RegisterOpenAsync(OpenRequest request, CancellationToken ct = default)
    {
        // A share-mode conflict comes back as success with Granted false, like a denied lease.
        var resp = await _http.PostAsJsonAsync("v1/opens", request, ct).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<OpenResponse>(ct).ConfigureAwait(false);
    }

    public async Task ReleaseOpenAsync(string openId, CancellationToken ct = default)
    {
        // The service answers success for an unknown id, so a repeated close does not throw.
        using var resp = await _http.DeleteAsync($"v1/opens/{openId}", ct).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task<bool> TryAcquireByteRangeAsync(ByteRangeRequest request, CancellationToken ct = default)
    {
        // 409 Conflict is the refusal; any other non-success status throws.
        using var resp = await _http.PostAsJsonAsync("v1/byteranges", request, ct).ConfigureAwait(false);
        if (resp.StatusCode == HttpStatusCode.Conflict)
        {
            return false;
        }
        resp.EnsureSuccessStatusCode();
        return true;
    }

    public async Task ReleaseByteRangeAsync(ByteRangeRequest request, CancellationToken ct = default)
    {
        // The range travels in the body; the service releases only an exact match of the owner's range.
        using var req = new HttpRequestMessage(HttpMethod.Delete, "v1/byteranges") { Content = JsonContent.Create(request) };
        using var resp = await _http.SendAsync(req, ct).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task<IReadOnlyList<ByteRangeRecord>> ListByteRangesAsync(string resource, CancellationToken ct = default)
    {
        // resource is escaped because it travels in the query string.
        return await _http.GetFromJsonAsync<List<ByteRangeRecord>>($"v1/byteranges?resource={System.Uri.EscapeDataString(resource)}", ct).ConfigureAwait(false);
    }
}
