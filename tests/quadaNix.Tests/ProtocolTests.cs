/*
 * Drives the panel's protocol classes against DspDeviceSim and MobileDeviceSim over loopback UDP.
 * Each test registers the device, sends requests through the static CmdManager, and waits for the
 * MsgManager or static events those requests raise. Handlers put each NetEventArgs into a
 * BlockingCollection, and Next takes one or fails after three seconds. The registries and static
 * events outlive a test instance, so the constructor empties the tables, and Dispose unsubscribes
 * and disposes the simulators.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using DeviceSim;
using quadaNix.Common;
using quadaNix.Config;
using quadaNix.Main.Models;
using quadaNix.Protocol;
using quadaNix.Protocol.DataStructs;
using UserRun.Models;
using Xunit;

namespace quadaNix.Tests
{
    /// <summary>
    /// The device protocol against the device stand-in on 127.0.0.1, joined as the programs join
    /// it: a UDP entry and a MsgManager per device, started on a dispatcher thread. Tests that
    /// host the stand-in share its ports, so they run in the one "Device" collection.
    /// </summary>
    [Collection("Device")]
    public class ProtocolTests : IDisposable
    {
        static readonly IPAddress Local = IPAddress.Loopback;
        /// <summary>
        /// Made once, when the type is first used, and never shut down; UserRunModelsTests takes
        /// this same instance, so every device test's MsgManager runs on one thread.
        /// </summary>
        internal static readonly Dispatcher UiDispatcher = StartDispatcher();

        /// <summary>
        /// xUnit makes a new instance per test, so each test gets fresh queues, and Dispose
        /// detaches the static handlers so later tests' events never land here.
        /// </summary>
        readonly BlockingCollection<NetEventArgs> found = new BlockingCollection<NetEventArgs>();
        readonly BlockingCollection<NetEventArgs> setups = new BlockingCollection<NetEventArgs>();
        readonly BlockingCollection<NetEventArgs> gainTexts = new BlockingCollection<NetEventArgs>();
        readonly BlockingCollection<NetEventArgs> offline = new BlockingCollection<NetEventArgs>();
        DspDeviceSim dsp;
        MobileDeviceSim mobile;

        public ProtocolTests()
        {
            // Join adds entries keyed by the same loopback address, so an earlier test's managers,
            // sockets and online devices go first, each UDPSingle closed before the table is
            // emptied.
            HelperCollection.DicMsgManager.Clear();
            foreach (UDPSingle udp in UDPCollection.DicUDPHelper.Values)
            {
                udp.Close();
            }
            UDPCollection.DicUDPHelper.Clear();
            DevManager.OnlinedDevices.Clear();
            CommonMsgManager.DevicesGetted += Found;
            MsgManager.ProcParamGetted += Setup;
            MsgManager.GetMixGain += GainText;
            DevManager.CurrentDeviceOfflined += Offline;
        }

        public void Dispose()
        {
            CommonMsgManager.DevicesGetted -= Found;
            MsgManager.ProcParamGetted -= Setup;
            MsgManager.GetMixGain -= GainText;
            DevManager.CurrentDeviceOfflined -= Offline;
            dsp?.Dispose();
            mobile?.Dispose();
        }

        void Found(object sender, NetEventArgs e) { found.Add(e); }
        void Setup(object sender, NetEventArgs e) { setups.Add(e); }
        void GainText(object sender, NetEventArgs e) { gainTexts.Add(e); }
        void Offline(object sender, NetEventArgs e) { offline.Add(e); }

        /// <summary>
        /// CurrentDispatcher creates the new thread's dispatcher, the event signals it was
        /// captured, and Run then keeps that thread in its message loop; IsBackground keeps the
        /// loop from holding the test process open.
        /// </summary>
        static Dispatcher StartDispatcher()
        {
            Dispatcher dispatcher = null;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() => { dispatcher = Dispatcher.CurrentDispatcher; ready.Set(); Dispatcher.Run(); }) { IsBackground = true };
            thread.Start();
            ready.WaitOne();
            return dispatcher;
        }

        /// <summary>
        /// Fails the test with "no event" when nothing arrives within 3000 ms, instead of blocking
        /// forever.
        /// </summary>
        static NetEventArgs Next(BlockingCollection<NetEventArgs> events)
        {
            NetEventArgs e;
            Assert.True(events.TryTake(out e, 3000), "no event");
            return e;
        }

        /// <summary>
        /// An event can't be passed as a value, so the caller gets the handler and attaches it,
        /// e.g. h =&gt; manager.AllInfoGetted += h; it is never removed.
        /// </summary>
        static BlockingCollection<NetEventArgs> Collect(Action<EventHandler<NetEventArgs>> subscribe)
        {
            var events = new BlockingCollection<NetEventArgs>();
            subscribe((s, e) => events.Add(e));
            return events;
        }

        /// <summary>
        /// As the panel's initParams: the device's UDP entry and its MsgManager on the dispatcher.
        /// </summary>
        static MsgManager Join()
        {
            UDPCollection.DicUDPHelper.Add(Local, new UDPSingle(Local));
            var manager = new MsgManager();
            HelperCollection.DicMsgManager.Add(Local, manager);
            manager.Start(UiDispatcher);
            return manager;
        }

        /// <summary>
        /// Asks for the full status and insists on the version-2 reply: a version-1 answer fails
        /// the Version check before the cast is reached.
        /// </summary>
        sInfo_status Status(BlockingCollection<NetEventArgs> statuses)
        {
            CmdManager.GetAllInfoV2(Local);
            NetEventArgs e = Next(statuses);
            Assert.Equal(sInfo_status.Version, e.ver);
            return (sInfo_status)e.obj;
        }

        /// <summary>
        /// Module, field, then the values: Param(INPUTSOURCE, 1, 2, -600) sets input 2's gain to
        /// -600, as the later status shows.
        /// </summary>
        static byte[] Param(int dsp, int field, params int[] values)
        {
            return new cmd_data(dsp, field, -1, values).ToBytes();
        }

        [Fact]
        public void SearchFindsTheDeviceAndItsChannelCounts()
        {
            // 16 inputs and 12 outputs; false here gives a version-2 status, true (as in
            // VersionOneStatusThenChannelNamesByQuery) a version-1 status.
            dsp = new DspDeviceSim(Local, "Hall", 16, 12, false);
            CmdManager.SearchNetDevices();
            var device = new Device((devInfo)Next(found).obj);
            Assert.Equal(Local, device.IPAddr);
            Assert.Equal("Hall", device.Name);
            Assert.Equal(Enum_ProductType.pro_uma, device.DeviceType);
            // The device's 16 inputs come back as 8 localrx and 8 danterx, its 12 outputs as 6
            // localtx and 6 dantetx.
            Assert.Equal(new[] { 8, 8, 6, 6 }, new[] { device.localrx, device.danterx, device.localtx, device.dantetx });
        }

        [Fact]
        public void LoginGoesThroughTheCardFacingTheDeviceAndARefreshKeepsTheLevels()
        {
            dsp = new DspDeviceSim(Local, "Hall", 16, 12, false);
            MsgManager manager = Join();
            var logins = Collect(h => manager.DevLoginRes += h);
            var packets = Collect(h => manager.LevelReported += h);
            // As the panel's KnowDeviceSearch, on the first and on every later refresh.
            Action login = () => new NICSelectHelper().StartSelect(Local, selected =>
            {
                Assert.Equal(Local, selected.Address);
                // The selected card's address becomes the local address of the device's UDP entry
                // before the login is sent.
                UDPCollection.DicUDPHelper[Local].UdpSetLocalIP(selected.Address);
                CmdManager.LoginDev(Local);
            });
            login();
            Assert.Equal(Local, Next(logins).IP);
            // Level reports start only on request; one packet shows they flow before the second
            // login.
            CmdManager.StartLevelNotify(Local, string.Empty);
            Next(packets);
            login();
            Next(logins);
            NetEventArgs e;
            // Drains what was already queued, so the last Next passes only on a packet that comes
            // in after the repeat login was answered.
            while (packets.TryTake(out e))
            {
            }
            Next(packets);
        }

        [Fact]
        public void FullStatusCarriesChannelsScenesGroupsMixerAndMicrophones()
        {
            dsp = new DspDeviceSim(Local, "Hall", 16, 12, false);
            MsgManager manager = Join();
            var statuses = Collect(h => manager.AllInfoGetted += h);
            var groups = Collect(h => manager.GroupSetRes += h);
            var mics = Collect(h => manager.HostMicInfoGetted += h);
            sInfo_status status = Status(statuses);
            Assert.Equal(new[] { 16, 12, 0 }, new[] { status.nrxchannels, status.ntxchannels, status.current_scene });
            Assert.Equal("In 1", DataConvert.BytesToUTF8(status.input_channel_status[0].name));
            Assert.Equal(DspDeviceSim.CEILING, status.output_channel_status[5].maxgain);
            Assert.Equal("Preset15", Lib.GetStringFromBytes(status.sName[15].name));
            Assert.Equal(3u, status.input_group[0]);
            Assert.True(MyConvert.UintGetBitValue(status.mixer_mask[17].input_mask[1], 1));
            // The same GetAllInfoV2 also raises the static ProcParamGetted with the tag_setup,
            // GroupSetRes with raw group bytes and HostMicInfoGetted, so nothing more is
            // requested.
            var setup = (tag_setup)Next(setups).obj;
            Assert.True(MyConvert.UintGetBitValue(setup.mainmixer.input_mask[2].input_mask[0], 2));
            var group = (tag_group)DataPack.ToStruct((byte[])Next(groups).obj, typeof(tag_group));
            Assert.Equal(3u, group.output_group[0]);
            var mic = (tag_hostMicInfo)Next(mics).obj;
            Assert.Contains((short)1, mic.chair_vip_mic_no);
            Assert.Contains((short)3, mic.open_de_mic_no);
        }

        [Fact]
        public void VersionOneStatusThenChannelNamesByQuery()
        {
            dsp = new DspDeviceSim(Local, "Hall", 16, 12, true);
            MsgManager manager = Join();
            var statuses = Collect(h => manager.AllInfoGetted += h);
            var groups = Collect(h => manager.GroupSetRes += h);
            var reports = Collect(h => manager.ProcParamSetted += h);
            // Not Status(): that helper would fail on the version-1 answer this device gives.
            CmdManager.GetAllInfoV2(Local);
            NetEventArgs e = Next(statuses);
            Assert.Equal(sInfo_status_v1.Version, e.ver);
            Assert.Equal(16, ((sInfo_status_v1)e.obj).nrxchannels);
            // The panel tries tag_group first, then tag_group_bd.
            var groupBytes = (byte[])Next(groups).obj;
            // DataPack.ToStruct gives null when the bytes don't fit the structure, which is how
            // the two group layouts are told apart.
            Assert.Null(DataPack.ToStruct(groupBytes, typeof(tag_group)));
            Assert.Equal(3u, ((tag_group_bd)DataPack.ToStruct(groupBytes, typeof(tag_group_bd))).input_group[0]);

            // A name query for output channel 2; the answer echoes module, field and channel as
            // 2-byte values, then the zero-padded UTF-8 name, and channel 2 is the third output,
            // hence "Out 3".
            var msg = new MsgData { messageType = MsgType.MSG_SET_DEVPARAM_RES, data = Param(DspDeviceSim.OUTPUTSOURCE, 3, 2, 0, 0, 0, 0, 0, 0, 0) };
            CmdManager.SendDataToDevice(Local, msg.ToGetNameCmdBytes());
            var answer = (byte[])Next(reports).obj;
            Assert.Equal(new[] { DspDeviceSim.OUTPUTSOURCE, 3, 2 }, new[] { DataConvert.BytesToInt(answer, 0, 2), DataConvert.BytesToInt(answer, 2, 2), DataConvert.BytesToInt(answer, 4, 2) });
            Assert.Equal("Out 3", Encoding.UTF8.GetString(answer, 6, answer.Length - 6).TrimEnd('\0'));
        }

        [Fact]
        public void ParameterSetIsAppliedAndReportedBack()
        {
            dsp = new DspDeviceSim(Local, "Hall", 16, 12, false);
            MsgManager manager = Join();
            var reports = Collect(h => manager.ProcParamSetted += h);
            var statuses = Collect(h => manager.AllInfoGetted += h);
            byte[] gain = Param(DspDeviceSim.INPUTSOURCE, 1, 2, -600);
            CmdManager.SetDspParam(Local, gain, string.Empty);
            Assert.Equal(gain, (byte[])Next(reports).obj);
            // The channel, input 1, then the name packed into ints by StrTo4IntArray; each set is
            // echoed byte for byte in its report.
            byte[] name = Param(DspDeviceSim.INPUTSOURCE, 8, new[] { 1 }.Concat(MyConvert.StrTo4IntArray("Mic")).ToArray());
            CmdManager.SetDspParam(Local, name, string.Empty);
            Assert.Equal(name, (byte[])Next(reports).obj);
            sInfo_status status = Status(statuses);
            Assert.Equal(-600, status.input_channel_status[2].gain);
            Assert.Equal("Mic", DataConvert.BytesToUTF8(status.input_channel_status[1].name));
        }

        [Fact]
        public void LevelsArriveInChunksThatReassembleIntoTheDeviceLevels()
        {
            dsp = new DspDeviceSim(Local, "Hall", 16, 12, false);
            MsgManager manager = Join();
            var reports = Collect(h => manager.ProcParamSetted += h);
            var packets = Collect(h => manager.LevelReported += h);
            // Mutes input 0 and waits for the report, so the mute is in place before the levels
            // start.
            CmdManager.SetDspParam(Local, Param(DspDeviceSim.INPUTSOURCE, 2, 0, 1), string.Empty);
            Next(reports);
            CmdManager.StartLevelNotify(Local, string.Empty);
            // Reassembled as the panel does: packet n at n * 1008, complete at the last index.
            var buffer = new byte[MsgManager.LEVELPACKETS * MsgManager.LEVELPACKETSIZE];
            NetEventArgs e;
            // Notification may begin inside a report, so packets are skipped until index 0 (tag2)
            // starts a new one.
            do
            {
                e = Next(packets);
            }
            while ((int)e.tag2 != 0);
            // tag holds the packet count; with 9 packets the loop stops at index 8, so total is 8
            // * LEVELPACKETSIZE plus the last packet's length.
            int count = (int)e.tag, total;
            for (int index = 0; ; index++, e = Next(packets))
            {
                Assert.Equal(index, (int)e.tag2);
                var packet = (byte[])e.obj;
                Array.Copy(packet, 0, buffer, index * MsgManager.LEVELPACKETSIZE, packet.Length);
                total = index * MsgManager.LEVELPACKETSIZE + packet.Length;
                if (index == count - 1)
                {
                    break;
                }
            }
            Assert.Equal(9, count);
            // Two bytes per level: the 16 inputs, then CHANNELS * CHANNELS crosspoints, then the
            // 12 outputs.
            Assert.Equal((16 + DspDeviceSim.CHANNELS * DspDeviceSim.CHANNELS + 12) * 2, total);
            short Level(int offset) => (short)DataConvert.BytesToInt(buffer, offset, 2);
            Assert.Equal(DspDeviceSim.FLOOR, Level(0));
            Assert.True(Level(2) > DspDeviceSim.FLOOR);
            // Output 0 hears only the muted input 0; output 1 hears input 1.
            Assert.Equal(DspDeviceSim.FLOOR, Level(total - 12 * 2));
            Assert.True(Level(total - 11 * 2) > DspDeviceSim.FLOOR);
        }

        [Fact]
        public void SavedSceneComesBackWhenLoaded()
        {
            dsp = new DspDeviceSim(Local, "Hall", 16, 12, false);
            MsgManager manager = Join();
            var reports = Collect(h => manager.ProcParamSetted += h);
            var scenes = Collect(h => manager.NotifyGetSence += h);
            var statuses = Collect(h => manager.AllInfoGetted += h);
            CmdManager.SetDspParam(Local, Param(DspDeviceSim.INPUTSOURCE, 1, 0, -100), string.Empty);
            Next(reports);
            // Scene 3 stores the gain of -100; the -900 set after it is what the load must undo.
            CmdManager.SaveSence(Local, 3, string.Empty);
            CmdManager.SetDspParam(Local, Param(DspDeviceSim.INPUTSOURCE, 1, 0, -900), string.Empty);
            Next(reports);
            CmdManager.LoadSence(Local, 3, string.Empty);
            // Only after the load is answered is the status asked for, so it shows the loaded
            // scene.
            Assert.Equal(Local, Next(scenes).IP);
            sInfo_status status = Status(statuses);
            Assert.Equal(3, status.current_scene);
            Assert.Equal(-100, status.input_channel_status[0].gain);
        }

        [Fact]
        public void GainTextPollAnswersTheCrosspointGains()
        {
            dsp = new DspDeviceSim(Local, "Hall", 16, 12, false);
            MsgManager manager = Join();
            var reports = Collect(h => manager.ProcParamSetted += h);
            // The input sits in the low byte and the output in the next, so 1 | 1 << 8 (257) is
            // input 1 to output 1, with gain -350.
            CmdManager.SetDspParam(Local, Param(DspDeviceSim.MAINMIXER, 2, 1 | 1 << 8, -350), string.Empty);
            Next(reports);
            // A plain text poll, not a framed command; the answer comes on the static GetMixGain
            // event, with the -350 shown as -3.5.
            CmdManager.SendDataToDevice(Local, Encoding.UTF8.GetBytes("group-0-2#1"));
            NetEventArgs e = Next(gainTexts);
            Assert.Equal(Local, e.IP);
            Assert.Equal("group-0-2#1#0#-3.5#0", e.obj);
        }

        [Fact]
        public void SilentDeviceGoesOffline()
        {
            // The heartbeat settings are static and shared, so the originals are put back in
            // finally even when an assertion fails.
            int interval = ConfigBase.Protocol.PulsInterval, timeout = ConfigBase.Protocol.PulsTimeout;
            // With these, 1500 ms of answering must not go offline, and once the device stops the
            // offline event comes well within Next's 3000 ms.
            ConfigBase.Protocol.PulsInterval = 100;
            ConfigBase.Protocol.PulsTimeout = 1000;
            try
            {
                dsp = new DspDeviceSim(Local, "Hall", 16, 12, false);
                Join();
                var device = new Device(new devInfo { ipaddr = Local.GetAddressBytes(), name = new byte[32] });
                DevManager.OnlinedDevices.Add(Local, device);
                // As on a status: the heartbeat starts on the dispatcher.
                UiDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(device.StartPuls));
                NetEventArgs e;
                Assert.False(offline.TryTake(out e, 1500), "offline while answering");
                // Disposing the simulator stops the answers; the offline event must follow and the
                // device must leave OnlinedDevices.
                dsp.Dispose();
                Assert.Equal(Local, Next(offline).IP);
                Assert.False(DevManager.OnlinedDevices.ContainsKey(Local));
            }
            finally
            {
                ConfigBase.Protocol.PulsInterval = interval;
                ConfigBase.Protocol.PulsTimeout = timeout;
            }
        }

        [Fact]
        public async Task ProjectPushedToMobileDeviceArrivesIntact()
        {
            mobile = new MobileDeviceSim(Local);
            var received = new ManualResetEvent(false);
            mobile.ProjectReceived += (s, e) => received.Set();
            // Mobile devices answer on the same static DevicesGetted event, so the reply is taken
            // from found; its port is where the project goes.
            CmdManager.SearchNetMobleDevices();
            NetEventArgs answer = Next(found);
            var device = new UpgrageDevice((mobile_devInfo)answer.obj) { MsgPort = answer.port };
            Assert.Equal(new object[] { "Tablet", Enum_DeviceIdom.Tablet, 1920, 1.5f }, new object[] { device.Name, device.DeviceType, device.Width, device.Density });
            // 3000 entries with non-ASCII titles, compressed to Base64 text and sent as its UTF-8
            // bytes.
            string project = "{\"Root\":[" + string.Join(",", Enumerable.Range(0, 3000).Select(i => "{\"Title\":\"页面" + i + "\"}")) + "]}";
            byte[] data = Encoding.UTF8.GetBytes(ZipHelper.CompressUtf8(project));
            await device.StartUpgrade(data);
            // Waits up to 3000 ms for ProjectReceived; the stored bytes must equal those sent and
            // decompress to the same project.
            Assert.True(received.WaitOne(3000));
            Assert.Equal(data, mobile.Project);
            Assert.Equal(project, ZipHelper.Decompress(Encoding.UTF8.GetString(mobile.Project)));
        }

        [Fact]
        public void MalformedOrShortReportsAreDropped()
        {
            // No simulator: a plain UdpClient on the device port sends hand-made frames, each of
            // which must be dropped without raising an event.
            MsgManager manager = Join();
            var logins = Collect(h => manager.DevLoginRes += h);
            var statuses = Collect(h => manager.AllInfoGetted += h);
            var packets = Collect(h => manager.LevelReported += h);
            var reports = Collect(h => manager.ProcParamSetted += h);
            using (var device = new UdpClient(new IPEndPoint(Local, ConfigBase.Protocol.DevicePort)))
            {
                CmdManager.LoginDev(Local);
                var panel = new IPEndPoint(IPAddress.Any, 0);
                // The login request shows which endpoint the panel sends from, and every reply
                // goes back there.
                device.Receive(ref panel);
                Action<MsgType, byte[]> send = (type, data) =>
                {
                    byte[] frame = new MsgData { messageType = type, data = data }.ToCmdBytes();
                    device.Send(frame, frame.Length, panel);
                };
                // A zeroed version-1 status, its arrays sized for DataPack.ToBytes: 64 channels
                // and 16 scene names.
                byte[] status = DataPack.ToBytes(new sInfo_status_v1
                {
                    mixer_mask = mixer_intput_mask.NewArray(64),
                    input_channel_status = new quadaNix.Protocol.ProtocolStructs.chan_status_v1[64],
                    output_channel_status = new quadaNix.Protocol.ProtocolStructs.chan_status_v1[64],
                    sName = Enumerable.Repeat(new quadaNix.Protocol.ProtocolStructs.scene_name { name = new byte[16] }, 16).ToArray()
                });
                // Take(status.Length) of the 1 + status.Length bytes drops the last byte; the next
                // frame is one byte long, the one after has version 3.
                send(MsgType.MSG_ALLINFO, new byte[] { 1 }.Concat(status).Take(status.Length).ToArray());
                send(MsgType.MSG_ALLINFO, new byte[] { 1 }.Concat(status).Concat(new byte[1]).ToArray());
                send(MsgType.MSG_ALLINFO, new byte[] { 3 }.Concat(status).ToArray());
                // Level and parameter reports the manager must reject; the last level packet is
                // one byte longer than LEVELPACKETSIZE.
                send(MsgType.MSG_LEVEL, new byte[] { 2, 2, 0, 0 });
                send(MsgType.MSG_LEVEL, new byte[] { 11, 0, 0, 0 });
                send(MsgType.MSG_LEVEL, new byte[] { 1, 0 }.Concat(new byte[MsgManager.LEVELPACKETSIZE + 1]).ToArray());
                send(MsgType.MSG_SET_DEVPARAM_RES, new byte[] { 43, 1, 1, 0 });
                // A frame sent one byte shorter than it claims, then one whose first byte is
                // overwritten.
                byte[] badLength = new MsgData { messageType = MsgType.MSG_LOGIN_RES, data = new byte[2] }.ToCmdBytes();
                device.Send(badLength, badLength.Length - 1, panel);
                byte[] badStart = new MsgData { messageType = MsgType.MSG_LOGIN_RES }.ToCmdBytes();
                badStart[0] = 0x5A;
                device.Send(badStart, badStart.Length, panel);
                // One good status and login go last; the test relies on frames being handled in
                // order, so once both are seen every bad frame has been dealt with.
                send(MsgType.MSG_ALLINFO, new byte[] { 1 }.Concat(status).ToArray());
                send(MsgType.MSG_LOGIN_RES, null);
                Assert.Equal(sInfo_status_v1.Version, Next(statuses).ver);
                Next(logins);
            }
            NetEventArgs e;
            // A short grace for a stray login, then every queue must be empty.
            Assert.False(logins.TryTake(out e, 200));
            Assert.Empty(statuses);
            Assert.Empty(packets);
            Assert.Empty(reports);
        }
    }
}
