using System;
using System.ComponentModel;
using System.Net;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using quadaNix.Common;
using quadaNix.Config;
using quadaNix.Protocol;
using quadaNix.Protocol.DataStructs;

namespace UserRun.Models
{
    /// <summary>
    /// 设备: a DSP device found by a search or by its status, and its heartbeat.
    /// </summary>
    public class Device : INotifyPropertyChanged
    {
        /// <summary>
        /// IsOnline as a number, so the heartbeat sets it without naming Visibility.
        /// </summary>
        private int isOnline = (int)Visibility.Collapsed;
        private Timer pulsTimer;
        private DateTime lastPuls;
        private Dispatcher dispatcher;

        public Device(devInfo info)
        {
            IPAddr = new IPAddress(info.ipaddr);
            Name = DataConvert.BytesToUTF8(info.name);
            DeviceType = info.product_type;
            localrx = info.localrx;
            danterx = info.danterx;
            localtx = info.localtx;
            dantetx = info.dantetx;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IPAddress IPAddr { get; private set; }
        public string Name { get; private set; }
        public Enum_ProductType DeviceType { get; private set; }

        /// <summary>
        /// Local and Dante input (rx) and output (tx) channel counts.
        /// </summary>
        public int localrx;
        public int danterx;
        public int localtx;
        public int dantetx;

        /// <summary>
        /// The serial port name the device answered on, or null.
        /// </summary>
        public string conTag { get; set; }

        /// <summary>
        /// How the device was found.
        /// </summary>
        public Enum_CanConnectType CanConnectType { get; set; }

        /// <summary>
        /// How the device is talked to: the serial port when it was found only there, else UDP.
        /// </summary>
        public Enum_CanConnectType ConnecttedType
        {
            get { return CanConnectType == Enum_CanConnectType.SERIALPORT ? Enum_CanConnectType.SERIALPORT : Enum_CanConnectType.UDP; }
        }

        /// <summary>
        /// 当前场景.
        /// </summary>
        public int Scene { get; set; }

        /// <summary>
        /// Visible while the device is online.
        /// </summary>
        public Visibility IsOnline
        {
            get { return (Visibility)isOnline; }
            set { SetOnline((int)value); }
        }

        /// <summary>
        /// 心跳: called on every status from the device. Heartbeats go out every PulsInterval; when
        /// nothing has come from the device for PulsTimeout, it is taken offline (on the
        /// dispatcher this was called on).
        /// </summary>
        public void StartPuls()
        {
            lastPuls = DateTime.Now;
            dispatcher = Dispatcher.CurrentDispatcher;
            if (pulsTimer == null)
            {
                pulsTimer = new Timer(ConfigBase.Protocol.PulsInterval);
                pulsTimer.Elapsed += PulsTimer_Elapsed;
            }
            pulsTimer.Start();
        }

        private void PulsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            MsgManager manager;
            lock (HelperCollection.DicMsgManager)
            {
                HelperCollection.DicMsgManager.TryGetValue(IPAddr, out manager);
            }
            if (manager != null && manager.LastRecived > lastPuls)
            {
                lastPuls = manager.LastRecived;
            }
            if ((DateTime.Now - lastPuls).TotalMilliseconds > ConfigBase.Protocol.PulsTimeout)
            {
                pulsTimer.Stop();
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    SetOnline((int)Visibility.Collapsed);
                    DevManager.CurrentDeviceOffline(this);
                }));
                return;
            }
            CmdManager.SendPuls(IPAddr, ConnecttedType == Enum_CanConnectType.SERIALPORT ? conTag : null);
        }

        private void SetOnline(int value)
        {
            isOnline = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsOnline"));
        }
    }
}
