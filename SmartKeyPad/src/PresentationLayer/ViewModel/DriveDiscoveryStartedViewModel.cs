/*
 * Runs the "searching for drives" step. StartSearchAnimation starts a 400 ms timer that lights one
 * of four wireless images at a time, and it broadcasts a burger-menu update saying no device is
 * connected. Two MessagingCenter subscriptions wait for "DEVICE_DETECTION_COMPLETED": one for a
 * first search sent by DriveService, one for a refresh sent by DriveDiscoveryViewModel. On a
 * result, the handler stores the drives in DriveService.DriveServiceInstance.DiscoveredDriveList,
 * removes its own subscription, moves the parent DriveDiscoveryViewModel into a found or not-found
 * state object, and stops the animation. The timer ends only through the static stopAnimation
 * flag, which every instance shares.
 */
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using static SmartKeyPad.ViewModel.DriveDiscoveryViewModel;

namespace SmartKeyPad.PresentationLayer.ViewModel
{
    public class DriveDiscoveryStartedViewModel : SmartKeyPadBaseModel
    {
        private bool isSearchVisible = false;
        /// <summary>
        /// Each opacity field holds 0 or 1 in this class, and after each animation tick at most one
        /// of them is 1.
        /// </summary>
        private int imgWlan0_Opacity = 0;
        private int imgWlan1_Opacity = 0;
        private int imgWlan2_Opacity = 0;
        private int imgWlan3_Opacity = 0;
        /// <summary>
        /// Interval of one animation tick in milliseconds, so a full cycle through the four images
        /// takes 1600 ms.
        /// </summary>
        private const int AnimationTimeout = 400;
        /// <summary>
        /// Slot of the image to light on the next tick. It climbs to 4 and is wrapped back to 0
        /// when it reaches the list count.
        /// </summary>
        private int imageIndex = 0;
        /// <summary>
        /// Makes repeated StartSearchAnimation calls start only one timer until StopSearchAnimation
        /// clears the flag.
        /// </summary>
        private bool isSearchInProgress = false;
        private DriveDiscoveryViewModel driveDiscoveryViewModel;

        /// <summary>
        /// This class reads only the Count of this list (four), as the point where imageIndex
        /// wraps.
        /// </summary>
        private readonly ReadOnlyCollection<string> driveSearchImageList = new ReadOnlyCollection<string>(new List<string>
        {
            "ic_wlan_0.png",
            "ic_wlan_1.png",
            "ic_wlan_2.png",
            "ic_wlan_3.png",
        });

        public DriveDiscoveryStartedViewModel(DriveDiscoveryViewModel driveDiscoveryViewModel)
        {
            this.driveDiscoveryViewModel = driveDiscoveryViewModel;
            // MessagingCenter keys a subscription by sender type, argument type and message name,
            // so these two registrations under the same name are independent. Each is removed
            // separately by its own Unregister method.
            MessagingCenter.Subscribe<DriveService, List<DriveModel>>(this, "DEVICE_DETECTION_COMPLETED", (sender, detectedDrives) =>
            {
                OnDriveSearchCompleted(sender, detectedDrives);
            });
            MessagingCenter.Subscribe<DriveDiscoveryViewModel, List<DriveModel>>(this, "DEVICE_DETECTION_COMPLETED", (sender, detectedDrives) =>
            {
                OnRefreshDriveSearchCompleted(sender, detectedDrives);
            });
        }

        /// <summary>
        /// Property that tells the search animation visiblity
        /// </summary>
        public bool IsSearchVisible
        {
            get { return isSearchVisible; }
            set { ChangeAndNotify(ref isSearchVisible, value); }
        }


        /// <summary>
        /// Property that tells the search animation state A opacity
        /// </summary>
        public int ImgWlan0_Opacity
        {
            get { return imgWlan0_Opacity; }
            set { ChangeAndNotify(ref imgWlan0_Opacity, value); }
        }

        /// <summary>
        /// Property that tells the search animation state B opacity
        /// </summary>
        public int ImgWlan1_Opacity
        {
            get { return imgWlan1_Opacity; }
            set { ChangeAndNotify(ref imgWlan1_Opacity, value); }
        }

        /// <summary>
        /// Property that tells the search animation state C opacity
        /// </summary>
        public int ImgWlan2_Opacity
        {
            get { return imgWlan2_Opacity; }
            set { ChangeAndNotify(ref imgWlan2_Opacity, value); }
        }

        /// <summary>
        /// Property that tells the search animation state D opacity
        /// </summary>
        public int ImgWlan3_Opacity
        {
            get { return imgWlan3_Opacity; }
            set { ChangeAndNotify(ref imgWlan3_Opacity, value); }
        }

        /// <summary>
        /// Start search animation
        /// </summary>
        public void StartSearchAnimation()
        {
            if (!isSearchInProgress)
            {
                isSearchInProgress = true;
                IsSearchVisible = true;
                // Must be cleared before the timer starts: the timer callback returns
                // !stopAnimation, so a true value would end the timer after its first frame.
                stopAnimation = false;
                driveDiscoveryViewModel.IsRefreshVisible = false;

                // The notifier says no device is connected while the search runs. It is broadcast
                // at the end of this method, after the timer task has been queued.
                BurgerMenuUpdateNotifier burgerMenuUpdateNotifier = new BurgerMenuUpdateNotifier();
                burgerMenuUpdateNotifier.isConnected = false;
                burgerMenuUpdateNotifier.deviceType = DeviceType.i500;
                Task.Run(() =>
                {
                    // The callback's bool result decides whether the timer repeats, so it keeps
                    // ticking every 400 ms until stopAnimation is set. The opacity changes are
                    // posted to the main thread because they drive bound UI.
                    Device.StartTimer(TimeSpan.FromMilliseconds(AnimationTimeout), () =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Clearing all four first leaves only this tick's image visible.
                            // Example: with imageIndex at 3, ImgWlan3 is lit and the index becomes
                            // 4; on the next tick 4 equals Count, so it wraps to 0 and ImgWlan0 is
                            // lit.
                            ResetOpacity();
                            if (imageIndex == driveSearchImageList.Count)
                                imageIndex = 0;

                            switch (imageIndex)
                            {
                                case 0:
                                    ImgWlan0_Opacity = 1;
                                    break;
                                case 1:
                                    ImgWlan1_Opacity = 1;
                                    break;
                                case 2:
                                    ImgWlan2_Opacity = 1;
                                    break;
                                case 3:
                                    ImgWlan3_Opacity = 1;
                                    break;
                                default:
                                    break;
                            }
                            imageIndex++;
                        });
                        // Returning false ends the timer. The flag is static, so
                        // StopSearchAnimation on any instance ends this loop.
                        return !stopAnimation;
                    });
                });
                MessagingCenter.Send<DriveDiscoveryStartedViewModel, BurgerMenuUpdateNotifier>(this, AppConstants.EVENT_NOTIFIER_UPDATED_CONNECTED_DEVICE, burgerMenuUpdateNotifier);
            }
        }

        /// <summary>
        /// Reset image opacity to default state 
        /// </summary>
        private void ResetOpacity()
        {
            // Called at the start of each tick, so the previous frame's image is hidden before the
            // next one is lit.
            ImgWlan2_Opacity = 0;
            ImgWlan3_Opacity = 0;
            ImgWlan0_Opacity = 0;
            ImgWlan1_Opacity = 0;
        }

        /// <summary>
        /// Stop search animation
        /// </summary>
        public void StopSearchAnimation()
        {
            // Resetting the index makes the next start light ImgWlan0 first. The running timer
            // sees stopAnimation on its next tick.
            imageIndex = 0;
            stopAnimation = true;
            IsSearchVisible = false;
            // Clearing this lets StartSearchAnimation start a new timer.
            isSearchInProgress = false;
        }

        /// <summary>
        /// Event handler for Drive discovery 
        /// </summary>
        private void OnDriveSearchCompleted(DriveService sender, List<DriveModel> detectedDrives)
        {
            // Without Wi-Fi the result is dropped: the subscription stays, no state change
            // happens, and this handler leaves the animation running.
            if (!NetworkUtility.SharedInstance.IsWifiAvailable())
            {
                return;
            }

            // Null and empty results both count as "no drives found", and the list is not stored
            // in that case.
            if (detectedDrives == null || detectedDrives.Count == 0)
            {
                Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The DriveService listener is removed before the state change so that
                            // a later completion message from DriveService does not trigger this
                            // transition again. The refresh subscription stays in place.
                            UnregisterListenerForDriveDiscovery();
                            var driveNotFoundState = new DriveNotFoundState(driveDiscoveryViewModel);
                            driveNotFoundState.Initialize();
                            StopSearchAnimation();
                        });
                    });
                // This runs on the calling thread, so the flag can change before the queued
                // main-thread work has run.
                ApplicationUtility.IsLaunchedFirstTime = false;
                return;
            }
            else
            {
                Task.Run(() =>
                    {
                        if (detectedDrives != null)
                        {
                            // The list is stored from the background task before the main-thread
                            // transition is queued.
                            DriveService.DriveServiceInstance.DiscoveredDriveList = detectedDrives;
                        }

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            UnregisterListenerForDriveDiscovery();
                            var driveFoundState = new DriveFoundState(driveDiscoveryViewModel);
                            driveFoundState.Initialize();
                            StopSearchAnimation();
                        });

                        ApplicationUtility.IsLaunchedFirstTime = false;
                    });
            }
        }

        /// <summary>
        /// Handles a refresh result. Unlike OnDriveSearchCompleted it has no Wi-Fi check and no
        /// empty-list branch, so it always ends in DriveFoundState. A null list leaves the
        /// previously stored DiscoveredDriveList unchanged.
        /// </summary>
        private void OnRefreshDriveSearchCompleted(DriveDiscoveryViewModel sender, List<DriveModel> detectedDrives)
        {
            Task.Run(() =>
            {
            if (detectedDrives != null)
            {
                DriveService.DriveServiceInstance.DiscoveredDriveList = detectedDrives;
            }

            Device.BeginInvokeOnMainThread(() =>
             {
                 // Only the refresh subscription is removed here; the DriveService subscription is
                 // untouched.
                 UnregisterListenerForRefreshDriveDiscovery();
                 var driveFoundState = new DriveFoundState(driveDiscoveryViewModel);
                 driveFoundState.Initialize();
                 StopSearchAnimation();
             });
            ApplicationUtility.IsLaunchedFirstTime = false;
            });
        }

        /// <summary>
        /// UnRegister search message to MessagingCenter
        /// </summary>
        public void UnregisterListenerForDriveDiscovery()
        {
            // Any exception from unsubscribing is logged under LOG_EXCEPTION and swallowed, so
            // callers such as the result handlers carry on to the state change.
            try
            {
                MessagingCenter.Unsubscribe<DriveService, List<DriveModel>>(this, "DEVICE_DETECTION_COMPLETED");
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// UnRegister search message to MessagingCenter
        /// </summary>
        public void UnregisterListenerForRefreshDriveDiscovery()
        {
            try
            {
                MessagingCenter.Unsubscribe<DriveDiscoveryViewModel, List<DriveModel>>(this, "DEVICE_DETECTION_COMPLETED");
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Static and initially true: one flag is shared by all instances, and no timer keeps
        /// running until StartSearchAnimation sets it to false.
        /// </summary>
        private static bool stopAnimation = true;
    }
}
