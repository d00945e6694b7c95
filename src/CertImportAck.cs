/*
 * Sends a type 518 request that pairs a session and record id with a token serial id, and returns
 * the parsed JSON reply; unlike CSRParamFetcher it has no catch, so errors from posting or parsing
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace SydaVio
{
    class CertImportAck
    {
        public Dictionary<String,Object> postCertAck(String sessionId, String refId,string tokenSerialId)
        {
            StringBuilder request = new StringBuilder("<Request><RequestType>518</RequestType>");
            request.Append("<SessionId>" + SecurityElement.Escape(sessionId) + "</SessionId>");
            request.Append("<RecordId>" + SecurityElement.Escape(refId) + "</RecordId>");
            // The token serial id goes inside a CDATA section instead of through Escape, so its
            // characters are taken as literal text.
            request.Append(" <ToeknSerialId><![CDATA[" + tokenSerialId + "]]></ToeknSerialId>");
            request.Append("</Request>");
            String jsonResponse = new NetworkUtility().postAPI(request.ToString());
            Dictionary<String, Object> jsonResponseMap = Utilities.jsonToDict(jsonResponse);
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
