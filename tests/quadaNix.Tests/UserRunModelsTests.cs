/*
 * Checks that UserRun's ParamManager, channel models and MainViewModels follow DspDeviceSim.
 * Models() builds a device's parameter tree with the main mixer added by hand. Device changes come
 * either from this panel's requests or from Remote, a second UDP socket acting as another program,
 * and the tests read the resulting channel, mixer and meter values. The constructor clears the
 * static registries and hides the main mixer module; Dispose restores the module list, stops each
 * view's silence timer and closes the socket.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using DeviceSim;
using quadaNix.Common;
using quadaNix.Config;
using quadaNix.Protocol;
using quadaNix.Protocol.DataStructs;
using UserRun;
using UserRun.Models;
using UserRun.ViewModels;
using Xunit;

namespace quadaNix.Tests
{
    /// <summary>
    /// UserRun's device models against the device stand-in on 127.0.0.1, joined as the panel
    /// joins them: the device's channel config, its ParamManager (InitParam, InitNotifyValue, then
    /// the counts) and its MainViewModels on its MsgManager, started on a dispatcher thread. The
    /// main mixer's InitParam makes ChanMixer cells, whose Brush field needs PresentationCore, so
    /// here the module list goes without it and the mixer gets the matrices InitParam lays out.
    /// A model change is sent through GetCommandDataByNotifyValue, which reads Application
    /// resources: that path is not run here.
    /// </summary>
    [Collection("Device")]
    public class UserRunModelsTests : IDisposable
    {
        static readonly IPAddress Local = IPAddress.Loopback;

        /// <summary>
        /// One dispatcher thread for every device test: under Mono a second one stalls the first.
        /// </summary>
        static readonly Dispatcher UiDispatcher = ProtocolTests.UiDispatcher;

        /// <summary>
        /// Field initializers run before the constructor body, so this keeps the full module list,
        /// main mixer included, which the constructor replaces and Dispose puts back.
        /// </summary>
        readonly List<DSPConfig> modules = ConfigBase.DspConfigs;
        readonly List<MainViewModels> views = new List<MainViewModels>();
        readonly BlockingCollection<NetEventArgs> setups = new BlockingCollection<NetEventArgs>();
        /// <summary>
        /// Remote's socket: any free loopback port, and a 3000 ms receive timeout so a missing
        /// answer throws instead of hanging.
        /// </summary>
        readonly UdpClient remote = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)) { Client = { ReceiveTimeout = 3000 } };
        DspDeviceSim dsp;

        public UserRunModelsTests()
        {
            HelperCollection.DicMsgManager.Clear();
            foreach (UDPSingle udp in UDPCollection.DicUDPHelper.Values)
            {
                udp.Close();
            }
            UDPCollection.DicUDPHelper.Clear();
            DevManager.OnlinedDevices.Clear();
            // ParamManager and channel config are also keyed by the device address, so they go
            // too.
            ParamManagerCollection.DicParamManager.Clear();
            DSPParamConfigCollection.DicDSPParamConfig.Clear();
            ConfigBase.DspConfigs = modules.Where(m => m.DspType != "MAINMIXER").ToList();
            MsgManager.ProcParamGetted += Setup;
        }

        public void Dispose()
        {
            MsgManager.ProcParamGetted -= Setup;
            ConfigBase.DspConfigs = modules;
            foreach (MainViewModels view in views)
            {
                // Stopped so a view from this test doesn't run its silence check later.
                SilenceTimer(view).Stop();
            }
            remote.Close();
            dsp?.Dispose();
        }

        void Setup(object sender, NetEventArgs e) { setups.Add(e); }

        static NetEventArgs Next(BlockingCollection<NetEventArgs> events)
        {
            NetEventArgs e;
            Assert.True(events.TryTake(out e, 3000), "no event");
            return e;
        }

        static BlockingCollection<NetEventArgs> Collect(Action<EventHandler<NetEventArgs>> subscribe)
        {
            var events = new BlockingCollection<NetEventArgs>();
            subscribe((s, e) => events.Add(e));
            return events;
        }

        /// <summary>
        /// Polls every 20 ms for at most 3000 ms and evaluates once more, so a condition that turns
        /// true right at the deadline still passes.
        /// </summary>
        static bool Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 3000)
            {
                Thread.Sleep(20);
            }
            return condition();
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
        /// As the panel for a device it finds (16 inputs, 12 outputs): its channel config, its
        /// ParamManager, then its counts.
        /// </summary>
        static ParamManager Models()
        {
            DSPParamConfigCollection.DicDSPParamConfig.Add(Local, new DSPParamConfig());
            var param = new ParamManager();
            param.InitParam(Local);
            param.InitNotifyValue();
            ParamManagerCollection.DicParamManager.Add(Local, param);
            DSPParamConfig config = DSPParamConfigCollection.DicDSPParamConfig[Local];
            // 8 + 8 inputs and 6 + 6 outputs give the device's 16 and 12.
            config.LOCALINPUTNUM = config.DANTEINPUTNUM = 8;
            config.LOCALOUTPUTNUM = config.DANTEOUTPUTNUM = 6;
            // Registered by hand under MIXERINDEXKEY, since the module list has no main mixer
            // during these tests.
            param.DspParamDic.Add(MixerViewModel.MIXERINDEXKEY, new List<BaseParam> { Mixer() });
            return param;
        }

        /// <summary>
        /// The main mixer with the matrices its InitParam lays out: 64 by 64, input i routed to
        /// output i, gains within -72..+12 dB.
        /// </summary>
        static MainMixer Mixer()
        {
            var mixer = new UserRun.Models.Params.MAINMIXER { DevIP = Local, DspIndex = DspDeviceSim.MAINMIXER };
            mixer.MixMatrix = new NotifyValue<bool>[64, 64];
            mixer.InputGain = new NotifyValue<short>[64, 64];
            for (int o = 0; o < 64; o++)
            {
                for (int i = 0; i < 64; i++)
                {
                    // MixMatrix is indexed [output, input], so [3, 3] is input 3 on output 3,
                    // routed from the start.
                    mixer.MixMatrix[o, i] = new NotifyValue<bool>(o == i);
                    mixer.InputGain[o, i] = new NotifyValue<short>(-7200, 1200);
                }
            }
            return mixer;
        }

        MainViewModels View(MsgManager manager)
        {
            var view = new MainViewModels(manager, Local);
            views.Add(view);
            return view;
        }

        static System.Timers.Timer SilenceTimer(MainViewModels view)
        {
            // The view's private timer, reached by reflection so Dispose can stop it.
            return (System.Timers.Timer)typeof(MainViewModels).GetField("dataIsReceive", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
        }

        /// <summary>
        /// One tick of the 20-second silence check.
        /// </summary>
        static void SilenceCheck(MainViewModels view)
        {
            // Calls the private timer handler directly with null sender and arguments, so a test
            // decides when a check happens instead of waiting 20 seconds.
            typeof(MainViewModels).GetMethod("dataIsReceive_Elapsed", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { null, null });
        }

        /// <summary>
        /// A parameter set by another program (a remote control): the device answers it.
        /// </summary>
        void Remote(int dsp, int field, params int[] values)
        {
            // Sent to the device port from the other socket; Receive then waits for the device's
            // answer, so the device has handled the change before Remote returns.
            byte[] frame = new MsgData { messageType = MsgType.MSG_SET_DEVPARAM, data = new cmd_data(dsp, field, -1, values).ToBytes() }.ToCmdBytes();
            remote.Send(frame, frame.Length, new IPEndPoint(Local, ConfigBase.Protocol.DevicePort));
            IPEndPoint from = null;
            remote.Receive(ref from);
        }

        /// <summary>
        /// Complete level reports: signalled at the last packet of each.
        /// </summary>
        static BlockingCollection<NetEventArgs> LevelReports(MsgManager manager)
        {
            return Collect(h => manager.LevelReported += (s, e) =>
            {
                // tag is the packet count and tag2 the index, so with 9 packets only index 8
                // passes.
                if ((int)e.tag2 == (int)e.tag - 1)
                {
                    h(s, e);
                }
            });
        }

        [Fact]
        public void ModuleListGivesEachModuleTheDevicesAddresses()
        {
            ParamManager param = Models();
            // Every module of the full list, main mixer included, must have an entry with its
            // DspIndex.
            Assert.All(modules, m => Assert.True(param.DspParamDic.ContainsKey(m.DspName) && param.DspParamDic[m.DspName][0].DspIndex == m.DspIndex, m.DspName));
            // Models registers a MAINMIXER where MainMixer is asked for, so the one must derive
            // from the other.
            Assert.True(typeof(MainMixer).IsAssignableFrom(typeof(BaseParam).Assembly.GetType("UserRun.Models.Params.MAINMIXER")));
            var inputs = InputViewModel.InputModel(Local).ChanInputList;
            var outputs = OutputViewModel.OutputModel(Local).ChanOutputList;
            Assert.Equal(64, inputs.Count);
            // Each key is a module prefix, a two-digit field and a two-digit channel: input 2's
            // gain is field 01, channel 02. Model and index hold the same NotifyValue, so a value
            // set by key is what the channel shows.
            Assert.Same(inputs[2].N_Gain, param.IndexDspParamDic["2990102"].Value);
            Assert.Same(inputs[12].N_Name, param.IndexDspParamDic["2990812"].Value);
            Assert.Same(inputs[1].N_Link, param.IndexDspParamDic["2991101"].Value);
            Assert.Same(outputs[3].N_Name, param.IndexDspParamDic["2950303"].Value);
            Assert.Same(outputs[5].N_MinGain, param.IndexDspParamDic["2950505"].Value);
            Assert.Same(SystemSettingViewModel.Model(Local).N_Mute, param.IndexDspParamDic["29701"].Value);
            // A video crosspoint key ends in its flat index instead: [1, 2] is 1 * 64 + 2 = 66.
            Assert.Same(MainMixerViewModel.VideoMixerModel(Local).MixMatrix[1, 2], param.IndexDspParamDic["29801" + (1 * 64 + 2)].Value);
        }

        /// <summary>
        /// A value not set yet (an unset name) is flattened with its module's values.
        /// </summary>
        [Fact]
        public void UnsetValueIsSortedAsAValue()
        {
            Assert.Equal(SyncType.SimpleObj, NotifyData.GetSyncType(new NotifyValue<string>()));
        }

        [Fact]
        public void DeviceSetupFillsTheMixerCrosspointsAndGainsForItsProduct()
        {
            dsp = new DspDeviceSim(Local, "Hall", 16, 12, false);
            Join();
            ParamManager param = Models();
            MainMixer mixer = MainMixerViewModel.MixerModel(Local);
            // Input in the low byte, output in the next: field 2 gives input 1 on output 1 the
            // gain -350, and field 1 with 0 takes input 3 off output 3.
            Remote(DspDeviceSim.MAINMIXER, 2, 1 | 1 << 8, -350);
            Remote(DspDeviceSim.MAINMIXER, 1, 3 | 3 << 8, 0);
            // Inputs 19 and 20 to output 0, input 0 to outputs 13 and 14: each pair straddles the
            // mixer's edge for a device of no known product.
            Remote(DspDeviceSim.MAINMIXER, 1, 19 | 0 << 8, 1);
            Remote(DspDeviceSim.MAINMIXER, 1, 20 | 0 << 8, 1);
            Remote(DspDeviceSim.MAINMIXER, 1, 0 | 13 << 8, 1);
            Remote(DspDeviceSim.MAINMIXER, 1, 0 | 14 << 8, 1);
            CmdManager.GetAllInfoV2(Local);
            // As the panel's MsgManager_ProcParamGetted.
            NetEventArgs e = Next(setups);
            param.AnalysisTop(e.IP, (tag_setup)e.obj);
            Assert.Equal(-350, mixer.InputGain[1, 1].Value);
            Assert.False(mixer.MixMatrix[3, 3].Value);
            Assert.True(mixer.MixMatrix[2, 2].Value);
            // A device not online is of no known product: 16 + 4 mixer inputs, 12 + 2 outputs.
            Assert.True(mixer.MixMatrix[0, 19].Value);
            Assert.False(mixer.MixMatrix[0, 20].Value);
            Assert.True(mixer.MixMatrix[13, 0].Value);
            Assert.False(mixer.MixMatrix[14, 0].Value);
            // For the unknown product IsSendToDevice ends false, while IsChangeBySelf stays true.
            Assert.False(param.IsSendToDevice);
            Assert.True(param.IsChangeBySelf);

            // Online as the stand-in's product, 12 + 1 outputs, and sending comes back on.
            DevManager.OnlinedDevices.Add(Local, new Device(new devInfo { ipaddr = Local.GetAddressBytes(), name = new byte[32], product_type = dsp.ProductType }));
            // With 13 outputs, output 12 is the last and is taken; 13 lies outside and keeps its
            // earlier true, though the device now has it off.
            Remote(DspDeviceSim.MAINMIXER, 1, 0 | 12 << 8, 1);
            Remote(DspDeviceSim.MAINMIXER, 1, 0 | 13 << 8, 0);
            CmdManager.GetAllInfoV2(Local);
            e = Next(setups);
            param.AnalysisTop(e.IP, (tag_setup)e.obj);
            Assert.True(mixer.MixMatrix[12, 0].Value);
            Assert.True(mixer.MixMatrix[13, 0].Value);
            Assert.True(param.IsSendToDevice);
        }

        [Fact]
        public void VideoCrosspointsSetOnTheDeviceReachThePanelAndComeBackWithASceneInTheFullStatus()
        {
            dsp = new DspDeviceSim(Local, "Hall", 16, 12, false);
            MsgManager manager = Join();
            ParamManager param = Models();
            // The view is made before the collectors, and the assertions right after each Next
            // rely on the model being updated by the time the report is taken.
            View(manager);
            var logins = Collect(h => manager.DevLoginRes += h);
            var reports = Collect(h => manager.ProcParamSetted += h);
            var videos = Collect(h => manager.VideoMixerGetted += h);
            CmdManager.LoginDev(Local);
            Next(logins);
            VideoMixer video = MainMixerViewModel.VideoMixerModel(Local);
            // Another program routes video input 2 to output 5, saves scene 1 and routes it off.
            Remote(DspDeviceSim.VIDEOMIXER, 1, 2 | 5 << 8, 1);
            Next(reports);
            Assert.True(video.MixMatrix[5, 2].Value);
            CmdManager.SaveSence(Local, 1, string.Empty);
            Remote(DspDeviceSim.VIDEOMIXER, 1, 2 | 5 << 8, 0);
            Next(reports);
            Assert.False(video.MixMatrix[5, 2].Value);
            // The scene's route comes back in the full status, on VideoMixerGetted.
            CmdManager.LoadSence(Local, 1, string.Empty);
            CmdManager.GetAllInfoV2(Local);
            // As the panel's MsgManager_VideoMixerGetted; the echo of each changed crosspoint to
            // the device reads Application resources, which Mono lacks, so it is held off here.
            param.IsChangeBySelf = false;
            param.AnalysisVideoMixer((tag_videoXixer)Next(videos).obj);
            Assert.True(video.MixMatrix[5, 2].Value);
            // [2, 5] stays false: the reloaded route keeps its [output, input] order.
            Assert.False(video.MixMatrix[2, 5].Value);
        }

        [Fact]
        public void ChannelNamesAskedOfTheDeviceReachTheirChannels()
        {
            // A version-1 device; the names come from getChannelName's queries.
            dsp = new DspDeviceSim(Local, "Hall", 16, 12, true);
            MsgManager manager = Join();
            Models();
            MainViewModels view = View(manager);
            var reports = Collect(h => manager.ProcParamSetted += h);
            // Output 4 is renamed before the query, with a non-ASCII name that must survive the
            // UTF-8 round trip.
            Remote(DspDeviceSim.OUTPUTSOURCE, 3, new[] { 4 }.Concat(MyConvert.StrTo4IntArray("Bühne")).ToArray());
            CommonLib.getChannelName(Local, 1, view);
            // One report per device output, 12 in all.
            for (int i = 0; i < 12; i++)
            {
                Next(reports);
            }
            var outputs = OutputViewModel.OutputModel(Local).ChanOutputList;
            Assert.Equal("Out 1", outputs[0].ChanName);
            Assert.Equal("Bühne", outputs[4].ChanName);
            Assert.Equal("Out 12", outputs[11].ChanName);
            // Outputs past the device's 12, and the inputs, which weren't asked for, keep an empty
            // name.
            Assert.Equal(string.Empty, outputs[12].ChanName);
            Assert.Equal(string.Empty, InputViewModel.InputModel(Local).ChanInputList[0].ChanName);
        }

        [Fact]
        public void ChangesMadeOnTheDeviceReachTheirChannelAndGainStepsStayWithinTheLimits()
        {
            dsp = new DspDeviceSim(Local, "Hall", 16, 12, false);
            MsgManager manager = Join();
            Models();
            View(manager);
            var logins = Collect(h => manager.DevLoginRes += h);
            var reports = Collect(h => manager.ProcParamSetted += h);
            CmdManager.LoginDev(Local);
            Next(logins);
            var inputs = InputViewModel.InputModel(Local).ChanInputList;
            var outputs = OutputViewModel.OutputModel(Local).ChanOutputList;

            Remote(DspDeviceSim.INPUTSOURCE, 8, new[] { 3 }.Concat(MyConvert.StrTo4IntArray("Mic")).ToArray());
            Next(reports);
            Assert.Equal("Mic", inputs[3].ChanName);
            // Field 4 sets input 2's maximum gain: 600 shows as 6, so device values are hundredths
            // of a dB.
            Remote(DspDeviceSim.INPUTSOURCE, 4, 2, 600);
            Next(reports);
            Assert.Equal(6f, inputs[2].MaxGain);
            // Gains are reported as the step they made.
            Remote(DspDeviceSim.INPUTSOURCE, 1, 2, 200);
            Next(reports);
            Remote(DspDeviceSim.INPUTSOURCE, 1, 2, 500);
            Next(reports);
            Assert.Equal(5f, inputs[2].Gain);
            // 1000 would be 10 dB, above the 6 dB maximum, so the channel reads 6; -8000 on output
            // 1 then reads -72.
            Remote(DspDeviceSim.INPUTSOURCE, 1, 2, 1000);
            Next(reports);
            Assert.Equal(6f, inputs[2].Gain);
            Remote(DspDeviceSim.OUTPUTSOURCE, 1, 1, -8000);
            Next(reports);
            Assert.Equal(-72f, outputs[1].Gain);
            // Field 2 mutes output 1; the checks after it make sure no change landed on another
            // channel.
            Remote(DspDeviceSim.OUTPUTSOURCE, 2, 1, 1);
            Next(reports);
            Assert.True(outputs[1].Mute);
            Assert.Equal(0f, inputs[3].Gain);
            Assert.Equal(0f, outputs[2].Gain);
            Assert.False(inputs[1].Mute);
        }

        [Fact]
        public void LevelPacketsReassembleIntoTheChannelMeters()
        {
            dsp = new DspDeviceSim(Local, "Hall", 16, 12, false);
            MsgManager manager = Join();
            Models();
            View(manager);
            // Input 0 and output 0, which hears only it, go silent; so does the last input.
            Remote(DspDeviceSim.INPUTSOURCE, 2, 0, 1);
            Remote(DspDeviceSim.INPUTSOURCE, 2, 15, 1);
            var levels = LevelReports(manager);
            CmdManager.StartLevelNotify(Local, string.Empty);
            Next(levels);
            var inputs = InputViewModel.InputModel(Local).ChanInputList;
            var outputs = OutputViewModel.OutputModel(Local).ChanOutputList;
            Assert.Equal(DspDeviceSim.FLOOR, inputs[0].Level);
            Assert.InRange(inputs[1].Level, DspDeviceSim.FLOOR + 1, DspDeviceSim.CEILING);
            // Input 14, next to the muted last input, and output 11, the last output, check that
            // the ends of each block land on the right channels.
            Assert.InRange(inputs[14].Level, DspDeviceSim.FLOOR + 1, DspDeviceSim.CEILING);
            Assert.Equal(DspDeviceSim.FLOOR, inputs[15].Level);
            Assert.Equal(DspDeviceSim.FLOOR, outputs[0].Level);
            Assert.InRange(outputs[1].Level, DspDeviceSim.FLOOR + 1, DspDeviceSim.CEILING);
            Assert.InRange(outputs[11].Level, DspDeviceSim.FLOOR + 1, DspDeviceSim.CEILING);
        }

        [Fact]
        public void SilentDeviceFreezesTheMetersUntilItsLevelsMoveAgain()
        {
            dsp = new DspDeviceSim(Local, "Hall", 16, 12, false);
            MsgManager manager = Join();
            Models();
            MainViewModels view = View(manager);
            var input = InputViewModel.InputModel(Local).ChanInputList[1];
            // The first check takes the levels, the second finds them unchanged.
            SilenceCheck(view);
            SilenceCheck(view);
            var levels = LevelReports(manager);
            CmdManager.StartLevelNotify(Local, string.Empty);
            // Two complete reports arrive, yet input 1 still reads FLOOR: the meters stay frozen
            // after the unchanged check.
            Next(levels);
            Next(levels);
            Assert.Equal(DspDeviceSim.FLOOR, input.Level);
            // The next check finds the levels moved, and the meter follows the device again within
            // Until's 3000 ms.
            SilenceCheck(view);
            Assert.True(Until(() => input.Level > DspDeviceSim.FLOOR));
        }
    }
}
