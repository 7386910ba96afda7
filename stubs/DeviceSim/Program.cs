// Stand-in for the DSP devices and mobile devices the programs talk to (see DspDeviceSim and
// MobileDeviceSim): starts one of each on an address until Enter is pressed.
using System;
using System.Net;
using quadaNix.Config;

namespace DeviceSim
{
    public static class Program
    {
        /// <summary>
        /// DeviceSim [address] [--v1]: address defaults to 127.0.0.1; --v1 makes the DSP device
        /// answer with the version 1 status.
        /// </summary>
        public static void Main(string[] args)
        {
            IPAddress address = IPAddress.Loopback;
            bool v1 = false;
            foreach (string arg in args)
            {
                if (arg == "--v1")
                {
                    v1 = true;
                }
                else
                {
                    address = IPAddress.Parse(arg);
                }
            }
            using (DspDeviceSim dsp = new DspDeviceSim(address, "DSP " + address, 16, 16, v1))
            using (MobileDeviceSim mobile = new MobileDeviceSim(address))
            {
                mobile.ProjectReceived += (s, e) => Console.WriteLine("Project received: " + mobile.Project.Length + " bytes");
                Console.WriteLine("DSP device on {0}:{1}, mobile device on {0}:{2}. Enter stops.", address, ConfigBase.Protocol.DevicePort, ConfigBase.Protocol.MobilePort);
                Console.ReadLine();
            }
        }
    }
}
