/*
 * Posts a type 341 request whose SendTo is the caller's mobile number or email, then returns the
 * parsed JSON reply, with ErrorMessage added when the reply text is empty.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace SydaVio
{
    class GenerateOTP
    {
        public Dictionary<String,Object> generateOTP(String mobileOrEmail,String sessionId)
        {
            StringBuilder request = new StringBuilder("<Request><RequestType>341</RequestType>");
            request.Append("<SessionId>" + SecurityElement.Escape(sessionId) + "</SessionId>");
            // SenderFlag, MerchantId and Indicator are fixed for every call; only the session id
            // and recipient vary.
            request.Append("<SenderFlag>SD</SenderFlag>");
            request.Append("<MerchantId><MERCHANT_ID></MerchantId>");
            // Escaped like the session id, so characters such as & in the address become entities.
            request.Append("<SendTo>" + SecurityElement.Escape(mobileOrEmail) + "</SendTo>");
            request.Append("<Indicator>E</Indicator>");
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
