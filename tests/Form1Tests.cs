/*
 * Xunit tests that drive the real form through its controls and talk to it over the network as a
 * player would. App runs the form on its own STA thread, and every control access goes through ui,
 * which marshals onto that thread. Rtsp sends requests on one TCP connection and reads the
 * answers. The tests then check the RTP packets that arrive on a local UDP socket and the text of
 * the form's list.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace RTSP_MultiTrans {
    /// <summary>
    /// Runs Form1 on its own thread as Program does, listening on a free loopback port.
    /// </summary>
    class App : IDisposable {
        public Form1 form;
        public readonly int port;
        /// <summary>
        /// The folder name is a fresh Guid, so parallel or repeated runs never share song files.
        /// </summary>
        public readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + "/";

        public App() {
            // Binding to port 0 lets the system choose a free port. The listener is stopped at
            // once, so the form can bind that port itself later.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread t = new Thread(() => {
                form = new Form1();
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // Waits for Shown, not just for the thread to start, because Invoke on the form needs
            // its window handle to exist.
            Assert.True(shown.WaitOne(20000));
        }

        public T ui<T>(Func<T> f) {
            // Invoke blocks until f has run on the form's thread and rethrows anything f throws.
            return (T)form.Invoke(f);
        }

        public Control this[string name] {
            get { return form.Controls[name]; }
        }

        /// <summary>
        /// Types the URI and base directory into the window and clicks Open.
        /// </summary>
        public void open() {
            ui(() => {
                this["c_edit_URI"].Text = "rtsp://vcx_multi_trans@127.0.0.1:" + port;
                this["c_edit_baseMP3dir"].Text = dir;
                ((Button)this["c_button_open"]).PerformClick();
                return 0;
            });
        }

        /// <summary>
        /// Whether cond turns true on the UI thread within ten seconds.
        /// </summary>
        public bool until(Func<bool> cond) {
            // There are 100 tries with 100 ms sleeps between them. The cond calls take extra time,
            // so the ten seconds are a lower bound.
            for (int i = 0; i < 100; i++) {
                if (ui(cond)) {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public string row(int sub) {
            ListView lv = (ListView)this["c_lv_trans"];
            // When there is not exactly one row, this returns "rows: N" rather than throwing.
            // Assertion messages then show the count, and the last test can wait for "rows: 0".
            return 1 == lv.Items.Count ? lv.Items[0].SubItems[sub].Text : "rows: " + lv.Items.Count;
        }

        public void Dispose() {
            // Closing the form ends Application.Run, which lets its thread finish.
            ui(() => { form.Close(); return 0; });
        }
    }

    /// <summary>
    /// A player's side of the RTSP connection.
    /// </summary>
    class Rtsp {
        private readonly TcpClient c;
        private readonly StreamReader r;
        private int cseq;

        public Rtsp(int port) {
            c = new TcpClient("127.0.0.1", port);
            r = new StreamReader(c.GetStream());
        }

        public string request(string method, string url, string headers) {
            // CSeq is incremented before it is written, so the first request carries 1. The empty
            // headers string still ends the request with the blank line.
            byte[] b = Encoding.ASCII.GetBytes(method + " " + url + " RTSP/1.0\r\nCSeq: " + ++cseq + "\r\n" + headers + "\r\n");
            c.GetStream().Write(b, 0, b.Length);
            string answer = "", line;
            int length = 0;
            // ReadLine strips "\r", so header lines come back joined by "\n". The body is read raw
            // and keeps its "\r\n".
            while ("" != (line = r.ReadLine())) {
                answer += line + "\n";
                if (line.StartsWith("Content-Length:")) {
                    // Substring(15) skips "Content-Length:". int.Parse accepts the leading space
                    // that remains.
                    length = int.Parse(line.Substring(15));
                }
            }
            char[] body = new char[length];
            // ReadBlock waits for all length characters. A plain Read could return part of the
            // SDP.
            r.ReadBlock(body, 0, length);
            Assert.Contains("CSeq: " + cseq + "\n", answer);
            return answer + "\n" + new string(body);
        }

        /// <summary>
        /// SETUP of the stream's track with the given RTP port; answers the session id.
        /// </summary>
        public string setup(string url, int rtpPort, out int serverRtcpPort) {
            // The RTCP port requested is always the RTP port plus one. The track URL is the stream
            // URL plus "/cm1", which matches the control line that the DESCRIBE test expects.
            Match m = Regex.Match(request("SETUP", url + "/cm1", "Transport: RTP/AVP;unicast;client_port=" + rtpPort + "-" + (rtpPort + 1) + "\r\n"),
                @"Session: (\S+)\n(.|\n)*server_port=\d+-(\d+)");
            Assert.True(m.Success);
            // The group numbering counts the (.|\n) group, so group 3 is the second number of
            // server_port, the server's RTCP port.
            serverRtcpPort = int.Parse(m.Groups[3].Value);
            return m.Groups[1].Value;
        }
    }

    public class Form1Tests {
        // An MPEG-1 layer III frame header, 128 kbps, 44.1 kHz: the frame is 417 bytes.
        private static readonly byte[] header = { 0xFF, 0xFB, 0x90, 0x00 };

        /// <summary>
        /// Builds 20 frames, each a header followed by zeros. The file ends on a frame boundary, so
        /// the sender loops cleanly back to the start.
        /// </summary>
        private static string song(App app) {
            Directory.CreateDirectory(app.dir);
            // 144 × 128000 / 44100 is 417.96, and the frame length truncates it to 417.
            byte[] mp3 = new byte[417 * 20];
            for (int i = 0; i < mp3.Length; i += 417) {
                header.CopyTo(mp3, i);
            }
            File.WriteAllBytes(app.dir + "song.mp3", mp3);
            return "rtsp://127.0.0.1:" + app.port + "/song.mp3";
        }

        [Fact]
        public void startShowsTheWindowWithItsIcon() {
            using (App app = new App()) {
                Assert.True(app.ui(() => app.form.Visible && null != app.form.Icon));
            }
        }

        [Fact]
        public void openListensOnTheTypedUriAndCloseStops() {
            using (App app = new App()) {
                app.open();
                Assert.StartsWith("RTSP/1.0 200 OK\n", new Rtsp(app.port).request("OPTIONS", "*", ""));
                Assert.True(app.until(() => app["c_button_close"].Enabled && !app["c_button_open"].Enabled));

                app.ui(() => { ((Button)app["c_button_close"]).PerformClick(); return 0; });
                // After Close, connecting to the port is refused, which shows the listener was
                // stopped and not just hidden.
                Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", app.port));
                Assert.True(app.until(() => !app["c_button_close"].Enabled && app["c_button_open"].Enabled));
            }
        }

        [Fact]
        public void playSendsTheFileAsRtpAndTheListFollows() {
            using (App app = new App())
            using (UdpClient rtp = new UdpClient(0)) {
                string url = song(app);
                app.open();
                Rtsp player = new Rtsp(app.port);
                string sdp = player.request("DESCRIBE", url, "");
                // The SDP body keeps its "\r\n" line ends, unlike the header lines that request
                // returns.
                Assert.Contains("m=audio 0 RTP/AVP 14\r\na=rtpmap:14 MPA/90000\r\na=control:cm1\r\n", sdp);

                int rtpPort = ((IPEndPoint)rtp.Client.LocalEndPoint).Port, serverRtcp;
                string session = player.setup(url, rtpPort, out serverRtcp);
                player.request("PLAY", url + "/", "Session: " + session + "\r\n");
                rtp.Client.ReceiveTimeout = 5000;
                IPEndPoint from = null;
                byte[] p = rtp.Receive(ref from);
                // The length is 12 bytes of RTP header plus 4 bytes of MPEG audio header, then the
                // 417-byte frame.
                Assert.Equal(16 + 417, p.Length);
                Assert.Equal(0x80, p[0]);
                // The mask drops the marker bit, leaving the payload type.
                Assert.Equal(14, p[1] & 0x7F);
                Assert.Equal(header, new ArraySegment<byte>(p, 16, 4));

                // With one receiver playing, BandWidth is 128000 × 1, which the row shows as 125
                // kbps. Passing the row as the message shows what was there if the wait times out.
                Assert.True(app.until(() => "1/125 kbps" == app.row(1)), app.ui(() => app.row(1)));
                // The SSRC shown is 0 because no receiver report has come in yet.
                Assert.Equal("[0/" + session + "]:udp://127.0.0.1:" + rtpPort + "  ", app.ui(() => app.row(2)));

                // A receiver report from the player's RTCP port puts its SSRC in the list.
                byte[] rr = { 0x80, 201, 0, 1, 0x12, 0x34, 0x56, 0x78 };
                // The report must come from rtpPort + 1, because the sender only matches a report
                // whose source equals the receiver's RTCP endpoint. Its SSRC, 0x12345678, is
                // 305419896.
                new UdpClient(new IPEndPoint(IPAddress.Loopback, rtpPort + 1)).Send(rr, rr.Length, new IPEndPoint(IPAddress.Loopback, serverRtcp));
                Assert.True(app.until(() => app.row(2).StartsWith("[305419896/")), app.ui(() => app.row(2)));

                player.request("PAUSE", url + "/", "Session: " + session + "\r\n");
                // Packets sent before the pause took effect may still be queued. They are drained
                // so that only packets sent afterwards would fail the 500 ms receive.
                Thread.Sleep(300);
                while (0 < rtp.Available) {
                    rtp.Receive(ref from);
                }
                rtp.Client.ReceiveTimeout = 500;
                Assert.Throws<SocketException>(() => rtp.Receive(ref from));
                // The receiver stays in the list while paused, but it no longer counts toward the
                // bandwidth.
                Assert.True(app.until(() => "1/0 kbps" == app.row(1)));
            }
        }

        [Fact]
        public void receiversOfOneUrlShareItsRowUntilTheLastLeaves() {
            using (App app = new App()) {
                string url = song(app);
                app.open();
                Rtsp first = new Rtsp(app.port), second = new Rtsp(app.port);
                int rtcp;
                // Nothing listens on ports 40000 and 40002, which is harmless because only the
                // counts in the row are checked.
                string s1 = first.setup(url, 40000, out rtcp), s2 = second.setup(url, 40002, out rtcp);
                first.request("PLAY", url + "/", "Session: " + s1 + "\r\n");
                // Both setups count as receivers, but only the first plays, so the rate is 128000
                // × 1.
                Assert.True(app.until(() => "2/125 kbps" == app.row(1)), app.ui(() => app.row(1)));

                // A session nobody set up changes nothing.
                second.request("PLAY", url + "/", "Session: nobody\r\n");
                Thread.Sleep(1000);
                // The unknown session matches no receiver, so enabling by session changes neither
                // the count nor the rate.
                Assert.Equal("2/125 kbps", app.ui(() => app.row(1)));

                first.request("TEARDOWN", url + "/", "Session: " + s1 + "\r\n");
                // The first teardown leaves only the paused second receiver. The last one removes
                // the row.
                Assert.True(app.until(() => "1/0 kbps" == app.row(1)), app.ui(() => app.row(1)));
                second.request("TEARDOWN", url + "/", "Session: " + s2 + "\r\n");
                Assert.True(app.until(() => "rows: 0" == app.row(1)), app.ui(() => app.row(1)));
            }
        }
    }
}
