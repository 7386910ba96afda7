/*
 * Runs the send-to-mobile path end to end on the loopback address. CmdManager searches that
 * address, MobileDeviceSim answers with its device data, and CommonMsgManager reports the answer
 * through a static event. An UpgrageDevice built from that answer then sends a compressed project,
 * which the simulator must receive unchanged.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DeviceSim;
using quadaNix.Common;
using quadaNix.Main.Models;
using quadaNix.Protocol;
using quadaNix.Protocol.DataStructs;
using Xunit;

namespace quadaNix.Tests
{
    /// <summary>
    /// Sending the project to a mobile added by its address (wnd_AddMobileDevice in
    /// wnd_sendToMobile), against the mobile stand-in on 127.0.0.1.
    /// </summary>
    [Collection("Device")]
    public class SendToMobileTests : IDisposable
    {
        /// <summary>
        /// Answers arrive on another thread through the static DevicesGetted event. This collection
        /// passes them to the test, which waits for them with a timeout.
        /// </summary>
        readonly BlockingCollection<NetEventArgs> found = new BlockingCollection<NetEventArgs>();
        MobileDeviceSim mobile;

        public SendToMobileTests()
        {
            // Message managers and UDP helpers live in static collections. Any left over from
            // earlier tests are closed and cleared before this test searches.
            HelperCollection.DicMsgManager.Clear();
            foreach (UDPSingle udp in UDPCollection.DicUDPHelper.Values)
            {
                udp.Close();
            }
            UDPCollection.DicUDPHelper.Clear();
            CommonMsgManager.DevicesGetted += Found;
        }

        public void Dispose()
        {
            // The handler is attached to a static event, so it must be removed here or it would
            // keep collecting answers for later tests.
            CommonMsgManager.DevicesGetted -= Found;
            mobile?.Dispose();
        }

        void Found(object sender, NetEventArgs e) { found.Add(e); }

        [Fact]
        public async Task MobileAddedByItsAddressTakesTheProject()
        {
            mobile = new MobileDeviceSim(IPAddress.Loopback) { Name = "Phone", Idom = Enum_DeviceIdom.Phone };
            var received = new ManualResetEvent(false);
            mobile.ProjectReceived += (s, e) => received.Set();

            CmdManager.GetMobleDevice(IPAddress.Loopback);
            NetEventArgs answer;
            // If no answer comes within 3000 ms, the test fails.
            Assert.True(found.TryTake(out answer, 3000), "no answer");
            // As DeviceListViewModel lists it; the project is what CreateProjectData makes.
            var device = new UpgrageDevice((mobile_devInfo)answer.obj) { MsgPort = answer.port };
            // The device is built from the answer and the port it came back with. It must carry
            // the address, name and device kind the simulator was given.
            Assert.Equal(new object[] { IPAddress.Loopback, "Phone", Enum_DeviceIdom.Phone }, new object[] { device.IPAddr, device.Name, device.DeviceType });
            byte[] data = Encoding.UTF8.GetBytes(ZipHelper.CompressUtf8("{\"ListDocs\":[{\"PageTitle\":\"页面 1\"}]}"));
            // StartUpgrade is awaited, but the simulator raises ProjectReceived on its own thread
            // after sending its reply, so the test still waits for that event.
            await device.StartUpgrade(data);
            Assert.True(received.WaitOne(3000));
            // The bytes the simulator stored must equal the compressed project exactly.
            Assert.Equal(data, mobile.Project);
        }
    }
}
