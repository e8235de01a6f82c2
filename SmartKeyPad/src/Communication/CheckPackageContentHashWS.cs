using SmartKeyPad.Common;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using System;
using System.Net;
using SmartKeyPad.UpdatePackageModels;
using Xamarin.Forms;

namespace SmartKeyPad.Communication
{
    /// <summary>
    /// Class to interact with CheckPackageContentHashWS web service
    /// </summary>
    public class CheckPackageContentHashWS
    {
        /// <summary>
        /// The instance of HTTPCommunicationService
        /// </summary>
        private HTTPCommunicationService service;

        /// <summary>
        /// The calling request type
        /// </summary>
        private ServerRequestType serverRequestType;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CheckPackageContentHashWS()
        {
            initialize();
        }

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="requestType">The calling request type</param>
        public CheckPackageContentHashWS(ServerRequestType requestType)
        {
            initialize();
            serverRequestType = requestType;
        }

        /// <summary>
        /// Method to send a package hash request
        /// </summary>
        /// <returns>True if successful</returns>
        public bool Send()
        {
            bool isSent = false;
            try
            {
                string servicePath = AppPreferencesData.PackageServerAddress;

                if (!string.IsNullOrEmpty(servicePath))
                {
                    // Other request types use the bare server address.
                    if(serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE)
                    {
                        servicePath += "/updates/LanrovelEngineering/app.packages.dictionary.chk";
                    }
                    else if(serverRequestType == ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE)
                    {
                        servicePath += "/updates/Help/app.packages.dictionary.chk";
                    }
                    
                    isSent = true;
                    // Get is fire-and-forget; true means only that the request was started, not
                    // that it succeeded.
                    service.Get(servicePath);
                }
            }
            catch(Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

            return isSent;
        }

        /// <summary>
        /// Event triggered when a response is received from a web service
        /// </summary>
        /// <param name="response">Response from Web Services</param>
        private void service_OnLanrovelResponseReceived(HttpResponse response)
        {
            if (response != null)
            {
                PackageContentHash contentHash = null;

                if (response.Statuscode == HttpStatusCode.OK && !string.IsNullOrEmpty(response.ResponseData))
                {
                    contentHash = XMLParserService.DeserializeObject<PackageContentHash>(response.ResponseData);
                }

                // Sends null when the status is not OK, the body is empty, or parsing fails.
                MessagingCenter.Send(this, "GET_PACKAGE_HASH_CONTENT", contentHash);
            }
        }

        /// <summary>
        /// Initialize to class members
        /// </summary>
        private void initialize()
        {
            service = new HTTPCommunicationService();

            service.OnLanrovelResponseReceived += service_OnLanrovelResponseReceived;
        }
    }
}
