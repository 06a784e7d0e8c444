// Stand-in for the KSeF e-invoicing API servers (not reachable): challenges, sessions, invoices.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace KSeFServer;

public record ApiToken(string Nip, string Token, bool CanRead, bool CanWrite);

/// <summary>A reply: a JSON body with its HTTP status, or raw content (invoice XML) with 200.</summary>
public record Reply(int Status, object? Body, byte[]? Content = null);

public class KSeFState
{
    // Exception codes the client looks for (NotAuthorized, InteractiveSessionClosed, TooManyRequests) and a few plain ones.
    const int CodeBadRequest = 21001, CodeUnauthorized = 21301, CodeNotAuthorized = 21304, CodeSessionClosed = 21324, CodeTooManyRequests = 21401;

    class IssuedChallenge { public string Nip = ""; public DateTimeOffset Timestamp; public bool Used; }
    class Session { public string Reference = "", Token = "", Nip = ""; public ApiToken Rights = null!; public bool Closed; public string? Upo; public List<Invoice> Invoices = new(); }
    class Invoice
    {
        public string ElementReference = "", Hash = "", Nip = "";
        public byte[] Content = Array.Empty<byte>();
        public int Code; public string Description = "";
        public string? KsefNumber, Number, BuyerNip, SellerName, BuyerName, Currency;
        public DateTime InvoicingDate; public DateTimeOffset Acquisition;
        public decimal Net, Vat, Gross;
    }

    readonly RSA _rsa;
    readonly List<ApiToken> _tokens;
    readonly int _challengeLimit;
    readonly object _lock = new();
    readonly Dictionary<string, IssuedChallenge> _challenges = new();
    readonly Dictionary<string, List<DateTimeOffset>> _challengeTimes = new();
    readonly Dictionary<string, Session> _sessionsByToken = new();
    readonly Dictionary<string, Session> _sessionsByReference = new();

    public KSeFState(RSA rsa, List<ApiToken> tokens, int challengeLimit)
    {
        _rsa = rsa;
        _tokens = tokens;
        _challengeLimit = challengeLimit;
    }

    static Reply Error(int status, int code, string description) => new(status, new
    {
        exception = new
        {
            serviceCtx = "srvTEMFA",
            serviceCode = Guid.NewGuid().ToString("N"),
            serviceName = "online",
            timestamp = DateTimeOffset.UtcNow,
            referenceNumber = (string?)null,
            exceptionDetailList = new[] { new { exceptionCode = code, exceptionDescription = description } }
        }
    });

    static string Reference(string kind) =>
        $"{DateTime.UtcNow:yyyyMMdd}-{kind}-{RandomNumberGenerator.GetHexString(10)}-{RandomNumberGenerator.GetHexString(10)}-{RandomNumberGenerator.GetHexString(2)}";

    /// <summary>Issues a one-time challenge for a NIP context; more than the limit per minute for one NIP gives 429.</summary>
    public Reply Challenge(string? type, string? nip)
    {
        if (type != "onip" || nip == null || nip.Length != 10 || !nip.All(char.IsDigit))
            return Error(400, CodeBadRequest, "Nieprawidłowy identyfikator kontekstu");
        lock (_lock)
        {
            var now = DateTimeOffset.UtcNow;
            var times = _challengeTimes.TryGetValue(nip, out var t) ? t : _challengeTimes[nip] = new();
            times.RemoveAll(x => now - x > TimeSpan.FromMinutes(1));
            if (times.Count >= _challengeLimit)
                return Error(429, CodeTooManyRequests, "Przekroczono limit żądań");
            times.Add(now);
            var challenge = new IssuedChallenge { Nip = nip, Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(now.ToUnixTimeMilliseconds()) };
            var id = $"{now:yyyyMMdd}-CR-{RandomNumberGenerator.GetHexString(10)}-{RandomNumberGenerator.GetHexString(10)}-{RandomNumberGenerator.GetHexString(2)}";
            _challenges[id] = challenge;
            return new Reply(201, new { timestamp = challenge.Timestamp, challenge = id });
        }
    }

    /// <summary>
    /// Opens a session from the InitSessionTokenRequest XML: the challenge must be unused and issued
    /// for the same NIP, and the token, decrypted with the private key, must read
    /// "APITOKEN|challenge time in ms" with an API token registered for that NIP.
    /// </summary>
    public Reply InitToken(byte[] body)
    {
        string? challengeId, nip, encrypted;
        try
        {
            var root = XDocument.Load(new MemoryStream(body)).Root!;
            string? Value(string name) => root.Descendants().FirstOrDefault(e => e.Name.LocalName == name && !e.HasElements)?.Value;
            challengeId = Value("Challenge");
            nip = Value("Identifier");
            encrypted = Value("Token");
        }
        catch (System.Xml.XmlException)
        {
            return Error(400, CodeBadRequest, "Nieprawidłowy dokument żądania");
        }
        lock (_lock)
        {
            if (challengeId == null || !_challenges.TryGetValue(challengeId, out var challenge) || challenge.Used || challenge.Nip != nip)
                return Error(400, CodeBadRequest, "Nieprawidłowe wyzwanie autoryzacyjne");
            challenge.Used = true;
            string plain;
            try
            {
                plain = Encoding.UTF8.GetString(_rsa.Decrypt(Convert.FromBase64String(encrypted ?? ""), RSAEncryptionPadding.Pkcs1));
            }
            catch (Exception e) when (e is CryptographicException || e is FormatException)
            {
                return Error(400, CodeBadRequest, "Nie można odszyfrować tokena");
            }
            int bar = plain.LastIndexOf('|');
            var apiToken = bar < 0 ? null : _tokens.FirstOrDefault(x => x.Nip == nip && x.Token == plain[..bar]);
            if (apiToken == null || plain[(bar + 1)..] != challenge.Timestamp.ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture))
                return Error(400, CodeBadRequest, "Nieprawidłowy token autoryzacyjny");

            var session = new Session { Reference = Reference("SE"), Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)), Nip = nip!, Rights = apiToken };
            _sessionsByToken[session.Token] = session;
            _sessionsByReference[session.Reference] = session;
            return new Reply(201, new
            {
                timestamp = DateTimeOffset.UtcNow,
                referenceNumber = session.Reference,
                sessionToken = new { token = session.Token, context = new { contextIdentifier = new { type = "onip", identifier = nip } } }
            });
        }
    }

    /// <summary>An open session for the token, or the error reply: unknown token 401, closed session 400 with code 21324.</summary>
    Session? Open(string token, out Reply? error)
    {
        error = null;
        if (!_sessionsByToken.TryGetValue(token, out var session))
            error = Error(401, CodeUnauthorized, "Brak autoryzacji");
        else if (session.Closed)
            error = Error(400, CodeSessionClosed, "Sesja interaktywna została zamknięta");
        return error == null ? session : null;
    }

    /// <summary>Closes the session and writes its UPO (the list of invoices given KSeF numbers).</summary>
    public Reply Terminate(string token)
    {
        lock (_lock)
        {
            var session = Open(token, out var error);
            if (session == null) return error!;
            session.Closed = true;
            // The UPO is built at once as plain unsigned XML listing the numbered invoices,
            // whereas the UPO KSeF issues is a signed document.
            session.Upo = new XElement("Potwierdzenie",
                new XElement("NumerReferencyjnySesji", session.Reference),
                new XElement("NIP", session.Nip),
                session.Invoices.Where(i => i.KsefNumber != null).Select(i => new XElement("Dokument",
                    new XElement("NumerKSeFDokumentu", i.KsefNumber),
                    new XElement("NumerFaktury", i.Number),
                    new XElement("DataPrzyjecia", i.Acquisition.ToString("O")),
                    new XElement("SkrotDokumentu", i.Hash)))).ToString();
            return new Reply(200, new { timestamp = DateTimeOffset.UtcNow, referenceNumber = session.Reference, processingCode = 200, processingDescription = "Sesja interaktywna przyjęta do przetwarzania" });
        }
    }

    /// <summary>
    /// Accepts an invoice (202) when its size and SHA-256 match the payload; a well-formed invoice
    /// issued by the session's NIP gets a KSeF number, any other gets processing code 445.
    /// </summary>
    public Reply Send(string token, JsonNode? body)
    {
        lock (_lock)
        {
            var session = Open(token, out var error);
            if (session == null) return error!;
            if (!session.Rights.CanWrite)
                return Error(400, CodeNotAuthorized, "Brak uprawnień do wysyłki faktur");
            byte[] content;
            string? hash = body?["invoiceHash"]?["hashSHA"]?["value"]?.GetValue<string>();
            try { content = Convert.FromBase64String(body?["invoicePayload"]?["invoiceBody"]?.GetValue<string>() ?? ""); }
            catch (FormatException) { return Error(400, CodeBadRequest, "Nieprawidłowa treść faktury"); }
            if (content.Length == 0 || body?["invoiceHash"]?["fileSize"]?.GetValue<int>() != content.Length || hash != Convert.ToBase64String(SHA256.HashData(content)))
                return Error(400, CodeBadRequest, "Skrót lub rozmiar faktury nie zgadza się z treścią");

            var invoice = new Invoice { ElementReference = Reference("EE"), Hash = hash!, Nip = session.Nip, Content = content };
            session.Invoices.Add(invoice);
            // Processing is done at once inside Send, so the invoice already has its final code
            // (200 or 445) and any KSeF number when its status is first asked for; the real
            // service processes invoices asynchronously after replying 100.
            Verify(invoice, session.Nip);
            return new Reply(202, new
            {
                timestamp = DateTimeOffset.UtcNow,
                referenceNumber = session.Reference,
                processingCode = 100,
                processingDescription = "Proces przetwarzania dokumentu został rozpoczęty",
                elementReferenceNumber = invoice.ElementReference
            });
        }
    }

    static void Verify(Invoice invoice, string nip)
    {
        try
        {
            var root = XDocument.Load(new MemoryStream(invoice.Content)).Root!;
            XElement? Find(XElement? parent, string name) => parent?.Descendants().FirstOrDefault(e => e.Name.LocalName == name);
            decimal Sum(XElement? parent, Func<string, bool> name) =>
                parent?.Elements().Where(e => name(e.Name.LocalName)).Sum(e => decimal.Parse(e.Value, CultureInfo.InvariantCulture)) ?? 0;
            var seller = Find(root, "Podmiot1");
            var buyer = Find(root, "Podmiot2");
            var fa = Find(root, "Fa");
            invoice.Number = Find(fa, "P_2")?.Value;
            // Only well-formed XML, the seller NIP and the P_1 and P_2 fields are checked here,
            // whereas KSeF validates the document against the FA schema, so many invoices it would
            // reject get a number from this stub.
            if (Find(seller, "NIP")?.Value != nip || invoice.Number == null
                || !DateTime.TryParse(Find(fa, "P_1")?.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out invoice.InvoicingDate))
            {
                invoice.Code = 445;
                invoice.Description = "Błąd weryfikacji, brak poprawnych faktur";
                return;
            }
            invoice.BuyerNip = Find(buyer, "NIP")?.Value;
            invoice.SellerName = Find(seller, "Nazwa")?.Value;
            invoice.BuyerName = Find(buyer, "Nazwa")?.Value;
            invoice.Currency = Find(fa, "KodWaluty")?.Value;
            invoice.Net = Sum(fa, n => n.StartsWith("P_13_"));
            invoice.Vat = Sum(fa, n => n.StartsWith("P_14_") && !n.EndsWith("W"));
            invoice.Gross = Sum(fa, n => n == "P_15");
        }
        catch (Exception e) when (e is System.Xml.XmlException || e is FormatException)
        {
            invoice.Code = 445;
            invoice.Description = "Błąd weryfikacji, brak poprawnych faktur";
            return;
        }
        invoice.Acquisition = DateTimeOffset.UtcNow;
        var number = $"{nip}-{invoice.Acquisition:yyyyMMdd}-{RandomNumberGenerator.GetHexString(12)}";
        invoice.KsefNumber = $"{number}-{Crc8(Encoding.ASCII.GetBytes(number)):X2}";
        invoice.Code = 200;
        invoice.Description = "Dokument został przetworzony";
    }

    static byte Crc8(byte[] data)
    {
        byte crc = 0;
        foreach (var b in data)
        {
            crc ^= b;
            for (int i = 0; i < 8; i++)
                crc = (byte)((crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1);
        }
        return crc;
    }

    /// <summary>Status of an invoice sent in the session holding the token; unknown reference 400.</summary>
    public Reply InvoiceStatus(string token, string elementReference)
    {
        lock (_lock)
        {
            var session = Open(token, out var error);
            if (session == null) return error!;
            var invoice = session.Invoices.FirstOrDefault(i => i.ElementReference == elementReference);
            if (invoice == null)
                return Error(400, CodeBadRequest, "Nie znaleziono dokumentu");
            return new Reply(200, new
            {
                timestamp = DateTimeOffset.UtcNow,
                referenceNumber = session.Reference,
                processingCode = invoice.Code,
                processingDescription = invoice.Description,
                elementReferenceNumber = invoice.ElementReference,
                invoiceStatus = invoice.KsefNumber == null ? null : new { invoiceNumber = invoice.Number, ksefReferenceNumber = invoice.KsefNumber, acquisitionTimestamp = invoice.Acquisition }
            });
        }
    }

    IEnumerable<Invoice> Numbered => _sessionsByToken.Values.SelectMany(s => s.Invoices).Where(i => i.KsefNumber != null);

    /// <summary>The XML of an invoice the session's NIP issued or received; any other number 404.</summary>
    public Reply InvoiceGet(string token, string ksefNumber)
    {
        lock (_lock)
        {
            var session = Open(token, out var error);
            if (session == null) return error!;
            if (!session.Rights.CanRead)
                return Error(400, CodeNotAuthorized, "Brak uprawnień do odczytu faktur");
            var invoice = Numbered.FirstOrDefault(i => i.KsefNumber == ksefNumber && (i.Nip == session.Nip || i.BuyerNip == session.Nip));
            return invoice == null ? Error(404, CodeBadRequest, "Nie znaleziono faktury") : new Reply(200, null, invoice.Content);
        }
    }

    /// <summary>
    /// Invoice headers by invoicing date range: subject1 = issued by the session's NIP, subject2 =
    /// received by it; the stand-in keeps no third-party or authorised-subject roles, so subject3
    /// and subjectAuthorized find none. PageOffset is the page index.
    /// </summary>
    public Reply Query(string token, JsonNode? body, int pageSize, int pageOffset)
    {
        lock (_lock)
        {
            var session = Open(token, out var error);
            if (session == null) return error!;
            if (!session.Rights.CanRead)
                return Error(400, CodeNotAuthorized, "Brak uprawnień do odczytu faktur");
            var criteria = body?["queryCriteria"];
            string? subjectType = criteria?["subjectType"]?.GetValue<string>();
            if (criteria?["type"]?.GetValue<string>() != "range" || pageSize < 1 || pageOffset < 0
                || !DateTimeOffset.TryParse(criteria?["invoicingDateFrom"]?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var from)
                || !DateTimeOffset.TryParse(criteria?["invoicingDateTo"]?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var to))
                return Error(400, CodeBadRequest, "Nieprawidłowe kryteria zapytania");
            var found = Numbered.Where(i => (subjectType == "subject1" && i.Nip == session.Nip) || (subjectType == "subject2" && i.BuyerNip == session.Nip))
                .Where(i => i.InvoicingDate.Date >= from.Date && i.InvoicingDate.Date <= to.Date)
                .OrderBy(i => i.Acquisition).ToList();
            var page = found.Skip(pageSize * pageOffset).Take(pageSize).Select(i => new
            {
                acquisitionTimestamp = i.Acquisition,
                currency = i.Currency,
                net = i.Net, vat = i.Vat, gross = i.Gross,
                invoiceHash = new { fileSize = i.Content.Length, hashSHA = new { algorithm = "SHA-256", encoding = "Base64", value = i.Hash } },
                invoiceReferenceNumber = i.Number,
                invoicingDate = i.InvoicingDate.ToString("yyyy-MM-dd"),
                ksefReferenceNumber = i.KsefNumber,
                subjectBy = new { issuedByIdentifier = new { type = "onip", identifier = i.Nip }, issuedByName = new { type = "fn", fullName = i.SellerName } },
                subjectTo = new { issuedToIdentifier = new { type = "onip", identifier = i.BuyerNip }, issuedToName = new { type = "fn", fullName = i.BuyerName } }
            }).ToArray();
            return new Reply(200, new { timestamp = DateTimeOffset.UtcNow, referenceNumber = session.Reference, numberOfElements = found.Count, pageSize, pageOffset, invoiceHeaderList = page });
        }
    }

    /// <summary>Status of the session holding the token (315 while open) with its invoices' processing codes, paged.</summary>
    public Reply ActiveStatus(string token, int pageSize, int pageOffset)
    {
        lock (_lock)
        {
            var session = Open(token, out var error);
            if (session == null) return error!;
            return new Reply(200, new
            {
                timestamp = DateTimeOffset.UtcNow,
                referenceNumber = session.Reference,
                numberOfElements = session.Invoices.Count,
                pageSize, pageOffset,
                processingCode = 315,
                processingDescription = "Sesja interaktywna otwarta",
                invoiceStatusList = session.Invoices.Skip(Math.Max(pageSize, 0) * Math.Max(pageOffset, 0)).Take(Math.Max(pageSize, 0)).Select(i => i.Code).ToArray()
            });
        }
    }

    /// <summary>Status of any session by its reference number: 315 while open, 200 with its UPO once terminated; unknown 400.</summary>
    public Reply CommonStatus(string reference)
    {
        lock (_lock)
        {
            if (!_sessionsByReference.TryGetValue(reference, out var session))
                return Error(400, CodeBadRequest, "Nie znaleziono sesji");
            return new Reply(200, new
            {
                timestamp = DateTimeOffset.UtcNow,
                referenceNumber = session.Reference,
                numberOfElements = session.Invoices.Count,
                pageSize = session.Invoices.Count,
                pageOffset = 0,
                processingCode = session.Closed ? 200 : 315,
                processingDescription = session.Closed ? "Sesja interaktywna przetworzona pomyślnie" : "Sesja interaktywna otwarta",
                invoiceStatusList = session.Invoices.Select(i => i.Code).ToArray(),
                upo = session.Upo
            });
        }
    }
}
