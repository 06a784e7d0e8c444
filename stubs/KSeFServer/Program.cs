// Stand-in for the KSeF e-invoicing API servers (the 1.0 "online" API), which are not reachable
// from here. A small in-memory server on 127.0.0.1 serving the paths Allaren.KSeF
// calls: it issues authorisation challenges, decrypts API tokens with its own RSA key pair,
// keeps interactive sessions, accepts invoices and assigns KSeF numbers, and answers invoice
// status, invoice content, invoice list and session status queries.
// Usage: KSeFServer --port 5480 --token NIP:APITOKEN[:read,write] [--token ...]
//                   [--key-out FILE] [--challenge-limit N]
// On start it prints "PublicKey: <base64>" (the public key the client is configured with through
// KSeFProvider.SetConfigurationData) and "Listening on http://127.0.0.1:PORT".
using System.Security.Cryptography;
using KSeFServer;

int port = 0;
string? keyOut = null;
int challengeLimit = 10;
var tokens = new List<ApiToken>();
for (int i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--port": port = int.Parse(args[i + 1]); break;
        case "--key-out": keyOut = args[i + 1]; break;
        case "--challenge-limit": challengeLimit = int.Parse(args[i + 1]); break;
        case "--token":
            var parts = args[i + 1].Split(':');
            var permissions = parts.Length > 2 ? parts[2].Split(',') : new[] { "read", "write" };
            tokens.Add(new ApiToken(parts[0], parts[1], permissions.Contains("read"), permissions.Contains("write")));
            break;
    }
}

using var rsa = RSA.Create(2048);
var publicKey = Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo());
if (keyOut != null)
    File.WriteAllText(keyOut, publicKey);

var app = ServerApp.Build(port, new KSeFState(rsa, tokens, challengeLimit));
await app.StartAsync();
Console.WriteLine("PublicKey: " + publicKey);
Console.WriteLine($"Listening on http://127.0.0.1:{port}");
await app.WaitForShutdownAsync();
