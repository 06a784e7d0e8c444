/*
 * Integration tests that drive the KSeF services from KSeFProvider against the server process
 * started by KSeFServerFixture. IClassFixture gives every test in the class the same fixture, so
 * all tests share one server and the Test configuration it set. Each test opens its own sessions
 * through OpenAsync. Invoices are built by Invoice, and SendAsync sends one and reads its status
 * straight away. The error tests use KindAsync to check which KSeFExceptionKind each failing call
 * maps to.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Allaren.KSeF.Authorization;
using Allaren.KSeF.Library;
using Allaren.KSeF.SendingInvoices;
using Allaren.KseF.Library.QueryInvoice;
using Allaren.KseF.Library.Session;
using Xunit;
using static Allaren.KSeF.Tests.KSeFServerFixture;

namespace Allaren.KSeF.Tests
{
    public class KSeFServicesTests : IClassFixture<KSeFServerFixture>
    {
        private const KSeFInterfaceEnvironmentType Env = KSeFInterfaceEnvironmentType.Test;
        private readonly KSeFServerFixture _server;

        public KSeFServicesTests(KSeFServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Seller and Token default from the fixture's constants through the using static
        /// directive, so OpenAsync() opens a session as the seller.
        /// </summary>
        private static Task<KSeFInteractiveSessionToken> OpenAsync(string nip = Seller, string token = Token) =>
            KSeFProvider.CreateAuthorizationService().BeginInteractiveSessionAsync(Env, nip, token);

        /// <summary>
        /// The buyer is always the fixture's Buyer NIP, and P_1 is today's date. The list test
        /// relies on that date when it queries by range.
        /// </summary>
        private static byte[] Invoice(string seller, string number) => Encoding.UTF8.GetBytes(
            $@"<Faktura xmlns=""http://crd.gov.pl/wzor/2023/06/29/12648/"">
  <Podmiot1><DaneIdentyfikacyjne><NIP>{seller}</NIP><Nazwa>Sprzedawca</Nazwa></DaneIdentyfikacyjne></Podmiot1>
  <Podmiot2><DaneIdentyfikacyjne><NIP>{Buyer}</NIP><Nazwa>Nabywca</Nazwa></DaneIdentyfikacyjne></Podmiot2>
  <Fa><KodWaluty>PLN</KodWaluty><P_1>{DateTime.Today:yyyy-MM-dd}</P_1><P_2>{number}</P_2>
  <P_13_1>100.00</P_13_1><P_13_2>10.00</P_13_2><P_14_1>23.00</P_14_1><P_14_2>0.80</P_14_2><P_15>133.80</P_15></Fa></Faktura>");

        /// <summary>
        /// The status is requested right after sending, and the tests expect it to be completed
        /// already.
        /// </summary>
        private static async Task<(KSeFInvoiceProcessingToken Processing, IKSeFInvoiceData Status)> SendAsync(KSeFInteractiveSessionToken session, byte[] xml)
        {
            var service = KSeFProvider.CreateSendingInvoicesService();
            var processing = await service.SendInvoiceAsync(Env, session, new MemoryStream(xml));
            return (processing, await service.GetInvoiceStatusAsync(session, processing));
        }

        /// <summary>
        /// Assert.ThrowsAsync requires the exact type KSeFException, not a derived one, and fails
        /// if nothing is thrown.
        /// </summary>
        private static async Task<KSeFExceptionKind> KindAsync(Func<Task> call) => (await Assert.ThrowsAsync<KSeFException>(call)).Kind;

        [Fact]
        public async Task BeginSession_opens_an_active_session()
        {
            var session = await OpenAsync();

            Assert.False(string.IsNullOrEmpty(session.SessionToken));
            Assert.Equal(KSeFSessionState.SessionActive, (await KSeFProvider.CreateAuthorizationService().CheckActiveSessionStatusAsync(session)).State);
        }

        [Fact]
        public async Task SendInvoice_then_status_gives_the_KSeF_number_and_content_returns_the_invoice()
        {
            var session = await OpenAsync();
            var xml = Invoice(Seller, "FV/CONTENT/1");

            var (processing, status) = await SendAsync(session, xml);

            Assert.True(status.IsCompleted);
            // A KSeF number begins with the seller's NIP and a dash.
            Assert.StartsWith(Seller + "-", status.NumerKSeF);
            Assert.NotNull(status.AcquisitionTime);
            Assert.Equal(session.ReferenceNumber, processing.SessionReferenceNumber);
            var content = await KSeFProvider.GetInvoiceContentService().GetInvoiceContentAsync(session, status.NumerKSeF);
            var read = new MemoryStream();
            await content.InvoiceContent.CopyToAsync(read);
            // Reading the content back byte for byte checks that the sent XML is stored unchanged.
            Assert.Equal(xml, read.ToArray());
        }

        [Fact]
        public async Task SendInvoice_from_a_file_is_sent_whole()
        {
            var session = await OpenAsync();
            var xml = Invoice(Seller, "FV/FILE/1");
            // GetTempFileName creates the file. The using block closes the stream before finally
            // deletes the file, which also happens if sending throws.
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, xml);
            KSeFInvoiceProcessingToken processing;
            try
            {
                using (var file = File.OpenRead(path))
                    processing = await KSeFProvider.CreateSendingInvoicesService().SendInvoiceAsync(Env, session, file);
            }
            finally { File.Delete(path); }

            // The status and content are read only after the file is gone, so the server must
            // already hold the whole invoice.
            var status = await KSeFProvider.CreateSendingInvoicesService().GetInvoiceStatusAsync(session, processing);
            var read = new MemoryStream();
            await (await KSeFProvider.GetInvoiceContentService().GetInvoiceContentAsync(session, status.NumerKSeF)).InvoiceContent.CopyToAsync(read);
            Assert.Equal(xml, read.ToArray());
        }

        [Fact]
        public async Task InvoiceList_shows_the_other_party_for_each_subject_type_and_null_when_empty()
        {
            var (_, status) = await SendAsync(await OpenAsync(), Invoice(Seller, "FV/LIST/1"));
            var query = KSeFProvider.CreateQueryInvoicesService();

            // The issued list asks for subject1 over yesterday to today. The received list uses
            // the buyer's session with the default subject type. The third range, ten to five days
            // back, holds no invoice, since every invoice here is dated today.
            var issued = await query.GetInvoicesListAsync(await OpenAsync(), DateTime.Today.AddDays(-1), DateTime.Today, SubjectType.subject1);
            var received = await query.GetInvoicesListAsync(await OpenAsync(Buyer), DateTime.Today, DateTime.Today);
            var none = await query.GetInvoicesListAsync(await OpenAsync(), DateTime.Today.AddDays(-10), DateTime.Today.AddDays(-5));

            // Other tests send invoices from the same seller to the shared server, so the row is
            // picked by its KSeF number.
            var mine = issued.Items.Single(i => i.ReferenceNumber == status.NumerKSeF);
            // IssuedByOrToNip and IssuedByOrToName name the other party: the buyer in the seller's
            // list, and the seller in the buyer's list at 331.
            Assert.Equal(("FV/LIST/1", Buyer, "Nabywca"), (mine.IssuerInvoiceNumber, mine.IssuedByOrToNip, mine.IssuedByOrToName));
            // The expected net 110.00 is P_13_1 plus P_13_2 (100.00 + 10.00), and the VAT 23.80 is
            // P_14_1 plus P_14_2 (23.00 + 0.80).
            Assert.Equal((110.00m, 23.80m, 133.80m), (mine.NetValue, mine.VatValue, mine.GrossValue));
            Assert.Equal(DateTime.Today, mine.InvoicingDate);
            var theirs = received.Items.Single(i => i.ReferenceNumber == status.NumerKSeF);
            Assert.Equal((Seller, "Sprzedawca"), (theirs.IssuedByOrToNip, theirs.IssuedByOrToName));
            // An empty range gives null, not an empty list.
            Assert.Null(none);
        }

        [Fact]
        public async Task Terminate_closes_the_session_gives_its_UPO_and_refuses_its_token()
        {
            var auth = KSeFProvider.CreateAuthorizationService();
            var session = await OpenAsync();
            var (processing, status) = await SendAsync(session, Invoice(Seller, "FV/UPO/1"));

            await auth.SessionTerminateAsync(session);
            // The common status is asked through a new session, because the terminated session's
            // token is refused, as the assertions below show.
            var common = await auth.CheckCommonSessionStatusAsync(await OpenAsync(), session.ReferenceNumber);

            Assert.Equal(KSeFSessionState.UPOCreated, common.State);
            // The UPO text must contain the KSeF number of the invoice sent in the closed session.
            Assert.Contains(status.NumerKSeF, common.UPO);
            var closed = await Assert.ThrowsAsync<KSeFException>(() => KSeFProvider.CreateSendingInvoicesService().GetInvoiceStatusAsync(session, processing));
            Assert.Equal(KSeFExceptionKind.InteractiveSessionClosed, closed.Kind);
            Assert.Equal("Sesja interaktywna została zamknięta", closed.Message);
        }

        [Fact]
        public async Task BeginSession_error_kinds()
        {
            Assert.Equal(KSeFExceptionKind.AuthorizationError, await KindAsync(() => OpenAsync(Seller, "wrong-token")));
            // A wrong token and an unknown NIP both map to AuthorizationError.
            Assert.Equal(KSeFExceptionKind.AuthorizationError, await KindAsync(() => OpenAsync("12345", Token)));

            // Only the Demo configuration is changed, so later tests on the Test environment are
            // unaffected. Its port came from FreePort and has no listener, so the connection fails
            // and maps to CommunicationError.
            KSeFProvider.SetConfigurationData(KSeFInterfaceEnvironmentType.Demo, new Configuration("http://127.0.0.1:" + FreePort(), "unused"));
            Assert.Equal(KSeFExceptionKind.CommunicationError, await KindAsync(() =>
                KSeFProvider.CreateAuthorizationService().BeginInteractiveSessionAsync(KSeFInterfaceEnvironmentType.Demo, Seller, Token)));

            KSeFException last = null;
            // ChallengeLimit + 1 attempts, 31 with the limit of 30, each with an unregistered NIP.
            // Every attempt must throw, and only the last one is checked for TooManyRequests.
            for (int i = 0; i <= ChallengeLimit; i++)
                last = await Assert.ThrowsAsync<KSeFException>(() => OpenAsync("5555555555", Token));
            Assert.Equal(KSeFExceptionKind.TooManyRequests, last.Kind);
            Assert.Equal("Zbyt wiele żądań do serwera. Proszę spróbować później", last.Message);
        }

        [Fact]
        public async Task Invoice_error_kinds()
        {
            var session = await OpenAsync();
            var sending = KSeFProvider.CreateSendingInvoicesService();

            // A default session token that no one was issued is not authorized.
            Assert.Equal(KSeFExceptionKind.NotAuthorized, await KindAsync(() =>
                sending.SendInvoiceAsync(Env, new KSeFInteractiveSessionToken(), new MemoryStream(Invoice(Seller, "X")))));
            // An invoice whose seller is Buyer, sent in the Seller's session, is rejected as a
            // data error, as is text that is not XML.
            Assert.Equal(KSeFExceptionKind.DataErrorFromServer, await KindAsync(() => SendAsync(session, Invoice(Buyer, "FV/NOT-MINE"))));
            Assert.Equal(KSeFExceptionKind.DataErrorFromServer, await KindAsync(() => SendAsync(session, Encoding.UTF8.GetBytes("not xml"))));
            var unknown = new KSeFInvoiceProcessingToken { EnvironmentType = Env, SessionToken = session.SessionToken, ReferenceNumber = "no-such-element" };
            Assert.Equal(KSeFExceptionKind.DocumentProcessingRejected, await KindAsync(() => sending.GetInvoiceStatusAsync(session, unknown)));
            // A number in KSeF form that was never issued gives ContentIsEmpty.
            Assert.Equal(KSeFExceptionKind.ContentIsEmpty, await KindAsync(() =>
                KSeFProvider.GetInvoiceContentService().GetInvoiceContentAsync(session, Seller + "-20240101-000000000000-00")));
        }

        [Fact]
        public async Task Session_and_query_error_kinds()
        {
            var auth = KSeFProvider.CreateAuthorizationService();
            // GetSessionToken turns a processing token with a made-up session token into a session
            // token the server never issued.
            var forged = new KSeFInvoiceProcessingToken { EnvironmentType = Env, SessionToken = "forged" }.GetSessionToken();

            Assert.Equal(KSeFExceptionKind.AuthorizationError, await KindAsync(() => auth.CheckActiveSessionStatusAsync(forged)));
            Assert.Equal(KSeFExceptionKind.AuthorizationError, await KindAsync(() => auth.SessionTerminateAsync(forged)));
            Assert.Equal(KSeFExceptionKind.DocumentProcessingRejected, await KindAsync(() => auth.CheckCommonSessionStatusAsync(forged, "no-such-session")));
            var noRead = await OpenAsync(NoRead);
            Assert.Equal(KSeFExceptionKind.NotAuthorizedDuringGetInvoicesList, await KindAsync(() =>
                KSeFProvider.CreateQueryInvoicesService().GetInvoicesListAsync(noRead, DateTime.Today, DateTime.Today)));
        }
    }
}
