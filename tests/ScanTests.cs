/*
 * Runs the scan end to end against stub SNMP agents started as separate processes on loopback
 * addresses. The Printers fixture is created once for the test class, starts each agent and waits
 * until it answers, and kills them all when the class is done.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DG.Tests {
    // Starts the stand-in printers (stubs/printer) on loopback addresses and stops them when done.
    public class Printers : IDisposable {
        List<Process> agents = new List<Process>();

        public Printers() {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs/printer"))) dir = Path.GetDirectoryName(dir);
            Start(dir, "127.0.1.2", "HP LaserJet 4250");
            Start(dir, "127.0.1.3", "Sharpdesk Composer");
        }

        void Start(string dir, string ip, string model) {
            agents.Add(Process.Start(new ProcessStartInfo(Path.Combine(dir, "stubs/printer"), ip + " \"" + model + "\"") { UseShellExecute = false }));
            // Polls the agent's device description every 100 ms until it returns the model, giving
            // up after 10 seconds without failing.
            Stopwatch w = Stopwatch.StartNew();
            while (ScanPort.get_oid(ip, "1.3.6.1.2.1.25.3.2.1.3.1") != model && w.ElapsedMilliseconds < 10000) Thread.Sleep(100);
        }

        public void Dispose() {
            foreach (Process p in agents) p.Kill();
        }
    }

    public class ScanTests : IClassFixture<Printers> {
        static T Find<T>(Form f, string name) where T : Control {
            return (T)f.Controls.Find(name, true)[0];
        }

        [Fact]
        public void ScanListsPrintersByModelAndShowsTheSelectedAddress() {
            using (MainForm f = new MainForm()) {
                f.Show();
                Find<TextBox>(f, "txtFirst").Text = "127.0.0.255";
                Find<TextBox>(f, "txtLast").Text = "127.0.1.3";
                Button scan = Find<Button>(f, "btnScan");
                scan.PerformClick();
                Stopwatch w = Stopwatch.StartNew();
                // BeginInvoke callbacks run only while the UI thread pumps messages, so DoEvents
                // is called until Scan is enabled again or 20 seconds pass.
                do Application.DoEvents(); while (!scan.Enabled && w.ElapsedMilliseconds < 20000);
                Assert.True(scan.Enabled);

                ListBox list = Find<ListBox>(f, "lstPrinters");
                // Exactly one entry is expected although both agents run, and its text is the
                // model.
                Assert.Equal("HP LaserJet 4250", Assert.Single(list.Items).ToString());
                list.SelectedIndex = 0;
                Assert.Equal("127.0.1.2", Find<TextBox>(f, "txtIp").Text);
            }
        }

        [Fact]
        public void GetOidReturnsTheAgentsValueOrEmptyWithoutAgent() {
            Assert.Equal("HP LaserJet 4250", ScanPort.get_oid("127.0.1.2", "1.3.6.1.2.1.25.3.2.1.3.1"));
            Assert.Equal("", ScanPort.get_oid("127.0.1.4", "1.3.6.1.2.1.25.3.2.1.3.1"));
        }
    }
}
