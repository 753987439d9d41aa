using System;
using System.Windows.Forms;

namespace DG {
    sealed class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The main form runs on this STA thread, which Windows Forms requires.
            Application.Run( new MainForm());
        }
    }
}
