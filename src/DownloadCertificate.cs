using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace SydaVio
{
    /// <summary>
    /// Submits the signing requests and receives the certificate; this is the only call whose
    /// response is read as XML into string values.
    /// </summary>
    class DownloadCertificate
    {
        /// <summary>
        /// The otp and otpRefId parameters are accepted but never placed in the request.
        /// </summary>
        public Dictionary<String,string> downloadCertificate(string tokenSerialId,string tokenModel,string otp,string otpRefId,string productid,string refId,string sessionId,String csr1,String csr2)
        {
            
                StringBuilder requestId = new StringBuilder("<Request><RequestType>530</RequestType>");
                requestId.Append("<SessionId>" + SecurityElement.Escape(sessionId) + "</SessionId>");
                requestId.Append("<ProductId>" + SecurityElement.Escape(productid) + "</ProductId>");
                requestId.Append("<AppRefId>" + SecurityElement.Escape(refId) + "</AppRefId>");
                requestId.Append("<Csr>" + SecurityElement.Escape(csr1) + "</Csr>");
                // The EncCsr element is sent only when a second request is given; an empty string
                // omits it.
                if (csr2.Length > 0)
                {
                    requestId.Append("<EncCsr>" + SecurityElement.Escape(csr2) + "</EncCsr>");
                }
                // Token serial and model go inside CDATA instead of being escaped; the element
                // name must be kept spelled exactly as here.
                requestId.Append("<ToeknSerialId><![CDATA[" + tokenSerialId + "]]></ToeknSerialId>");
                requestId.Append("<TokenModel><![CDATA[" + tokenModel + "]]></TokenModel>");
                // Format X is fixed for every download.
                requestId.Append("<Format>X</Format>");
                requestId.Append("</Request>");
                String xmlResponse = new NetworkUtility().postAPI(requestId.ToString());
                Dictionary<String, string> xmlResponseMap = Utilities.xmlToDict(xmlResponse);
                // An empty body adds ErrorMessage to the returned map.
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
