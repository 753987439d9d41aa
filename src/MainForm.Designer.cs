namespace DG {
    partial class MainForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.lblFirst = new System.Windows.Forms.Label();
            this.txtFirst = new System.Windows.Forms.TextBox();
            this.lblLast = new System.Windows.Forms.Label();
            this.txtLast = new System.Windows.Forms.TextBox();
            this.btnScan = new System.Windows.Forms.Button();
            this.lstPrinters = new System.Windows.Forms.ListBox();
            this.txtIp = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblFirst
            // 
            this.lblFirst.AutoSize = true;
            this.lblFirst.Location = new System.Drawing.Point(12, 15);
            this.lblFirst.Name = "lblFirst";
            this.lblFirst.Text = "From";
            // 
            // txtFirst
            // 
            this.txtFirst.Location = new System.Drawing.Point(50, 12);
            this.txtFirst.Name = "txtFirst";
            this.txtFirst.Size = new System.Drawing.Size(110, 20);
            this.txtFirst.TabIndex = 0;
            // 
            // lblLast
            // 
            this.lblLast.AutoSize = true;
            this.lblLast.Location = new System.Drawing.Point(170, 15);
            this.lblLast.Name = "lblLast";
            this.lblLast.Text = "To";
            // 
            // txtLast
            // 
            this.txtLast.Location = new System.Drawing.Point(200, 12);
            this.txtLast.Name = "txtLast";
            this.txtLast.Size = new System.Drawing.Size(110, 20);
            this.txtLast.TabIndex = 1;
            // 
            // btnScan
            // 
            this.btnScan.Location = new System.Drawing.Point(320, 10);
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new System.Drawing.Size(75, 23);
            this.btnScan.TabIndex = 2;
            this.btnScan.Text = "Scan";
            this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
            // 
            // lstPrinters
            // 
            this.lstPrinters.Location = new System.Drawing.Point(12, 42);
            this.lstPrinters.Name = "lstPrinters";
            this.lstPrinters.Size = new System.Drawing.Size(383, 173);
            this.lstPrinters.TabIndex = 3;
            this.lstPrinters.SelectedIndexChanged += new System.EventHandler(this.lstPrinters_SelectedIndexChanged);
            // 
            // txtIp
            // 
            this.txtIp.Location = new System.Drawing.Point(12, 225);
            this.txtIp.Name = "txtIp";
            this.txtIp.ReadOnly = true;
            this.txtIp.Size = new System.Drawing.Size(383, 20);
            this.txtIp.TabIndex = 4;
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(407, 257);
            this.Controls.Add(this.lblFirst);
            this.Controls.Add(this.txtFirst);
            this.Controls.Add(this.lblLast);
            this.Controls.Add(this.txtLast);
            this.Controls.Add(this.btnScan);
            this.Controls.Add(this.lstPrinters);
            this.Controls.Add(this.txtIp);
            this.Name = "MainForm";
            this.Text = "Printers";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblFirst;
        private System.Windows.Forms.TextBox txtFirst;
        private System.Windows.Forms.Label lblLast;
        private System.Windows.Forms.TextBox txtLast;
        private System.Windows.Forms.Button btnScan;
        private System.Windows.Forms.ListBox lstPrinters;
        private System.Windows.Forms.TextBox txtIp;
    }
}
