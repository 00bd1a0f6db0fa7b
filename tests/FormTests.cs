/*
 * Drives the real windows in-process: it finds controls by name, clicks buttons, calls Send's
 * private handlers and reads its private port field by reflection. Modal dialogs and message boxes
 * block the click that opens them, so WinForms timers set up beforehand fill or close them from
 * inside the modal loop. Serial traffic goes through Python helper processes, and each one's first
 * output line is the port name handed to Send through BT_Mesh.choosePort. The tests rewrite the
 * CSV beside the assembly and BT_Mesh's static fields, so each test sets what it relies on first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace BT_Mesh.Tests
{
    /// <summary>
    /// The windows as a user drives them; shown on the X display of the README's test command.
    /// </summary>
    public class FormTests
    {
        static readonly string ExeDir = Path.GetDirectoryName(typeof(Send).Assembly.Location);
        static readonly string Csv = Path.Combine(ExeDir, "DeviceAdded.csv");

        static Control Find(Control form, string name)
        {
            // Nested controls are searched too; a missing name throws, because the first element
            // of an empty array is read.
            return form.Controls.Find(name, true)[0];
        }

        static void Click(Control form, string button)
        {
            ((Button)Find(form, button)).PerformClick();
        }

        static void CallPrivate(Send send, string method, EventArgs e)
        {
            // Handlers are invoked directly on the test thread with a null sender, not through
            // their events.
            typeof(Send).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(send, new object[] { null, e });
        }

        // Fills the dialog that the main window is about to show modally, then presses its 确定.
        static void WhenShown<T>(Action<T> fill) where T : Form
        {
            // The timer is started before the click, because ShowDialog does not return until the
            // dialog closes. It still ticks inside the dialog's modal loop, every 50 ms, until the
            // dialog is found.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (dialog == null) return;
                timer.Stop();
                fill(dialog);
                Click(dialog, "buttonOK");
            };
            timer.Start();
        }

        // Closes each message box as it is shown. The function stops this and returns how many were.
        static Func<int> CloseMessages()
        {
            int shown = 0;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                // Boxes are matched by the type name MessageBoxForm. ToList copies the open forms
                // first, because closing one changes Application.OpenForms during the loop.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    box.Close();
                    shown++;
                }
            };
            timer.Start();
            return () => { timer.Stop(); return shown; };
        }

        // Opens Send for device 1000 on channel 10 at rate 2, on the port that the process prints first.
        static Send OpenSend(Process port)
        {
            BT_Mesh.chooseNetwork = "1000";
            BT_Mesh.chooseChannel = "10";
            BT_Mesh.chooseSpeed = "2";
            BT_Mesh.choosePort = port.StandardOutput.ReadLine();
            var send = new Send();
            // Send gets a close handler as BT_Mesh gives it one, here a handler that does nothing.
            send._sendClose += delegate { };
            send.Show();
            return send;
        }

        static SerialPort PortOf(Send send)
        {
            return (SerialPort)typeof(Send).GetField("Com_Port", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(send);
        }

        static void WaitFor(SerialPort port, int bytes)
        {
            // This polls at most 100 times at 50 ms, about 5 seconds, and returns even if the
            // bytes never come, leaving the assertions to fail.
            for (int i = 0; i < 100 && port.BytesToRead < bytes; i++)
                Thread.Sleep(50);
        }

        static BT_Mesh MainWindowWithOneDevice()
        {
            // Deleting the file first makes the one saved device the only row the window loads.
            File.Delete(Csv);
            new DataTableAddedOP("DeviceAdded").DataTableAddAndSaveRows(new DeviceAdded { Name = "lamp", Mac = "AA:01", Network = "1000" });
            var main = new BT_Mesh();
            main.Show();
            return main;
        }

        [Fact]
        public void MainWindowListsSavedDeviceAndOpensSendForIt()
        {
            string ini = Path.Combine(ExeDir, "Config.ini");
            string shipped = File.ReadAllText(ini);
            // Only a Ttl=3 line is changed, so the test needs that text in Config.ini; the finally
            // block puts the file back.
            File.WriteAllText(ini, shipped.Replace("Ttl=3", "Ttl=5"));
            try
            {
                using (BT_Mesh main = MainWindowWithOneDevice())
                {
                    Assert.Equal("AA:01", ((DataGridView)Find(main, "dataGridViewDevice")).Rows[0].Cells[1].Value);
                    Click(main, "buttonSend");
                    // Send was shown with the main window as owner, so it is the single owned
                    // form.
                    Send send = (Send)main.OwnedForms.Single();
                    Assert.Equal("lamp", Find(send, "labelName").Text);
                    Assert.Equal("AA:01", Find(send, "labelMac").Text);
                    Assert.Equal("5", Find(send, "textBoxTtl").Text);
                    // The button stays disabled while Send is open, and closing Send must enable
                    // it again through Send's close event.
                    Assert.False(Find(main, "buttonSend").Enabled);
                    send.Close();
                    Assert.True(Find(main, "buttonSend").Enabled);
                }
            }
            finally
            {
                File.WriteAllText(ini, shipped);
            }
        }

        [Fact]
        public void AddDialogAddsAndSavesDevicesWithAMac()
        {
            File.Delete(Csv);
            using (var main = new BT_Mesh())
            {
                main.Show();
                // The third pass leaves the MAC empty, so that device is dropped and only two rows
                // remain.
                foreach (string mac in new[] { "AA:01", "AA:02", "" })
                {
                    WhenShown<NewMeshAdd>(dialog =>
                    {
                        Find(dialog, "textBoxMac").Text = mac;
                        Find(dialog, "textBoxNetwork").Text = "1000";
                        Find(dialog, "textBoxName").Text = "lamp" + mac;
                    });
                    Click(main, "buttonAddDevice");
                }
                Assert.Equal(2, ((DataGridView)Find(main, "dataGridViewDevice")).Rows.Count);
                string[] lines = File.ReadAllLines(Csv);
                // Two lines come before the device rows, so the second device is lines[3]. Each
                // row stays on one line although its times hold a CRLF.
                Assert.Equal(4, lines.Length);
                Assert.StartsWith("lampAA:02,AA:02,1000,", lines[3]);

                // A list that cannot be saved is told to the user.
                File.Delete(Csv);
                // A directory at the file's path makes the save fail, so the add must show exactly
                // one message box.
                Directory.CreateDirectory(Csv);
                try
                {
                    Func<int> messages = CloseMessages();
                    WhenShown<NewMeshAdd>(dialog => Find(dialog, "textBoxMac").Text = "AA:03");
                    Click(main, "buttonAddDevice");
                    Assert.Equal(1, messages());
                }
                finally
                {
                    Directory.Delete(Csv);
                }
            }
        }

        [Fact]
        public void NetworkParametersReachSend()
        {
            using (BT_Mesh main = MainWindowWithOneDevice())
            {
                WhenShown<NetworkParameter>(dialog =>
                {
                    Find(dialog, "textBoxChannel").Text = "10";
                    ((ComboBox)Find(dialog, "comboBoxSpeed")).SelectedIndex = 2;
                });
                // Closing the parameter dialog stores channel 10 and rate index 2 in BT_Mesh's
                // static fields, which Send reads as it loads.
                Click(main, "buttonNetworkParameter");
                Click(main, "buttonSend");
                Send send = (Send)main.OwnedForms.Single();
                Assert.Equal("10", Find(send, "textBoxChannel").Text);
                Assert.Equal("(472.3MHz)", Find(send, "labelChannel").Text);
                Assert.Equal("2(3.2kbps)", Find(send, "comboBoxSpeed").Text);
                send.Close();
            }
        }

        [Fact]
        public void SendWritesFrameToGatewayAndShowsItsAnswer()
        {
            // The gateway script is looked up beside the assembly and run with python3. Its output
            // is redirected so the test can read the port name and each "got:" line.
            var start = new ProcessStartInfo("python3", Path.Combine(ExeDir, "gateway.py")) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process gateway = Process.Start(start))
            {
                try
                {
                    Send send = OpenSend(gateway);
                    // The grey hint is no data: nothing is sent.
                    Func<int> messages = CloseMessages();
                    CallPrivate(send, "buttonSendData_Click", EventArgs.Empty);
                    Assert.Equal(1, messages());
                    Assert.Equal("", Find(send, "richBoxRecvArea").Text);

                    Find(send, "textBoxSendArea").Text = "01 02 03";
                    // Textbox_Leave runs as it would when focus leaves the box after typing,
                    // before the send.
                    CallPrivate(send, "Textbox_Leave", EventArgs.Empty);
                    CallPrivate(send, "buttonSendData_Click", EventArgs.Empty);
                    string shown = Find(send, "richBoxRecvArea").Text;
                    Assert.Contains("[SEND]", shown);
                    Assert.Contains("发送地址：0x1000 数据长度：3", shown);
                    Assert.Contains("87 40 11 0B 00 00 10 00 00 0A 02 03 00 01 02 03 96 EE", shown);
                    // Each frame written makes the gateway print one line starting with "got:".
                    Assert.StartsWith("got:", gateway.StandardOutput.ReadLine());

                    // The answer is 24 bytes long, and Comm_Receivedata is then called directly on
                    // the test thread.
                    WaitFor(PortOf(send), 24);
                    CallPrivate(send, "Comm_Receivedata", null);
                    shown = Find(send, "richBoxRecvArea").Text;
                    Assert.Contains("[RECV]", shown);
                    Assert.Contains("接收地址：0x1000 数据长度：3 信号值：-60", shown);
                    Assert.Contains("87 40 00 00 10 00 00 10 C4 FF 00 00 00 00 00 00 00 03 00 01 02 03 21 D8", shown);

                    // A short address is padded with zeros, and a last lone digit is a byte.
                    Find(send, "textBoxDstAddr").Text = "5";
                    Find(send, "textBoxSendArea").Text = "01 02 3";
                    CallPrivate(send, "buttonSendData_Click", EventArgs.Empty);
                    // The expected prefix stops before the frame's last two bytes.
                    Assert.StartsWith("got: 87 40 11 0B 00 05 00 00 00 0A 02 03 00 01 02 03 ", gateway.StandardOutput.ReadLine());
                    send.Close();
                }
                finally
                {
                    gateway.Kill();
                }
            }
        }

        [Fact]
        public void ReceiveJoinsFramesThatArriveInPieces()
        {
            // The other end of this port writes each hex line that the test gives it.
            string script = "import os,pty,sys,tty;m,s=pty.openpty();tty.setraw(s);print(os.ttyname(s),flush=True);[os.write(m,bytes.fromhex(l)) for l in sys.stdin]";
            // Standard input is redirected so that each WriteLine reaches the script as one hex
            // line.
            var start = new ProcessStartInfo("python3", "-c \"" + script + "\"") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            using (Process other = Process.Start(start))
            {
                try
                {
                    Send send = OpenSend(other);
                    // Three 24-byte frames from 0x0001, 0x0002 and 0x0003. The first two are cut after byte 20,
                    // and the third comes whole behind the second one's tail.
                    string[] frames = new[] { 1, 2, 3 }.Select(a => "87 40 00 00 10 00 0" + a + " 00 C4 FF 00 00 00 00 00 00 00 03 00 01 02 03 21 D8").ToArray();
                    // Each arrival writes the hex, waits for the given byte count and checks how
                    // many received frames are shown so far.
                    Action<string, int, int> arrive = (hex, bytes, shown) =>
                    {
                        other.StandardInput.WriteLine(hex);
                        other.StandardInput.Flush();
                        WaitFor(PortOf(send), bytes);
                        CallPrivate(send, "Comm_Receivedata", null);
                        Assert.Equal(shown, Regex.Matches(Find(send, "richBoxRecvArea").Text, "接收地址：0x000").Count);
                    };
                    // Sixty characters of "XX " text are 20 bytes. The remaining 11 characters are
                    // the last 4 bytes, so the frame is shown only once all 24 bytes are in.
                    arrive(frames[0].Substring(0, 60), 20, 0);
                    arrive(frames[0].Substring(60), 4, 1);
                    arrive(frames[1].Substring(0, 60), 20, 1);
                    // The second frame's 4-byte tail plus the whole third frame make 28 bytes, yet
                    // only the second frame is counted after this read.
                    arrive(frames[1].Substring(60) + " " + frames[2], 28, 2);
                    // The empty line writes no bytes, so no new data arrives; the third frame must
                    // appear on this further call.
                    arrive("", 24, 3);
                    Assert.Contains("接收地址：0x0003", Find(send, "richBoxRecvArea").Text);
                    send.Close();
                }
                finally
                {
                    // Kill ends the helper even when an assertion fails.
                    other.Kill();
                }
            }
        }
    }
}
