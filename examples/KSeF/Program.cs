// Example for Allaren.KSeF: one interactive session against the KSeF stand-in
// (stubs/KSeFServer) - open, send an invoice, read its KSeF number, list and download it,
// terminate and read the session's UPO.
// Usage: mono KSeFExample.exe http://127.0.0.1:5480 PUBLIC_KEY_FILE NIP API_TOKEN
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Allaren.KSeF.Library;
using Allaren.KSeF.SendingInvoices;

/// <summary>
/// Overrides only the public key and the base address, so the services created through KSeFProvider
/// use the URL and key file given on the command line.
/// </summary>
class LoopbackConfiguration : KSeFConfigurationDataBase
{
    private readonly string _publicKey, _baseAddress;

    public LoopbackConfiguration(string baseAddress, string publicKey)
    {
        _baseAddress = baseAddress;
        _publicKey = publicKey;
    }

    public override string PublicKey => _publicKey;
    public override string UrlBaseAddress => _baseAddress;
}

static class Program
{
    /// <summary>
    /// Exit codes are 2 when fewer than four arguments are given, 1 when a KSeFException escapes
    /// RunAsync, and 0 on success. Other exceptions are not caught here.
    /// </summary>
    static int Main(string[] args)
    {
        if (args.Length < 4)
        {
            Console.Error.WriteLine("Usage: KSeFExample BASE_URL PUBLIC_KEY_FILE NIP API_TOKEN");
            return 2;
        }
        try
        {
            // The key file is trimmed so that a trailing newline does not end up in the key.
            // Blocking with GetAwaiter().GetResult() lets a KSeFException surface as itself rather
            // than inside an AggregateException, so the catch below sees it.
            RunAsync(args[0], File.ReadAllText(args[1]).Trim(), args[2], args[3]).GetAwaiter().GetResult();
            return 0;
        }
        catch (KSeFException e)
        {
            Console.Error.WriteLine($"KSeF error {e.Kind}: {e.Message}");
            return 1;
        }
    }

    static async Task RunAsync(string baseUrl, string publicKey, string nip, string apiToken)
    {
        const KSeFInterfaceEnvironmentType env = KSeFInterfaceEnvironmentType.Test;
        // The configuration is registered for the Test environment before any service is created,
        // and that same env value is passed to every call below that takes an environment.
        KSeFProvider.SetConfigurationData(env, new LoopbackConfiguration(baseUrl, publicKey));

        // The session object returned here is passed to every later call, including the terminate
        // and status calls at the end.
        var session = await KSeFProvider.CreateAuthorizationService().BeginInteractiveSessionAsync(env, nip, apiToken);
        Console.WriteLine("Session: " + session.ReferenceNumber);

        var invoices = KSeFProvider.CreateSendingInvoicesService();
        var xml = $@"<?xml version=""1.0"" encoding=""UTF-8""?>
<Faktura xmlns=""http://crd.gov.pl/wzor/2023/06/29/12648/"">
  <Podmiot1><DaneIdentyfikacyjne><NIP>{nip}</NIP><Nazwa>Sprzedawca Sp. z o.o.</Nazwa></DaneIdentyfikacyjne></Podmiot1>
  <Podmiot2><DaneIdentyfikacyjne><NIP>9999999999</NIP><Nazwa>Nabywca S.A.</Nazwa></DaneIdentyfikacyjne></Podmiot2>
  <Fa><KodWaluty>PLN</KodWaluty><P_1>{DateTime.Today:yyyy-MM-dd}</P_1><P_2>FV/1/{DateTime.Today:yyyy}</P_2>
    <P_13_1>100.00</P_13_1><P_14_1>23.00</P_14_1><P_15>123.00</P_15></Fa>
</Faktura>";
        // The invoice is sent as a UTF-8 stream. The seller NIP is the one the session was opened
        // with, and the totals add up: 100.00 net plus 23.00 tax gives 123.00 gross.
        var processing = await invoices.SendInvoiceAsync(env, session, new MemoryStream(Encoding.UTF8.GetBytes(xml)));
        // The status's NumerKSeF is reused further down to download the same invoice.
        var status = await invoices.GetInvoiceStatusAsync(session, processing);
        Console.WriteLine($"Invoice {processing.ReferenceNumber}: completed={status.IsCompleted}, KSeF number {status.NumerKSeF}");

        // The query covers yesterday through today. A null result is replaced by an empty array,
        // so nothing is listed.
        var list = await KSeFProvider.CreateQueryInvoicesService().GetInvoicesListAsync(session, DateTime.Today.AddDays(-1), DateTime.Today);
        foreach (var item in list?.Items ?? new Allaren.KseF.Library.QueryInvoice.IKSeFDocumentData[0])
            Console.WriteLine($"Listed: {item.ReferenceNumber} {item.IssuerInvoiceNumber} to {item.IssuedByOrToNip} {item.IssuedByOrToName} gross {item.GrossValue}");

        var content = await KSeFProvider.GetInvoiceContentService().GetInvoiceContentAsync(session, status.NumerKSeF);
        using (var reader = new StreamReader(content.InvoiceContent, Encoding.UTF8))
            Console.WriteLine($"Downloaded {(await reader.ReadToEndAsync()).Length} characters");

        // Termination comes before the common status check, which is asked for with the session's
        // own reference number. The UPO is read from that check's result.
        var auth = KSeFProvider.CreateAuthorizationService();
        Console.WriteLine("Active session: " + (await auth.CheckActiveSessionStatusAsync(session)).State);
        Console.WriteLine("Terminate: " + (await auth.SessionTerminateAsync(session)).Description);
        var common = await auth.CheckCommonSessionStatusAsync(session, session.ReferenceNumber);
        Console.WriteLine($"Session status: {common.State}{Environment.NewLine}UPO: {common.UPO}");
    }
}
