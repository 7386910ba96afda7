/*
 * Sends button commands through CmdSender to a UDP socket and a TCP listener that the tests own on
 * the loopback address, then reads what arrives. xUnit creates a new instance for each test, so
 * every test gets fresh sockets. The tests check which commands an action picks and how HEX and
 * ASCII text become bytes. They also check the wait before each command and that failed commands
 * don't stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using quadaNix.GFigure;
using quadaNix.GFigure.Controls;
using Xunit;

namespace quadaNix.Tests
{
    /// <summary>
    /// The custom commands of the page buttons: sent to listeners on 127.0.0.1 as a button sends
    /// them.
    /// </summary>
    public class ControlsTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port. UdpPort and TcpPort read back the port that was
        /// chosen, so the commands target these sockets.
        /// </summary>
        private readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        private readonly TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);

        public ControlsTests()
        {
            // With a 3000 ms timeout, a datagram that never comes makes Receive throw and fail the
            // test instead of hanging it.
            udp.Client.ReceiveTimeout = 3000;
            tcp.Start();
        }

        private int UdpPort
        {
            get { return ((IPEndPoint)udp.Client.LocalEndPoint).Port; }
        }

        private int TcpPort
        {
            get { return ((IPEndPoint)tcp.LocalEndpoint).Port; }
        }

        public void Dispose()
        {
            udp.Close();
            tcp.Stop();
        }

        /// <summary>
        /// Every command goes to 127.0.0.1. By default it is sent on a click with no wait before
        /// it.
        /// </summary>
        private static CustomCmd Cmd(EnumProtocolType type, EnumCode code, string text, int port, EnumCommandActionType action = EnumCommandActionType.Clicked, int delay = 0)
        {
            return new CustomCmd { CMDType = type, CmdCode = code, CMD = text, IPAddr = "127.0.0.1", Port = port, CmdActionType = action, DelayTime = delay };
        }

        private byte[] ReceiveUdp()
        {
            IPEndPoint from = null;
            return udp.Receive(ref from);
        }

        [Fact]
        public async Task Click_SendsItsCommandsOverUdpAndTcp_HexAndAscii()
        {
            List<CustomCmd> cmds = new List<CustomCmd>
            {
                Cmd(EnumProtocolType.UDP, EnumCode.HEX, "A5 01 ff", UdpPort),
                Cmd(EnumProtocolType.UDP, EnumCode.ASCII, "checked", UdpPort, EnumCommandActionType.Checked),
                Cmd(EnumProtocolType.TCP, EnumCode.ASCII, "power on", TcpPort),
                Cmd(EnumProtocolType.UDP, EnumCode.ASCII, "last", UdpPort)
            };

            // Accepting starts before sending, so the connection made by the TCP command is taken
            // by this task.
            Task<TcpClient> accepted = tcp.AcceptTcpClientAsync();
            await CmdSender.Send(cmds, EnumCommandActionType.Clicked);

            // Spaces between hex pairs are skipped and lower-case digits read the same, so "A5 01
            // ff" gives the bytes A5, 01 and FF.
            Assert.Equal(new byte[] { 0xA5, 0x01, 0xFF }, ReceiveUdp());
            // The command for Checked is not sent on a click: the next datagram is the last one.
            Assert.Equal("last", Encoding.ASCII.GetString(ReceiveUdp()));
            using (TcpClient client = await accepted)
            using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            {
                // ReadToEnd returns only once the sender closes the connection, so this also shows
                // that the TCP command is written and then its connection is closed.
                Assert.Equal("power on", reader.ReadToEnd());
            }
        }

        [Fact]
        public async Task EachCommand_WaitsItsDelayAfterTheOneBefore()
        {
            List<CustomCmd> cmds = new List<CustomCmd>
            {
                Cmd(EnumProtocolType.UDP, EnumCode.ASCII, "first", UdpPort, EnumCommandActionType.UnChecked, 200),
                Cmd(EnumProtocolType.UDP, EnumCode.ASCII, "second", UdpPort, EnumCommandActionType.UnChecked, 300)
            };

            Stopwatch watch = Stopwatch.StartNew();
            // Send is not awaited yet, so the times below are taken as each datagram arrives while
            // sending is still going on.
            Task sending = CmdSender.Send(cmds, EnumCommandActionType.UnChecked);
            Assert.Equal("first", Encoding.ASCII.GetString(ReceiveUdp()));
            long first = watch.ElapsedMilliseconds;
            Assert.Equal("second", Encoding.ASCII.GetString(ReceiveUdp()));
            long second = watch.ElapsedMilliseconds;
            await sending;

            // The 200 ms wait applies before the first command too. Each bound leaves 10 ms of
            // slack for timer resolution, and the second command must come at least 300 ms after
            // the first.
            Assert.True(first >= 190, "first after " + first + " ms");
            Assert.True(second - first >= 290, "second " + (second - first) + " ms after the first");
        }

        [Fact]
        public async Task CommandsThatCannotGoOut_AreSkipped_TheRestStillGo()
        {
            // The listener is stopped before sending, so the TCP connect to its port is refused.
            tcp.Stop();
            List<CustomCmd> cmds = new List<CustomCmd>
            {
                // Nobody listens on the stopped port; odd hex text is no bytes; a serial port of
                // that name does not exist.
                Cmd(EnumProtocolType.TCP, EnumCode.ASCII, "refused", TcpPort),
                Cmd(EnumProtocolType.UDP, EnumCode.HEX, "ABC", UdpPort),
                new CustomCmd { CMDType = EnumProtocolType.RS232, CmdCode = EnumCode.HEX, CMD = "01", IPAddr = "NO_SUCH_PORT" },
                Cmd(EnumProtocolType.UDP, EnumCode.HEX, "0102", UdpPort)
            };

            await CmdSender.Send(cmds, EnumCommandActionType.Clicked);

            // The first datagram to arrive is 01 02, so the odd-length "ABC" put nothing on the
            // wire. The await above finishing without an exception shows that none of the three
            // failures escaped Send.
            Assert.Equal(new byte[] { 0x01, 0x02 }, ReceiveUdp());
        }
    }
}
