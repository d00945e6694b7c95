/*
 * Adds the initSession overload that also sends a PAN: it builds a type 525 request with record
 * id, mobile, PAN, device id and a SHA-512 signature, posts it, and returns the parsed JSON reply,
 * with ErrorMessage added when the reply text is empty.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace SydaVio
{
    partial class InitSessionAPI
    {
        public Dictionary<String,Object>  initSession(String devId,String refId,String mobNo, String panNo)
        {
            // The hash order is mobile, PAN, record id, device id, not the element order below:
            // mobNo "9", panNo "P", refId "R", devId "D" give salt + "9PRD".
            String signature = Utilities.ComputeSha512Hash("<SIGNATURE_SALT>" + mobNo + panNo + refId + devId);
            StringBuilder request = new StringBuilder("<Request><RequestType>525</RequestType>");
            request.Append("<RecordId>" + SecurityElement.Escape(refId) + "</RecordId>");
            request.Append("<Mobile>" + SecurityElement.Escape(mobNo) + "</Mobile>");
            request.Append("<Pan>" + SecurityElement.Escape(panNo) + "</Pan>");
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
