/*
 * Requests a certificate with a type 530 message carrying session, product, app reference, CSR and
 * token details, then parses the reply as XML into a map of string values. An empty reply gets an
 * ErrorMessage entry added before the map is returned; exceptions are not caught here.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace SydaVio
{
    class DownloadCertificate
    {
        public Dictionary<String,string> downloadCertificate(string tokenSerialId,string tokenModel,string otp,string otpRefId,string productId,string refId,string sessionId,String csr,String encCsr)
        {
            
                StringBuilder request = new StringBuilder("<Request><RequestType>530</RequestType>");
                request.Append("<SessionId>" + SecurityElement.Escape(sessionId) + "</SessionId>");
                request.Append("<ProductId>" + SecurityElement.Escape(productId) + "</ProductId>");
                request.Append("<AppRefId>" + SecurityElement.Escape(refId) + "</AppRefId>");
                request.Append("<Csr>" + SecurityElement.Escape(csr) + "</Csr>");
                // EncCsr is optional: an empty encCsr leaves the element out entirely rather than
                // sending it blank.
                if (encCsr.Length > 0)
                {
                    request.Append("<EncCsr>" + SecurityElement.Escape(encCsr) + "</EncCsr>");
                }
                request.Append("<ToeknSerialId><![CDATA[" + tokenSerialId + "]]></ToeknSerialId>");
                request.Append("<TokenModel><![CDATA[" + tokenModel + "]]></TokenModel>");
                request.Append("<Format>X</Format>");
                request.Append("</Request>");
                String xmlResponse = new NetworkUtility().postAPI(request.ToString());
                // Unlike the JSON calls, the reply is read with xmlToDict, so the map holds string
                // values rather than objects.
                Dictionary<String, string> xmlResponseMap = Utilities.xmlToDict(xmlResponse);
                if (xmlResponse.Length > 0)
                {
                    return xmlResponseMap;
                }
                else
                {
                    xmlResponseMap.Add("ErrorMessage", "Invlaid Response From Server");
                    return xmlResponseMap;
                }
            
        }
        }
}
