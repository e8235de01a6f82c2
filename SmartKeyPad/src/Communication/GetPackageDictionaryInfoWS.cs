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
    /// Class to interact with GetPackageDictionaryInfo web service
    /// </summary>
    public class GetPackageDictionaryInfoWS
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
        public GetPackageDictionaryInfoWS()
        {
            initialize();
        }

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="requestType">The calling request type</param>
        public GetPackageDictionaryInfoWS(ServerRequestType requestType)
        {
            initialize();
            serverRequestType = requestType;
        }

        /// <summary>
        /// Method to send a request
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
                    if(serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE)
                    {
                        servicePath += "/updates/LanrovelEngineering/app.packages.dictionary";
                    }
                    else if(serverRequestType == ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE)
                    {
                        servicePath += "/updates/Help/app.packages.dictionary";
                    }

                    isSent = true;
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
                PackageDictionary dictionary = null;

                if (response.Statuscode == HttpStatusCode.OK && !string.IsNullOrEmpty(response.ResponseData))
                {
                    // DeserializeObject returns null on malformed XML, which is sent as is.
                    dictionary = XMLParserService.DeserializeObject<PackageDictionary>(response.ResponseData);
                }

                // Subscribers get null for any failure and cannot tell its cause.
                MessagingCenter.Send(this, "GET_PACKAGE_INFO", dictionary);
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
