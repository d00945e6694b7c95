using System;
using System.Collections;
using System.IO;

namespace SydaVio
{
    /// <summary>
    /// The start: runs the request class of the command and prints its answer, one entry a line.
    /// </summary>
    class Program
    {
        internal static int Main(String[] a)
        {
            String command = a.Length > 0 ? a[0] : "";
            IDictionary answer = null;
            if (command == "init-session" && a.Length == 4)
            {
                answer = new InitSessionAPI().initSession(a[1], a[2], a[3]);
            }
            else if (command == "init-session" && a.Length == 5)
            {
                answer = new InitSessionAPI().initSession(a[1], a[2], a[3], a[4]);
            }
            else if (command == "generate-otp" && a.Length == 3)
            {
                answer = new GenerateOTP().generateOTP(a[1], a[2]);
            }
            else if (command == "csr-params" && a.Length == 5)
            {
                answer = new CSRParamFetcher().getCSRParams(a[1], a[2], a[3], a[4]);
            }
            else if (command == "download-certificate" && (a.Length == 9 || a.Length == 10))
            {
                String encCsr = a.Length == 10 ? File.ReadAllText(a[9]) : "";
                answer = new DownloadCertificate().downloadCertificate(a[1], a[2], a[3], a[4], a[5], a[6], a[7], File.ReadAllText(a[8]), encCsr);
            }
            else if (command == "cert-ack" && a.Length == 4)
            {
                answer = new CertImportAck().postCertAck(a[1], a[2], a[3]);
            }
            else if (command == "finalize-session" && a.Length == 3)
            {
                answer = new FinalizeSessionAPI().finalizeSession(a[1], a[2]);
            }
            if (answer == null)
            {
                Console.WriteLine("usage: init-session | generate-otp | csr-params | download-certificate | cert-ack | finalize-session <arguments> (see README.md)");
                return 1;
            }
            foreach (DictionaryEntry entry in answer)
            {
                Console.WriteLine(entry.Key + ": " + entry.Value);
            }
            return 0;
        }
    }
}
