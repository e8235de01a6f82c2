/*
 * Keeps one shared instance that talks to drives over TCP and finds them over UDP. SendGCIRequest
 * connects on demand, writes a request and retries failed or empty replies up to MaxRetryCount,
 * using a second socket when the target IP differs from the main connection's. StartDriveDiscovery
 * listens on a UDPServer and runs a 2-second timer that broadcasts through a UDPClient until a
 * tick limit is reached. StopDriveDiscovery tears both down and bumps a generation counter so a
 * leftover timer ends itself. Replies go to callers through OnNotifyDriveFound, and the end of
 * discovery through OnNotifyDriveListenCompleted.
 */
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Common;
using SmartKeyPad.Model;
using SmartKeyPad.Util;
using SocketLibrary;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SmartKeyPad.Communication
{
    /// <summary>
    /// Communication layer to handle all type of communication
    /// </summary>
    public class CommunicationService
    {
        /// <summary>
        /// Delegate to notify the caller when drive is discovered
        /// </summary>
        /// <param name="response">Response received from drive</param>
        public delegate void NotifyDriveFound(byte[] response);

        /// <summary>
        /// Delegate to notify the caller when drive discovery is completed
        /// </summary>
        public delegate void NotifyDriveListenCompleted();

        /// <summary>
        /// Delegate event to sent broadcast from UICommunication class
        /// </summary>
        public event NotifyDriveFound OnNotifyDriveFound;

        /// <summary>
        /// Delegate event to notify the sender when drive discovery is completed
        /// </summary>
        public event NotifyDriveListenCompleted OnNotifyDriveListenCompleted;

        /// <summary>
        /// Guards socketClientUDP so a timer tick cannot write to the client while
        /// StopDriveDiscovery is closing it and setting it to null.
        /// </summary>
        private readonly object syncObject = new object();

        /// <summary>
        /// Transaction ID / UDP ID between 0 & 255
        /// </summary>
        private static byte transactionID = 0;

        /// <summary>
        /// TCPSocket used to communicate with the drive
        /// </summary>
        private TCPSocket socketTCP;

        /// <summary>
        /// TCPSocket used for Optical Tracking
        /// </summary>
        private TCPSocket socketTCPForOpticalTracking;

        /// <summary>
        /// The service's listener, used to listen for connections.
        /// </summary>
        private UDPServer socketServerUDP;

        /// <summary>
        /// UDP client used to send the discovery broadcast
        /// </summary>
        private UDPClient socketClientUDP;

        /// <summary>
        /// Static instance of communication class
        /// </summary>
        private static CommunicationService communicationServiceInstance = new CommunicationService();

        /// <summary>
        /// Maximum times a communcation is retried
        /// </summary>
        private int maxRetryCount = 3;

        /// <summary>
        /// Serializes DisconnectFromDrive so that two callers cannot disconnect and null the same
        /// socket at once.
        /// </summary>
        private object lockObject = new object();

        /// <summary>
        /// Stop drive discovery timer
        /// </summary>
        public bool StopDriveDiscoveryTimer { get; set; }

        /// <summary>
        /// Attempt counter for SendGCIRequest; it is an instance field and is reset at the start of
        /// every call.
        /// </summary>
        private int retryCount = 0;
        
        /// <summary>
        /// Makes the first timer tick after a start broadcast, whatever the server's response
        /// timestamp is.
        /// </summary>
        private bool isFirstBroadcast = false;

        /// <summary>
        /// The server's ResponceTimestamp as seen on the previous tick. If it is unchanged, no
        /// reply has arrived since then and the tick broadcasts again; if it has changed, the tick
        /// only counts.
        /// </summary>
        private TimeSpan lastResponseTime;

        private TimeSpan time = new TimeSpan(0, 0, 0, 1);

        /// <summary>
        /// Set when a write on the main socket throws DriveDisconnectException; read after the
        /// retry loop to decide whether to send "Basic_Commissioning_Drive_Disconnected".
        /// </summary>
        private bool basicCommDeviceDisconnect;

        /// <summary>
        /// Counts 2-second timer ticks during discovery; reset to 0 when discovery finishes or is
        /// stopped.
        /// </summary>
        private int currentBroadCastCount;

        /// <summary>
        /// Incremented on each stop so a timer from an earlier discovery ends itself.
        /// </summary>
        private int discoveryGeneration;
        
        /// <summary>
        /// Tick limit for one discovery. Starting from 0, ticks 1 to 6 (2 s to 12 s) each either
        /// broadcast or count, and tick 7 at about 14 s stops discovery and raises the completion
        /// event.
        /// </summary>
        private int broadcastCount = 6;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationService"/> class.
        /// </summary>
        private CommunicationService()
        { }

        #region Public API

        #region Get property functions
        /// <summary>
        /// Gets the Communication Service Instance object
        /// </summary>
        public static CommunicationService CommunicationServiceInstance
        {
            get
            {
                // Created eagerly by the static initializer, so every caller shares the same
                // sockets and state.
                return communicationServiceInstance;
            }
        }

        /// <summary>
        /// Gets the transaction ID
        /// </summary>
        public static byte TRANS_ACTION_ID
        {
            get
            {
                // Every read advances the counter before returning it, wrapping 255 to 0. Starting
                // from 0, the first read returns 1; a read after 254 returns 255, and the next
                // returns 0.
                if (transactionID == 255)
                {
                    transactionID = 0;
                }
                else
                {
                    transactionID++;
                }

                return transactionID;
            }
        }

        /// <summary>
        /// Gets or sets number of times the transmission should be retried
        /// </summary>
        public int MaxRetryCount
        {
            get
            {
                return maxRetryCount;
            }

            // StartDriveDiscovery overwrites this with 1, and it stays 1 for later SendGCIRequest
            // calls until it is set again.
            set
            {
                maxRetryCount = value;
            }
        }
        #endregion

        /// <summary>
        /// Connect the HMI with the CU via TCP/IP protocol async
        /// </summary>
        /// <param name="ipAddress">The IP address of CU.</param>
        /// <param name="port">The port on which to connect.</param>
        /// <returns>Task to connect with CU async</returns>
        public async Task ConnectToDrive(string ipAddress, int port)
        {
            try
            {
                // Without Wi-Fi the attempt is only logged, and socketTCP keeps its previous
                // value, which may be null.
                if (NetworkUtility.SharedInstance.IsWifiAvailable())
                {
                    socketTCP = new TCPSocket(ipAddress, port);

                    if (socketTCP != null)
                    {
                        await socketTCP.Connect();
                    }
                }
                else
                {
                    CommonUtility.PrintLog(AppConstants.LOG_INFORMATION, LocalisedString.TXT_WIFI_UNAVAILABLE_OR_OFF);
                }
            }
            catch (HostUnReachableException ure)
            {
                // Only error code 10065 for the IP of the drive that DriveService reports as
                // connected raises "CONNECTIVITY_CHANGED". Any other unreachable-host failure is
                // swallowed without a log.
                if (ure.ErrorCode == 10065 &&
                    Service.DriveService.DriveServiceInstance.ConnectedDrive != null && Service.DriveService.DriveServiceInstance.ConnectedDrive.IpAddress != null &&
                    Service.DriveService.DriveServiceInstance.ConnectedDrive.IpAddress == ipAddress)
                {
                    MessagingCenter.Send(this, "CONNECTIVITY_CHANGED");
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        public async Task ConnectToDriveForOpticalTracking(string ipAddress, int port)
        {
            try
            {
                if (NetworkUtility.SharedInstance.IsWifiAvailable())
                {
                    // A second socket is opened only for an IP other than the main socket's.
                    // socketTCP must already be set; SendGCIRequest calls this only after checking
                    // that it is not null.
                    if (socketTCP.IpAddress != ipAddress)
                    {
                        socketTCPForOpticalTracking = new TCPSocket(ipAddress, port);
                        if (socketTCPForOpticalTracking != null)
                        {
                            await socketTCPForOpticalTracking.Connect();
                        }
                    }
                }
                else
                {
                    CommonUtility.PrintLog(AppConstants.LOG_INFORMATION, LocalisedString.TXT_WIFI_UNAVAILABLE_OR_OFF);
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        /// <summary>
        /// Disconnect from CU
        /// </summary>
        public void DisconnectFromDrive(string ipAddress = null)
        {
            try
            {
                lock (lockObject)
                {
                    // A non-null ipAddress selects the optical-tracking socket whatever its value;
                    // null selects the main socket. A socket that is not connected is left as it
                    // is and not set to null.
                    if (ipAddress != null)
                    {
                        if (socketTCPForOpticalTracking != null && socketTCPForOpticalTracking.IsConnected)
                        {
                            socketTCPForOpticalTracking.Disconnect();
                            socketTCPForOpticalTracking = null;
                        }
                    }
                    else if (socketTCP != null && socketTCP.IsConnected)
                    {
                        socketTCP.Disconnect();
                        socketTCP = null;
                        // The login/logout attempt count is reset only when the main drive
                        // connection is closed.
                        AppPreferencesData.LoginLogoutAttemptCount = 0;
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        /// <summary>
        /// Start Drive discovery
        /// </summary>
        /// <returns>returns true if UDPServer has started listening</returns>
        public bool StartDriveDiscovery(int portUDPServer, int portUDPClient, byte[] broadcastData)
        {
            bool started = false;
            StopDriveDiscoveryTimer = false;
            // Discovery-time requests try once; this setting persists after discovery ends.
            MaxRetryCount = 1;
            try
            {
				if (NetworkUtility.SharedInstance.IsWifiAvailable())
                {
                    // An existing server is reused. StopDriveDiscovery sets it to null, so the
                    // next start after a stop builds a new one.
                    if (socketServerUDP == null)
                    {
                        socketServerUDP = new UDPServer(portUDPServer);
                    }

                    // If the server is already listening, no second handler or timer is added, and
                    // the method still returns true.
                    if (!socketServerUDP.IsListening)
                    {
                        socketServerUDP.OnNotifyDriveFound += socketServerUDP_OnNotifyDriveFound;

                        // The Android Wi-Fi lock is held for the whole discovery and released in
                        // StopDriveDiscovery.
                        if (Xamarin.Forms.Device.RuntimePlatform.Equals("Android", StringComparison.CurrentCultureIgnoreCase))
                        {
                            DependencyService.Get<INetworkUtility>().AcquireWifiLock();
                        }

                        socketServerUDP.StartListening();

                        if (socketClientUDP == null)
                        {
                            socketClientUDP = new UDPClient(portUDPClient, AppPreferencesData.DiscoveryBroadcastAddress);
                        }

                        isFirstBroadcast = true;

                        lastResponseTime = TimeSpan.Zero;

                        // Captures the current generation; once StopDriveDiscovery increments it,
                        // this timer returns false on its next tick even if a newer discovery has
                        // started.
                        int generation = discoveryGeneration;

                        // Device.StartTimer keeps calling the callback every 2 seconds for as long
                        // as it returns true.
                        Device.StartTimer(TimeSpan.FromSeconds(2), () =>
						{
                            if (StopDriveDiscoveryTimer || generation != discoveryGeneration)
                            {
                                return false;
                            }

                            if (socketClientUDP != null)
                            {
                                if (isFirstBroadcast || lastResponseTime == socketServerUDP.ResponceTimestamp)
                                {
                                    if(currentBroadCastCount < broadcastCount)
                                    {
                                        isFirstBroadcast = false;
                                        lastResponseTime = socketServerUDP.ResponceTimestamp;

                                        // Checking IsDisposed under the lock covers a client that
                                        // StopDriveDiscovery closed after the null check above.
                                        lock (syncObject)
                                        {
                                            if (!socketClientUDP.IsDisposed)
                                            {
                                                CommonUtility.PrintLog(AppConstants.LOG_INFORMATION, "SENDING BROADCAST: " + currentBroadCastCount.ToString());
                                                // Each broadcast round sends the same datagram twice
                                                // and counts as one tick.
                                                socketClientUDP.WriteToSocket(broadcastData);
                                                socketClientUDP.WriteToSocket(broadcastData);
                                                currentBroadCastCount++;
                                            }
                                        }

                                        return true;
                                    }
                                }

                                if(currentBroadCastCount < broadcastCount)
                                {
                                    // A reply has arrived since the last tick, so this tick
                                    // records the new timestamp and counts toward the limit
                                    // without broadcasting.
                                    lastResponseTime = socketServerUDP.ResponceTimestamp;
                                    currentBroadCastCount++;
                                    return true;
                                }
                                else
                                {
                                    currentBroadCastCount = 0;
                                    // StopDriveDiscovery also resets the count and bumps the
                                    // generation; the completion event is raised only after the
                                    // sockets are released.
                                    StopDriveDiscovery();
                                    
                                    if (OnNotifyDriveListenCompleted != null)
                                    {
                                        OnNotifyDriveListenCompleted();
                                    }

                                    return false;
                                }
                            }

                            // A null client means discovery was stopped, so the timer ends without
                            // raising the completion event.
                            return false;
						});
                    }

                    started = true;
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

            return started;
        }  

		/// <summary>
		/// Method to stop running the drive discovery timer
		/// </summary>
		public void StopDriveDiscovery()
        {
            try
            {
                discoveryGeneration++;
                currentBroadCastCount = 0;

                if (socketClientUDP != null)
                {
                    lock (syncObject)
                    {
                        // Closing under syncObject waits for any tick that is writing to finish
                        // before the client is disposed.
                        socketClientUDP.close();
                        socketClientUDP = null;
                    }
                }

                if (socketServerUDP != null)
                {
                    // The handler is removed before stopping, so a later start can subscribe again
                    // without getting duplicate notifications.
                    socketServerUDP.OnNotifyDriveFound -= socketServerUDP_OnNotifyDriveFound;

                    socketServerUDP.StopListener();

                    if (Xamarin.Forms.Device.RuntimePlatform.Equals("Android", StringComparison.CurrentCultureIgnoreCase))
                    {
                        DependencyService.Get<INetworkUtility>().ReleaseWifiLock();
                    }

                    socketServerUDP = null;
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        /// <summary>
        /// Send a gateway CAN interface request to the drive
        /// </summary>
        /// <param name="ipAddress">Ip address of drive</param>
        /// <param name="port">Port on which CU client is listening</param>
        /// <param name="data">Binary data to be transmitted over the network</param>
        /// <param name="readBlockSize">Read time out</param>
        /// <returns>response as byte[]</returns>
        public async Task<byte[]> SendGCIRequest(string ipAddress, int port, byte[] data, int readBlockSize, bool isOpticalTracking = false)
        {
            byte[] responseData = null;
            
            bool retry = false;
            // Without Wi-Fi, retry stays false and the loop exits after one pass, returning null.
            // Example: with MaxRetryCount 3, a drive that keeps returning empty replies is tried 3
            // times.
            retryCount = 0;

            do
            {
                try
                {
					if (NetworkUtility.SharedInstance.IsWifiAvailable())
                    {
                        if (socketTCP == null || !socketTCP.IsConnected)
                        {
                            await ConnectToDrive(ipAddress, port);
                        }
                        // Requests flagged for optical tracking to an IP other than the main
                        // socket's use a separate socket. That socket is connected, written once
                        // and then disconnected, so it never stays open between calls.
                        if (socketTCP != null && ipAddress != socketTCP.IpAddress && isOpticalTracking)
                        {
                            if (socketTCPForOpticalTracking == null || !socketTCPForOpticalTracking.IsConnected)
                            {
                                await ConnectToDriveForOpticalTracking(ipAddress, port);
                                try
                                {
                                    CommonUtility.PrintLog("DISCOVERDRIVE: ", "INSIDE OPTICAL SOCKET- " + ipAddress);
                                    responseData = socketTCPForOpticalTracking.WriteToSocket(data, readBlockSize);
                                }
                                catch (Exception)
                                {
                                    responseData = null;
                                }
                                DisconnectFromDrive(ipAddress);
                            }
                        }
                        else if (socketTCP != null && socketTCP.IsConnected && socketTCP.IpAddress == ipAddress)
                        {
                            try
                            {
                                CommonUtility.PrintLog("DISCOVERDRIVE: ", "INSIDE NORMAL SOCKET- " + ipAddress);
                                responseData = socketTCP.WriteToSocket(data, readBlockSize);
                            }
                            catch (DriveDisconnectException)
                            {
                                // Special case as the device is not available even it is connected. Disconnect the 
                                // device to handle IOS caching problem.
                                basicCommDeviceDisconnect = true;
                                retry = true;
                                // Leaves the loop at once with retry true, skipping any remaining
                                // attempts, so the block after the loop disconnects the main
                                // socket and sends the disconnect message.
                                break;
                            }
                            catch (Exception)
                            {
                                responseData = null;
                            }
                        }

                        // Null and zero-length replies are both treated as failures.
                        retry = responseData == null || responseData.Length == 0;

                        if (retry)
                            retryCount++;
                    }
                }
                catch (Exception e)
                {
                    retry = true;
                    // The socket to drop is picked by comparing the IP with the main socket's IP,
                    // the same way as after the loop.
                    if (ipAddress != socketTCP.IpAddress)
                    {
                        DisconnectFromDrive(ipAddress);
                    }
                    else
                    {
                        DisconnectFromDrive();
                    }

                    retryCount++;

                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                }
            } while (retryCount < MaxRetryCount && retry);

            // Reached when the last attempt failed. The socket for this IP is closed so that the
            // next call reconnects from scratch.
            if (retry)
            {
                if (ipAddress != socketTCP.IpAddress)
                {
                    DisconnectFromDrive(ipAddress);
                }
                else
                {
                    DisconnectFromDrive();

                    if (basicCommDeviceDisconnect)
                    {
                        MessagingCenter.Send(this, "Basic_Commissioning_Drive_Disconnected");
                    }
                }
            }

            return responseData;
        }

        private void socketServerUDP_OnNotifyDriveFound(byte[] response)
        {
            // Forwards the raw discovery reply bytes from the UDP server to this class's
            // subscribers.
            OnNotifyDriveFound(response);
        }
        #endregion
    }
}
