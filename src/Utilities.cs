using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

namespace SydaVio
{
    /// <summary>
    /// Reads the server's answers into maps and hashes the request signatures.
    /// </summary>
    static class Utilities
    {
        /// <summary>
        /// An empty string gives an empty map, to which the callers add ErrorMessage.
        /// </summary>
        public static Dictionary<String, Object> jsonToDict(String json)
        {
            if (json.Length == 0)
            {
                return new Dictionary<String, Object>();
            }
            return JsonSerializer.Deserialize<Dictionary<String, Object>>(json);
        }

        /// <summary>
        /// Maps each child element of the root, name to text.
        /// </summary>
        public static Dictionary<String, string> xmlToDict(String xml)
        {
            if (xml.Length == 0)
            {
                return new Dictionary<String, string>();
            }
            return XElement.Parse(xml).Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
        }

        public static String ComputeSha512Hash(String text)
        {
            return Convert.ToHexStringLower(SHA512.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
