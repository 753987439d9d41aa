/*
 * Lets the user enter an IPv4 range, scans each address in it through ScanPort on a background
 * thread, and lists what is found. Addresses are packed into big-endian uints so the range can be
 * walked by counting. Scan stays disabled until the thread ends, and each UI change from the
 * thread goes through BeginInvoke.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace DG {
    public partial class MainForm : Form {
        public MainForm() {
            InitializeComponent();
        }

        static bool ParseIPv4(string s, out uint a) {
            IPAddress ip;
            a = 0;
            if (!IPAddress.TryParse(s.Trim(), out ip) || ip.AddressFamily != AddressFamily.InterNetwork)
                return false;
            byte[] b = ip.GetAddressBytes();
            a = (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
            return true;
        }

        private void btnScan_Click(object sender, EventArgs e) {
            uint first, last;
            if (!ParseIPv4(txtFirst.Text, out first) || !ParseIPv4(txtLast.Text, out last)) {
                MessageBox.Show("Enter the first and the last IPv4 address of the range.", Text);
                return;
            }
            lstPrinters.Items.Clear();
            txtIp.Text = "";
            btnScan.Enabled = false;
            Thread t = new Thread(delegate() {
                int n = 0;
                // The range runs across octets, from the first address to the last inclusive.
                for (ulong a = first; a <= last; a++) {
                    string ip = (a >> 24) + "." + (a >> 16 & 0xFF) + "." + (a >> 8 & 0xFF) + "." + (a & 0xFF);
                    new ScanPort(ip, n++, Found).Scan();
                }
                // Runs after the loop, so Scan is enabled again even when no address was scanned.
                BeginInvoke(new MethodInvoker(delegate() { btnScan.Enabled = true; }));
            });
            // A background thread does not keep the process alive once the form closes.
            t.IsBackground = true;
            t.Start();
        }

        // Called on the scan thread for each printer; the list is filled on the UI thread.
        void Found(ref ePrint p) {
            // An anonymous method cannot capture a ref parameter, so the value is copied into a
            // local first.
            ePrint ep = p;
            BeginInvoke(new MethodInvoker(delegate() { lstPrinters.Items.Add(ep); }));
        }

        private void lstPrinters_SelectedIndexChanged(object sender, EventArgs e) {
            ePrint p = lstPrinters.SelectedItem as ePrint;
            // SelectedItem is null when the selection is cleared, and the box is emptied then.
            txtIp.Text = p == null ? "" : p.ip;
        }
    }
}
