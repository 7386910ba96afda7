/*
 * Sends one name request per input or output channel of the device at ipaddr, picking the command
 * pair by channel type. Each request is wrapped in MsgData and sent through CmdManager.
 */
namespace UserRun
{
  using quadaNix.Config;
  using System.Net;
  using UserRun.ViewModels;
  using UserRun.Models;
  using quadaNix.Theme;
  using quadaNix.Protocol;
  using System.Windows;

  public class CommonLib
  {
    /// <summary>
    /// 發送取得NAME指令
    /// </summary>
    /// <param name="ipaddr">設備IP</param>
    /// <param name="type">類型0 input，1 output</param>
    public static void getChannelName(IPAddress ipaddr, int type, MainViewModels mainViewModel)
    {
      int cpu_idx = 0;
      int command_id = 0;
      // Any type other than 0 or 1 matches no case, so nothing is sent.
      switch (type)
      {
        case 0:
          cpu_idx = 299;
          command_id = 8;
          // Loops over the input count stored for this IP. With TOTALINPUTNUM of 4, it sends four
          // requests carrying channel indexes 0 to 3.
          for (var i = 0; i < DSPParamConfigCollection.DicDSPParamConfig[ipaddr].TOTALINPUTNUM; i++)
          {
            MsgData msg = new MsgData();
            msg.messageType = MsgType.MSG_SET_DEVPARAM_RES;
            // The channel index fills the first of the eight parameter slots, and the rest stay
            // zero.
            msg.data = new cmd_data(cpu_idx, command_id, -1, new int[8] { i, 0, 0, 0, 0, 0, 0, 0 }).ToBytes();
            byte[] cmd = msg.ToGetNameCmdBytes();
            CmdManager.SendDataToDevice(ipaddr, cmd);
          }
          break;
        case 1:
          command_id = 3;
          cpu_idx = 295;
          // Same pattern as the input case, using the output count and its own command pair.
          for (var i = 0; i < DSPParamConfigCollection.DicDSPParamConfig[ipaddr].TOTALOUTPUTNUM; i++)
          {
            MsgData msg = new MsgData();
            msg.messageType = MsgType.MSG_SET_DEVPARAM_RES;
            msg.data = new cmd_data(cpu_idx, command_id, -1, new int[8] { i, 0, 0, 0, 0, 0, 0, 0 }).ToBytes();
            byte[] cmd = msg.ToGetNameCmdBytes();
            CmdManager.SendDataToDevice(ipaddr, cmd);
          }
          break;
      }
    }
  }
}
