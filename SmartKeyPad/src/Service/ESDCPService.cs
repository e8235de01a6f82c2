/*
 * Builds the fixed ESDCP discovery broadcast packet and recognises device replies to it. One
 * instance is created by the static initializer and is reached through ESDCPServiceInstance.
 * BroadCastMessage fills its 54-byte packet on the first read and returns that same cached array
 * on every later read. ParseESDCPResponse turns a received datagram into an ESDCPIdentity only
 * when the datagram's first four magic bytes match AppConstants.MAGIC_NUMBER.
 */
using System;
using System.Collections.Generic;
using SmartKeyPad.Model;
using SmartKeyPad.Util;

namespace SmartKeyPad.Service
{
public class ESDCPService
{
/// <summary>
/// Created when the type is first initialised, so the private constructor runs exactly once.
/// </summary>
private static ESDCPService esdcpServiceInstance = new ESDCPService();

private List<ESDCPIdentity>  identityList;
private byte[] broadCastMessage;

private ESDCPService ()
{
initialize();
}

public static ESDCPService ESDCPServiceInstance
{
    get
    {
        return esdcpServiceInstance;
    }
}

/// <summary>
/// Every caller gets the same array reference, so writing into it changes the packet for all later
/// sends.
/// </summary>
public byte[] BroadCastMessage
{
    get
    {
        if(broadCastMessage == null)
        {
            createESDCPForBroadcastDriveDiscovery();
        }

        return broadCastMessage;
    }
}

private void initialize()
{
}

private void createESDCPForBroadcastDriveDiscovery() 
{
    // The field widths add up to 54: five 4-byte fields (bytes 0-19), a 2-byte option flag
    // (20-21), 16 firmware bytes (22-37), 8 device-type characters (38-45) and 8 network bytes
    // (46-53).
    broadCastMessage = new byte[54]; 

    broadCastMessage[0] = 0xAF;   //ESDCP Magic 
    broadCastMessage[1] = 0xFE;
    broadCastMessage[2] = 0xBA;
    broadCastMessage[3] = 0xFF;

    broadCastMessage[4] = 0x02;  // Serial No
    broadCastMessage[5] = 0x00;  
    broadCastMessage[6] = 0x00;  
    broadCastMessage[7] = 0x00; 
    
    broadCastMessage[8] = 0x00;  // Session ID
    broadCastMessage[9] = 0x00;  
    broadCastMessage[10] = 0x00;  
    broadCastMessage[11] = 0x00; 

    broadCastMessage[12] = 0x00;  // Sequence Number 
    broadCastMessage[13] = 0x00;
    broadCastMessage[14] = 0x00;
    broadCastMessage[15] = 0x00;

    broadCastMessage[16] = 0x00;    // Multi slave Index  
    broadCastMessage[17] = 0x00;  
    broadCastMessage[18] = 0x00;  
    broadCastMessage[19] = 0x01; 
    
    broadCastMessage[20] = 0x00;    // OptionFlag 
    broadCastMessage[21] = 0x00;


    for(int k = 22; k <= 37; k++) // FirmwareVerion
    {
        broadCastMessage[k] = 0x00;
    }

    broadCastMessage[38] = 0x44;   // Device Type String - D
    broadCastMessage[39] = 0x49;   // I
    broadCastMessage[40] = 0x53;   // S
    broadCastMessage[41] = 0x43;   // C


    broadCastMessage[42] =  0x4F;   // O
    broadCastMessage[43] =  0x56;   // V
    broadCastMessage[44] = 0x45;    // E
    broadCastMessage[45] = 0x52;    // R

    broadCastMessage[46] = 0x00;  // Network IP and Network Mask - no need to mention
    broadCastMessage[47] = 0x00;
    broadCastMessage[48] = 0x00;
    broadCastMessage[49] = 0x00;
    broadCastMessage[50] = 0x00;
    broadCastMessage[51] = 0x00;
    broadCastMessage[52] = 0x00;
    broadCastMessage[53] = 0x00;
}

/// <summary>
///  function parse ESDCP response and return ESDCPIdentity object
/// </summary>
/// <param name="responseData"></param>
/// <returns>ESDCPIdentity</returns>
public ESDCPIdentity ParseESDCPResponse(byte[] responseData)
{
    try
    {
        // A null datagram yields null without logging.
        if(responseData != null)
        {
            ESDCPIdentity identity = new ESDCPIdentity(responseData);

            // Only the four magic bytes are checked; the rest of the content is accepted as
            // ESDCPIdentity parsed it.
            if(identity != null && identity.Magic != null && identity.Magic[0] == AppConstants.MAGIC_NUMBER[0] && identity.Magic[1] == AppConstants.MAGIC_NUMBER[1] &&
                identity.Magic[2] == AppConstants.MAGIC_NUMBER[2] && identity.Magic[3] == AppConstants.MAGIC_NUMBER[3])
            {
                CommonUtility.PrintLog(AppConstants.LOG_INFORMATION,identity.GetIPAddress() + " : found");
                return identity;
            }
        }

        return null;
    }
    catch (Exception e)
    {
        // A failure while building or checking the identity is logged and returned as null, the
        // same result as a non-matching reply.
        CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
        return null;
    }
}

}
}
