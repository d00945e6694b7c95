/*
 * Sends a type 526 request with a record id, device id and a SHA-512 signature, and returns the
 * parsed JSON reply.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace SydaVio
{
    class FinalizeSessionAPI
    {
        public Dictionary<String,Object> finalizeSession(string refId,string devId)
        {
            String csrFlag = "0";
            // The signed string is the salt, then the fixed flag "0", then refId and devId with no
            // separators: refId "R1" and devId "D9" give salt + "0R1D9". The raw values are
            // hashed, while the elements below carry escaped ones.
            String signature = Utilities.ComputeSha512Hash("<SIGNATURE_SALT>" + csrFlag + refId + devId);
            StringBuilder request = new StringBuilder("<Request><RequestType>526</RequestType>");
            request.Append("<RecordId>" + SecurityElement.Escape(refId) + "</RecordId>");
            request.Append("<DeviceId>" + SecurityElement.Escape(devId) + "</DeviceId>");
            request.Append("<Signature>" + signature + "</Signature>");
            request.Append("</Request>");
            string jsonResponse = new NetworkUtility().postAPI(request.ToString());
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
