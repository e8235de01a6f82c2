using System;
using System.Net;
using System.Threading;

namespace DriveSimulator
{
    /// <summary>
    /// Stand-in for one i500 or i900 drive on the network, for running and testing the app without
    /// hardware: discovery on UDP 3677, GCI on TCP 9410, parameter values from a device
    /// description. Usage:
    /// DriveSimulator --family i500|i900 --address 127.0.0.x --description FILE.lxd [--name NAME] [--product-code CODE] [--error CODE]
    /// (--error: the drive starts with this error active, 603F:0 of the i500 or 2010:5 of the i900).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string family = null, address = null, description = null, name = null, productCode = null, error = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--family": family = args[i + 1]; break;
                    case "--address": address = args[i + 1]; break;
                    case "--description": description = args[i + 1]; break;
                    case "--name": name = args[i + 1]; break;
                    case "--product-code": productCode = args[i + 1]; break;
                    case "--error": error = args[i + 1]; break;
                }
            }
            if ((family != "i500" && family != "i900") || address == null || description == null)
            {
                Console.Error.WriteLine("usage: DriveSimulator --family i500|i900 --address 127.0.0.x --description FILE.lxd [--name NAME] [--product-code CODE] [--error CODE]");
                return 1;
            }

            IPAddress ip = IPAddress.Parse(address);
            Drive drive = new Drive(family == "i900", description, ip, name, productCode);
            if (error != null)
            {
                drive.Write(family == "i900" ? 0x2010 : 0x603F, family == "i900" ? 5 : 0, BitConverter.GetBytes(long.Parse(error)));
            }
            new DiscoveryResponder(drive, ip).Start();
            new GciServer(drive, ip).Start();
            Console.WriteLine("{0} drive \"{1}\" on {2}: discovery UDP {3}, GCI TCP {4}", family, drive.Name, ip, DiscoveryResponder.PORT, GciServer.PORT);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
