using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace SydaVio
{
    /// <summary>
    /// Tells the server that the certificate was imported onto the token with this serial.
    /// </summary>
    class CertImportAck
    {
        public Dictionary<String,Object> postCertAck(String sessionId, String refId,string tokenSerialId)
        {
            StringBuilder requestId = new StringBuilder("<Request><RequestType>518</RequestType>");
            requestId.Append("<SessionId>" + SecurityElement.Escape(sessionId) + "</SessionId>");
            requestId.Append("<RecordId>" + SecurityElement.Escape(refId) + "</RecordId>");
            // Uses the same ToeknSerialId element spelling as the download request, wrapped in
            // CDATA.
            requestId.Append(" <ToeknSerialId><![CDATA[" + tokenSerialId + "]]></ToeknSerialId>");
            requestId.Append("</Request>");
            String jsonResponse = new NetworkUtility().postAPI(requestId.ToString());
            Dictionary<String, Object> jsonResponseMap = Utilities.jsonToDict(jsonResponse);
            // An empty body adds ErrorMessage to the returned map.
            if (jsonResponse.Length > 0)
            {
                return jsonResponseMap;
            }
            else
            {
                jsonResponseMap.Add("ErrorMessage", "Invlaid Response From Server");
                return jsonResponseMap;
            }
            
        }
        }
}
