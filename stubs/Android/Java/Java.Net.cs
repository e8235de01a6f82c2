// Stand-in for java.net.URL and HttpURLConnection of Mono.Android: a plain HTTP GET over HttpClient.
// As in Java, reading the body of an error answer throws FileNotFoundException.
using System.IO;
using System.Net.Http;

namespace Java.Net
{
    public sealed class URL : Java.Lang.Object
    {
        private readonly System.Uri uri;

        public URL(string spec)
        {
            // A malformed spec throws UriFormatException here, not the MalformedURLException that
            // Java's URL throws.
            uri = new System.Uri(spec);
        }

        public URLConnection OpenConnection()
        {
            return new HttpURLConnection(uri);
        }
    }

    public abstract class URLConnection : Java.Lang.Object
    {
    }

    public class HttpURLConnection : URLConnection
    {
        internal static readonly HttpClient Client = new HttpClient();

        private readonly System.Uri uri;
        private HttpResponseMessage response;

        internal HttpURLConnection(System.Uri uri)
        {
            this.uri = uri;
        }

        public void Connect()
        {
            if (response == null)
            {
                response = Client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult();
            }
        }

        public Stream InputStream
        {
            get
            {
                Connect();
                if ((int)response.StatusCode >= 400)
                {
                    throw new FileNotFoundException(uri.ToString());
                }
                return response.Content.ReadAsStreamAsync().GetAwaiter().GetResult();
            }
        }

        public void Disconnect()
        {
            response?.Dispose();
        }
    }
}
