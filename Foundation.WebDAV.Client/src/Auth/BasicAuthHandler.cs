/*
 * Adds an HTTP Basic Authorization header to each request passing through this handler, using the
 * UTF-8 bytes of "user:password" encoded once as Base64 in the constructor.
 */
using System.Net.Http.Headers;
using System.Text;

namespace Foundation.WebDAV.Client.Auth;

public sealed class BasicAuthHandler : DelegatingHandler
{
    private readonly string _credential;

    public BasicAuthHandler(string user, string password)
    {
        if (user is null) throw new ArgumentNullException(nameof(user));
        if (password is null) throw new ArgumentNullException(nameof(password));
        _credential = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{user}:{password}"));
    }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        // This replaces any Authorization header already set on the request.
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", _credential);
        return base.SendAsync(request, ct);
    }
}
