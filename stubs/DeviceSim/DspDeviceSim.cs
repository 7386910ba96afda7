// Stand-in for a networked DSP audio device (mixer, matrix, conference host) as the run-time
// panel talks to it through quadaNix.Protocol. It answers the protocol on one address from its own
// state: channels, main mixer, video matrix, groups, scenes, microphones and the levels computed
// from them.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using quadaNix.Config;
using quadaNix.Protocol;
using quadaNix.Protocol.DataStructs;
using quadaNix.Protocol.ProtocolStructs;

namespace DeviceSim
{
    /// <summary>
    /// A DSP device on (address, ConfigBase.Protocol.DevicePort). Its parameter addresses: input
    /// channels DSP 299 and output channels DSP 295 ([channel][value]; field 1 gain, 2 mute,
    /// 4 max gain, 5 min gain, 6 phantom power, 9 phase; names are input field 8 and output
    /// field 3, links input field 11 and output field 7), main mixer DSP 296 ([input | output
    /// &lt;&lt; 8][value]; field 1 on, field 2 gain), video matrix DSP 298 (addressed as the main
    /// mixer; field 1 on) and system DSP 297 ([value]; field 1 mute).
    /// A parameter set is reported to the other programs logged in, a channel gain as the step
    /// it made.
    /// </summary>
    public class DspDeviceSim : IDisposable
    {
        public const int INPUTSOURCE = 299, OUTPUTSOURCE = 295, MAINMIXER = 296, SYSTEM = 297, VIDEOMIXER = 298;
        public const short FLOOR = -12000, CEILING = 1200;
        public const int CHANNELS = 64, SCENES = 16, LEVELINTERVAL = 200;

        public class Channel
        {
            public string Name;
            public short Gain;
            public short MaxGain = CEILING;
            public short MinGain = -7200;
            public bool Mute;
            public bool Link;
            public bool Phantom;
            public bool Phase;

            public Channel Clone()
            {
                return (Channel)MemberwiseClone();
            }
        }

        /// <summary>
        /// What a scene holds.
        /// </summary>
        public class State
        {
            public Channel[] Inputs = new Channel[CHANNELS];
            public Channel[] Outputs = new Channel[CHANNELS];
            public bool[,] Route = new bool[CHANNELS, CHANNELS];
            public short[,] XGain = new short[CHANNELS, CHANNELS];
            public bool[,] Video = new bool[CHANNELS, CHANNELS];
            public bool SystemMute;
            public uint[] InputGroup = new uint[8];
            public uint[] OutputGroup = new uint[8];

            public State Clone()
            {
                State copy = (State)MemberwiseClone();
                copy.Inputs = Array.ConvertAll(Inputs, c => c.Clone());
                copy.Outputs = Array.ConvertAll(Outputs, c => c.Clone());
                copy.Route = (bool[,])Route.Clone();
                copy.XGain = (short[,])XGain.Clone();
                copy.Video = (bool[,])Video.Clone();
                copy.InputGroup = (uint[])InputGroup.Clone();
                copy.OutputGroup = (uint[])OutputGroup.Clone();
                return copy;
            }
        }

        public readonly IPAddress Address;
        public readonly string Name;
        public readonly int RxCount;
        public readonly int TxCount;

        /// <summary>
        /// A version 1 device: status without names, links and groups; groups as tag_group_bd.
        /// </summary>
        public readonly bool V1;
        public Enum_ProductType ProductType = Enum_ProductType.pro_uma;
        public State Current = new State();
        public State[] Scenes = new State[SCENES];
        public string[] SceneNames = new string[SCENES];
        public int CurrentScene;
        public int HostStatus;
        public List<short> ChairMics = new List<short> { 1 };
        public List<short> OpenMics = new List<short> { 3 };
        public HashSet<string> MeterModules = new HashSet<string>();

        private readonly UdpClient udp;
        private readonly List<IPEndPoint> clients = new List<IPEndPoint>();
        private readonly List<IPEndPoint> levelClients = new List<IPEndPoint>();
        private readonly Timer levelTimer;
        private readonly DateTime start = DateTime.Now;

        public DspDeviceSim(IPAddress address, string name, int rxCount, int txCount, bool v1)
        {
            Address = address;
            Name = name;
            RxCount = rxCount;
            TxCount = txCount;
            V1 = v1;
            for (int i = 0; i < CHANNELS; i++)
            {
                Current.Inputs[i] = new Channel { Name = "In " + (i + 1) };
                Current.Outputs[i] = new Channel { Name = "Out " + (i + 1) };
                Current.Route[i, i] = true;
            }
            Current.InputGroup[0] = 0x3;
            Current.OutputGroup[0] = 0x3;
            for (int i = 0; i < SCENES; i++)
            {
                Scenes[i] = Current.Clone();
                SceneNames[i] = "Preset" + i.ToString("00");
            }
            udp = new UdpClient(new IPEndPoint(address, ConfigBase.Protocol.DevicePort));
            new Thread(ReceiveLoop) { IsBackground = true }.Start();
            levelTimer = new Timer(o => SendLevels(), null, LEVELINTERVAL, LEVELINTERVAL);
        }

        /// <summary>
        /// Powers the device off: no more answers or levels.
        /// </summary>
        public void Dispose()
        {
            levelTimer.Dispose();
            udp.Close();
        }

        private void ReceiveLoop()
        {
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try
                {
                    data = udp.Receive(ref from);
                }
                catch (SocketException)
                {
                    if (udp.Client == null)
                    {
                        return;
                    }
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                lock (this)
                {
                    try
                    {
                        Handle(from, data);
                    }
                    catch (Exception)
                    {
                        // A request whose data does not fit (a scene out of range, a short
                        // mixer) is ignored, as the device would.
                    }
                }
            }
        }

        private void Handle(IPEndPoint from, byte[] data)
        {
            string text = Encoding.ASCII.GetString(data);
            if (text.StartsWith("group-"))
            {
                AnswerGains(from, text);
                return;
            }
            MsgData msg = MsgData.FromBytes(data);
            if (msg == null)
            {
                return;
            }
            switch (msg.messageType)
            {
                case MsgType.MSG_SEARCH_DEV:
                    Send(from, MsgType.MSG_DEVINFO, DataPack.ToBytes(Info()));
                    break;
                case MsgType.MSG_LOGIN:
                    if (!clients.Contains(from))
                    {
                        clients.Add(from);
                    }
                    Send(from, MsgType.MSG_LOGIN_RES, null);
                    break;
                case MsgType.MSG_GET_ALLINFO:
                    SendStatus(from);
                    break;
                case MsgType.MSG_SET_DEVPARAM:
                    if (msg.data.Length >= 6 && Apply(msg.data))
                    {
                        Notify(from, MsgType.MSG_SET_DEVPARAM_RES, msg.data, false);
                    }
                    break;
                case MsgType.MSG_SET_DEVPARAM_RES:
                    if (msg.IsQuery && msg.data.Length >= 6)
                    {
                        AnswerName(from, msg.data);
                    }
                    break;
                case MsgType.MSG_START_LEVEL:
                    if (!levelClients.Contains(from))
                    {
                        levelClients.Add(from);
                    }
                    break;
                case MsgType.MSG_LOAD_SCENE:
                    int scene = BitConverter.ToInt16(msg.data, 0);
                    Current = Scenes[scene].Clone();
                    CurrentScene = scene;
                    Notify(from, MsgType.MSG_SCENE_CHANGED, msg.data);
                    break;
                case MsgType.MSG_SAVE_SCENE:
                    Scenes[BitConverter.ToInt16(msg.data, 0)] = Current.Clone();
                    break;
                case MsgType.MSG_SET_MIXER:
                    tag_sMixer mixer = (tag_sMixer)DataPack.ToStruct(msg.data, typeof(tag_sMixer));
                    for (int o = 0; o < CHANNELS; o++)
                    {
                        for (int i = 0; i < CHANNELS; i++)
                        {
                            Current.Route[o, i] = (mixer.mixer_mask[o].input_mask[i / 16] >> (i % 16) & 1) == 1;
                        }
                    }
                    Notify(from, MsgType.MSG_MIXER_INFO, DataPack.ToBytes(Mixer()));
                    break;
                case MsgType.MSG_SUBS_METER:
                    string module = Encoding.UTF8.GetString(msg.data, 1, msg.data.Length - 1);
                    if (msg.data[0] == 1)
                    {
                        MeterModules.Add(module);
                    }
                    else
                    {
                        MeterModules.Remove(module);
                    }
                    break;
                case MsgType.MSG_PULS:
                    Send(from, MsgType.MSG_PULS, null);
                    break;
            }
        }

        /// <summary>
        /// Sets one parameter; false when the address is not one of the device's. A channel gain's
        /// value in data becomes the step from the old gain.
        /// </summary>
        private bool Apply(byte[] data)
        {
            int dsp = BitConverter.ToInt16(data, 0);
            int field = BitConverter.ToInt16(data, 2);
            short first = BitConverter.ToInt16(data, 4);
            if (dsp == SYSTEM && field == 1)
            {
                Current.SystemMute = first == 1;
                return true;
            }
            if (data.Length < 8)
            {
                return false;
            }
            short value = BitConverter.ToInt16(data, 6);
            if (dsp == MAINMIXER && (field == 1 || field == 2) && data[4] < CHANNELS && data[5] < CHANNELS)
            {
                if (field == 1)
                {
                    Current.Route[data[5], data[4]] = value == 1;
                }
                else
                {
                    Current.XGain[data[5], data[4]] = value;
                }
                return true;
            }
            if (dsp == VIDEOMIXER && field == 1 && data[4] < CHANNELS && data[5] < CHANNELS)
            {
                Current.Video[data[5], data[4]] = value == 1;
                return true;
            }
            if ((dsp != INPUTSOURCE && dsp != OUTPUTSOURCE) || first < 0 || first >= CHANNELS)
            {
                return false;
            }
            Channel channel = dsp == INPUTSOURCE ? Current.Inputs[first] : Current.Outputs[first];
            if (field == NameField(dsp))
            {
                int end = Array.IndexOf(data, (byte)0, 6);
                channel.Name = Encoding.UTF8.GetString(data, 6, (end < 0 ? data.Length : end) - 6);
                return true;
            }
            if (field == (dsp == INPUTSOURCE ? 11 : 7))
            {
                channel.Link = value == 1;
                return true;
            }
            switch (field)
            {
                case 1:
                    BitConverter.GetBytes((short)(value - channel.Gain)).CopyTo(data, 6);
                    channel.Gain = value;
                    return true;
                case 2:
                    channel.Mute = value == 1;
                    return true;
                case 4:
                    channel.MaxGain = value;
                    return true;
                case 5:
                    channel.MinGain = value;
                    return true;
                case 6:
                    channel.Phantom = value == 1;
                    return true;
                case 9:
                    channel.Phase = value == 1;
                    return true;
            }
            return false;
        }

        private static int NameField(int dsp)
        {
            return dsp == INPUTSOURCE ? 8 : 3;
        }

        /// <summary>
        /// A name query: [dsp][field][channel] answered with the name after it.
        /// </summary>
        private void AnswerName(IPEndPoint from, byte[] query)
        {
            int dsp = BitConverter.ToInt16(query, 0);
            int channel = BitConverter.ToInt16(query, 4);
            if ((dsp != INPUTSOURCE && dsp != OUTPUTSOURCE) || BitConverter.ToInt16(query, 2) != NameField(dsp) || channel < 0 || channel >= CHANNELS)
            {
                return;
            }
            byte[] name = Encoding.UTF8.GetBytes((dsp == INPUTSOURCE ? Current.Inputs : Current.Outputs)[channel].Name);
            byte[] answer = new byte[6 + name.Length + 1];
            Array.Copy(query, answer, 6);
            name.CopyTo(answer, 6);
            Send(from, MsgType.MSG_SET_DEVPARAM_RES, answer);
        }

        /// <summary>
        /// "group-a-b#out" answered with the gains in dB of inputs a..b at that output.
        /// </summary>
        private void AnswerGains(IPEndPoint from, string request)
        {
            string[] parts = request.Substring(6).Split('#');
            string[] range = parts[0].Split('-');
            int first, last, output;
            if (parts.Length != 2 || range.Length != 2 || !int.TryParse(range[0], out first) || !int.TryParse(range[1], out last) || !int.TryParse(parts[1], out output)
                || first < 0 || last < first || last >= CHANNELS || output < 0 || output >= CHANNELS)
            {
                return;
            }
            StringBuilder answer = new StringBuilder(request);
            for (int i = first; i <= last; i++)
            {
                answer.Append('#').Append((Current.XGain[output, i] / 100f).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString());
            udp.Send(bytes, bytes.Length, from);
        }

        private void SendStatus(IPEndPoint to)
        {
            object status = V1 ? StatusV1() : Status();
            byte[] body = DataPack.ToBytes(status);
            byte[] data = new byte[body.Length + 1];
            data[0] = (byte)(V1 ? 1 : 2);
            body.CopyTo(data, 1);
            Send(to, MsgType.MSG_ALLINFO, data);
            tag_setup setup = new tag_setup(0);
            setup.mainmixer = Mixer();
            setup.group = Groups();
            Send(to, MsgType.MSG_SETUP, DataPack.ToBytes(setup));
            Send(to, MsgType.MSG_VIDEOMIXER, DataPack.ToBytes(new tag_videoXixer { mixer_mask = Masks(Current.Video) }));
            Send(to, MsgType.MSG_GROUP, V1 ? DataPack.ToBytes(new tag_group_bd { input_group = Take(Current.InputGroup, 4), output_group = Take(Current.OutputGroup, 4) }) : DataPack.ToBytes(Groups()));
            Send(to, MsgType.MSG_HOSTMIC, DataPack.ToBytes(new tag_hostMicInfo { host_status = HostStatus, chair_vip_mic_no = Mics(ChairMics), open_de_mic_no = Mics(OpenMics) }));
        }

        private devInfo Info()
        {
            return new devInfo
            {
                ipaddr = Address.GetAddressBytes(),
                netmask = new byte[] { 255, 255, 255, 0 },
                name = Fixed(Name, 32),
                product_type = ProductType,
                localrx = RxCount / 2,
                danterx = RxCount - RxCount / 2,
                localtx = TxCount / 2,
                dantetx = TxCount - TxCount / 2
            };
        }

        private sInfo_status Status()
        {
            return new sInfo_status
            {
                mixer_mask = Mixer().input_mask,
                ntxchannels = TxCount,
                nrxchannels = RxCount,
                current_scene = CurrentScene,
                system_mute = Current.SystemMute ? 1 : 0,
                input_channel_status = Array.ConvertAll(Current.Inputs, ChannelStatus),
                output_channel_status = Array.ConvertAll(Current.Outputs, ChannelStatus),
                sName = Array.ConvertAll(SceneNames, n => new scene_name { name = Fixed(n, 16) }),
                input_group = (uint[])Current.InputGroup.Clone(),
                output_group = (uint[])Current.OutputGroup.Clone()
            };
        }

        private sInfo_status_v1 StatusV1()
        {
            return new sInfo_status_v1
            {
                mixer_mask = Mixer().input_mask,
                ntxchannels = TxCount,
                nrxchannels = RxCount,
                current_scene = CurrentScene,
                system_mute = Current.SystemMute ? 1 : 0,
                input_channel_status = Array.ConvertAll(Current.Inputs, c => new chan_status_v1 { gain = c.Gain, mute = (short)(c.Mute ? 1 : 0), maxgain = c.MaxGain, mingain = c.MinGain }),
                output_channel_status = Array.ConvertAll(Current.Outputs, c => new chan_status_v1 { gain = c.Gain, mute = (short)(c.Mute ? 1 : 0), maxgain = c.MaxGain, mingain = c.MinGain }),
                sName = Array.ConvertAll(SceneNames, n => new scene_name { name = Fixed(n, 16) })
            };
        }

        private static chan_status ChannelStatus(Channel c)
        {
            return new chan_status { name = Fixed(c.Name, 16), link = (short)(c.Link ? 1 : 0), gain = c.Gain, mute = (short)(c.Mute ? 1 : 0), maxgain = c.MaxGain, mingain = c.MinGain };
        }

        private tag_mixer Mixer()
        {
            tag_mixer mixer = new tag_mixer(0);
            mixer.input_num = CHANNELS;
            mixer.output_num = CHANNELS;
            mixer.input_mask = Masks(Current.Route);
            for (int o = 0; o < CHANNELS; o++)
            {
                for (int i = 0; i < CHANNELS; i++)
                {
                    mixer.input_gain[o].input_gain[i] = Current.XGain[o, i];
                }
            }
            return mixer;
        }

        /// <summary>
        /// The routing masks of a matrix [output, input]: input i is bit i % 16 of word i / 16.
        /// </summary>
        private static mixer_intput_mask[] Masks(bool[,] route)
        {
            mixer_intput_mask[] masks = mixer_intput_mask.NewArray(CHANNELS);
            for (int o = 0; o < CHANNELS; o++)
            {
                for (int i = 0; i < CHANNELS; i++)
                {
                    if (route[o, i])
                    {
                        masks[o].input_mask[i / 16] |= (ushort)(1 << (i % 16));
                    }
                }
            }
            return masks;
        }

        private tag_group Groups()
        {
            return new tag_group { input_group = (uint[])Current.InputGroup.Clone(), output_group = (uint[])Current.OutputGroup.Clone() };
        }

        /// <summary>
        /// The level report: inputs, then the crosspoints (output by output), then outputs, each
        /// an int16 in hundredths of a dB. Inputs carry a slowly moving test signal plus their
        /// gain; crosspoints add their gain to a routed input; outputs sum their crosspoints'
        /// power and add their gain. Muted or unrouted points are at FLOOR.
        /// </summary>
        private short[] Levels()
        {
            double t = (DateTime.Now - start).TotalSeconds;
            List<short> levels = new List<short>();
            int[] inputs = new int[CHANNELS];
            for (int i = 0; i < CHANNELS; i++)
            {
                inputs[i] = i < RxCount && !Current.Inputs[i].Mute ? Clamp(-3000 + 1500 * Math.Sin(t * Math.PI / 2 + i * 0.7) + Current.Inputs[i].Gain) : FLOOR;
                if (i < RxCount)
                {
                    levels.Add((short)inputs[i]);
                }
            }
            double[] power = new double[CHANNELS];
            for (int o = 0; o < CHANNELS; o++)
            {
                for (int i = 0; i < CHANNELS; i++)
                {
                    short point = Current.Route[o, i] && inputs[i] > FLOOR ? Clamp(inputs[i] + Current.XGain[o, i]) : FLOOR;
                    levels.Add(point);
                    power[o] += point > FLOOR ? Math.Pow(10, point / 1000.0) : 0;
                }
            }
            for (int o = 0; o < TxCount; o++)
            {
                levels.Add(power[o] == 0 || Current.Outputs[o].Mute || Current.SystemMute ? FLOOR : Clamp(1000 * Math.Log10(power[o]) + Current.Outputs[o].Gain));
            }
            return levels.ToArray();
        }

        private void SendLevels()
        {
            lock (this)
            {
                if (levelClients.Count == 0)
                {
                    return;
                }
                short[] levels = Levels();
                byte[] block = new byte[levels.Length * 2];
                Buffer.BlockCopy(levels, 0, block, 0, block.Length);
                int count = (block.Length + MsgManager.LEVELPACKETSIZE - 1) / MsgManager.LEVELPACKETSIZE;
                for (int index = 0; index < count; index++)
                {
                    int length = Math.Min(MsgManager.LEVELPACKETSIZE, block.Length - index * MsgManager.LEVELPACKETSIZE);
                    byte[] data = new byte[length + 2];
                    data[0] = (byte)count;
                    data[1] = (byte)index;
                    Array.Copy(block, index * MsgManager.LEVELPACKETSIZE, data, 2, length);
                    foreach (IPEndPoint client in levelClients)
                    {
                        Send(client, MsgType.MSG_LEVEL, data);
                    }
                }
            }
        }

        /// <summary>
        /// A change goes to every logged-in program and to the one that asked; without toSender,
        /// not back to the one that made it when that one is logged in.
        /// </summary>
        private void Notify(IPEndPoint from, MsgType type, byte[] data, bool toSender = true)
        {
            foreach (IPEndPoint client in clients)
            {
                if (toSender || !client.Equals(from))
                {
                    Send(client, type, data);
                }
            }
            if (!clients.Contains(from))
            {
                Send(from, type, data);
            }
        }

        private void Send(IPEndPoint to, MsgType type, byte[] data)
        {
            byte[] frame = new MsgData { messageType = type, data = data }.ToCmdBytes();
            try
            {
                udp.Send(frame, frame.Length, to);
            }
            catch (SocketException)
            {
                // The program is gone; it will log in again.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static short Clamp(double value)
        {
            return (short)Math.Max(FLOOR, Math.Min(CEILING, Math.Round(value)));
        }

        private static short[] Mics(List<short> mics)
        {
            short[] numbers = new short[8];
            for (int i = 0; i < numbers.Length; i++)
            {
                numbers[i] = i < mics.Count ? mics[i] : (short)-1;
            }
            return numbers;
        }

        private static uint[] Take(uint[] groups, int count)
        {
            uint[] part = new uint[count];
            Array.Copy(groups, part, count);
            return part;
        }

        private static byte[] Fixed(string text, int size)
        {
            byte[] bytes = new byte[size];
            byte[] utf8 = Encoding.UTF8.GetBytes(text ?? string.Empty);
            Array.Copy(utf8, bytes, Math.Min(utf8.Length, size - 1));
            return bytes;
        }
    }
}
