using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace SydaVio
{
    /// <summary>
    /// Requests a one-time password for the session, sent to the given mobile number or email
    /// address.
    /// </summary>
    class GenerateOTP
    {
        public Dictionary<String,Object> generateOTP(String mobileOrEmail,String sessionId)
        {
            StringBuilder requestId = new StringBuilder("<Request><RequestType>341</RequestType>");
            requestId.Append("<SessionId>" + SecurityElement.Escape(sessionId) + "</SessionId>");
            // SenderFlag, MerchantId and Indicator are fixed values; only the session and the
            // recipient vary per call.
            requestId.Append("<SenderFlag>SD</SenderFlag>");
            requestId.Append("<MerchantId><MERCHANT_ID></MerchantId>");
            requestId.Append("<SendTo>" + SecurityElement.Escape(mobileOrEmail) + "</SendTo>");
            requestId.Append("<Indicator>E</Indicator>");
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
