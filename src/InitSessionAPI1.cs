using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace SydaVio
{
    /// <summary>
    /// Opens a session for a record that is identified by mobile number, PAN and device.
    /// </summary>
    class InitSessionAPI1
    {
        public Dictionary<String,Object>  initSession(String devId,String refId,String mobNo, String panNo)
        {
            // The signature is a SHA-512 hash of the salt and the fields joined in exactly this
            // order; reordering or adding a field changes the hash.
            String signature = Utilities.ComputeSha512Hash("<SIGNATURE_SALT>" + mobNo + panNo + refId + devId);
            StringBuilder requestId = new StringBuilder("<Request><RequestType>525</RequestType>");
            requestId.Append("<RecordId>" + SecurityElement.Escape(refId) + "</RecordId>");
            requestId.Append("<Mobile>" + SecurityElement.Escape(mobNo) + "</Mobile>");
            requestId.Append("<Pan>" + SecurityElement.Escape(panNo) + "</Pan>");
            // The signature line is appended unescaped because it is the hash output.
            requestId.Append("<DeviceId>" + SecurityElement.Escape(devId) + "</DeviceId>");
            requestId.Append("<Signature>" + signature + "</Signature>");
            requestId.Append("</Request>");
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
