using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DeviceSim;
using Newtonsoft.Json;
using quadaNix.Common;
using quadaNix.Config;
using quadaNix.Main.Models;
using quadaNix.Protocol;
using quadaNix.Protocol.DataStructs;
using Xunit;

namespace quadaNix.Tests
{
    /// <summary>
    /// The screen template file as wnd_resTemplate writes it and UserEdit's MainWindow reads it.
    /// </summary>
    public class TemplateFileTests
    {
        [Fact]
        public void TemplatesSavedByTheDialogComeBackWithTheDefault()
        {
            // wnd_resTemplate: one added with its defaults, one edited and marked default, one
            // edit cancelled (restored from its clone), one deleted.
            var local = new TemplateJson();
            var added = new DesignerTemplate() { Title = "自定义模板.Custom Template", DevicePlatform = Enum_DevicePlatform.Android, DeviceIdom = Enum_DeviceIdom.Phone, MWidth = 400, MHeight = 800, Density = 1.0f, };
            var tablet = new DesignerTemplate() { Title = "Tablet", DevicePlatform = Enum_DevicePlatform.iOS, DeviceIdom = Enum_DeviceIdom.Tablet, MWidth = 2048, MHeight = 1536, Density = 2f };
            var gone = new DesignerTemplate() { Title = "Gone" };
            local.ListTemplate.Add(added);
            local.ListTemplate.Add(tablet);
            local.ListTemplate.Add(gone);
            tablet.IsDefault = true;
            var tmp = added.Clone();
            added.Title = "Edited";
            added.MWidth = 1080;
            added.DevicePlatform = Enum_DevicePlatform.Windows;
            added.SetData(tmp);
            local.ListTemplate.Remove(gone);

            try
            {
                File.WriteAllText(ConfigBase.TemplateConfigFileName, JsonConvert.SerializeObject(local));
                TemplateJson back = JsonConvert.DeserializeObject<TemplateJson>(File.ReadAllText(ConfigBase.TemplateConfigFileName));

                Assert.Equal(new[] { "自定义模板.Custom Template|Android|Phone|400|800|1|False", "Tablet|iOS|Tablet|2048|1536|2|True" },
                    back.ListTemplate.Select(t => string.Join("|", t.Title, t.DevicePlatform, t.DeviceIdom, t.MWidth, t.MHeight, t.Density, t.IsDefault)));
                Assert.Equal("Tablet", back.ListTemplate.FirstOrDefault(c => c.IsDefault).Title);
            }
            finally
            {
                File.Delete(ConfigBase.TemplateConfigFileName);
            }
        }
    }

    /// <summary>
    /// Sending the project to a mobile added by its address (wnd_AddMobileDevice in
    /// wnd_sendToMobile), against the mobile stand-in on 127.0.0.1.
    /// </summary>
    [Collection("Device")]
    public class SendToMobileTests : IDisposable
    {
        readonly BlockingCollection<NetEventArgs> found = new BlockingCollection<NetEventArgs>();
        MobileDeviceSim mobile;

        public SendToMobileTests()
        {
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
            Assert.True(found.TryTake(out answer, 3000), "no answer");
            // As DeviceListViewModel lists it; the project is what CreateProjectData makes.
            var device = new UpgrageDevice((mobile_devInfo)answer.obj) { MsgPort = answer.port };
            Assert.Equal(new object[] { IPAddress.Loopback, "Phone", Enum_DeviceIdom.Phone }, new object[] { device.IPAddr, device.Name, device.DeviceType });
            byte[] data = Encoding.UTF8.GetBytes(ZipHelper.CompressUtf8("{\"ListDocs\":[{\"PageTitle\":\"页面 1\"}]}"));
            await device.StartUpgrade(data);
            Assert.True(received.WaitOne(3000));
            Assert.Equal(data, mobile.Project);
        }
    }
}
