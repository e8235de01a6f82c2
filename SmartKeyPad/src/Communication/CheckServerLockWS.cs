using SmartKeyPad.Common;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using System;
using System.Net;
using Xamarin.Forms;

namespace SmartKeyPad.Communication
{
    /// <summary>
    /// Class to interact with CheckServerLockWS web service
    /// </summary>
    public class CheckServerLockWS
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
        public CheckServerLockWS()
        {
            initialize();
        }

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="requestType">The calling request type</param>
        public CheckServerLockWS(ServerRequestType requestType)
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
                        // The lock file's presence marks the server as locked.
                        servicePath += "/updates/LanrovelEngineering/admin.lock";
                    }
                    else if(serverRequestType == ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE)
                    {
                        servicePath += "/updates/Help/admin.lock";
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
                // Only 404 means unlocked; any other status, including server errors, is treated
                // as locked.
                bool isServerLocked = true;
                if (response.Statuscode == HttpStatusCode.NotFound)
                {
                    isServerLocked = false;
                }

                MessagingCenter.Send(this, "IS_SERVER_LOCKED", isServerLocked);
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
