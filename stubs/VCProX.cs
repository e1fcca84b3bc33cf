// Stand-in for the maker's RTSP listener ActiveX control (VCProX and its AxVCProX wrapper), which
// can't be had: only the members the form uses, over a small RTSP/1.0 listener on TCP that raises
// OnTransExCmd for each request and answers from what the handler leaves in e.data.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using VCProX;

namespace VCProX {
    public enum unaIPTransExCmd { ectGetLocal, ectGetSDP, ectSetup, ectPlay, ectPause, ectTeardown }
}

namespace AxVCProX {
    public class IvcproIPTransmitterEvents_OnTransExCmdEvent {
        public unaIPTransExCmd cmd;
        public string data;
        public int udata;
    }

    public delegate void IvcproIPTransmitterEvents_OnTransExCmdEventHandler(object sender, IvcproIPTransmitterEvents_OnTransExCmdEvent e);

    public class AxvcproIPTransmitterX : Control, ISupportInitialize {
        private TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private int lastSession = Environment.TickCount & 0xFFFFFF;

        /// <summary>
        /// Here OcxState is only stored and nothing reads it, unlike AxHost, which loads the saved
        /// state into the hosted control; this class derives from Control, not AxHost.
        /// </summary>
        public AxHost.State OcxState { get; set; }
        public string URI { get; set; }
        public event IvcproIPTransmitterEvents_OnTransExCmdEventHandler OnTransExCmd;

        /// <summary>
        /// True listens on the URI's host and port (554 when it has none); false stops listening
        /// and drops every connection.
        /// </summary>
        public bool Active {
            get { return null != listener; }
            set {
                if (value == Active) {
                    return;
                }
                if (value) {
                    Uri u = new Uri(URI);
                    IPAddress host;
                    if (!IPAddress.TryParse(u.Host, out host)) {
                        host = Dns.GetHostAddresses(u.Host)[0];
                    }
                    TcpListener l = new TcpListener(host, -1 == u.Port ? 554 : u.Port);
                    l.Start();
                    listener = l;
                    new Thread(accept) { IsBackground = true }.Start(l);
                } else {
                    listener.Stop();
                    listener = null;
                    lock (clients) {
                        foreach (TcpClient c in clients) {
                            c.Close();
                        }
                        clients.Clear();
                    }
                }
            }
        }

        public void BeginInit() {
        }

        public void EndInit() {
        }

        private void accept(object l) {
            try {
                while (true) {
                    TcpClient c = ((TcpListener)l).AcceptTcpClient();
                    lock (clients) {
                        clients.Add(c);
                    }
                    new Thread(serve) { IsBackground = true }.Start(c);
                }
            } catch (Exception) {
                // The listener was stopped.
            }
        }

        /// <summary>
        /// Reads requests from one connection and writes their answers until either side closes.
        /// </summary>
        private void serve(object o) {
            TcpClient c = (TcpClient)o;
            List<string> sessions = new List<string>();
            try {
                StreamReader r = new StreamReader(c.GetStream(), Encoding.UTF8);
                string line;
                while (null != (line = r.ReadLine())) {
                    if (0 == line.Length) {
                        continue;
                    }
                    Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string hl;
                    while (!string.IsNullOrEmpty(hl = r.ReadLine())) {
                        int i = hl.IndexOf(':');
                        if (0 < i) {
                            h[hl.Substring(0, i).Trim()] = hl.Substring(i + 1).Trim();
                        }
                    }
                    if (h.ContainsKey("Content-Length")) {
                        int length = int.Parse(h["Content-Length"]);
                        r.Read(new char[length], 0, length);
                    }
                    string[] req = line.Split(' ');
                    byte[] answer = Encoding.UTF8.GetBytes(handle(req[0], 1 < req.Length ? req[1] : "", h, ((IPEndPoint)c.Client.RemoteEndPoint).Address, sessions));
                    c.GetStream().Write(answer, 0, answer.Length);
                }
            } catch (Exception) {
                // The connection dropped, or a handler failed: the client sees it closed.
            }
            lock (clients) {
                clients.Remove(c);
            }
            c.Close();
            // A player that drops its connection leaves as if it had torn its sessions down.
            try {
                foreach (string s in sessions) {
                    Invoke(new Func<string>(() => raise(unaIPTransExCmd.ectTeardown, s, 0)));
                }
            } catch (Exception) {
                // The form is gone.
            }
        }

        private string handle(string method, string url, Dictionary<string, string> h, IPAddress client, List<string> sessions) {
            string status = "200 OK", head = "", body = "";
            string session = h.ContainsKey("Session") ? h["Session"].Split(';')[0] : "";
            switch (method) {
                case "OPTIONS":
                    head = "Public: OPTIONS, DESCRIBE, SETUP, PLAY, PAUSE, TEARDOWN\r\n";
                    break;
                case "DESCRIBE":
                    body = (string)Invoke(new Func<string>(() => raise(unaIPTransExCmd.ectGetSDP, url, 0))) + "\r\n";
                    head = "Content-Type: application/sdp\r\nContent-Base: " + url + "/\r\n";
                    break;
                case "SETUP": {
                        Match m = Regex.Match(h.ContainsKey("Transport") ? h["Transport"] : "", @"client_port=(\d+)-(\d+)");
                        if (!m.Success) {
                            status = "461 Unsupported Transport";
                            break;
                        }
                        // Both events in one call, so the form's timer can't drop the transmitter
                        // between them.
                        string ports = (string)Invoke(new Func<string>(() => {
                            string p = raise(unaIPTransExCmd.ectGetLocal, url, 0);
                            session = Interlocked.Increment(ref lastSession).ToString();
                            raise(unaIPTransExCmd.ectSetup, "*" + url + "*" + session + "*udp://" + client + ":" + m.Groups[1].Value, int.Parse(m.Groups[2].Value));
                            return p;
                        }));
                        sessions.Add(session);
                        head = "Session: " + session + "\r\nTransport: RTP/AVP;unicast;client_port=" + m.Groups[1].Value + "-" + m.Groups[2].Value + ";server_port=" + ports + "\r\n";
                    }
                    break;
                case "PLAY":
                case "PAUSE":
                case "TEARDOWN":
                    unaIPTransExCmd cmd = "PLAY" == method ? unaIPTransExCmd.ectPlay : "PAUSE" == method ? unaIPTransExCmd.ectPause : unaIPTransExCmd.ectTeardown;
                    Invoke(new Func<string>(() => raise(cmd, session, 0)));
                    if (unaIPTransExCmd.ectTeardown == cmd) {
                        sessions.Remove(session);
                    }
                    head = "Session: " + session + "\r\n";
                    break;
                default:
                    status = "501 Not Implemented";
                    break;
            }
            return "RTSP/1.0 " + status + "\r\nCSeq: " + (h.ContainsKey("CSeq") ? h["CSeq"] : "0") + "\r\n" + head
                + ("" == body ? "" : "Content-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\n") + "\r\n" + body;
        }

        /// <summary>
        /// Raises OnTransExCmd on the calling (UI) thread and answers what the handler left in data.
        /// </summary>
        private string raise(unaIPTransExCmd cmd, string data, int udata) {
            IvcproIPTransmitterEvents_OnTransExCmdEvent e = new IvcproIPTransmitterEvents_OnTransExCmdEvent { cmd = cmd, data = data, udata = udata };
            if (null != OnTransExCmd) {
                OnTransExCmd(this, e);
            }
            return e.data;
        }
    }
}
