using System.Net;

namespace SmartKeyPad.Communication
{
	public class HttpResponse
    {
        /// <summary>
        /// Gets or sets the status code
        /// </summary>
        public HttpStatusCode Statuscode { get; set; }

        /// <summary>
        /// Gets or sets the response data
        /// </summary>
        public string ResponseData { get; set; }
    }
}
