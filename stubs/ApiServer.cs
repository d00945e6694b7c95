// Stand-in for the certificate server that src/ posts to, which cannot be had here. It keeps
// sessions in memory, checks the signatures with the same salt string as src/, prints each OTP
// on its console in place of the SMS or mail, and signs the CSRs with a CA of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace SydaVio.Stubs
{
    public static class ApiServer
    {
        const String Salt = "<SIGNATURE_SALT>";

        class Session
        {
            public String RecordId, Mobile, Pan, DeviceId, TokenSerial;
        }

        static readonly Dictionary<String, Session> sessions = new Dictionary<String, Session>();
        static X509Certificate2 ca;
        static ECDsa key;

        static void Main(String[] args)
        {
            String prefix = args.Length > 0 ? args[0] : "http://localhost:5080/";
            Start(prefix);
            Console.WriteLine("Listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(String prefix)
        {
            key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            CertificateRequest caRequest = new CertificateRequest("CN=Security stand-in CA", key, HashAlgorithmName.SHA256);
            caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            ca = caRequest.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(2));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    String body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    byte[] answer = Encoding.UTF8.GetBytes(Answer(body));
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Reads an element by name, taking CDATA as is and unescaping the rest; null when absent.
        /// </summary>
        static String Field(String body, String name)
        {
            Match m = Regex.Match(body, "<" + name + ">(?:<!\\[CDATA\\[(.*?)\\]\\]>|(.*?))</" + name + ">", RegexOptions.Singleline);
            if (!m.Success)
            {
                return null;
            }
            if (m.Groups[1].Success)
            {
                return m.Groups[1].Value;
            }
            return m.Groups[2].Value.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
        }

        static String Json(params String[] pairs)
        {
            Dictionary<String, String> map = new Dictionary<String, String>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                map[pairs[i]] = pairs[i + 1];
            }
            return JsonSerializer.Serialize(map);
        }

        static String Hash(String text)
        {
            return Convert.ToHexStringLower(SHA512.HashData(Encoding.UTF8.GetBytes(text)));
        }

        static String Answer(String body)
        {
            String type = Field(body, "RequestType");
            String recordId = Field(body, "RecordId");
            String deviceId = Field(body, "DeviceId");
            if (type == "525")
            {
                Session opened = new Session { RecordId = recordId, Mobile = Field(body, "Mobile"), Pan = Field(body, "Pan"), DeviceId = deviceId };
                if (Field(body, "Signature") != Hash(Salt + opened.Mobile + opened.Pan + recordId + deviceId))
                {
                    return Fail(type, "Invalid signature");
                }
                String id = Guid.NewGuid().ToString();
                sessions[id] = opened;
                return Json("Status", "1", "SessionId", id);
            }
            if (type == "526")
            {
                if (Field(body, "Signature") != Hash(Salt + "0" + recordId + deviceId))
                {
                    return Fail(type, "Invalid signature");
                }
                foreach (String id in sessions.Where(p => p.Value.RecordId == recordId && p.Value.DeviceId == deviceId).Select(p => p.Key).ToList())
                {
                    sessions.Remove(id);
                }
                return Json("Status", "1");
            }
            Session session;
            if (!sessions.TryGetValue(Field(body, "SessionId") ?? "", out session))
            {
                return Fail(type, "Unknown session");
            }
            if (type == "341")
            {
                String refId = Guid.NewGuid().ToString("N");
                Console.WriteLine("OTP " + RandomNumberGenerator.GetInt32(1000000).ToString("D6") + " (ref " + refId + ") for " + Field(body, "SendTo"));
                return Json("Status", "1", "OtpRefId", refId);
            }
            if (type == "516")
            {
                String pan = Field(body, "PANNo");
                if (Field(body, "AppRefId") != session.RecordId || Field(body, "MobileNo") != session.Mobile || (session.Pan != null && pan != session.Pan))
                {
                    return Fail(type, "Record mismatch");
                }
                return Json("Status", "1", "SubjectDN", "CN=" + session.RecordId + ", SERIALNUMBER=" + pan, "KeySize", "2048");
            }
            if (type == "530")
            {
                if (Field(body, "AppRefId") != session.RecordId)
                {
                    return Fail(type, "Record mismatch");
                }
                String certificate, encCertificate = "";
                try
                {
                    certificate = "<Certificate>" + Issue(Field(body, "Csr")) + "</Certificate>";
                    if (Field(body, "EncCsr") != null)
                    {
                        encCertificate = "<EncCertificate>" + Issue(Field(body, "EncCsr")) + "</EncCertificate>";
                    }
                }
                catch (Exception)
                {
                    return Fail(type, "Invalid CSR");
                }
                session.TokenSerial = Field(body, "ToeknSerialId") ?? "";
                return "<Response><Status>1</Status>" + certificate + encCertificate + "</Response>";
            }
            if (type == "518")
            {
                if (recordId != session.RecordId || session.TokenSerial == null || Field(body, "ToeknSerialId") != session.TokenSerial)
                {
                    return Fail(type, "Record mismatch");
                }
                return Json("Status", "1");
            }
            return Fail(type, "Unknown request");
        }

        static String Fail(String type, String message)
        {
            if (type == "530")
            {
                return "<Response><Status>0</Status><ErrorMessage>" + message + "</ErrorMessage></Response>";
            }
            return Json("Status", "0", "ErrorMessage", message);
        }

        /// <summary>
        /// Loads a PEM or bare base64 PKCS#10 request, checking its signature, and answers a
        /// one-year certificate for its subject and key as base64 DER.
        /// </summary>
        static String Issue(String csr)
        {
            String base64 = Regex.Replace(csr, "-----[^-]+-----|\\s", "");
            CertificateRequest request = CertificateRequest.LoadSigningRequest(Convert.FromBase64String(base64), HashAlgorithmName.SHA256);
            byte[] serial = RandomNumberGenerator.GetBytes(16);
            serial[0] &= 0x7F;
            X509Certificate2 issued = request.Create(ca.SubjectName, X509SignatureGenerator.CreateForECDsa(key), DateTimeOffset.Now, DateTimeOffset.Now.AddYears(1), serial);
            return Convert.ToBase64String(issued.RawData);
        }
    }
}
