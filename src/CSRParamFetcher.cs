/*
 * Builds a type 516 request from a session id, app reference id, PAN and mobile number, posts it
 * through NetworkUtility, and returns the parsed JSON reply as a map of keys to values.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace SydaVio
{
    class CSRParamFetcher
    {
        public Dictionary<string,Object> getCSRParams(string sessionId,string refId,string mobNo,string panNo)
        {
            try
            {
                StringBuilder request = new StringBuilder("<Request><RequestType>516</RequestType>");
                // Escape turns XML special characters such as < and & into entities, so each value
                // stays inside its own element.
                request.Append("<SessionId>" + SecurityElement.Escape(sessionId) + "</SessionId>");
                request.Append("<AppRefId>" + SecurityElement.Escape(refId) + "</AppRefId>");
                request.Append("<PANNo>" + SecurityElement.Escape(panNo) + "</PANNo>");
                request.Append("<MobileNo>" + SecurityElement.Escape(mobNo) + "</MobileNo>");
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
            catch (Exception)
            {
                // Anything thrown while building, posting, parsing or adding the error key ends
                // here, and the caller gets a new map holding only ErrorMessage.
                return new Dictionary<String, Object> { { "ErrorMessage", "Invlaid Response From Server" } };
            }
        }
    }
}
