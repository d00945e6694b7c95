using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace SydaVio
{
    /// <summary>
    /// Opens a session without a PAN, for callers that have only a mobile number.
    /// </summary>
    class InitSessionAPI
    {
        public Dictionary<String,Object> initSession(String devId,String refId,String mobNo)
        {
                // Hashes the salt, mobile, record id and device id in that order; the PAN is
                // absent here, unlike InitSessionAPI1.
                String signature = Utilities.ComputeSha512Hash("<SIGNATURE_SALT>" + mobNo + refId + devId);
                StringBuilder requestId = new StringBuilder("<Request><RequestType>525</RequestType>");
                requestId.Append("<RecordId>" + SecurityElement.Escape(refId) + "</RecordId>");
                requestId.Append("<Mobile>" + SecurityElement.Escape(mobNo) + "</Mobile>");
                requestId.Append("<DeviceId>" + SecurityElement.Escape(devId) + "</DeviceId>");
                requestId.Append("<Signature>" + signature + "</Signature>");
                requestId.Append("</Request>");
                // The request type 525 is shared with InitSessionAPI1; only the fields and the
                // signed string differ.
                string jsonResponse = new NetworkUtility().postAPI(requestId.ToString());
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
