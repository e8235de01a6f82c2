using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace SmartKeyPad.Droid.UpdatePackage.Utils
{
    /// <summary>
    /// Checks addresses of the package server.
    /// </summary>
    public static class NetworkUtils
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>
        /// True when a GET of the address is answered with a success status; a missing file (404),
        /// a server error or no answer give false.
        /// </summary>
        public static async Task<bool> IsWebsiteReachable(string url)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is InvalidOperationException || ex is UriFormatException)
            {
                return false;
            }
        }
    }
}
