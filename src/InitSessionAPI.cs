using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace SydaVio
{
    /// <summary>
    /// Opens a session without a PAN, for callers that have only a mobile number.
    /// </summary>
    partial class InitSessionAPI
    {
        public Dictionary<String,Object> initSession(String devId,String refId,String mobNo)
        {
                // Hashes the salt, mobile, record id and device id in that order; the PAN is
                // absent here, unlike the overload that takes a PAN.
                String signature = Utilities.ComputeSha512Hash("<SIGNATURE_SALT>" + mobNo + refId + devId);
                StringBuilder request = new StringBuilder("<Request><RequestType>525</RequestType>");
                request.Append("<RecordId>" + SecurityElement.Escape(refId) + "</RecordId>");
                request.Append("<Mobile>" + SecurityElement.Escape(mobNo) + "</Mobile>");
                request.Append("<DeviceId>" + SecurityElement.Escape(devId) + "</DeviceId>");
                request.Append("<Signature>" + signature + "</Signature>");
                request.Append("</Request>");
                // The request type 525 is shared with the overload that takes a PAN; only the fields
                // and the signed string differ.
                string jsonResponse = new NetworkUtility().postAPI(request.ToString());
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
