/*
 * Holds the state of an IPv4 editing page as four dotted-decimal octet strings. SetData loads a
 * drive parameter's read or default address. SetManualIPDetails loads the saved manual connection
 * address instead. SetIPv4Value joins the four octets, converts them to an unsigned 32-bit value
 * string and writes it to the parameter at Address. One of the two setup methods must run first so
 * that IpAddressValues holds at least four entries.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using SmartKeyPad.Common;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.Util;

namespace SmartKeyPad.Model
{
    public class ParameterSetIPv4Model
    {
        /// <summary>
        /// Fills every octet when no address has been loaded yet.
        /// </summary>
        const string defaultValZero = "0";

        public ParameterSetIPv4Model()
        {

        }
        public string Title { get; set; }
        public string LabelHex { get; set; }
        public double SliderMinVal { get; set; }
        public double SliderMaxVal { get; set; }
        public double SliderValue { get; set; }
        public string SliderValueText { get; set; }
        public bool IsSliderVisible { get; set; }
        public string Address { get; set; }

        public string[] IpAddressValues { get; set; }

        public bool IsManualIPEditPage { get; set; }

        /// <summary>
        /// Failures are logged, not thrown, and any fields not yet set keep their previous or
        /// default values.
        /// </summary>
        public void SetData(string address)
        {
            Address = address;
            try
            {
                IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive
                    .DriveDescription.IndexObjectList;
                // Shows the address in the form SettingsService uses for display.
                LabelHex = SettingsService.GetDisplayStringForAddress(address);
                SliderMaxVal = 0;
                // Each octet's slider covers the byte range up to 255.
                SliderMaxVal = 255;
                IsSliderVisible = false;
                // Four zero octets stay in place if the object is missing or the lookup throws.
                IpAddressValues = new string[] { defaultValZero, defaultValZero, defaultValZero, defaultValZero };
                using (LxdObject currentLxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(address,
                    indexObjectList))
                {
                    if (currentLxdObject != null)
                    {
                        Title = currentLxdObject.GetName(false);

                        string ipAddressToSet = null;

                        if (currentLxdObject.actualValue != null)
                        {
                            ipAddressToSet = currentLxdObject.GetValueString(currentLxdObject.actualValue.ToString());
                        }
                        else
                        {
                            // Falls back to the description's default when no value has been read
                            // from the drive.
                            ipAddressToSet = currentLxdObject.GetValueString(currentLxdObject.defaultValue.attrValue.ToString());
                        }

                        if (ipAddressToSet != null)
                        {
                            IpAddressValues = ipAddressToSet.Split('.');
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        public void SetManualIPDetails()
        {
            IsManualIPEditPage = true;
            Title = LocalisedString.TXT_CONNECT_IP_ADDRESS;
            Address = "";
            SliderMinVal = 0;
            SliderMaxVal = 255;
            IsSliderVisible = false;

            string ipToSet = AppPreferencesData.ManualIPAddress;

            IpAddressValues = ipToSet.Split('.');
        }

        /// <summary>
        /// Throws when fewer than four octets are held, because all four indexes are read without a
        /// check.
        /// </summary>
        public async Task<bool> SetIPv4Value()
        {
            StringBuilder ipaddressToSet = new StringBuilder();
            ipaddressToSet.Append(IpAddressValues[0]).Append('.').Append
                (IpAddressValues[1]).Append('.').Append(IpAddressValues[2]).
                Append('.').Append(IpAddressValues[3]);

            // Converts the address bytes to an unsigned 32-bit value string, which is the form
            // written to the drive.
            string hexValue = CommonUtility.ByteArrayToUnSignedIntString(SocketLibrary.Utility.GetIpAddressBytes(ipaddressToSet.ToString()), false, 32);
            return await DriveService.DriveServiceInstance.WriteParameterValue(Address, hexValue);
        }
    }
}
