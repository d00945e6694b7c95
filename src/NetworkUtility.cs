using System;
using System.Net.Http;
using System.Text;

namespace SydaVio
{
    /// <summary>
    /// Posts a request to the certificate server at SECURITY_API_URL, else http://localhost:5080/.
    /// </summary>
    class NetworkUtility
    {
        static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Returns the response body, or "" after logging the failure.
        /// </summary>
        public String postAPI(String request)
        {
            try
            {
                String url = Environment.GetEnvironmentVariable("SECURITY_API_URL") ?? "http://localhost:5080/";
                HttpResponseMessage response = client.PostAsync(url, new StringContent(request, Encoding.UTF8, "text/xml")).GetAwaiter().GetResult();
                response.EnsureSuccessStatusCode();
                return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                LogHelper.Log(LogTarget.FILE, DateTime.Now + " " + ex.Message);
                return "";
            }
        }
    }
}
