/*
 * Keeps an observable list of devices reported through CommonMsgManager.DevicesGetted events,
 * adding each device only once per IP address and recording the port its message arrived on. The
 * constructor subscribes straight away, so every instance collects devices from creation.
 * SortDevices swaps in an address-ordered copy, which raises a property change so bindings
 * refresh.
 */
using quadaNix.Main.Models;
using quadaNix.Protocol;
using quadaNix.Protocol.DataStructs;
using SimpleMvvmToolkit;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace UserEdit.ViewModels
{
    public class DeviceListViewModel : ViewModelBase<DeviceListViewModel>
    {
        private ObservableCollection<UpgrageDevice> _DeviceList;

        public ObservableCollection<UpgrageDevice> DeviceList
        {
            get
            {
                return _DeviceList;
            }
            set
            {
                _DeviceList = value;
                NotifyPropertyChanged(v => v.DeviceList);
            }
        }


        List<int> ports;

        public DeviceListViewModel():base()
        {
            _DeviceList = new ObservableCollection<UpgrageDevice>();
            ports = new List<int>();
            DevicesGetted();
        }

        public void SortDevices()
        {
            DeviceList = new ObservableCollection<UpgrageDevice>(
                from dev  in DeviceList
                orderby dev.IPAddr.GetAddressBytes()[0],
                        dev.IPAddr.GetAddressBytes()[1],
                        dev.IPAddr.GetAddressBytes()[2],
                        dev.IPAddr.GetAddressBytes()[3]
                select dev
                );
        }

        private void DevicesGetted()
        {
            CommonMsgManager.DevicesGetted += (a, b) =>
                {
                    // The cast throws if the event payload is not a mobile_devInfo.
                    mobile_devInfo instance = (mobile_devInfo)b.obj;
                    // A later report from a known address is ignored, so the first port seen is
                    // kept.
                    if (DeviceList.FirstOrDefault(c => c.IPAddr.Equals(new System.Net.IPAddress(instance.ipaddr)))==null)
                    {
                        UpgrageDevice dev = new UpgrageDevice(instance);
                        dev.MsgPort = b.port;
                        DeviceList.Add(dev);
                    }
                };
        }
    }
}
