/*
 * Runs one request class chosen by the first argument and the total argument count, then prints
 * the returned map as "Key: Value" lines and exits with 0. If no branch matched, or the chosen
 * call gave null, it prints a usage line and exits with 1.
 */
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
        internal static int Main(String[] args)
        {
            // With no arguments the command is empty, so no branch matches and the usage path
            // runs.
            String command = args.Length > 0 ? args[0] : "";
            IDictionary answer = null;
            // Counts include the command itself: 4 arguments pick the three-value overload and 5
            // pick the four-value one.
            if (command == "init-session" && args.Length == 4)
            {
                answer = new InitSessionAPI().initSession(args[1], args[2], args[3]);
            }
            else if (command == "init-session" && args.Length == 5)
            {
                answer = new InitSessionAPI().initSession(args[1], args[2], args[3], args[4]);
            }
            else if (command == "generate-otp" && args.Length == 3)
            {
                answer = new GenerateOTP().generateOTP(args[1], args[2]);
            }
            else if (command == "csr-params" && args.Length == 5)
            {
                answer = new CSRParamFetcher().getCSRParams(args[1], args[2], args[3], args[4]);
            }
            else if (command == "download-certificate" && (args.Length == 9 || args.Length == 10))
            {
                // args[8] and an optional args[9] are file paths whose text is sent, not the CSR
                // text itself; without a tenth argument encCsr is empty. A missing file makes
                // File.ReadAllText throw, and Main does not catch it.
                String encCsr = args.Length == 10 ? File.ReadAllText(args[9]) : "";
                answer = new DownloadCertificate().downloadCertificate(args[1], args[2], args[3], args[4], args[5], args[6], args[7], File.ReadAllText(args[8]), encCsr);
            }
            else if (command == "cert-ack" && args.Length == 4)
            {
                answer = new CertImportAck().postCertAck(args[1], args[2], args[3]);
            }
            else if (command == "finalize-session" && args.Length == 3)
            {
                answer = new FinalizeSessionAPI().finalizeSession(args[1], args[2]);
            }
            // A known command with the wrong count also lands here; for example, "cert-ack" alone
            // has length 1, not 4.
            if (answer == null)
            {
                Console.WriteLine("usage: init-session | generate-otp | csr-params | download-certificate | cert-ack | finalize-session <arguments> (see README.md)");
                return 1;
            }
            // Entries print in the map's enumeration order, one per line.
            foreach (DictionaryEntry entry in answer)
            {
                Console.WriteLine(entry.Key + ": " + entry.Value);
            }
            return 0;
        }
    }
}
