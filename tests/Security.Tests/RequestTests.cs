/*
 * Runs the request classes end to end over HTTP against ApiServer, which is started once on a free
 * loopback port; the constructor points SECURITY_API_URL at it before each test. Helpers open
 * sessions and build fresh RSA-2048 CSRs, and the tests assert on fields of the returned maps. One
 * test points the variable at an unused port, and then at a bare listener, to exercise the failure
 * path. Another drives Program.Main with console output captured.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SydaVio;
using SydaVio.Stubs;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Goes through the request classes against the stand-in server; one class, so the tests that
    /// set SECURITY_API_URL never run in parallel.
    /// </summary>
    public class RequestTests
    {
        /// <summary>
        /// The static initializer runs once for the class, so every test shares one server and its
        /// in-memory sessions.
        /// </summary>
        static readonly String server = StartServer();

        static int FreePort()
        {
            // Binding port 0 lets the OS pick a free port. The probe is stopped at once, so the
            // port is released before ApiServer or a test binds it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        static String StartServer()
        {
            String prefix = "http://127.0.0.1:" + FreePort() + "/";
            ApiServer.Start(prefix);
            return prefix;
        }

        public RequestTests()
        {
            // xUnit creates a new instance for each test, so this resets the URL that the failure
            // test changes.
            Environment.SetEnvironmentVariable("SECURITY_API_URL", server);
        }

        static String OpenSession(String refId)
        {
            // Uses the four-value overload, unlike the three-value call in
            // OpensSessionWithAndWithoutPan, so the session keeps the extra value that the server
            // later compares for CSR parameters.
            return new InitSessionAPI().initSession("dev1", refId, "9000000001", "ABCDE1234F")["SessionId"].ToString();
        }

        static String Csr(String subject)
        {
            // Each call makes a new RSA-2048 key and returns a PEM signing request; the issued
            // certificate keeps this subject.
            return new CertificateRequest(subject, RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSigningRequestPem();
        }

        static Dictionary<String, string> Download(String sessionId, String refId, String encCsr)
        {
            // Token, model and the other fields are fixed. Only the session, the record id and the
            // optional second CSR vary, and the main CSR subject is always CN= followed by refId.
            return new DownloadCertificate().downloadCertificate("TOKEN1", "ModelX", "123456", "ref1", "P1", refId, sessionId, Csr("CN=" + refId), encCsr);
        }

        [Fact]
        public void UnreachableServerOrBodyThatIsNotJsonAnswersErrorMessage()
        {
            String url = "http://127.0.0.1:" + FreePort() + "/";
            Environment.SetEnvironmentVariable("SECURITY_API_URL", url);
            // Counts log lines before the calls so the assertion below can require exactly one new
            // line per failed request.
            long before = File.Exists("LordeNiaLog.txt") ? File.ReadAllLines("LordeNiaLog.txt").Length : 0;
            Assert.Equal("Invlaid Response From Server", new InitSessionAPI().initSession("dev1", "R1", "9000000001")["ErrorMessage"]);
            Assert.Equal("Invlaid Response From Server", Download("S1", "R1", "")["ErrorMessage"]);
            Assert.Equal(before + 2, File.ReadAllLines("LordeNiaLog.txt").Length);
            HttpListener plain = new HttpListener();
            plain.Prefixes.Add(url);
            plain.Start();
            // Answers a single request with a 200 status and a non-JSON body, so the next call
            // succeeds at HTTP level but cannot be parsed.
            plain.GetContextAsync().ContinueWith(c => { c.Result.Response.OutputStream.Write("Service Unavailable"u8); c.Result.Response.Close(); });
            Assert.Equal("Invlaid Response From Server", new CSRParamFetcher().getCSRParams("S1", "R1", "9000000001", "ABCDE1234F")["ErrorMessage"]);
            plain.Stop();
        }

        [Fact]
        public void OpensSessionWithAndWithoutPan()
        {
            Assert.True(new InitSessionAPI().initSession("dev1", "R1", "9000000001").ContainsKey("SessionId"));
            Assert.NotEmpty(OpenSession("R1"));
        }

        [Fact]
        public void GeneratesOtp()
        {
            Assert.True(new GenerateOTP().generateOTP("9000000001", OpenSession("R1")).ContainsKey("OtpRefId"));
        }

        [Fact]
        public void FetchesCsrParamsForEscapedRecordId()
        {
            // The & and < must survive escaping on the way out and Field's unescaping on the
            // server to match the stored record id.
            String refId = "R&1<2";
            Dictionary<String, Object> answer = new CSRParamFetcher().getCSRParams(OpenSession(refId), refId, "9000000001", "ABCDE1234F");
            Assert.Equal("CN=R&1<2, SERIALNUMBER=ABCDE1234F", answer["SubjectDN"].ToString());
        }

        [Fact]
        public void DownloadsOneOrTwoCertificates()
        {
            String sessionId = OpenSession("R1");
            Dictionary<String, string> one = Download(sessionId, "R1", "");
            // The certificate comes back as base64 DER, and its Subject equals the CSR subject
            // CN=R1.
            Assert.Equal("CN=R1", X509CertificateLoader.LoadCertificate(Convert.FromBase64String(one["Certificate"])).Subject);
            Assert.False(one.ContainsKey("EncCertificate"));
            // Downloads again in the same session with a second CSR, which adds EncCertificate to
            // the answer.
            Dictionary<String, string> two = Download(sessionId, "R1", Csr("CN=R1 enc"));
            Assert.True(two.ContainsKey("Certificate"));
            Assert.Equal("CN=R1 enc", X509CertificateLoader.LoadCertificate(Convert.FromBase64String(two["EncCertificate"])).Subject);
        }

        [Fact]
        public void AcknowledgesImportAfterDownload()
        {
            String sessionId = OpenSession("R2");
            // The download has to come first: the server stores the token serial only when issuing
            // a certificate, and the ack's TOKEN1 is compared with it.
            Download(sessionId, "R2", "");
            Assert.Equal("1", new CertImportAck().postCertAck(sessionId, "R2", "TOKEN1")["Status"].ToString());
        }

        [Fact]
        public void ProgramRunsACommandOrPrintsUsage()
        {
            String csrFile = Path.GetTempFileName();
            File.WriteAllText(csrFile, Csr("CN=R4"));
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            // "cert-ack" without its three values matches no branch, so usage is printed and 1
            // returned.
            Assert.Equal(1, Program.Main(new String[] { "cert-ack" }));
            // Nine arguments, the last being the CSR file path, so no second CSR is read.
            Assert.Equal(0, Program.Main(new String[] { "download-certificate", "TOKEN1", "ModelX", "123456", "ref1", "P1", "R4", OpenSession("R4"), csrFile }));
            Assert.Contains("usage:", output.ToString());
            Assert.Contains("Certificate: MII", output.ToString());
        }

        [Fact]
        public void FinalizeClosesTheSession()
        {
            String sessionId = OpenSession("R3");
            // Finalizing removes every session with record id R3 and device dev1, so the OTP call
            // below fails with an unknown session.
            Assert.Equal("1", new FinalizeSessionAPI().finalizeSession("R3", "dev1")["Status"].ToString());
            Assert.True(new GenerateOTP().generateOTP("9000000001", sessionId).ContainsKey("ErrorMessage"));
        }
    }
}
