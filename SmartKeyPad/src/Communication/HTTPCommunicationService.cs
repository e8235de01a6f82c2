/*
 * Sends HTTP GET requests for package-server content and reports results through events and
 * messages rather than return values. Get and DownloadFile first check that the package server is
 * reachable. Get raises OnLanrovelResponseReceived with the status code, and the body only on
 * success. DownloadFile reads the whole body into a byte array and sends it as
 * "FILE_DOWNLOAD_COMPLETED". Both methods are async void, so callers cannot await them; failures
 * are reported only as MessagingCenter messages.
 */
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using System;
using System.IO;
using System.Net.Http;
using Xamarin.Forms;

namespace SmartKeyPad.Communication
{
	/// <summary>
	/// Class handles all Key Comm communications
	/// </summary>
	public class HTTPCommunicationService : IDisposable
    {
        /// <summary>
        /// Delegate to notify the caller when communication gets a response
        /// </summary>
        /// <param name="response">Response from Web Services</param>
        public delegate void LanrovelResponseReceived(HttpResponse response);

        /// <summary>
        /// Delegate event to notify the sender when a response received from server
        /// </summary>
        public event LanrovelResponseReceived OnLanrovelResponseReceived;

        /// <summary>
        /// One client per instance, reused for every request until Dispose.
        /// </summary>
        private HttpClient client;

        /// <summary>
        /// Max Buffer Size
        /// </summary>
        private const long MAX_BUFFER_SIZE = 25600000L;

        /// <summary>
        /// Number of bytes to read from HTTP Response stream
        /// </summary>
        private const int READ_BYTES = 1024;

        /// <summary>
        /// Constructor to initialize all the class variables
        /// </summary>
        public HTTPCommunicationService()
        {
            // With ResponseContentRead, HttpClient fails a response body larger than this
            // 25,600,000-byte cap, and the exception lands in the caller's catch block.
            client = new HttpClient()
            {
                MaxResponseContentBufferSize = MAX_BUFFER_SIZE
            };
        }

        /// <summary>
        /// Method to send Get request to server
        /// </summary>
        /// <param name="requestUrl">The REST URL</param>
        public async void Get(string requestUrl)
        {
            HttpResponse response;

            try
            {
				if (await Util.NetworkUtility.SharedInstance.IsLanrovelPackageServerReachable())
                {
                    // string.Format replaces a "{0}" placeholder with an empty string; any other
                    // stray brace throws FormatException, which is caught below.
                    Uri requestUri = new Uri(string.Format(requestUrl, string.Empty));

                    using (HttpResponseMessage serverData = await client.GetAsync(requestUri, HttpCompletionOption.ResponseContentRead))
                    {
                        response = new HttpResponse()
                        {
                            Statuscode = serverData.StatusCode
                        };

                        // On a non-success status ResponseData stays null but the event is still
                        // raised. CheckServerLockWS depends on this to see NotFound.
                        if (serverData.IsSuccessStatusCode)
                        {
                            response.ResponseData = await serverData.Content.ReadAsStringAsync();
                        }
                    }

                    // With no subscriber the response is dropped.
                    if (OnLanrovelResponseReceived != null)
                    {
                        OnLanrovelResponseReceived(response);
                    }
                }
                else
                {
					// When the server is unreachable the event is not raised; only a failure
					// result with the no-internet text is broadcast.
					PackageUpdateCheckResponse packageResponse = new PackageUpdateCheckResponse(false, LocalisedString.ERROR_TXT_NO_INTERNET_ACCESS);
					MessagingCenter.Send(this, "PACKAGE_UPDATE_CHECK_COMPLETED", packageResponse);
                }
            }
            catch (Exception e)
            {
                Util.CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);

				// Also covers exceptions thrown by event handlers, since they run inside this try
				// block.
				PackageUpdateCheckResponse packageResponse = new PackageUpdateCheckResponse(false, LocalisedString.ERROR_TXT_UPDATE_FAILED);
				MessagingCenter.Send(this, "PACKAGE_UPDATE_CHECK_COMPLETED", packageResponse);
            }
        }

        /// <summary>
        /// API to download files from server
        /// </summary>
        /// <param name="downloadUrl">Download URL</param>
        public async void DownloadFile(string downloadUrl)
        {
            try
            {
				if (await Util.NetworkUtility.SharedInstance.IsLanrovelPackageServerReachable())
                {
                    using (HttpResponseMessage responseMessage = await client.GetAsync(downloadUrl, HttpCompletionOption.ResponseContentRead))
                    {
                        //Get stream length
                        long receivedBytes = 0, streamLength = responseMessage.Content.Headers.ContentLength.Value;
                        // Reads happen in chunks of up to 1024 bytes.
                        byte[] buffer = new byte[READ_BYTES];
                        Stream stream = responseMessage.Content.ReadAsStreamAsync().Result;
                        // The result array is sized from Content-Length. If the header is missing,
                        // .Value throws and the catch reports a failed update.
                        byte[] fileContentBuffer = new byte[streamLength];
                        do
                        {
                            int receivingBytes = await stream.ReadAsync(buffer, 0, buffer.Length);
                            // If the stream ends before Content-Length bytes, the loop stops and
                            // the partly filled array is still sent.
                            if (receivingBytes == 0)
                            {
                                break;
                            }
                            
                            // Shrinking the buffer makes CopyTo copy only the bytes just read.
                            // Example: for 2500 bytes, reads of 1024, 1024 and 452 are copied at
                            // offsets 0, 1024 and 2048, giving 2500 bytes in total.
                            if (receivingBytes < READ_BYTES)
                            {
                                //Resize Buffer
                                Array.Resize(ref buffer, receivingBytes);
                            }

                            // Bytes beyond Content-Length would overflow the array and throw,
                            // which the catch reports as a failure.
                            buffer.CopyTo(fileContentBuffer, (int)receivedBytes);
                            receivedBytes += receivingBytes;
                        } while (receivedBytes < streamLength);

                        MessagingCenter.Send(this, "FILE_DOWNLOAD_COMPLETED", fileContentBuffer);
                    }
                }
                else
                {
					// When the server is unreachable, the error text is sent under
					// "PACKAGE_UPDATE_COMPLETED" instead of a file.
					MessagingCenter.Send(this, "PACKAGE_UPDATE_COMPLETED", LocalisedString.ERROR_TXT_NO_INTERNET_ACCESS);
                }
            }
            catch (Exception e)
            {
                Util.CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
				MessagingCenter.Send(this, "PACKAGE_UPDATE_COMPLETED", LocalisedString.ERROR_TXT_UPDATE_FAILED);
            }
        }

        /// <summary>
        /// API to close the HTTP client
        /// </summary>
        public void Dispose()
        {
            client?.Dispose();
        }
    }
}
