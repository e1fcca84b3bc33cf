using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NAudio.Wave;

namespace RTSP_MultiTrans {
    /// <summary>
    /// Sends the MP3 file of one stream URL as RTP (RFC 2250) to every receiver that plays it.
    /// </summary>
    class myTrans {

        /// <summary>
        /// One receiver: its RTP destination, session, RTCP port and whether it plays.
        /// </summary>
        private class dest {
            public string url;
            public string session;
            public IPEndPoint rtp;
            public IPEndPoint rtcp;
            public bool enabled;
            public int recSSRC;
        }

        public readonly string url;
        private readonly string fileName;
        private readonly string filePath;
        // Guards the receivers, which the UI and the sending thread both read.
        private readonly List<dest> dests = new List<dest>();
        private FileStream file;
        private UdpClient rtpSock;
        private UdpClient rtcpSock;
        private Thread thread;
        private volatile bool running;
        private int bitRate;

        public myTrans(string url, Dictionary<string, string> KP) {
            this.url = url;
            fileName = url.Substring(url.LastIndexOf('/') + 1);
            filePath = KP["file.path"] + fileName;
        }

        /// <summary>
        /// Opens the file and the RTP and RTCP sockets and starts sending; later calls do nothing.
        /// </summary>
        public void open() {
            if (null != thread) {
                return;
            }
            file = File.OpenRead(filePath);
            // Players send RTCP to the RTP port plus one, so the two are taken as a pair.
            while (null == rtcpSock) {
                rtpSock = new UdpClient(0);
                try {
                    rtcpSock = new UdpClient(((IPEndPoint)rtpSock.Client.LocalEndPoint).Port + 1);
                } catch (SocketException) {
                    rtpSock.Close();
                }
            }
            running = true;
            thread = new Thread(send) { IsBackground = true };
            thread.Start();
        }

        public string getLocalPorts() {
            return ((IPEndPoint)rtpSock.Client.LocalEndPoint).Port + "-" + ((IPEndPoint)rtcpSock.Client.LocalEndPoint).Port;
        }

        public string SDP {
            get {
                return "v=0\r\no=- 0 0 IN IP4 0.0.0.0\r\ns=" + fileName + "\r\nc=IN IP4 0.0.0.0\r\nt=0 0\r\nm=audio 0 RTP/AVP 14\r\na=rtpmap:14 MPA/90000";
            }
        }

        /// <summary>
        /// Adds a paused receiver; url is "udp://host:port" and udata its RTCP port.
        /// </summary>
        public void destAddSession(string url, string session, int udata) {
            Uri u = new Uri(url);
            IPAddress host = IPAddress.Parse(u.Host);
            lock (dests) {
                dests.Add(new dest { url = url, session = session, rtp = new IPEndPoint(host, u.Port), rtcp = new IPEndPoint(host, udata) });
            }
        }

        /// <summary>
        /// Plays or pauses the session's receivers; an empty url matches any.
        /// </summary>
        public void destEnableBySession(string url, string session, bool enable) {
            lock (dests) {
                foreach (dest d in dests) {
                    if (("" == url || url == d.url) && session == d.session) {
                        d.enabled = enable;
                    }
                }
            }
        }

        public void destRemoveBySession(string url, string session) {
            lock (dests) {
                dests.RemoveAll(d => ("" == url || url == d.url) && session == d.session);
            }
        }

        public int numReceivers {
            get {
                lock (dests) {
                    return dests.Count;
                }
            }
        }

        /// <summary>
        /// Bits per second sent: the current frames' bit rate times the playing receivers.
        /// </summary>
        public int BandWidth {
            get {
                lock (dests) {
                    return bitRate * dests.FindAll(d => d.enabled).Count;
                }
            }
        }

        /// <summary>
        /// SSRC of the last RTCP receiver report from the receiver's RTCP port; 0 until one comes.
        /// </summary>
        public int destGetRecSSRC(int i) {
            lock (dests) {
                return dests[i].recSSRC;
            }
        }

        public string destGetSession(int i) {
            lock (dests) {
                return dests[i].session;
            }
        }

        public string destGetURL(int i) {
            lock (dests) {
                return dests[i].url;
            }
        }

        public void close() {
            running = false;
            if (null != thread) {
                thread.Join();
                file.Close();
                rtpSock.Close();
                rtcpSock.Close();
            }
        }

        /// <summary>
        /// Sends the file's frames in real time, one RTP packet each, from the top again at its
        /// end, and takes in the receivers' RTCP reports between frames.
        /// </summary>
        private void send() {
            Random rnd = new Random();
            int ssrc = rnd.Next();
            int seq = rnd.Next();
            int timestamp = rnd.Next();
            double due = 0;
            Stopwatch clock = Stopwatch.StartNew();
            while (running) {
                Mp3Frame frame = readFrame();
                if (null == frame) {
                    file.Position = 0;
                    frame = readFrame();
                    if (null == frame) {
                        break;
                    }
                }
                byte[] p = new byte[16 + frame.RawData.Length];
                // Version 2, payload type 14 (MPEG audio), then the sequence number.
                putInt(p, 0, (0x80 << 24) | (14 << 16) | (seq++ & 0xFFFF));
                putInt(p, 4, timestamp);
                putInt(p, 8, ssrc);
                Array.Copy(frame.RawData, 0, p, 16, frame.RawData.Length);
                timestamp += frame.SampleCount * 90000 / frame.SampleRate;
                lock (dests) {
                    bitRate = frame.BitRate;
                    foreach (dest d in dests) {
                        if (d.enabled) {
                            rtpSock.Send(p, p.Length, d.rtp);
                        }
                    }
                }
                while (0 < rtcpSock.Available) {
                    IPEndPoint from = null;
                    byte[] r = rtcpSock.Receive(ref from);
                    if (8 <= r.Length && 201 == r[1]) {
                        lock (dests) {
                            foreach (dest d in dests) {
                                if (from.Equals(d.rtcp)) {
                                    d.recSSRC = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(r, 4));
                                }
                            }
                        }
                    }
                }
                due += frame.SampleCount * 1000.0 / frame.SampleRate;
                int wait = (int)(due - clock.Elapsed.TotalMilliseconds);
                if (0 < wait) {
                    Thread.Sleep(wait);
                }
            }
        }

        /// <summary>
        /// The next frame, or null at the end of the file (a cut-off last frame included).
        /// </summary>
        private Mp3Frame readFrame() {
            try {
                return Mp3Frame.LoadFromStream(file);
            } catch (EndOfStreamException) {
                return null;
            }
        }

        /// <summary>
        /// Writes v big-endian into p at offset i.
        /// </summary>
        private static void putInt(byte[] p, int i, int v) {
            for (int b = 0; b < 4; b++) {
                p[i + b] = (byte)(v >> (24 - 8 * b));
            }
        }
    }
}
