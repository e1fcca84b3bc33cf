/*
 * Hosts an RTSP transmitter control and serves its extended commands by keeping one myTrans per
 * stream URL in transList. GETLOCAL and GETSDP create a transmitter on demand. SETUP adds a
 * receiver and records its session in session2urlMap, so later PLAY, PAUSE and TEARDOWN, which
 * carry only a session, can find the URL. Answers go back to the control by assigning e.data. A
 * timer redraws the list, shows totals and drops transmitters left without receivers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AxVCProX;
using VCProX;
using System.Text.RegularExpressions;

namespace RTSP_MultiTrans {
    public partial class Form1 : Form {

        /// <summary>
        /// Sent in the SDP as the track control, so requests may arrive with "/cm1" on the URL; the
        /// suffix is stripped so both forms reach the same transList key.
        /// </summary>
        private const string trackControl = "cm1";

        public Form1() {
            transList = new Dictionary<string, myTrans>();
            session2urlMap = new Dictionary<string, string>();
            InitializeComponent();
        }

        private void c_button_open_Click(object sender, EventArgs e) {
            // The URI is set before activation, so the control opens at the address typed in.
            trans.URI = c_edit_URI.Text;
            trans.Active = true;
        }

        private void closeAll() {
            // The control is deactivated before the transmitters close; the dictionary is cleared
            // after the loop because it can't change while enumerated.
            trans.Active = false;
            foreach (myTrans t in transList.Values) {
                t.close();
            }
            transList.Clear();
        }

        private void c_button_close_Click(object sender, EventArgs e) {
            closeAll();
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e) {
            closeAll();
        }

        Dictionary<string, myTrans> transList;
        Dictionary<string, string> session2urlMap;
        /// <summary>
        /// The receiverless transmitter remembered at the last tick.
        /// </summary>
        myTrans idleTrans;


        private void trans_OnTransExCmd(object sender, IvcproIPTransmitterEvents_OnTransExCmdEvent e) {
            string p_url = "";
            // PLAY, PAUSE and TEARDOWN use the whole trimmed data as the session.
            string p_session = e.data.Trim();
            string p_userData = "";

            switch (e.cmd) {
                case unaIPTransExCmd.ectSetup: {
                        Match m = Regex.Match(e.data.Trim(), @"\*(.*)\*(.*)\*(.*)");
                        if (2 < m.Groups.Count) {
                            p_url = m.Groups[1].Value;
                            p_session = m.Groups[2].Value;
                            p_userData = m.Groups[3].Value;
                        }
                    }
                    break;
                case unaIPTransExCmd.ectPlay:
                case unaIPTransExCmd.ectPause:
                case unaIPTransExCmd.ectTeardown:
                    // An unknown session leaves the URL empty, so the lookup below normally finds
                    // nothing and the command is ignored.
                    if (session2urlMap.ContainsKey(p_session)) {
                        p_url = session2urlMap[p_session];
                    }
                    break;
                default:
                    p_url = e.data.Trim();
                    break;
            }
            if (p_url.EndsWith("/" + trackControl)) {
                p_url = p_url.Remove(p_url.Length - trackControl.Length - 1);
            }

            // Only GETLOCAL and GETSDP may create a transmitter; other commands for an unknown URL
            // do nothing.
            bool isCreate = unaIPTransExCmd.ectGetLocal == e.cmd || unaIPTransExCmd.ectGetSDP == e.cmd;
            myTrans T = null;
            if (transList.ContainsKey(p_url)) {
                T = transList[p_url];
            }
            if (null == T && isCreate) {
                Dictionary<string, string> KP = new Dictionary<string, string>();
                // The base directory is read when a transmitter is created; later edits affect
                // only new transmitters.
                KP["file.path"] = c_edit_baseMP3dir.Text;
                T = new myTrans(p_url, KP);
                transList[p_url] = T;
            }

            if (T != null) {
                switch (e.cmd) {
                    case unaIPTransExCmd.ectGetLocal:
                        // The transmitter is opened before its local ports are reported back.
                        T.open();
                        e.data = T.getLocalPorts();
                        break;
                    case unaIPTransExCmd.ectGetSDP:
                        e.data = T.SDP + "\r\na=control:" + trackControl;
                        break;
                    case unaIPTransExCmd.ectSetup:
                        T.destAddSession(p_userData, p_session, e.udata);
                        session2urlMap[p_session] = p_url;
                        break;
                    case unaIPTransExCmd.ectTeardown:
                        T.destRemoveBySession("", p_session);
                        // When the last receiver tears down, the transmitter is closed and dropped
                        // at once instead of waiting for the timer.
                        if (1 > T.numReceivers) {
                            T.close();
                            transList.Remove(p_url);
                        }
                        break;
                    case unaIPTransExCmd.ectPause:
                        T.destEnableBySession("", p_session, false);
                        break;
                    case unaIPTransExCmd.ectPlay:
                        T.destEnableBySession("", p_session, true);
                        break;
                }
            }
        }

        private void c_timer_update_Tick(object sender, EventArgs e) {
            int it = 0;
            myTrans T = null;
            myTrans idle = null;

            c_button_close.Enabled = trans.Active;
            c_button_open.Enabled = !trans.Active;

            int totalBW = 0;
            string info;
            int totalRecCnt = 0;

            foreach (myTrans t in transList.Values) {
                // List rows are matched to transmitters by position: missing rows are added,
                // existing ones relabelled.
                if (c_lv_trans.Items.Count <= it) {
                    ListViewItem i = c_lv_trans.Items.Add(t.url);
                    i.SubItems.Add("");
                    i.SubItems.Add("");
                } else {
                    c_lv_trans.Items[it].Text = t.url;
                }

                // Shifting by 10 divides by 1024, e.g. 131072 becomes "128 kbps".
                c_lv_trans.Items[it].SubItems[1].Text = t.numReceivers + "/" + (t.BandWidth >> 10) + " kbps";
                totalBW += t.BandWidth;

                // A receiverless transmitter is remembered, and removed after the loop at the next
                // tick if it still has none, so one waiting for its SETUP stays; the dictionary can't
                // change while enumerated, and at most one goes per tick.
                if (1 > t.numReceivers) {
                    if (idleTrans == t) {
                        T = t;
                    }
                    idle = t;
                    c_lv_trans.Items[it].SubItems[2].Text = "";
                } else {
                    info = "";
                    for (int i = 0; i < t.numReceivers; i++) {
                        // The SSRC is cast to uint so it prints unsigned.
                        info += "[" + (uint)(t.destGetRecSSRC(i)) + "/" + t.destGetSession(i) + "]:" + t.destGetURL(i) + "  ";
                    }
                    totalRecCnt += t.numReceivers;

                    c_lv_trans.Items[it].SubItems[2].Text = info;
                }

                it++;
            }

            // Rows beyond the current transmitter count are removed from the end.
            while (c_lv_trans.Items.Count > it) {
                c_lv_trans.Items.RemoveAt(c_lv_trans.Items.Count - 1);
            }

            // T is set only when the same transmitter had no receivers at both this tick and the
            // last.
            idleTrans = idle;
            if (null != T) {
                T.close();
                transList.Remove(T.url);
            }

            // The total is summed in full and shifted only once, so per-row rounding doesn't add
            // up.
            c_label_totalCnt.Text = "Num. receivers: " + totalRecCnt + ";  Total bandwidth: " + (totalBW >> 10) + " kbps";
        }
    }
}
